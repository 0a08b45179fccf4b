// The start: the phone stand-in runs Obvodor, shows its screen as text and takes typed commands from standard
// input until quit or the end of input.
using System;
using System.Globalization;
using Xamarin.Essentials;

namespace Obvodor.Host
{
    public static class Program
    {
        const string Usage = "Usage: Obvodor.Host [--data DIR] [--state DIR] [--theme light|dark] [--location LAT,LON]";

        public static int Main(string[] args)
        {
            string data = null, state = null;
            var dark = false;
            Location location = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--state": state = args[i + 1]; break;
                    case "--theme": dark = args[i + 1] == "dark"; break;
                    case "--location":
                        var point = args[i + 1].Split(',');
                        location = new Location(double.Parse(point[0], CultureInfo.InvariantCulture), double.Parse(point[1], CultureInfo.InvariantCulture));
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            if (args.Length % 2 != 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var phone = Phone.Start(data, state, dark, location);
            Console.WriteLine(Phone.Help);
            Console.Write(phone.LaunchScreen);
            Console.Write(phone.Screen());
            string command;
            while (!phone.QuitRequested && (command = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + command);
                Console.Write(phone.Run(command));
            }
            phone.Stop();
            return 0;
        }
    }
}
