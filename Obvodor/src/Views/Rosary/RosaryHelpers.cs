/*
 * Builds the rosary screen's shared pieces: bead labels drawn as glyphs from the app font, the
 * localized title and image URL for each mystery set, the five mysteries of a set with numbered
 * image paths, and a title-over-prayer layout. Every image URL is the ImageRootPath prefix joined
 * to a file name picked per set. ImageFromSet gives the set-level .png image, and MysteriesFromSet
 * gives per-mystery .jpg images that share the same middle part of the name. PrayerStackLayout
 * keeps its prayer area's height in step with its own size through a resize handler.
 */
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Rosary
{
    public static class RosaryHelpers
    {
        /// <summary>
        /// Every URL here is formed by plain string joining, so the value must keep its trailing
        /// slash or file names run into the last path segment.
        /// </summary>
        public const string ImageRootPath = "https://media.example/rosary/";

        /// <summary>
        /// Text is expected to be a glyph from ObvodorFont; it is only drawn as a bead because
        /// FontFamily points at that font.
        /// </summary>
        public static Label NewRosaryBead(string text, double fontSize)
        {
            return new Label
            {
                FontFamily = ObvodorFont.Font,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                FontSize = fontSize,
                TextColor = Color.Black
            };
        }

        /// <summary>
        /// Font sizes set the visual hierarchy: the cross is largest, then the connector, the Our
        /// Father and the Hail Mary beads.
        /// </summary>
        public static Label NewConnectorBead => NewRosaryBead(ObvodorFont.Ellipse, 60);
        /// <summary>
        /// Each of these properties builds a new Label on every read, so a view can add as many
        /// beads as it needs and no instance is shared between parents.
        /// </summary>
        public static Label NewOurFatherBead => NewRosaryBead(ObvodorFont.Circle, 40);
        public static Label NewHailMaryBead => NewRosaryBead(ObvodorFont.Circle, 25);
        public static Label NewCrossBead => NewRosaryBead(ObvodorFont.Cross, 100);

        /// <summary>
        /// Returns localized display text, unlike the resource key names in Mystery.Title; any
        /// value outside the five members, such as an out-of-range integer cast to the enum, gives
        /// null.
        /// </summary>
        public static string TitleForSet(MysterySet mysterySet)
        {
            switch (mysterySet)
            {
                case MysterySet.Joyful:
                    return i18n.JoyfulMysteries;

                case MysterySet.Sorrowful:
                    return i18n.SorrowfulMysteries;

                case MysterySet.Glorious:
                    return i18n.GloriousMysteries;

                case MysterySet.Luminous:
                    return i18n.LuminousMysteries;

                case MysterySet.DivineMercy:
                    return i18n.DivineMercyChaplet;

                default:
                    return null;
            }
        }
        /// <summary>
        /// Thumbnails add "_thumb" before the extension, e.g. Joyful with thumbnailVersion true
        /// gives ros_joy_thumb.png under ImageRootPath.
        /// </summary>
        public static string ImageFromSet(MysterySet mysterySet, bool thumbnailVersion = false)
        {
            // An empty suffix yields the full-size name, so false gives ros_joy.png and true gives
            // ros_joy_thumb.png.
            var thumbnailSuffix = thumbnailVersion ? "_thumb" : "";

            switch (mysterySet)
            {
                case MysterySet.Joyful:
                    return $"{ImageRootPath}ros_joy{thumbnailSuffix}.png";

                case MysterySet.Sorrowful:
                    return $"{ImageRootPath}ros_sorrow{thumbnailSuffix}.png";

                case MysterySet.Glorious:
                    return $"{ImageRootPath}ros_glory{thumbnailSuffix}.png";

                case MysterySet.Luminous:
                    return $"{ImageRootPath}ros_light{thumbnailSuffix}.png";

                case MysterySet.DivineMercy:
                    // DivineMercy is the only set whose name lacks the ros_ prefix.
                    return $"{ImageRootPath}dmc{thumbnailSuffix}.png";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Titles are resource key names, not display text.
        /// </summary>
        public static Mystery[] MysteriesFromSet(MysterySet mysterySet)
        {
            // Only the four rosary sets fill this array; DivineMercy or any other value leaves it
            // empty, and the loop below then indexes past its end.
            var mysteries = new Mystery[0];


            // The prefix is the same middle part used in ImageFromSet, so Glorious gives
            // ros_glory.png for the set and ros_glory1.jpg to ros_glory5.jpg for its mysteries.
            string imagePrefix = null;

            switch (mysterySet)
            {
                // Each case must set both the prefix and the array, since the loop after the
                // switch reads both.
                case MysterySet.Joyful:
                    imagePrefix = "joy";
                    mysteries = new []
                    {
                        new Mystery { Title = "AnnunciationTitle" },
                        new Mystery { Title = "VisitationTitle" },
                        new Mystery { Title = "NativityTitle" },
                        new Mystery { Title = "PresentationTitle" },
                        new Mystery { Title = "FindingTempleTitle" }
                    };
                    break;
                
                case MysterySet.Sorrowful:
                    imagePrefix = "sorrow";
                    mysteries = new []
                    {
                        new Mystery { Title = "AgonyGardenTitle" },
                        new Mystery { Title = "ScourgingTitle" },
                        new Mystery { Title = "CrownThornsTitle" },
                        new Mystery { Title = "CarryCrossTitle" },
                        new Mystery { Title = "CrucifixionTitle" }
                    };
                    break;
                
                case MysterySet.Glorious:
                    imagePrefix = "glory";
                    mysteries = new []
                    {
                        new Mystery { Title = "ResurrectionTitle" },
                        new Mystery { Title = "AscensionTitle" },
                        new Mystery { Title = "DescentSpiritTitle" },
                        new Mystery { Title = "AssumptionTitle" },
                        new Mystery { Title = "CoronationTitle" }
                    };
                    break;
                
                case MysterySet.Luminous:
                    imagePrefix = "light";
                    mysteries = new []
                    {
                        new Mystery { Title = "BaptismTitle" },
                        new Mystery { Title = "WeddingCanaTitle" },
                        new Mystery { Title = "ProclamationTitle" },
                        new Mystery { Title = "TransfigurationTitle" },
                        new Mystery { Title = "InstitutionEucharistTitle" }
                    };
                    break;
            }


            // Set Image Paths
            for (var i = 0; i < 5; i++)
            {
                // Images are numbered from 1, so the third Sorrowful mystery maps to
                // ros_sorrow3.jpg.
                mysteries[i].ImagePath = string.Format(ImageRootPath + "ros_{0}{1}.jpg", imagePrefix, i + 1);
            }

            return mysteries;
        }




        // Components

        public class PrayerStackLayout : StackLayout
        {
            /// <summary>
            /// These controls are created in the constructor and are private, so callers change the
            /// text only through Title and Prayer.
            /// </summary>
            Label TitleLabel { get; set; }
            Label PrayerLabel { get; set; }
            FontFitContainer PrayerContainer { get; set; }

            /// <summary>
            /// Both properties read and write the label's Text directly, so a value set here
            /// appears on screen without any binding.
            /// </summary>
            public string Title { get => TitleLabel.Text; set => TitleLabel.Text = value; }
            public string Prayer { get => PrayerLabel.Text; set => PrayerLabel.Text = value; }

            public PrayerStackLayout()
            {
                // FillAndExpand lets this layout take the available height, which is the Height
                // the resize handler divides.
                VerticalOptions = LayoutOptions.FillAndExpand;
                // The right margin is 0, unlike the other three sides.
                Margin = new Thickness(20, 20, 0, 20);

                // The title uses the platform's named Medium size, so its height, and the space
                // left for the prayer, varies by device.
                TitleLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold
                };

                PrayerLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center
                };


                // The prayer label sits inside FontFitContainer so its font can be sized to the
                // height given through HeightOverride.
                PrayerContainer = new FontFitContainer
                {
                    Content = PrayerLabel
                };

                // CenterAndExpand centers the title and prayer vertically within this layout.
                var contentStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { TitleLabel, PrayerContainer }
                };

                // The prayer container gets whatever height the title leaves, so FontFitContainer
                // can size the text to fit. This is recalculated on every resize.
                SizeChanged += (sender, e) =>
                {
                    // For example, a layout 600 high with a 48-high title gives the prayer
                    // container 552.
                    PrayerContainer.HeightOverride = Height - TitleLabel.Height;
                };

                // The inner stack is the only child, so the outer layout supplies the margins and
                // the full height.
                Children.Add(contentStack);
            }
        }

        /// <summary>
        /// A plain data holder that MysteriesFromSet fills with a title key and a numbered image
        /// URL.
        /// </summary>
        public class Mystery
        {
            public string Title { get; set; }
            public string ImagePath { get; set; }
        }

        /// <summary>
        /// The member order matters because ContinueLastRosary casts a stored integer to this enum;
        /// reordering or inserting members changes what saved progress means.
        /// </summary>
        public enum MysterySet
        {
            Joyful,
            Sorrowful,
            Glorious,
            Luminous,
            DivineMercy
        }
    }
}
