// Stand-in for the Microsoft.AppCenter and Microsoft.AppCenter.Crashes packages: Start prints the services
// it starts; with Crashes started, an unhandled exception is printed as the crash report.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// appSecret holds one "platform=secret;" pair per platform.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("AppCenter: started " + string.Join(", ", services.Select(s => s.Name)));
            if (services.Contains(typeof(Crashes.Crashes)))
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Console.WriteLine("AppCenter crash report: " + e.ExceptionObject);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// The crash reporting service, named when AppCenter starts.
    /// </summary>
    public static class Crashes
    {
    }
}
