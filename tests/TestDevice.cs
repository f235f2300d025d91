// The helpers that run one device of the program in the test process: a fresh load of the app's assemblies, and a
// device started by its generated Main on its own WINRT_* settings, driven on its UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Shared.BaseClass;
using Xunit;

namespace SharedTests
{
    /// <summary>Loads the app's assemblies anew, as a new process of the same device would. The stand-in reads its
    /// settings (its classes named are set up) while the process's environment has the given ones, under one lock for
    /// all loaders, as they run in parallel.</summary>
    internal class FreshProcess : AssemblyLoadContext
    {
        private static readonly object settingsLock = new object();
        private readonly string dir = Path.GetDirectoryName(typeof(AppSettings).Assembly.Location);

        public FreshProcess(IDictionary<string, string> settings = null, params string[] setUp) : base(true)
        {
            settings = settings ?? new Dictionary<string, string>();
            lock (settingsLock)
            {
                var saved = settings.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
                foreach (var s in settings) Environment.SetEnvironmentVariable(s.Key, s.Value);
                try
                {
                    var windows = LoadFromAssemblyPath(typeof(Windows.Networking.HostName).Assembly.Location);
                    foreach (var t in setUp.Prepend("Windows.Env"))
                        RuntimeHelpers.RunClassConstructor(windows.GetType(t, true).TypeHandle);
                    LoadFromAssemblyPath(typeof(ObtaTia.App).Assembly.Location);
                }
                finally
                {
                    foreach (var s in saved) Environment.SetEnvironmentVariable(s.Key, s.Value);
                }
            }
        }

        /// <summary>The type as this load has it.</summary>
        public Type Of(Type type) => LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName);

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(dir, name.Name + ".dll");
            return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    /// <summary>One device: the program loaded anew with its WINRT_* settings and its own storage root, started by its
    /// generated Main; a tap is the command the page binds, run on the device's UI thread.</summary>
    public class TestDevice : IDisposable
    {
        public readonly string Root;
        private FreshProcess context;

        protected TestDevice(string kind, string root = null)
        {
            Root = root ?? Path.Combine(Path.GetTempPath(), "obtatia-" + kind + "-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>Loads and starts the device; back when its hub shows.</summary>
        protected void Start(Dictionary<string, string> settings, params string[] setUp)
        {
            settings["WINRT_APPDATA"] = Root;
            context = new FreshProcess(settings, setUp.Prepend("Windows.Networking.Connectivity.NetworkInformation").Prepend("Windows.Networking.Net").ToArray());
            var app = context.Of(typeof(ObtaTia.App)).Assembly;
            new Thread(() => app.EntryPoint.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();
            Assert.True(Until(() => Frame?.Content?.GetType().Name == "MainPageHub"));
        }

        /// <summary>The stand-in server (stubs/Servers) as a child process on 127.0.0.1, its output read and dropped.</summary>
        public static Process StartServer(int port, params string[] more)
        {
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Servers.dll"), "--urls", "http://127.0.0.1:" + port }.Concat(more)) info.ArgumentList.Add(a);
            var server = Process.Start(info);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            return server;
        }

        public Type Type(string name) => context.Assemblies.Select(a => a.GetType(name)).First(t => t != null);
        public dynamic Frame => Type("ObtaTia.App").GetProperty("RootFrame").GetValue(null);
        public dynamic PageViewModel(string key) => Frame.Content.Resources[key];
        public dynamic New(string type) => Activator.CreateInstance(Type(type));

        /// <summary>An element as a tap hands it over: its DataContext is the item.</summary>
        public dynamic Element(object item) { var e = New("Windows.UI.Xaml.Controls.Grid"); e.DataContext = item; return e; }

        /// <summary>Runs the action on the device's UI thread and hands back its result or its exception.</summary>
        public T Ui<T>(Func<T> action)
        {
            T result = default(T);
            Exception error = null;
            Action run = () => { try { result = action(); } catch (Exception e) { error = e; } };
            object dispatcher = Frame.Dispatcher;
            var runAsync = dispatcher.GetType().GetMethod("RunAsync");
            var parameters = runAsync.GetParameters();
            var done = (Task)runAsync.Invoke(dispatcher, new[] { Enum.ToObject(parameters[0].ParameterType, 0), Delegate.CreateDelegate(parameters[1].ParameterType, run.Target, run.Method) });
            Assert.True(done.Wait(10000));
            if (error != null) throw new Exception("On the device's UI thread", error);
            return result;
        }

        public void Ui(Action action) => Ui(() => { action(); return 0; });

        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (Exception) { }
        }
    }
}
