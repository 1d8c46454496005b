// The phone: starts QuoteTest.Droid's MainActivity and reads one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using Xamarin.Forms.Platform.Android;

namespace QuoteTestDevice
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string read;
                while ((read = Console.ReadLine()) != null)
                    lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (!lines.IsCompleted)
            {
                // The phone keeps running while the user thinks.
                if (!lines.TryTake(out var line))
                {
                    MainLoop.Pump(0.05);
                    continue;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (command == "quit")
                    break;
                Console.WriteLine(Run(phone, command, argument));
            }
            phone.Quit();
        }

        static string Run(Phone phone, string command, string argument)
        {
            switch (command)
            {
                case "screen": return phone.Screen();
                case "tap": return phone.Tap(argument);
                case "press": return phone.Press(argument);
                case "type": return phone.Type(argument);
                case "back": return phone.Back();
                case "wait": return phone.Wait(double.Parse(argument, CultureInfo.InvariantCulture));
                case "notifications": return phone.Notifications();
                case "open-notification": return phone.OpenNotification(int.Parse(argument.Split(' ')[0]), argument.Contains(' ') ? argument.Substring(argument.IndexOf(' ') + 1) : null);
                case "open-link": return phone.OpenLink(argument);
                default: return "commands: screen, tap <name or text>, press <name or text> <seconds> [at <x>,<y>], type <name or placeholder> <text>, back, wait <seconds>, notifications, open-notification <n> [button], open-link <url>, quit";
            }
        }
    }
}
