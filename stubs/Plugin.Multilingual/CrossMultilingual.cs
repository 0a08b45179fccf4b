// Stand-in for the Plugin.Multilingual package: the phone's language and the app's current culture.
// The phone stand-in may set the device culture; otherwise it is the process's UI culture.
using System.Globalization;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static MultilingualImplementation Current { get; } = new MultilingualImplementation();
    }

    public class MultilingualImplementation
    {
        private CultureInfo current;

        public CultureInfo DeviceCultureInfo { get; set; } = CultureInfo.CurrentUICulture;

        /// <summary>
        /// The device culture until one is set; setting it also sets the thread's cultures.
        /// </summary>
        public CultureInfo CurrentCultureInfo
        {
            get => current ?? DeviceCultureInfo;
            set => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = current = value;
        }
    }
}
