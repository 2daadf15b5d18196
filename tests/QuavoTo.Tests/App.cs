using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuavoTo.Tests
{
    // A phone with a fresh data folder that starts the app as the player does, in a load context of its own
    // (a new process, as far as the app's static state goes), against the game server stand-in started in-process on loopback.
    public sealed class App : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "quavoto-test-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        public string State { get { return Path.Combine(Data, "server-state.json"); } }     // the server stand-in's state file
        public GameServer.Server Server;
        Phone m_Phone;

        public App(bool recommend = false, bool debug = false)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("QUAVOTO_RECOMMEND", recommend ? "1" : null);
            Environment.SetEnvironmentVariable("QUAVOTO_SERVER", Url);
            Environment.SetEnvironmentVariable("QUAVOTO_DATA", Data);
            Environment.SetEnvironmentVariable("QUAVOTO_DEBUG", debug ? "1" : null);
            StartServer();
        }

        public void StartServer()
        {
            Server = new GameServer.Server(new Uri(Url).Port, null, State);
            Server.Start();
        }

        public void StopServer()
        {
            Server?.Stop();
            Server = null;
        }

        // Starts the app (again): the player's own start in a fresh load context, on the same data folder.
        public App Boot()
        {
            m_Phone?.Quit();
            m_Phone = new Phone();
            m_Phone.Call("Player.Program", "Start");
            return this;
        }

        // A new user's first start: the language page, a pick (日本語, the last item, which a handler tap reaches; or English, the first),
        // and the top page with its login bonus closed.
        public App NewUser(bool english = false)
        {
            Boot().Do(english ? "tap LoginScreen/m_WindowWrapObj/LanguagePageWindow(Clone)/m_Content/SettingItem(Clone)" : "tap SettingItem.onClick");
            Do("tap ModalRubyPrize.OnOK");
            return this;
        }

        // From the top page: Love in the Library, its prologue (item 1) or episode 1 (item 2), start, and the nickname asked at the first line, confirmed with its OK button.
        public App StartLoveInTheLibrary(int item = 2, string nickname = "Mia")
        {
            Do("tap UIManager/m_ScreenObj/TopScreen(Clone)/Content/DramaGroup(Clone)/Content/DramaGroupItem(Clone)");
            Do("tap UIManager/m_windowObj/ProductPageWindow(Clone)/m_Content/EpisodeItem(Clone)" + (item > 1 ? "[" + item + "]" : ""));
            Do("tap EpisodeDetailItem.OnBtnStartEpisode");
            Do("type GameUIManager/ModalWrap/ModalInput(Clone)/m_inputField " + nickname);
            Do("tap GameUIManager/ModalWrap/ModalInput(Clone)/m_okButton");
            return this;
        }

        // The user as the server keeps it (balances, saves, settings), read from its state file.
        public JToken User()
        {
            return JObject.Parse(File.ReadAllText(State))["Users"].First.First;
        }

        // The test's own data: the user changed in the server's state file while the server is down.
        public void ChangeUser(Action<JToken> change)
        {
            StopServer();
            var state = JObject.Parse(File.ReadAllText(State));
            change(state["Users"].First.First);
            File.WriteAllText(State, state.ToString());
            StartServer();
        }

        // What the app and the phone write to standard output and error meanwhile (opened URLs, web view pages, notifications, logs).
        public static string Output(Action action)
        {
            TextWriter @out = Console.Out, err = Console.Error;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            Console.SetError(Console.Out);
            try { action(); } finally { Console.SetOut(@out); Console.SetError(err); }
            return printed.ToString();
        }

        // Runs one player line and lets the app settle; returns what the player printed.
        public string Do(string line)
        {
            var result = (string)m_Phone.Call("Player.Program", "Run", line);
            m_Phone.Call("UnityEngine.Host", "RunUntilIdle", 120f);
            return result;
        }

        public string Screen()
        {
            return Do("screen");
        }

        // Calls a public static member of the running app (a test's own call, such as the store's test hook).
        public object Call(string type, string method, params object[] args)
        {
            return m_Phone.Call(type, method, args);
        }

        public void Dispose()
        {
            m_Phone?.Quit();
            StopServer();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }

        sealed class Phone : AssemblyLoadContext
        {
            static readonly string[] Own = { "UnityEngine", "Plugins", "QuavoTo", "Player" };

            protected override Assembly Load(AssemblyName name)
            {
                return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }

            public object Call(string type, string method, params object[] args)
            {
                var asm = LoadFromAssemblyName(new AssemblyName(type.StartsWith("Player") ? "Player" : type.StartsWith("UnityEngine") ? "UnityEngine" : "QuavoTo"));
                var t = asm.GetType(type, true);
                var m = t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).First(x => x.Name == method && x.GetParameters().Length == args.Length);
                try
                {
                    return m.Invoke(null, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }

            public void Quit()
            {
                Call("UnityEngine.Host", "Quit");
            }
        }
    }
}
