// The phone's part: opens the URI given, then takes "go URI", "tap NAME" and "back" lines.
using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Vibra.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            PhoneApplicationFrame frame = new PhoneApplicationFrame();
            frame.Navigate(new Uri(args.Length > 0 ? args[0] : "/Vibra;component/VibraPage.xaml", UriKind.Relative));
            Console.WriteLine(frame.Screen());
            string line;
            while (frame.Content != null && (line = Console.ReadLine()) != null)
            {
                if (line.StartsWith("go "))
                {
                    frame.Navigate(new Uri(line.Substring(3), UriKind.Relative));
                }
                else if (line.StartsWith("tap "))
                {
                    frame.Tap(line.Substring(4));
                }
                else if (line == "back")
                {
                    frame.PressBackKey();
                }
                Console.WriteLine(frame.Screen());
            }
            object back;
            Application.Current.Resources.TryGetValue("TestSequenceBack", out back);
            Console.WriteLine("nTestResults: " + CareTestSequence.ProdTestData.nTestResults);
            Console.WriteLine("TestSequenceBack: " + (back ?? "unset"));
            // A paused worker thread still waits, as on the phone when the app closes.
            Environment.Exit(0);
        }
    }
}
