// The start: plays the engine's part. Chooses the save folder, starts the backend stand-in, registers the
// scene builders, loads "LoginScene" and runs frames, reading commands (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        static GameServer.Server _server;

        /// <summary>The backend stand-in this start began (null when GAME_SERVER_URL named another); the server command drives it.</summary>
        public static GameServer.Server Server
        {
            get { return _server; }
        }

        public static int Main(string[] args)
        {
            TextReader commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Start();
            try
            {
                string line;
                while (!EngineHost.QuitRequested && (line = commands.ReadLine()) != null)
                {
                    Run(line, Console.Out);
                }
                while (!EngineHost.QuitRequested)
                {
                    EngineHost.Frame();
                }
            }
            finally
            {
                Stop();
            }
            return 0;
        }

        /// <summary>Sets up the engine, the backend and the scenes, and loads the first scene.</summary>
        public static void Start()
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "save");
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
            {
                _server = new GameServer.Server();
                string records = Path.Combine(EngineHost.PersistentDataPath, "GameServer.json");
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", _server.Start(records).TrimEnd('/'));
            }
            Scenes.Register();
            EngineHost.LoadSceneNow(Scenes.LoginScene);
        }

        /// <summary>
        /// Stops the backend stand-in if this start began it. After a quit, frames go on (3 s at most) until the
        /// requests the game sent are answered, as a real backend outlives the app and takes the save sent at quit.
        /// </summary>
        public static void Stop()
        {
            for (int i = 0; i < 90 && EngineHost.QuitRequested && EngineHost.Waiting; i++)
            {
                EngineHost.Frame();
            }
            if (_server != null)
            {
                _server.Stop();
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
                _server = null;
            }
        }

        /// <summary>Runs one command: frames N, seconds S, tap PATH, drag FROM TO, type PATH TEXT, key NAME, dump [PATH], quit.</summary>
        public static void Run(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return;
            }
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "frames":
                    Frames(int.Parse(argument));
                    break;
                case "seconds":
                    Seconds(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Pointer.Tap(argument, output);
                    break;
                case "drag":
                    Pointer.Drag(argument, output);
                    break;
                case "type":
                    Pointer.Type(argument, output);
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), argument, true);
                    Input.Queue(key, true);
                    Input.Queue(key, false);
                    break;
                case "dump":
                    output.Write(Dump(argument));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                case "server":
                    Operate(argument, output);
                    break;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
        }

        /// <summary>
        /// What the backend's operator sets on the stand-in this start began: settings KEY VALUE (over the settings reply,
        /// VALUE as JSON, else a string), offline on|off, dlc NAME FILE (a data table served as DLC), mail DATA AMOUNT
        /// [MESSAGE] (an admin gift to every known user).
        /// </summary>
        static void Operate(string argument, TextWriter output)
        {
            string[] words = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (_server == null)
            {
                output.WriteLine("server: no backend stand-in was begun by this start");
            }
            else if (words.Length >= 3 && words[0] == "settings")
            {
                string value = string.Join(" ", words, 2, words.Length - 2);
                Newtonsoft.Json.Linq.JToken token;
                try
                {
                    token = Newtonsoft.Json.Linq.JToken.Parse(value);
                }
                catch (Newtonsoft.Json.JsonReaderException)
                {
                    token = value;
                }
                _server.SettingsOverrides[words[1]] = token;
            }
            else if (words.Length == 2 && words[0] == "offline" && (words[1] == "on" || words[1] == "off"))
            {
                _server.Offline = words[1] == "on";
            }
            else if (words.Length == 3 && words[0] == "dlc")
            {
                _server.DlcFiles[words[1]] = File.ReadAllText(words[2]);
            }
            else if (words.Length >= 3 && words[0] == "mail")
            {
                string message = string.Join(" ", words, 3, words.Length - 3);
                _server.AddMail(null, message, words[1], (int)CatCafe.Managers.MailTypes.Admin, int.Parse(words[2]));
            }
            else
            {
                output.WriteLine("unknown command: server " + argument);
            }
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Frame();
            }
        }

        /// <summary>
        /// Runs the frames of that many seconds at the pace of a device, one each frame step of real time, so that
        /// the game's clock (the system clock) and the engine's time go on together.
        /// </summary>
        static void Seconds(float seconds)
        {
            int count = (int)Math.Ceiling(seconds / EngineHost.FrameStep);
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            {
                int wait = (int)(i * EngineHost.FrameStep * 1000f - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    System.Threading.Thread.Sleep(wait);
                }
                EngineHost.Frame();
            }
        }

        /// <summary>
        /// The active hierarchy below a path (or every root), one object a line (its path step: Name[N] where siblings
        /// share the name), with each Text's or TextMesh's string.
        /// </summary>
        public static string Dump(string path)
        {
            StringBuilder text = new StringBuilder();
            List<GameObject> roots = new List<GameObject>();
            if (path.Length > 0)
            {
                GameObject found = EngineHost.FindPath(path);
                if (found != null)
                {
                    roots.Add(found);
                }
            }
            else
            {
                foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>())
                {
                    if (root.transform.parent == null)
                    {
                        roots.Add(root);
                    }
                }
            }
            foreach (GameObject root in roots)
            {
                Dump(root.transform, 0, text);
            }
            return text.ToString();
        }

        static void Dump(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            text.Append(' ', depth * 2).Append(EngineHost.PathStep(t));
            Text label = t.GetComponent<Text>();
            TextMesh mesh = t.GetComponent<TextMesh>();
            string shown = label != null ? label.text : mesh != null ? mesh.text : null;
            if (!string.IsNullOrEmpty(shown))
            {
                text.Append("  \"").Append(shown.Replace("\n", "\\n")).Append('"');
            }
            text.AppendLine();
            foreach (Transform child in t)
            {
                Dump(child, depth + 1, text);
            }
        }
    }
}
