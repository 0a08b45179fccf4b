/*
 * Returns, for a regular, bold and italic face, the font name that Xamarin.Forms should use on the
 * current platform. Each getter switches on Device.RuntimePlatform every time it is read, and
 * nothing is cached or shared between them.
 */
using Xamarin.Forms;

namespace Obvodor.Resources
{
    public static class Coelacanth
    {
        public static string Font
        {
            get
            {
                // On iOS the value is a font name. On Android it uses the file#name form, which
                // names the asset obvodor.ttf, the same file that ObvodorFont.Font returns on
                // Android. Any other platform gets null.
                switch(Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "Coelacanth";
                    case Device.Android:
                        return "obvodor.ttf#Regular";
                    default:
                        return null;
                }
            }
        }

        public static string Bold
        {
            get
            {
                // Unlike Font, the Android value here is a plain name with no file part.
                switch(Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "CoelacanthBold";
                    case Device.Android:
                        return "Coelacanth Bold";
                    default:
                        return null;
                }
            }
        }

        public static string Italic
        {
            get
            {
                switch(Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "CoelacanthItalic";
                    case Device.Android:
                        return "Coelacanth Italic";
                    default:
                        return null;
                }
            }
        }
    }
}
