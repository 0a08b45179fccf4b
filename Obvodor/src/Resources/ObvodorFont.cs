/*
 * Gives the per-platform name of a bundled icon font and of a thin system font, plus named
 * one-character strings. Each string is a code point in that icon font. A view showing one of
 * these strings draws the icon only when its font is set to Font, because the glyph's shape comes
 * from the font file and not from the string.
 */
using Xamarin.Forms;

namespace Obvodor.Resources
{
    public static class ObvodorFont
    {
        public static string Font
        {
            get
            {
                // iOS gets a font name and Android the file#name form pointing at obvodor.ttf.
                // Other platforms get null.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "obvodor";
                    case Device.Android:
                        return "obvodor.ttf#Regular";
                    default:
                        return null;
                }
            }
        }

        public static string DeviceThinFont
        {
            get
            {
                // Both values name fonts that come with the platform itself, so this property
                // needs no bundled asset.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "AvenirNext-UltraLight";
                    case Device.Android:
                        return "sans-serif-light";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The code points are not in declaration order. Each name is tied to one glyph, so
        /// changing a value changes the icon everywhere that name is used.
        /// </summary>
        public static string ObvodorLogo = "\ue911";

        public static string ObvodorIcon = "\ue912";

        public static string Pope = "\ue913";

        public static string Bishop = "\ue914";

        public static string Priest = "\ue903";

        public static string Quill = "\ue904";

        public static string Rosary = "\ue905";

        public static string Pray = "\ue906";

        public static string HandsHeart = "\ue915";

        public static string HandsHelping = "\ue918";

        public static string FistRaised = "\ue916";

        public static string Sheep = "\ue919";

        public static string Monstrance = "\ue907";

        public static string MassMarker = "\ue908";

        public static string Confessional = "\ue909";

        public static string Church = "\ue90a";

        public static string Bible = "\ue90d";

        public static string Book = "\ue90c";

        public static string BookOpen = "\ue90b";

        public static string Eucharist = "\ue90e";


        public static string EucharistSolid = "\ue917";


        public static string Phone = "\ue910";

        public static string PhoneVibrate = "\ue90f";

        public static string Circle = "\ue900";

        public static string Ellipse = "\ue901";

        public static string Cross = "\ue902";

        /// <summary>
        /// These are plain static fields, not readonly, so a value assigned at run time changes
        /// what every later reader gets.
        /// </summary>
        public static string VigilIcon = "\ue91a";
        public static string VigilIconCircle = "\ue91b";
        public static string VigilLogo = "\ue91d";
        public static string VigilLogoCircle = "\ue91c";

        public static string TvpLogo = "\ue91e";
    }
}
