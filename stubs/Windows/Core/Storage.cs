// Stand-in for Windows.Storage (files, folders, settings, access list, pickers) over System.IO, under the storage root.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using P = System.IO.Path;

namespace Windows.Storage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }
    public enum NameCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists }
    public enum StorageDeleteOption { Default, PermanentDelete }
    [Flags] public enum StorageItemTypes : uint { None = 0, File = 1, Folder = 2 }

    public interface IStorageItem
    {
        string Name { get; }
        string Path { get; }
        bool IsOfType(StorageItemTypes type);
    }

    public interface IStorageFile : IStorageItem { }

    public sealed class StorageFile : IStorageFile
    {
        internal StorageFile(string path) { Path = path; }
        public string Path { get; private set; }
        public string Name => P.GetFileName(Path);
        public string DisplayName => P.GetFileNameWithoutExtension(Path);
        public string FileType => P.GetExtension(Path);
        public DateTimeOffset DateCreated => File.GetCreationTime(Path);
        public bool IsOfType(StorageItemTypes type) => type == StorageItemTypes.File;
        public StorageItemContentProperties Properties { get; } = new StorageItemContentProperties();

        public static Task<StorageFile> GetFileFromPathAsync(string path) => Task.Run(() =>
        {
            var p = Env.Map(path);
            return File.Exists(p) ? new StorageFile(p) : throw new FileNotFoundException("File not found", path);
        });

        public Task<BasicProperties> GetBasicPropertiesAsync() => Task.Run(() => new BasicProperties(Path));
        /// <summary>
        /// The option is ignored and the file is always deleted outright, while Windows with
        /// Default moves it to the Recycle Bin where there is one.
        /// </summary>
        public Task DeleteAsync(StorageDeleteOption option = StorageDeleteOption.Default) => Task.Run(() => File.Delete(Path));

        public Task MoveAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option) => Task.Run(() =>
        {
            var p = P.Combine(destinationFolder.Path, desiredNewName);
            if (option == NameCollisionOption.GenerateUniqueName) p = StorageFolder.Unique(p);
            File.Move(Path, p, option == NameCollisionOption.ReplaceExisting);
            Path = p;
        });

        // Images are their own thumbnail; other files have none (Size 0).
        public Task<StorageItemThumbnail> GetThumbnailAsync(ThumbnailMode mode, uint requestedSize, ThumbnailOptions options) => Task.Run(() =>
            new StorageItemThumbnail(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" }.Contains(FileType.ToLowerInvariant()) ? File.ReadAllBytes(Path) : Array.Empty<byte>()));
    }

    public sealed class StorageFolder : IStorageItem
    {
        internal StorageFolder(string path) { Path = path; }
        public string Path { get; }
        public string Name => P.GetFileName(Path);
        public string DisplayName => Name;
        public bool IsOfType(StorageItemTypes type) => type == StorageItemTypes.Folder;

        internal static string Unique(string p)
        {
            string d = P.GetDirectoryName(p), n = P.GetFileNameWithoutExtension(p), e = P.GetExtension(p);
            for (int i = 2; File.Exists(p) || Directory.Exists(p); i++) p = P.Combine(d, $"{n} ({i}){e}");
            return p;
        }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path) => Task.Run(() =>
        {
            var p = Env.Map(path);
            return Directory.Exists(p) ? new StorageFolder(p) : throw new FileNotFoundException("Folder not found", path);
        });

        public Task<BasicProperties> GetBasicPropertiesAsync() => Task.Run(() => new BasicProperties(Path));
        public Task DeleteAsync() => Task.Run(() => Directory.Delete(Path, true));

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options = CreationCollisionOption.FailIfExists) => Task.Run(() =>
        {
            var p = P.Combine(Path, desiredName);
            if (options == CreationCollisionOption.GenerateUniqueName) p = Unique(p);
            new FileStream(p, options switch
            {
                CreationCollisionOption.ReplaceExisting => FileMode.Create,
                CreationCollisionOption.OpenIfExists => FileMode.OpenOrCreate,
                _ => FileMode.CreateNew
            }, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete).Dispose();
            return new StorageFile(p);
        });

        public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options = CreationCollisionOption.FailIfExists) => Task.Run(() =>
        {
            var p = P.Combine(Path, desiredName);
            if (options == CreationCollisionOption.GenerateUniqueName) p = Unique(p);
            else if (Directory.Exists(p) && options == CreationCollisionOption.ReplaceExisting) Directory.Delete(p, true);
            else if (Directory.Exists(p) && options == CreationCollisionOption.FailIfExists) throw new IOException("Folder exists: " + p);
            Directory.CreateDirectory(p);
            return new StorageFolder(p);
        });

        public Task<StorageFile> GetFileAsync(string name) => StorageFile.GetFileFromPathAsync(P.Combine(Path, name));
        public Task<StorageFolder> GetFolderAsync(string name) => GetFolderFromPathAsync(P.Combine(Path, name));

        // Any query but the default one is deep (the folder and its subfolders), as for the phone's libraries.
        public Task<IReadOnlyList<StorageFile>> GetFilesAsync(CommonFileQuery query = CommonFileQuery.DefaultQuery) => Task.Run(() =>
            (IReadOnlyList<StorageFile>)Directory.GetFiles(Path, "*", query == CommonFileQuery.DefaultQuery ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories)
                .OrderBy(P.GetFileName, StringComparer.OrdinalIgnoreCase).Select(f => new StorageFile(f)).ToList());

        public Task<IReadOnlyList<StorageFolder>> GetFoldersAsync() => Task.Run(() =>
            (IReadOnlyList<StorageFolder>)Directory.GetDirectories(Path).Order(StringComparer.OrdinalIgnoreCase).Select(f => new StorageFolder(f)).ToList());

        public async Task<IReadOnlyList<IStorageItem>> GetItemsAsync() =>
            (await GetFoldersAsync()).Cast<IStorageItem>().Concat(await GetFilesAsync()).ToList();
    }

    public static class FileIO
    {
        public static Task<string> ReadTextAsync(IStorageFile file) => File.ReadAllTextAsync(file.Path);
        public static Task WriteTextAsync(IStorageFile file, string contents) => File.WriteAllTextAsync(file.Path, contents);
    }

    // The user libraries live under "Public" in the storage root, which is also the phone's C:\Data\Users\Public.
    public static class KnownFolders
    {
        static StorageFolder K(string p) => new StorageFolder(Env.Dir(Env.Root, "Public", p));
        public static StorageFolder PicturesLibrary => K("Pictures");
        public static StorageFolder MusicLibrary => K("Music");
        public static StorageFolder VideosLibrary => K("Videos");
        public static StorageFolder CameraRoll => K("Pictures/Camera Roll");
        public static StorageFolder SavedPictures => K("Pictures/Saved Pictures");
    }

    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();
        public StorageFolder LocalFolder { get; } = new StorageFolder(Env.Dir(Env.Root, "Local"));
        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    public sealed class ApplicationDataContainer
    {
        public ApplicationDataContainerSettings Values { get; } = new ApplicationDataContainerSettings();
    }

    // Values are kept in settings.json under the storage root, each with its type; a missing key reads null, and null removes it.
    public sealed class ApplicationDataContainerSettings : Dictionary<string, object>, IPropertySet
    {
        static readonly string F = P.Combine(Env.Root, "settings.json");

        internal ApplicationDataContainerSettings()
        {
            if (File.Exists(F))
                foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(F)))
                    base[kv.Key] = Convert.ChangeType(kv.Value[1], Enum.Parse<TypeCode>(kv.Value[0]), CultureInfo.InvariantCulture);
        }

        public new object this[string key]
        {
            get { lock (this) return TryGetValue(key, out var v) ? v : null; }
            set { lock (this) { if (value == null) base.Remove(key); else base[key] = value; Save(); } }
        }

        /// <summary>
        /// Only the indexer and Add write settings.json; Remove and Clear fall through to
        /// Dictionary and change only memory, while Windows persists every change to Values.
        /// </summary>
        public new void Add(string key, object value) { lock (this) { base.Add(key, value); Save(); } }

        void Save()
        {
            File.WriteAllText(F + ".tmp", JsonSerializer.Serialize(this.ToDictionary(kv => kv.Key,
                kv => new[] { Type.GetTypeCode(kv.Value.GetType()).ToString(), Convert.ToString(kv.Value, CultureInfo.InvariantCulture) })));
            File.Move(F + ".tmp", F, true);
        }
    }
}

namespace Windows.Storage.FileProperties
{
    public enum ThumbnailMode { DocumentsView = 3 }
    [Flags] public enum ThumbnailOptions : uint { None = 0, ResizeThumbnail = 2 }

    public sealed class BasicProperties
    {
        readonly string p;
        internal BasicProperties(string path) { p = path; Size = File.Exists(path) ? (ulong)new FileInfo(path).Length : 0; }
        public ulong Size { get; }

        // System.FreeSpace and System.Capacity (ulong) of the disk that holds the item.
        public Task<IDictionary<string, object>> RetrievePropertiesAsync(IEnumerable<string> propertiesToRetrieve) => Task.Run(() =>
        {
            var d = new DriveInfo(p);
            var r = new Dictionary<string, object>();
            foreach (var k in propertiesToRetrieve)
                if (k == "System.FreeSpace") r[k] = (ulong)d.AvailableFreeSpace;
                else if (k == "System.Capacity") r[k] = (ulong)d.TotalSize;
            return (IDictionary<string, object>)r;
        });
    }

    // Media files are not parsed: no album, zero duration (as the phone gives for untagged files).
    public sealed class MusicProperties
    {
        public string Album => "";
        public TimeSpan Duration => TimeSpan.Zero;
    }

    public sealed class VideoProperties
    {
        public TimeSpan Duration => TimeSpan.Zero;
    }

    public sealed class StorageItemContentProperties
    {
        public Task<MusicProperties> GetMusicPropertiesAsync() => Task.FromResult(new MusicProperties());
        public Task<VideoProperties> GetVideoPropertiesAsync() => Task.FromResult(new VideoProperties());
    }

    public sealed class StorageItemThumbnail : IInputStream, IHasStream
    {
        readonly MemoryStream s;
        internal StorageItemThumbnail(byte[] data) { s = new MemoryStream(data); Size = (ulong)data.Length; }
        public ulong Size { get; }
        Stream IHasStream.S => s;
        public Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options) =>
            NetStream.Read(s, buffer, count, options);
        public void Dispose() => s.Dispose();
    }
}

namespace Windows.Storage.Search
{
    public enum CommonFileQuery { DefaultQuery, OrderByName }
}

namespace Windows.Storage.AccessCache
{
    public static class StorageApplicationPermissions
    {
        /// <summary>
        /// This list has no cap on entries, while Windows limits FutureAccessList to
        /// MaximumItemsAllowed (1000) items.
        /// </summary>
        public static StorageItemAccessList FutureAccessList { get; } = new StorageItemAccessList();
    }

    // Tokens and paths are kept in futureaccess.json under the storage root.
    public sealed class StorageItemAccessList
    {
        static readonly string F = P.Combine(Env.Root, "futureaccess.json");
        readonly Dictionary<string, string> d = File.Exists(F) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(F)) : new Dictionary<string, string>();

        public string Add(IStorageItem file) { var t = Guid.NewGuid().ToString("N"); AddOrReplace(t, file); return t; }
        public void AddOrReplace(string token, IStorageItem file) { lock (d) { d[token] = file.Path; File.WriteAllText(F, JsonSerializer.Serialize(d)); } }
        public bool CheckAccess(IStorageItem file) { lock (d) return d.ContainsValue(file.Path); }

        public Task<StorageFolder> GetFolderAsync(string token)
        {
            lock (d) return d.TryGetValue(token, out var p) ? StorageFolder.GetFolderFromPathAsync(p) : Task.FromException<StorageFolder>(new ArgumentException("Unknown token " + token));
        }
    }
}

namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { ComputerFolder = 1, Desktop = 2, PicturesLibrary = 6 }

    // The picked files come from WINRT_PICKED_FILES (paths separated by ';'), kept when FileTypeFilter
    // allows them, and arrive later through ActivationSource.Activated as on the phone.
    public sealed class FileOpenPicker
    {
        /// <summary>
        /// Stored but not used here, because the picked files come from the environment, while
        /// Windows opens the picker at this location.
        /// </summary>
        public PickerLocationId SuggestedStartLocation { get; set; }
        public IList<string> FileTypeFilter { get; } = new List<string>();

        public void PickMultipleFilesAndContinue()
        {
            var files = ActivationSource.Items("WINRT_PICKED_FILES").OfType<StorageFile>()
                .Where(f => FileTypeFilter.Contains("*") || FileTypeFilter.Contains(f.FileType, StringComparer.OrdinalIgnoreCase)).ToList();
            Task.Run(() => ActivationSource.Raise(new FileOpenPickerContinuationEventArgs(files)));
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        static Task<Stream> Open(string path, FileMode mode, FileAccess access) =>
            Task.Run<Stream>(() => new FileStream(path, mode, access, FileShare.ReadWrite | FileShare.Delete));

        public static Task<Stream> OpenStreamForReadAsync(this IStorageFile windowsRuntimeFile) => Open(windowsRuntimeFile.Path, FileMode.Open, FileAccess.Read);
        public static Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile) => Open(windowsRuntimeFile.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        public static Task<Stream> OpenStreamForReadAsync(this StorageFolder rootDirectory, string relativePath) => Open(P.Combine(rootDirectory.Path, relativePath), FileMode.Open, FileAccess.Read);

        public static async Task<Stream> OpenStreamForWriteAsync(this StorageFolder rootDirectory, string relativePath, CreationCollisionOption creationCollisionOption) =>
            await (await rootDirectory.CreateFileAsync(relativePath, creationCollisionOption)).OpenStreamForWriteAsync();
    }
}
