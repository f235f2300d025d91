// Stand-in for Windows.ApplicationModel: package, suspension, activation (launch, share target, picker continuation), store, e-mail, resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.DataTransfer.ShareTarget;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major, Minor, Build, Revision;
    }

    // The name and version of the entry assembly.
    public sealed class PackageId
    {
        public string Name => Assembly.GetEntryAssembly()?.GetName().Name ?? "App";
        public PackageVersion Version
        {
            get
            {
                var v = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);
                return new PackageVersion { Major = (ushort)v.Major, Minor = (ushort)v.Minor, Build = (ushort)Math.Max(v.Build, 0), Revision = (ushort)Math.Max(v.Revision, 0) };
            }
        }
    }

    public sealed class Package
    {
        public static Package Current { get; } = new Package();
        public PackageId Id { get; } = new PackageId();
    }

    public sealed class SuspendingDeferral
    {
        /// <summary>
        /// Does nothing here; in Windows, completing the deferral tells the system that the app's
        /// suspension work is finished.
        /// </summary>
        public void Complete() { }
    }

    public sealed class SuspendingOperation
    {
        public SuspendingDeferral GetDeferral() => new SuspendingDeferral();
    }

    public sealed class SuspendingEventArgs
    {
        public SuspendingOperation SuspendingOperation { get; } = new SuspendingOperation();
    }
}

namespace Windows.ApplicationModel.Activation
{
    public enum ActivationKind { Launch = 0, ShareTarget = 2, PickFileContinuation = 1002 }
    public enum ApplicationExecutionState { NotRunning, Running, Suspended, Terminated, ClosedByUser }

    public interface IActivatedEventArgs
    {
        ActivationKind Kind { get; }
        ApplicationExecutionState PreviousExecutionState { get; }
    }

    public sealed class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        public ActivationKind Kind => ActivationKind.Launch;
        /// <summary>
        /// Always NotRunning here, and Arguments is always empty, whereas Windows reports the app's
        /// real previous state and launch arguments.
        /// </summary>
        public ApplicationExecutionState PreviousExecutionState => ApplicationExecutionState.NotRunning;
        public string Arguments => "";
    }

    public sealed class ShareTargetActivatedEventArgs : IActivatedEventArgs
    {
        internal ShareTargetActivatedEventArgs(ShareOperation op) { ShareOperation = op; }
        public ActivationKind Kind => ActivationKind.ShareTarget;
        /// <summary>
        /// Fixed at NotRunning here, unlike Windows, which reports the state the app was in before
        /// the share activation.
        /// </summary>
        public ApplicationExecutionState PreviousExecutionState => ApplicationExecutionState.NotRunning;
        public ShareOperation ShareOperation { get; }
    }

    public sealed class FileOpenPickerContinuationEventArgs : IActivatedEventArgs
    {
        internal FileOpenPickerContinuationEventArgs(IReadOnlyList<StorageFile> files) { Files = files; }
        public ActivationKind Kind => ActivationKind.PickFileContinuation;
        /// <summary>
        /// Fixed at Suspended here; Windows reports the app's actual state before the picker
        /// continuation.
        /// </summary>
        public ApplicationExecutionState PreviousExecutionState => ApplicationExecutionState.Suspended;
        public IReadOnlyList<StorageFile> Files { get; }
    }

    // The hook between this stand-in and the UI stand-in's Application: StartArgs() is how the app is started
    // (a share target when WINRT_SHARED_FILES names files, a launch otherwise), and Activated brings later
    // activations (file picker continuations, raised on a pool thread).
    public static class ActivationSource
    {
        public static event Action<IActivatedEventArgs> Activated;

        public static IActivatedEventArgs StartArgs()
        {
            var items = Items("WINRT_SHARED_FILES");
            return items.Count == 0 ? new LaunchActivatedEventArgs() : new ShareTargetActivatedEventArgs(new ShareOperation(items));
        }

        internal static void Raise(IActivatedEventArgs args) => Activated?.Invoke(args);

        internal static List<IStorageItem> Items(string setting) => Env.List(setting, ';').Select(Env.Map)
            .Where(p => File.Exists(p) || Directory.Exists(p))
            .Select(p => Directory.Exists(p) ? (IStorageItem)new StorageFolder(p) : new StorageFile(p)).ToList();
    }
}

namespace Windows.ApplicationModel.DataTransfer
{
    public sealed class DataPackageView
    {
        readonly IReadOnlyList<IStorageItem> items;
        internal DataPackageView(IReadOnlyList<IStorageItem> items) { this.items = items; }
        public Task<IReadOnlyList<IStorageItem>> GetStorageItemsAsync() => Task.FromResult(items);
    }
}

namespace Windows.ApplicationModel.DataTransfer.ShareTarget
{
    public sealed class ShareOperation
    {
        internal ShareOperation(IReadOnlyList<IStorageItem> items) { Data = new DataPackageView(items); }
        public DataPackageView Data { get; }
    }
}

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        /// <summary>
        /// A fixed value here, not the app's Store identifier as Windows gives it.
        /// </summary>
        public static Guid AppId => Guid.Empty;
    }
}

namespace Windows.ApplicationModel.Email
{
    public sealed class EmailRecipient
    {
        public EmailRecipient(string address) { Address = address; }
        public string Address { get; set; }
    }

    public sealed class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public IList<EmailRecipient> To { get; } = new List<EmailRecipient>();
        public IList<EmailRecipient> Bcc { get; } = new List<EmailRecipient>();
    }

    public static class EmailManager
    {
        /// <summary>
        /// Only logs the recipients and subject and completes at once; Windows opens a compose
        /// window for the user.
        /// </summary>
        public static Task ShowComposeNewEmailAsync(EmailMessage message)
        {
            Env.Log($"E-mail to {string.Join(", ", message.To.Select(r => r.Address))}: {message.Subject}");
            return Task.CompletedTask;
        }
    }
}

namespace Windows.ApplicationModel.Resources
{
    // Reads Strings/<language>/<name>.resw or Strings/<name>.resw (or any Strings/**/<name>.resw) next to the
    // entry assembly: <data name="Key"><value>Text</value></data>. Missing keys give "".
    public sealed class ResourceLoader
    {
        readonly Dictionary<string, string> d = new Dictionary<string, string>();

        public ResourceLoader() : this("Resources") { }

        public ResourceLoader(string name)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Strings");
            var f = new[] { Path.Combine(dir, Env.Lang, name + ".resw"), Path.Combine(dir, name + ".resw") }.FirstOrDefault(File.Exists)
                ?? (Directory.Exists(dir) ? Directory.EnumerateFiles(dir, name + ".resw", SearchOption.AllDirectories).FirstOrDefault() : null);
            if (f != null)
                foreach (var e in XDocument.Load(f).Root.Elements("data"))
                    d[(string)e.Attribute("name")] = (string)e.Element("value") ?? "";
        }

        public string GetString(string resource) => d.TryGetValue(resource.Replace('/', '.'), out var v) ? v : "";
        public string GetStringForUri(Uri uri) => GetString(uri.AbsolutePath.Split('/').Last());
    }
}

namespace Windows.ApplicationModel.Core
{
    internal static class Imported { }
}

namespace Windows.ApplicationModel.Chat
{
    internal static class Imported { }
}
