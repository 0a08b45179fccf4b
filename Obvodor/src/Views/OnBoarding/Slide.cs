/*
 * Slide is a plain record of text for one page of an intro carousel; SlideView shows one slide at
 * a time, with a row of dots marking the current one. Dragging sideways moves and fades the
 * content; letting go past the swipe tolerance slides it out, swaps in the neighbouring slide and
 * slides that in from the other side, otherwise it springs back. SlideIndex is shared by the pan
 * handler and AdvanceSlide, and IsAnimating blocks pan input while a transition runs. Font sizes
 * follow the height the view is given.
 */
using System;
using System.Threading.Tasks;
using Obvodor.Resources;
using Xamarin.Forms;

namespace Obvodor.Views.OnBoarding
{
    public class Slide
    {
        public string Title { get; set; }
        /// <summary>
        /// Shown as the text of a label drawn in FontFamily, so it is a glyph string for that font.
        /// </summary>
        public string Icon { get; set; }
        public string FontFamily { get; set; }
        public string Details { get; set; }
    }

    public class SlideView : ContentView
    {
        /// <summary>
        /// Drag distance in units that must be exceeded for a release to change slides.
        /// </summary>
        const double SwipeTolerance = 40;
        /// <summary>
        /// Drag distance at which the content is fully faded out.
        /// </summary>
        const double FadeTolerance = 150;
        const double MinTitleFontSize = 30;
        const double MaxTitleFontSize = 50;
        const double MinIconFontSize = 80;
        const double MaxIconFontSize = 200;
        const double MinDetailsFontSize = 14;
        const double MaxDetailsFontSize = 22;

        /// <summary>
        /// Last offset seen while Running; the Completed and Canceled branch reads this rather than
        /// the event's own value.
        /// </summary>
        double TotalX { get; set; }
        bool IsAnimating { get; set; }
        int SlideIndex { get; set; }

        bool iconAnimating;
        /// <summary>
        /// Setting true starts a background loop that moves the icon down 10 while shrinking it to
        /// 0.9 over 3 seconds, then back. The flag is only checked between full cycles, so setting
        /// false stops it after the current cycle; setting the same value again starts nothing.
        /// </summary>
        public bool IconAnimating
        {
            get { return iconAnimating; }
            set
            {
                if (iconAnimating != value)
                {
                    iconAnimating = value;
                    Task _ = Task.Run(async () =>
                    {
                        while (iconAnimating)
                        {
                            await Task.WhenAll(
                                Icon.TranslateTo(0, 10, 3000),
                                Icon.ScaleTo(0.9, 3000)
                            );
                            await Task.WhenAll(
                                Icon.TranslateTo(0, 0, 3000),
                                Icon.ScaleTo(1, 3000)
                            );
                        }
                    });
                }
            }
        }

        Slide[] Slides { get; set; }
        Label Title { get; set; }
        Label Icon { get; set; }
        Label Details { get; set; }
        StackLayout ProgressLayout { get; set; }

        public SlideView(params Slide[] slides)
        {
            Slides = slides;

            Title = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontFamily = ObvodorFont.DeviceThinFont,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Icon = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Equals the default, so no loop starts here.
            IconAnimating = false;
            Details = new Label
            {
                Margin = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            ProgressLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            // One dot per slide; SetSlide indexes dots by slide index, so the two counts must
            // match.
            for (var i = 0; i < slides.Length; i++)
            {
                ProgressLayout.Children.Add(new ProgressDot());
            }
            // Needs at least one slide, since index 0 is read.
            SetSlide(0);

            var SlideLayout = new StackLayout
            {
                Children =
                {
                    Title,
                    Icon,
                    Details
                }
            };

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += async (sender, e) =>
            {
                if (IsAnimating) return;

                switch (e.StatusType)
                {
                    case GestureStatus.Running:
                        SlideLayout.TranslationX = e.TotalX;
                        // Opacity falls linearly with drag distance: a 75 drag gives (150 - 75) /
                        // 150 = 0.5, and 150 or more gives 0.
                        SlideLayout.Opacity = Math.Max(FadeTolerance - Math.Abs(e.TotalX), 0) / FadeTolerance;
                        TotalX = e.TotalX;
                        break;
                    case GestureStatus.Canceled:
                    case GestureStatus.Completed:
                        IsAnimating = true;
                        // Only drags longer than 40 either way count; a negative offset is a drag
                        // to the left, meaning the next slide.
                        if (Math.Abs(TotalX) > SwipeTolerance)
                        {
                            bool nextSwipe = TotalX < 0;
                            int oldSlide = SlideIndex;
                            // At either end the index stays put, so the release just springs back.
                            if (nextSwipe && SlideIndex + 1 < slides.Length)
                            {
                                SlideIndex++;
                            }
                            else if (!nextSwipe && SlideIndex - 1 >= 0)
                            {
                                SlideIndex--;
                            }
                            if (oldSlide != SlideIndex)
                            {
                                // For the next slide direction is -1: the content leaves to
                                // -Width, jumps to +Width, and the animation below brings the new
                                // slide in from the right.
                                var direction = nextSwipe ? -1 : 1;
                                await Task.WhenAll(
                                    SlideLayout.TranslateTo(Width * direction, 0, 250),
                                    SlideLayout.FadeTo(0, 250)
                                );
                                SlideLayout.TranslationX = Width * -direction;
                                SetSlide(SlideIndex);
                            }
                        }
                        // Runs after every release, either springing back unchanged content or
                        // bringing in the new slide.
                        await Task.WhenAll(
                            SlideLayout.TranslateTo(0, 0, 250),
                            SlideLayout.FadeTo(1, 250)
                        );
                        // Cleared only after both animations finish, so drags during a transition
                        // are ignored.
                        IsAnimating = false;
                        break;
                }
            };

            var slideLayoutContent = new ContentView
            {
                Content = SlideLayout,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            slideLayoutContent.GestureRecognizers.Add(panGesture);

            Content = new StackLayout
            {
                Children =
                {
                    slideLayoutContent,
                    ProgressLayout
                }
            };
        }

        /// <summary>
        /// Copies the slide's text into the labels and marks only the dot at index as selected.
        /// </summary>
        void SetSlide(int index)
        {
            var slide = Slides[index];
            Title.Text = slide.Title;
            Details.Text = slide.Details;
            Icon.Text = slide.Icon;
            Icon.FontFamily = slide.FontFamily;
            for (var i = 0; i < Slides.Length; i++)
            {
                ((ProgressDot)ProgressLayout.Children[i]).IsSelected = i == index;
            }
        }

        /// <summary>
        /// Same circle glyph for every dot; only the selected one uses the solid font variant.
        /// </summary>
        class ProgressDot : Label
        {
            bool isSelected;
            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    isSelected = value;
                    FontFamily = isSelected ? FontAwesome.FontSolid : FontAwesome.Font;
                }
            }

            public ProgressDot(bool selected = false)
            {
                VerticalTextAlignment = TextAlignment.Center;
                SetDynamicResource(TextColorProperty, "FadedTextColor");
                Text = FontAwesome.Circle;
                FontSize = 12;

                IsSelected = selected;
            }
        }

        /// <summary>
        /// Steps forward without any animation and stays on the last slide once reached.
        /// </summary>
        public void AdvanceSlide()
        {
            SlideIndex++;
            if (SlideIndex >= Slides.Length)
            {
                SlideIndex = Slides.Length - 1;
            }
            SetSlide(SlideIndex);
        }

        public bool OnLastSlide
        {
            get => SlideIndex == Slides.Length - 1;
        }

        double LastHeight = 0;
        /// <summary>
        /// Resizes text only when the height changes: factor is height / 400, so a height of 200
        /// gives a title of 30 + 20 × 0.5 = 40, while 800 gives 70, capped at 50.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (height != LastHeight)
            {
                var factor = height / 400;
                Title.FontSize = SizeInRange(MinTitleFontSize, MaxTitleFontSize, factor);
                Icon.FontSize = SizeInRange(MinIconFontSize, MaxIconFontSize, factor);
                Details.FontSize = SizeInRange(MinDetailsFontSize, MaxDetailsFontSize, factor);
                LastHeight = height;
            }
        }

        /// <summary>
        /// Linear scale from min by factor, capped at max but not floored at min.
        /// </summary>
        double SizeInRange(double min, double max, double factor)
            => Math.Min(((max - min) * factor) + min, max);
    }
}
