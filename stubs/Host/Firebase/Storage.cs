// Stand-in for Google Cloud Storage for Firebase: objects kept as files in the state folder, with the seed folder
// (data/storage/<path>) read when the state has no copy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Mivitor.Xampfire.Injections.Firebase.Storage;

namespace Obvodor.Host.Firebase
{
    public class Storage : IStorage
    {
        internal const string NotFound = "Object does not exist at location.";

        readonly string filesDir, metaDir, seedDir;

        public string Bucket { get; set; } = "obvodor.appspot.com";

        /// <summary>
        /// Where download URLs point: null gives file:// URLs; an http base (the host's server) gives
        /// {base}/v0/b/{bucket}/o/{escaped path}?alt=media&amp;token={token}, as the service does.
        /// </summary>
        public string DownloadBaseUrl { get; set; }

        /// <summary>
        /// Where WriteToFile puts a file, as the app's local data folder.
        /// </summary>
        public string LocalDataDir { get; set; } = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        public Storage(string stateDir, string dataDir = null)
        {
            filesDir = Path.Combine(stateDir, "storage");
            metaDir = Path.Combine(stateDir, "storage-metadata");
            seedDir = dataDir == null ? null : Path.Combine(dataDir, "storage");
        }

        public IStorageReference GetRootReference() => new StorageRef(this, "");

        public IStorageReference GetReferenceFromPath(string path) => new StorageRef(this, path);

        /// <summary>
        /// Takes gs://bucket/path, the service's download URLs and this stand-in's own.
        /// </summary>
        public IStorageReference GetReferenceFromUrl(string url)
        {
            return new StorageRef(this, PathFromUrl(url) ?? throw new ArgumentException("The storage Uri could not be parsed."));
        }

        public IStorageMetadata NewMetadataInstance() => new StorageMetadata();

        public string PathFromUrl(string url)
        {
            var uri = new Uri(url);
            // The bucket in the URL is ignored here and in the download-URL branch below, so any
            // bucket's paths land in this one store, unlike Firebase, whose reference keeps the
            // URL's bucket.
            if (uri.Scheme == "gs")
                return uri.AbsolutePath.Trim('/');
            if (uri.IsFile)
            {
                var file = Path.GetFullPath(uri.LocalPath);
                foreach (var dir in new[] { filesDir, seedDir })
                    if (dir != null && file.StartsWith(Path.GetFullPath(dir) + Path.DirectorySeparatorChar))
                        return Path.GetRelativePath(dir, file).Replace('\\', '/');
                return null;
            }
            var at = uri.AbsolutePath.IndexOf("/o/");
            return at < 0 ? null : Uri.UnescapeDataString(uri.AbsolutePath.Substring(at + 3));
        }

        /// <summary>
        /// The file holding an object (the state's copy, else the seed's), or null; the host's server reads it.
        /// </summary>
        public string LocalFile(string path)
        {
            var file = Path.Combine(filesDir, path);
            if (File.Exists(file))
                return file;
            file = seedDir == null ? null : Path.Combine(seedDir, path);
            return File.Exists(file) ? file : null;
        }

        internal StorageMetadata ReadMetadata(string path)
        {
            var file = LocalFile(path);
            if (file == null)
                return null;
            var meta = StandIn.Load<StorageMetadata>(Path.Combine(metaDir, path + ".json"));
            if (meta.Name == null)
            {
                var info = new FileInfo(file);
                meta.Fill(Bucket, path, File.ReadAllBytes(file), info.CreationTime);
                meta.UpdatedAtValue = info.LastWriteTime;
            }
            return meta;
        }

        internal void WriteMetadata(StorageMetadata meta) => StandIn.Save(Path.Combine(metaDir, meta.Path + ".json"), meta);

        internal void WriteObject(string path, byte[] data, StorageMetadata meta)
        {
            var file = Path.Combine(filesDir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
            WriteMetadata(meta);
        }

        internal void DeleteObject(string path)
        {
            if (!File.Exists(Path.Combine(filesDir, path)))
                throw new IOException(LocalFile(path) == null ? NotFound : "User does not have permission to access this object.");
            File.Delete(Path.Combine(filesDir, path));
            File.Delete(Path.Combine(metaDir, path + ".json"));
        }
    }

    public class StorageRef : IStorageReference
    {
        readonly Storage storage;
        readonly string path;

        internal StorageRef(Storage storage, string path)
        {
            this.storage = storage;
            this.path = string.Join("/", path.Split('/', StringSplitOptions.RemoveEmptyEntries));
        }

        public string GetBucket() => storage.Bucket;

        public string GetFullPath() => path;

        public IStorageReference GetRoot() => new StorageRef(storage, "");

        /// <summary>
        /// Null at the root.
        /// </summary>
        public IStorageReference GetParent() => path == "" ? null : new StorageRef(storage, path.Substring(0, Math.Max(path.LastIndexOf('/'), 0)));

        public IStorageReference GetChild(string childPath) => new StorageRef(storage, path + "/" + childPath);

        public BaseStorageUploadTask PutFile(string url, IStorageMetadata metadata = null)
        {
            var file = Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : url;
            return PutData(File.ReadAllBytes(file), metadata);
        }

        public BaseStorageUploadTask PutData(byte[] data, IStorageMetadata metadata = null)
        {
            return new UploadTask(data.Length, () =>
            {
                var old = storage.ReadMetadata(path);
                var meta = new StorageMetadata();
                meta.Fill(storage.Bucket, path, data, old?.CreatedAt ?? DateTime.Now);
                meta.SetFrom(metadata);
                storage.WriteObject(path, data, meta);
                return meta;
            });
        }

        public BaseStorageDownloadTask WriteToPath(string localPath)
        {
            var target = Uri.TryCreate(localPath, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : localPath;
            var file = storage.LocalFile(path);
            return new DownloadTask(file == null ? 0 : new FileInfo(file).Length, () =>
            {
                if (file == null)
                    throw new IOException(Storage.NotFound);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                File.Copy(file, target, true);
                return localPath;
            });
        }

        public BaseStorageDownloadTask WriteToFile(string filename) => WriteToPath(Path.Combine(storage.LocalDataDir, filename));

        public Task DeleteAsync()
        {
            try
            {
                storage.DeleteObject(path);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public Task<string> GetDownloadUrlAsync()
        {
            var meta = storage.ReadMetadata(path);
            if (meta == null)
                return Task.FromException<string>(new IOException(Storage.NotFound));
            if (storage.DownloadBaseUrl == null)
                return Task.FromResult(new Uri(Path.GetFullPath(storage.LocalFile(path))).AbsoluteUri);
            return Task.FromResult($"{storage.DownloadBaseUrl.TrimEnd('/')}/v0/b/{storage.Bucket}/o/{Uri.EscapeDataString(path)}?alt=media&token={meta.DownloadToken}");
        }

        public Task<IStorageMetadata> GetMetadataAsync()
        {
            var meta = storage.ReadMetadata(path);
            return meta == null ? Task.FromException<IStorageMetadata>(new IOException(Storage.NotFound)) : Task.FromResult<IStorageMetadata>(meta);
        }

        public Task<IStorageMetadata> UpdateMetadataAsync(IStorageMetadata metadata)
        {
            var meta = storage.ReadMetadata(path);
            if (meta == null)
                return Task.FromException<IStorageMetadata>(new IOException(Storage.NotFound));
            meta.SetFrom(metadata);
            meta.MetaGenerationValue++;
            meta.UpdatedAtValue = DateTime.Now;
            storage.WriteMetadata(meta);
            return Task.FromResult<IStorageMetadata>(meta);
        }
    }

    public class StorageMetadata : IStorageMetadata
    {
        public string Bucket { get; set; }
        public string Generation { get; set; }
        public long MetaGenerationValue { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAtValue { get; set; }
        public string MD5Hash { get; set; }
        public string DownloadToken { get; set; }

        public string MetaGeneration => MetaGenerationValue.ToString();
        public DateTime UpdatedAt => UpdatedAtValue;

        public string CacheControl { get; set; }
        public string ContentDisposition { get; set; }
        public string ContentEncoding { get; set; }
        public string ContentLanguage { get; set; }
        public string ContentType { get; set; }
        public Dictionary<string, string> CustomMetadata { get; set; } = new Dictionary<string, string>();

        internal void Fill(string bucket, string path, byte[] data, DateTime createdAt)
        {
            Bucket = bucket;
            Path = path;
            Name = path.Substring(path.LastIndexOf('/') + 1);
            Size = data.Length;
            Generation = DateTime.UtcNow.Ticks.ToString();
            MetaGenerationValue = 1;
            CreatedAt = createdAt;
            UpdatedAtValue = DateTime.Now;
            MD5Hash = Convert.ToBase64String(MD5.HashData(data));
            DownloadToken = Guid.NewGuid().ToString();
            ContentType = "application/octet-stream";
        }

        /// <summary>
        /// The settable fields given; custom keys are added to those kept.
        /// </summary>
        internal void SetFrom(IStorageMetadata metadata)
        {
            if (metadata == null)
                return;
            CacheControl = metadata.CacheControl ?? CacheControl;
            ContentDisposition = metadata.ContentDisposition ?? ContentDisposition;
            ContentEncoding = metadata.ContentEncoding ?? ContentEncoding;
            ContentLanguage = metadata.ContentLanguage ?? ContentLanguage;
            ContentType = metadata.ContentType ?? ContentType;
            foreach (var pair in metadata.CustomMetadata ?? new Dictionary<string, string>())
                CustomMetadata[pair.Key] = pair.Value;
        }
    }

    class TransferProgress : BaseStorageProgressEventArgs
    {
        public long Done, Total;
        public override bool Indeterminate => false;
        public override double FractionCompleted => Total == 0 ? 1 : (double)Done / Total;
        public override int EstimatedTimeRemaining => -1;
        public override string FileOperationKind => null;
        public override int FileCompletedCount => -1;
        public override int FileTotalCount => -1;
        public override int Throughput => -1;
        public override long TotalUnitCount => Total;
    }

    class UploadTask : BaseStorageUploadTask
    {
        volatile bool paused, cancelled;
        public override event EventHandler<BaseStorageProgressEventArgs> OnProgress, OnPause, OnResume;
        public override void Pause() => paused = true;
        public override void Cancel() => cancelled = true;
        public override void Resume() => paused = false;

        public UploadTask(long total, Func<IStorageMetadata> complete)
        {
            Transfer.Run(this, total, () => paused, () => cancelled, (kind, p) => (kind == 0 ? OnProgress : kind == 1 ? OnPause : OnResume)?.Invoke(this, p), complete);
        }
    }

    class DownloadTask : BaseStorageDownloadTask
    {
        volatile bool paused, cancelled;
        public override event EventHandler<BaseStorageProgressEventArgs> OnProgress, OnPause, OnResume;
        public override void Pause() => paused = true;
        public override void Cancel() => cancelled = true;
        public override void Resume() => paused = false;

        public DownloadTask(long total, Func<string> complete)
        {
            Transfer.Run(this, total, () => paused, () => cancelled, (kind, p) => (kind == 0 ? OnProgress : kind == 1 ? OnPause : OnResume)?.Invoke(this, p), complete);
        }
    }

    static class Transfer
    {
        const int Step = 64 * 1024;

        /// <summary>
        /// Moves total bytes in steps on a worker thread, raising progress (0), pause (1) and resume (2) on the app's
        /// thread; pause, resume and cancel act between steps. Then complete does the work and gives the result.
        /// </summary>
        public static void Run<TResult>(TaskCompletionSource<TResult> task, long total, Func<bool> paused, Func<bool> cancelled, Action<int, BaseStorageProgressEventArgs> raise, Func<TResult> complete)
        {
            void Raise(int kind, long done) => StandIn.Dispatch(() => raise(kind, new TransferProgress { Done = done, Total = total }));
            Task.Run(() =>
            {
                try
                {
                    long done = 0;
                    while (done < total)
                    {
                        if (paused())
                        {
                            Raise(1, done);
                            while (paused() && !cancelled())
                                Thread.Sleep(10);
                            Raise(2, done);
                        }
                        if (cancelled())
                            throw new OperationCanceledException("The operation was cancelled.");
                        // Progress advances in fixed 64 KiB steps with no network in between, so a
                        // transfer ends as fast as the loop runs, whereas the real service reports
                        // bytes as they are actually sent.
                        done = Math.Min(done + Step, total);
                        Raise(0, done);
                    }
                    var result = complete();
                    StandIn.Dispatch(() => task.TrySetResult(result));
                }
                catch (Exception e)
                {
                    StandIn.Dispatch(() => task.TrySetException(e));
                }
            });
        }
    }
}
