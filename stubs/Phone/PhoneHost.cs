// The host example: plays Android's part for the app. It writes the servers file the app reads,
// starts the [Application] class and the launcher activity through the Android stand-in, and turns
// text commands into the user's actions, answering each with the screen. It holds no app logic.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using AndroidStandIn;

namespace Phone
{
    public sealed class PhoneHost
    {
        public const string Commands = "tap <id> | item <list-id> <position> | child <list-id> <group> <child> | menu <item-id> | type <id>|view <text> | date <calendar-id> <yyyy-MM-dd> | month <calendar-id> next|prev | pick <picker-id> <value> | drawer open|close | back | wait <seconds> | screen | quit";

        /// <summary>
        /// Starts the app against the server ("ip:port"), with the device's files in dataFolder;
        /// must run on the thread that sends the commands. Returns the first screen.
        /// </summary>
        public string Start(string server, string dataFolder)
        {
            Assembly app = typeof(GUIAndroid.Resource).Assembly;
            Host.Initialize(typeof(GUIAndroid.Resource), Path.Combine(AppContext.BaseDirectory, "Resources"), dataFolder);
            // The app's own files (settings, cache) go to the device's data folder.
            Environment.CurrentDirectory = dataFolder;
            WriteServersFile(server);
            Type application = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            Host.StartApplication(application);
            Host.StartLauncher(app);
            Host.PumpUntilIdle();
            return Host.Screen();
        }

        /// <summary>True once the app has finished its last activity: the session is over.</summary>
        public bool AppEnded
        {
            get { return Host.CurrentActivity == null; }
        }

        /// <summary>The servers file the app reads at start: a JSON array of one server.</summary>
        static void WriteServersFile(string server)
        {
            string[] parts = server.Split(':');
            string path = string.Concat(Host.ExternalFilesFolder, global::b.a(12428));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, string.Format("[{{\"ip\":\"{0}\",\"port\":{1}}}]", parts[0], parts.Length > 1 ? parts[1] : "443"));
        }

        /// <summary>
        /// Carries out one command and returns the screen after it, or null for quit. Ids are the
        /// names of the app's Resource.Id fields; "tap positive|negative|neutral" taps a button of
        /// the open dialog, "item items <position>" a row of its list and "type view <text>" types
        /// into its text field without an id; "date", "month" and "pick" tap a day of a calendar,
        /// swipe it a month on or back, and turn a number picker; "drawer" opens or closes the
        /// screen's drawer as a swipe from the edge does.
        /// </summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Host.Screen();
            switch (words[0])
            {
                case "quit":
                    return null;
                case "screen":
                    break;
                case "tap":
                    if (Host.CurrentDialog != null && (words[1] == "positive" || words[1] == "negative" || words[1] == "neutral"))
                        Host.TapDialogButton(words[1]);
                    else
                        Host.Tap(Host.Id(words[1]));
                    break;
                case "item":
                    if (Host.CurrentDialog != null && words[1] == "items")
                        Host.DialogItem(int.Parse(words[2]));
                    else
                        Host.Item(Host.Id(words[1]), int.Parse(words[2]));
                    break;
                case "child":
                    string[] rest = words[2].Split(' ');
                    Host.Child(Host.Id(words[1]), int.Parse(rest[0]), int.Parse(rest[1]));
                    break;
                case "menu":
                    Host.Menu(Host.Id(words[1]));
                    break;
                case "type":
                    if (Host.CurrentDialog != null && words[1] == "view")
                        Host.TypeInDialog(words.Length > 2 ? words[2] : "");
                    else
                        Host.Type(Host.Id(words[1]), words.Length > 2 ? words[2] : "");
                    break;
                case "date":
                    Host.SelectDate(Host.Id(words[1]), DateTime.ParseExact(words[2], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "month":
                    Host.TurnMonth(Host.Id(words[1]), words[2] == "next");
                    break;
                case "pick":
                    Host.Pick(Host.Id(words[1]), int.Parse(words[2]));
                    break;
                case "drawer":
                    Host.Drawer(words[1] == "open");
                    break;
                case "back":
                    Host.Back();
                    break;
                case "wait":
                    Host.Pump(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    throw new ArgumentException("unknown command: " + words[0] + " (" + Commands + ")");
            }
            Host.PumpUntilIdle();
            return Host.Screen();
        }
    }
}
