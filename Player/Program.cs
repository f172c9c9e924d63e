using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
    // The Unity player's part: loads the first scene, runs frames and feeds input read from a text stream,
    // one command a line: click NAME (or NAME#N, NAME #N), press NAME (a touch held down and let go), type NAME TEXT (typed into an input), key KEYCODE (released: Escape is the device's back key), wait SECONDS, show, quit. With --server it starts the game-server stand-in
    // in this process and points the client and its patch step at it.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Common.Logging.LogManager.Adapter = new ConsoleLoggerFactoryAdapter();
            var server = args.Contains("--server") ? StartServer() : null;
            if (server != null)
                UsePatchService(server.PatchAddress);
            try
            {
                Run(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "LoginScene", Console.In, Console.Out);
            }
            finally
            {
                server?.Stop();
            }
            return 0;
        }

        // The game-server stand-in on this machine at the port of the client's "Localhost" server (localhost:5012), which
        // a dev build uses; a Beta/Public build keeps its server list in PlayerPrefs (ServerEndPointData), set to it here.
        public static GameServer.Server StartServer(int port = 5012)
        {
            var server = GameServer.Server.Start(port, Engine.ResourcesPath);
            PlayerPrefs.SetString("GameServiceAddrs_" + BuildSetting.ServerName, server.Address);
            return server;
        }

        // The patch step on (asset bundles, as the game ships), against the stand-in's patch service: the patch hosts that the
        // code names are looked up at this machine.
        public static void UsePatchService(string address)
        {
            BuildSetting.UseAssetBundle = true;
            WWW.Hosts["patch-test.example:10030"] = address;
            WWW.Hosts["ts-udw-v2.patch-service.example:10030"] = address;
        }

        // scene null: go on with the scene that runs.
        public static void Run(string scene, TextReader input, TextWriter output)
        {
            // Frames run faster than real time: each first waits (bounded) for replies the client is waiting for and its downloads.
            Engine.Busy = () => (G.Comm != null && G.Comm.IsWaiting) || Volatile.Read(ref WwwAlternative.InFlight) > 0;
            if (scene != null)
            {
                Engine.Start(scene);
                Engine.Run(1f);
            }
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                var command = line.Trim();
                var argument = command.Contains(' ') ? command.Substring(command.IndexOf(' ') + 1).Trim() : string.Empty;
                if (command == "quit")
                    break;
                if (command == "show")
                    output.Write(Show());
                else if (command.StartsWith("wait "))
                    Engine.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                else if (command.StartsWith("click "))
                    Click(argument, output);
                else if (command.StartsWith("press "))
                    Click(argument, output, true);
                else if (command.StartsWith("type "))
                    Type(argument, output);
                else if (command.StartsWith("key "))
                {
                    Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), argument));
                    Engine.Run(0.5f);
                }
                else if (command.Length > 0)
                    output.WriteLine("? " + command);
            }
        }

        // The active object with that name or path (a/b/c), else the button whose label shows that text, clicked (press: held down and let go)
        // the way NGUI delivers it. As a list's slots share one name, NAME#N is the N-th active object of that name or path in the
        // hierarchy, NAME #N the N-th on the screen (rows top to bottom, each left to right).
        static void Click(string name, TextWriter output, bool press = false)
        {
            var target = Find(name) ?? Active().Where(go => go.GetComponents<UILabel>().Any(l => l.text == name)).Select(Clickable).FirstOrDefault(go => go != null);
            if (target == null)
            {
                output.WriteLine("no active object " + name);
                return;
            }
            if (press)
            {
                UICamera.Notify(target, "OnPress", true);
                UICamera.Notify(target, "OnPress", false);
            }
            else
                UICamera.Notify(target, "OnClick", null);
            Engine.Run(0.5f);
        }

        static GameObject Find(string name)
        {
            var nth = System.Text.RegularExpressions.Regex.Match(name, @"^(.+?)( ?)#(\d+)$");
            var path = nth.Success ? nth.Groups[1].Value : name;
            var found = Active().Where(go => go.name == path || PathOf(go) == path || PathOf(go).EndsWith("/" + path));
            return (nth.Success ? (nth.Groups[2].Length > 0 ? ByPlace(found) : found).Skip(int.Parse(nth.Groups[3].Value) - 1) : found).FirstOrDefault();
        }

        // The text typed into the active input with that name or path (NAME#N as for click; no text: emptied) as a keyboard gives it
        // through NGUI: the input selected, its value set, its submit (the keyboard's Enter or Done) run, deselected.
        static void Type(string argument, TextWriter output)
        {
            var name = argument.Split(' ')[0];
            var input = Find(name)?.GetComponents<UIInput>().FirstOrDefault();
            if (input == null)
            {
                output.WriteLine("no active input " + name);
                return;
            }
            input.isSelected = true;
            input.value = argument.Substring(name.Length).Trim();
            input.Submit();
            input.isSelected = false;
            Engine.Run(0.5f);
        }

        // As a user sees them: rows top to bottom, each left to right.
        static IOrderedEnumerable<GameObject> ByPlace(System.Collections.Generic.IEnumerable<GameObject> objects)
        {
            return objects.OrderByDescending(go => Math.Round(go.transform.position.y, 3)).ThenBy(go => Math.Round(go.transform.position.x, 3));
        }

        static GameObject Clickable(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponents<UIButton>().Any() || t.GetComponents<UIEventListener>().Any())
                    return t.gameObject;
            return null;
        }

        // The screen as text: every active label with its text, every active input with its value, and every active object that takes a click.
        public static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine("scene " + Application.loadedLevelName);
            foreach (var go in Active())
            {
                var label = go.GetComponents<UILabel>().FirstOrDefault();
                var input = go.GetComponents<UIInput>().FirstOrDefault();
                if (label != null && !string.IsNullOrEmpty(label.text))
                    text.AppendLine(PathOf(go) + ": " + label.text);
                else if (input != null)
                    text.AppendLine(PathOf(go) + " [input]" + (input.value.Length > 0 ? ": " + input.value : ""));
                else if (go.GetComponents<UIButton>().Any() || go.GetComponents<UIEventListener>().Any())
                    text.AppendLine(PathOf(go) + " [button]");
            }
            return text.ToString();
        }

        static System.Collections.Generic.IEnumerable<GameObject> Active()
        {
            return Engine.Roots.SelectMany(Tree).Where(go => go.activeInHierarchy);
        }

        static System.Collections.Generic.IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                foreach (var descendant in Tree(child.gameObject))
                    yield return descendant;
        }

        static string PathOf(GameObject go)
        {
            var parent = go.transform.parent;
            return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
        }
    }

    // Common.Logging's logs to standard output.
    public class ConsoleLoggerFactoryAdapter : Common.Logging.Simple.AbstractSimpleLoggerFactoryAdapter
    {
        public ConsoleLoggerFactoryAdapter() : base(Common.Logging.LogLevel.Info, false, true, true, null)
        {
        }

        protected override Common.Logging.ILog CreateLogger(string name, Common.Logging.LogLevel level, bool showLevel, bool showDateTime, bool showLogName, string dateTimeFormat)
        {
            return new ConsoleLogger(name, level, showLevel, showDateTime, showLogName, dateTimeFormat);
        }
    }

    class ConsoleLogger : Common.Logging.Simple.AbstractSimpleLogger
    {
        public ConsoleLogger(string name, Common.Logging.LogLevel level, bool showLevel, bool showDateTime, bool showLogName, string dateTimeFormat)
            : base(name, level, showLevel, showDateTime, showLogName, dateTimeFormat)
        {
        }

        protected override void WriteInternal(Common.Logging.LogLevel level, object message, Exception exception)
        {
            var text = new StringBuilder();
            FormatOutput(text, level, message, exception);
            Console.WriteLine(text);
        }
    }
}
