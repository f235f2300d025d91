// The program (006) as it starts: through App as the stand-in host starts it, and as a child process
// (one device) with its own settings, read through its log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ObtaTia.UIControls;
using ObtaTia.ViewModel;
using Shared.BaseClass;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace ObtaTia.StartTests
{
    /// <summary>The program as a child process on its own address and storage root; its log read line by line.</summary>
    internal sealed class Device : IDisposable
    {
        private static int lastAddress = 20;
        private readonly Process process;
        private readonly string ownRoot;
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public readonly List<string> Log = new List<string>();

        public Device(string ssid, string ip = null, string position = "", string appData = null)
        {
            // DOTNET_HOST_PATH names the host that runs the tests; when it is unset, "dotnet" is
            // found on PATH.
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ObtaTia.dll"));
            // A temporary root is made only when no appData is given, and Dispose deletes only
            // that one, so a root passed in (the test process's own at 496) is kept.
            ownRoot = appData == null ? Path.Combine(Path.GetTempPath(), "obtatia-device-" + Guid.NewGuid().ToString("N")) : null;
            info.Environment["WINRT_APPDATA"] = appData ?? ownRoot;
            info.Environment["WINRT_IP"] = ip ?? "127.0.0." + Interlocked.Increment(ref lastAddress);
            info.Environment["WINRT_SSID"] = ssid;
            info.Environment["WINRT_POSITION"] = position;
            info.Environment["WINRT_SHARED_FILES"] = "";
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            // Standard error is read and thrown away, because a redirected stream that nobody
            // reads can fill its pipe and stall the child.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>True once the log has the text the given number of times, false after the timeout.</summary>
        public bool WaitFor(string text, int times = 1, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            string line;
            // Matches are counted over the whole Log, earlier waits included: after WaitFor("x")
            // succeeds, WaitFor("x", 2) needs only one more matching line.
            while (Log.Count(l => l.Contains(text)) < times)
            {
                // Past the deadline the timeout is clamped to 0, and TryTake then returns only a
                // line already queued, so waiting stops once the queue is empty.
                if (!lines.TryTake(out line, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds))) return false;
                Log.Add(line);
            }
            return true;
        }

        public void Dispose()
        {
            // Kill(true) also ends the child's own child processes; an already exited process
            // throws InvalidOperationException, which is ignored.
            try { process.Kill(true); } catch (InvalidOperationException) { }
            process.WaitForExit(5000);
            process.Dispose();
            if (ownRoot != null) try { Directory.Delete(ownRoot, true); } catch (IOException) { }
        }
    }

    /// <summary>The App started in this process as the stand-in host starts it (the generated Main), once.</summary>
    internal static class HostedApp
    {
        /// <summary>
        /// Lazy runs this at most once; the app starts on a background thread that becomes its UI
        /// thread, and the loop waits up to 300 × 100 ms = 30 s for the hub to be shown.
        /// </summary>
        private static readonly Lazy<MainPageHub> hub = new Lazy<MainPageHub>(() =>
        {
            new Thread(() => Application.Start(p => new App())) { IsBackground = true }.Start();
            for (var i = 0; i < 300 && !(App.RootFrame?.Content is MainPageHub); i++) Thread.Sleep(100);
            // If the hub never appears, this line throws, and Lazy keeps that exception for every
            // later read of Hub.
            return (MainPageHub)App.RootFrame.Content;
        });

        public static MainPageHub Hub => hub.Value;

        /// <summary>
        /// Tests use this to read and change UI objects on the app's dispatcher thread rather than
        /// on the test thread.
        /// </summary>
        public static Task OnUiThread(Action action) => App.RootFrame.Dispatcher.RunAsync(0, () => action());
    }

    // The App's analytics bootstrapper replaces the reporting engine's facade target: not beside other tests.
    [CollectionDefinition("HostedApp", DisableParallelization = true)]
    public class HostedAppCollection { }

    [Collection("HostedApp")]
    public class ConsentTests
    {
        [Fact]
        public async Task FirstStartShowsThePanelAgreeingStoresItAndASecondStartGoesStraightOn()
        {
            var hub = HostedApp.Hub;
            Assert.Same(App.RootFrame, Window.Current.Content);
            PrivacyPolicyPanel panel = null;
            var hubViewModel = (MainPageViewModel)hub.Resources["MainPageViewModel"];
            // The hub's content must be a Panel holding exactly one PrivacyPolicyPanel; Single
            // throws otherwise.
            await HostedApp.OnUiThread(() => panel = ((Panel)hub.Content).Children.OfType<PrivacyPolicyPanel>().Single());
            Assert.Equal(Visibility.Visible, panel.Visibility);
            Assert.Equal(Visibility.Collapsed, hubViewModel.CommandBarVisibility);
            // This test needs storage in which consent has not yet been given.
            Assert.False(AppSettings.AgreedToPolicy);

            // The user taps Agree.
            var agree = typeof(PrivacyPolicyPanel).GetMethod("Agree_Click", BindingFlags.Instance | BindingFlags.NonPublic);
            // The private click handler is invoked through reflection with a null sender, as a tap
            // on Agree would run it.
            await HostedApp.OnUiThread(() => agree.Invoke(panel, new object[] { null, new RoutedEventArgs() }));
            Assert.True(AppSettings.AgreedToPolicy);
            Assert.True(App.AppViewModel.HadAgreedToPolicy);
            Assert.Equal(Visibility.Collapsed, panel.Visibility);
            Assert.Equal(Visibility.Visible, hubViewModel.CommandBarVisibility);

            // A second start of this device (its storage root) captures the location at once; a device without consent does not.
            using (var second = new Device("TestWiFi", position: "48.85,2.35", appData: Environment.GetEnvironmentVariable("WINRT_APPDATA")))
            using (var fresh = new Device("TestWiFi", position: "48.85,2.35"))
            {
                Assert.True(second.WaitFor("First page: MainPageHub"), string.Join("\n", second.Log));
                Assert.True(second.WaitFor("Geolocator.LocationStatus is Ready"), string.Join("\n", second.Log));
                Assert.True(fresh.WaitFor("First page: MainPageHub"), string.Join("\n", fresh.Log));
                // False here means that no line containing "Geolocator" appeared within 2 s.
                Assert.False(fresh.WaitFor("Geolocator", seconds: 2), string.Join("\n", fresh.Log));
            }
        }

        [Fact]
        public void NothingTransferredShowsAsZeroKB()
        {
            Assert.IsType<MainPageHub>(HostedApp.Hub);
            Assert.Equal("0KB", App.AppViewModel.TotalVideoSize);
        }
    }

    [Collection("HostedApp")]
    public class NetworkTipTests
    {
        [Fact]
        public void TheSendPageTipFollowsTheNetworkName()
        {
            Assert.IsType<MainPageHub>(HostedApp.Hub);
            var model = App.AppViewModel;
            var name = model.NetworkInterfaceNameString;
            // The expected entry is the property name joined to the connected-state tip text.
            var shown = "SendtoPagenetworkTipString=" + LocalizedStrings.GetString("SendToPage_WIFIState_Connected_Tips");
            var changed = new ConcurrentQueue<string>();
            System.ComponentModel.PropertyChangedEventHandler record = (s, e) => changed.Enqueue(e.PropertyName + "=" + model.SendtoPagenetworkTipString);
            // Set before subscribing, so the switch to "TipWiFi" below is a change away from the
            // closed state, and only its notifications are recorded.
            model.NetworkInterfaceNameString = LocalizedStrings.GetString("Tabpage_Device_WIFIState_Close");
            model.PropertyChanged += record;
            model.NetworkInterfaceNameString = "TipWiFi";
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!changed.Contains(shown) && DateTime.UtcNow < end) Thread.Sleep(50);
            model.PropertyChanged -= record;
            // The original name is put back for the other tests that share the hosted app.
            model.NetworkInterfaceNameString = name;
            Assert.Contains(shown, changed);
        }
    }

    /// <summary>
    /// Not in the HostedApp collection: each case starts its own child process, on an address from
    /// Device's counter.
    /// </summary>
    public class NetworkCheckTests
    {
        /// <summary>Connected with the Wi-Fi profile; Connecting while the profile has no IPv4 address; Disable without a profile.</summary>
        [Theory]
        [InlineData("TestWiFi", null, "Network: Connected (TestWiFi)", "Stop networking check")]
        [InlineData("TestWiFi", "::1", "Network: Connecting", "Networking looping check")]
        [InlineData("", null, "Network: Disable", "Networking looping check")]
        public void TheStartedProgramLogsItsFirstPageAndTheNetworkState(string ssid, string ip, string state, string checkGoesOn)
        {
            using (var device = new Device(ssid, ip))
            {
                Assert.True(device.WaitFor("First page: MainPageHub"), string.Join("\n", device.Log));
                // With a connection one "Stop networking check" line is enough; in the other cases
                // the looping line must appear twice, so the check is shown to repeat.
                Assert.True(device.WaitFor(checkGoesOn, checkGoesOn == "Stop networking check" ? 1 : 2), string.Join("\n", device.Log));
                // The newest Network line is split at " I/App: " and the message after it is
                // matched by prefix, so "Network: Connected (TestWiFi)" passes for the first case.
                Assert.StartsWith(state, device.Log.Last(l => l.Contains("Network: ")).Split(" I/App: ")[1]);
            }
        }
    }
}
