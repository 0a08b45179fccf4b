/*
 * Puts Firebase Storage's Android StorageReference behind the shared IStorageReference interface.
 * One-shot calls such as download URL and metadata are awaited through TaskListener. Uploads and
 * downloads are wrapped in task classes whose constructors attach small Java listener objects that
 * forward native callbacks into C# events and into the base task's SetResult or SetException.
 * Native progress snapshots are adapted into BaseStorageProgressEventArgs. In each transfer task
 * an isPaused flag, shared by the paused and progress listeners, makes the first progress report
 * after a pause raise OnResume before OnProgress.
 */
using Firebase.Storage;
using Mivitor.Xampfire.Injections.Firebase.Storage;
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;
using Mivitor.Xampfire.Android.Utils;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Storage
{
    /// <summary>
    /// Adapts the native paused callback to a C# Action, casting the snapshot to the type the
    /// caller expects.
    /// </summary>
    internal class PausedListener<T> : Java.Lang.Object, IOnPausedListener where T : class, global::Android.Runtime.IJavaObject
    {
        private Action<T> Callback;

        public PausedListener(Action<T> action)
        {
            Callback = action;
        }

        public void OnPaused(Java.Lang.Object snapshot)
        {
            // The callback receives a plain Java.Lang.Object, so JavaCast is needed to reach the
            // snapshot's members; null is passed through unchanged because it cannot be cast.
            Callback?.Invoke(snapshot == null ? null : snapshot.JavaCast<T>());
        }
    }

    /// <summary>
    /// Hands the native failure exception to the callback as it is; the transfer tasks decide how
    /// to convert it.
    /// </summary>
    internal class FailureListener : Java.Lang.Object, global::Android.Gms.Tasks.IOnFailureListener
    {
        private Action<Java.Lang.Exception> Callback;

        public FailureListener(Action<Java.Lang.Exception> action)
        {
            Callback = action;
        }

        public void OnFailure(Java.Lang.Exception exception)
        {
            Callback?.Invoke(exception);
        }
    }

    /// <summary>
    /// Same pattern as PausedListener, but for the success callback, with the result cast to T.
    /// </summary>
    internal class SuccessListener<T> : Java.Lang.Object, global::Android.Gms.Tasks.IOnSuccessListener where T : class, global::Android.Runtime.IJavaObject
    {
        private Action<T> Callback;

        public SuccessListener(Action<T> action)
        {
            Callback = action;
        }

        public void OnSuccess(Java.Lang.Object snapshot)
        {
            Callback?.Invoke(snapshot == null ? null : snapshot.JavaCast<T>());
        }
    }

    /// <summary>
    /// Receives upload progress reports through the snapshot method and casts each one to
    /// UploadTask.TaskSnapshot before invoking the callback.
    /// </summary>
    internal class UploadProgressListener : Java.Lang.Object, IOnProgressListener
    {
        private Action<UploadTask.TaskSnapshot> Callback;

        public UploadProgressListener(Action<UploadTask.TaskSnapshot> action)
        {
            Callback = action;
        }

        public void snapshot(Java.Lang.Object snapshot)
        {
            Callback?.Invoke(snapshot == null ? null : snapshot.JavaCast<UploadTask.TaskSnapshot>());
        }
    }

    /// <summary>
    /// Download counterpart of UploadProgressListener, casting to FileDownloadTask.TaskSnapshot
    /// instead.
    /// </summary>
    internal class DownloadProgressListener : Java.Lang.Object, IOnProgressListener
    {
        private Action<FileDownloadTask.TaskSnapshot> Callback;

        public DownloadProgressListener(Action<FileDownloadTask.TaskSnapshot> action)
        {
            Callback = action;
        }

        public void snapshot(Java.Lang.Object snapshot)
        {
            Callback?.Invoke(snapshot == null ? null : snapshot.JavaCast<FileDownloadTask.TaskSnapshot>());
        }
    }

    /// <summary>
    /// Each navigation method (child, parent, root) wraps the resulting native reference in a new
    /// instance; nothing is cached or shared between wrappers.
    /// </summary>
    public class StorageReferenceImpl : IStorageReference
    {
        global::Firebase.Storage.StorageReference handle;

        public StorageReferenceImpl(global::Firebase.Storage.StorageReference reference)
        {
            handle = reference;
        }

        public System.Threading.Tasks.Task DeleteAsync()
        {
            return handle.DeleteAsync();
        }

        public string GetBucket()
        {
            return handle.Bucket;
        }

        public IStorageReference GetChild(string path)
        {
            return new StorageReferenceImpl(handle.Child(path));
        }

        public async Task<string> GetDownloadUrlAsync()
        {
            // TaskListener casts the native result to an Android Uri, and a null result becomes a
            // null string; when awaited, a failed native task throws its exception and a cancelled
            // one throws TaskCanceledException.
            var result = await new TaskListener<global::Android.Net.Uri>(handle.GetDownloadUrl()).ListenAsync();
            return result?.ToString();
        }

        public string GetFullPath()
        {
            return handle.Path;
        }

        public async Task<IStorageMetadata> GetMetadataAsync()
        {
            var result = await new TaskListener<global::Firebase.Storage.StorageMetadata>(handle.GetMetadata()).ListenAsync();
            // The native metadata is wrapped as returned, so later edits through the wrapper
            // rebuild its own copy.
            return new StorageMetadataImpl(result);
        }

        public IStorageReference GetParent()
        {
            return new StorageReferenceImpl(handle.Parent);
        }

        public IStorageReference GetRoot()
        {
            return new StorageReferenceImpl(handle.Root);
        }

        public BaseStorageUploadTask PutData(byte[] data, IStorageMetadata metadata = null)
        {
            // Metadata is attached only when it is this platform's StorageMetadataImpl; null or
            // any other IStorageMetadata implementation uploads the bytes without metadata.
            return metadata is StorageMetadataImpl impl ?
                new FirebaseStorageUploadTask(handle.PutBytes(data, impl.Reference)) :
                new FirebaseStorageUploadTask(handle.PutBytes(data));
        }

        public BaseStorageUploadTask PutFile(string url, IStorageMetadata metadata)
        {
            // The url argument is treated as a local file-system path and turned into a file Uri
            // through Java.IO.File before uploading.
            var file = global::Android.Net.Uri.FromFile(new Java.IO.File(url));

            return metadata is StorageMetadataImpl impl ?
                new FirebaseStorageUploadTask(handle.PutFile(file, impl.Reference)) :
                new FirebaseStorageUploadTask(handle.PutFile(file));
        }

        public async Task<IStorageMetadata> UpdateMetadataAsync(IStorageMetadata metadata)
        {
            // When the metadata is not a StorageMetadataImpl, Firebase is never called and the
            // method returns null.
            if (metadata is StorageMetadataImpl impl)
            {
                var result = await new TaskListener<global::Firebase.Storage.StorageMetadata>(handle.UpdateMetadata(impl.Reference))
                    .ListenAsync();

                return new StorageMetadataImpl(result);
            }

            return null;
        }

        public BaseStorageDownloadTask WriteToPath(string path)
        {
            // The path string is parsed as a Uri for the native download, and the same string is
            // given to the task to be its result on success.
            return new FirebaseStorageDownloadTask(handle.GetFile(global::Android.Net.Uri.Parse(path)), path);
        }

        public BaseStorageDownloadTask WriteToFile(string filename)
        {
            // The file name is placed under the LocalApplicationData folder; for example,
            // "photo.jpg" becomes that folder combined with "photo.jpg".
            var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), filename);
            return WriteToPath(path);
        }
    }

    /// <summary>
    /// Wraps a native UploadTask; all reporting is wired up in the constructor, and the overall
    /// result is delivered through the base class's SetResult or SetException.
    /// </summary>
    public class FirebaseStorageUploadTask : BaseStorageUploadTask
    {
        UploadTask handle;
        /// <summary>
        /// Set by the paused listener and cleared by the next progress report, which uses it to
        /// raise OnResume once before its own OnProgress.
        /// </summary>
        bool isPaused;

        public override event EventHandler<BaseStorageProgressEventArgs> OnProgress;
        public override event EventHandler<BaseStorageProgressEventArgs> OnPause;
        public override event EventHandler<BaseStorageProgressEventArgs> OnResume;

        public FirebaseStorageUploadTask(UploadTask task)
        {
            handle = task;
            handle.AddOnPausedListener(new PausedListener<UploadTask.TaskSnapshot>((snapshot) =>
            {
                isPaused = true;
                OnPause?.Invoke(this, new FirebaseStorageUploadSnapshot(snapshot));
            }));

            handle.AddOnProgressListener(new UploadProgressListener((snapshot) =>
            {
                if(isPaused)
                {
                    isPaused = false;
                    OnResume?.Invoke(this, new FirebaseStorageUploadSnapshot(snapshot));
                }
                OnProgress?.Invoke(this, new FirebaseStorageUploadSnapshot(snapshot));
            }));

            handle.AddOnFailureListener(new FailureListener((e) =>
            {
                // Only the localized message of the Java exception is kept; the new
                // System.Exception carries neither its Java type nor its stack.
                SetException(new System.Exception(e.LocalizedMessage));
            }));

            handle.AddOnSuccessListener(new SuccessListener<UploadTask.TaskSnapshot>((snapshot) =>
            {
                // A finished upload resolves with the uploaded object's metadata taken from the
                // final snapshot.
                SetResult(new StorageMetadataImpl(snapshot.Metadata));
            }));
        }

        /// <summary>
        /// Cancel, Pause and Resume only forward to the native task; the matching events and
        /// results come back later through the listeners registered above.
        /// </summary>
        public override void Cancel()
        {
            handle.Cancel();
        }

        public override void Pause()
        {
            handle.Pause();
        }

        public override void Resume()
        {
            handle.Resume();
        }
    }

    /// <summary>
    /// Mirrors the upload task for FileDownloadTask, with the same pause/resume handling through
    /// isPaused.
    /// </summary>
    public class FirebaseStorageDownloadTask : BaseStorageDownloadTask
    {
        FileDownloadTask handle;
        bool isPaused;

        public override event EventHandler<BaseStorageProgressEventArgs> OnProgress;
        public override event EventHandler<BaseStorageProgressEventArgs> OnPause;
        public override event EventHandler<BaseStorageProgressEventArgs> OnResume;

        public FirebaseStorageDownloadTask(FileDownloadTask task, string path)
        {
            handle = task;
            handle.AddOnPausedListener(new PausedListener<FileDownloadTask.TaskSnapshot>((snapshot) =>
            {
                isPaused = true;
                OnPause?.Invoke(this, new FirebaseStorageDownloadSnapshot(snapshot));
            }));

            handle.AddOnProgressListener(new DownloadProgressListener((snapshot) =>
            {
                if (isPaused)
                {
                    isPaused = false;
                    OnResume?.Invoke(this, new FirebaseStorageDownloadSnapshot(snapshot));
                }
                OnProgress?.Invoke(this, new FirebaseStorageDownloadSnapshot(snapshot));
            }));

            handle.AddOnFailureListener(new FailureListener((e) =>
            {
                SetException(new System.Exception(e.LocalizedMessage));
            }));

            handle.AddOnSuccessListener(new SuccessListener<FileDownloadTask.TaskSnapshot>((snapshot) =>
            {
                // A finished download resolves with the local path passed to the constructor, not
                // with anything read from the snapshot.
                SetResult(path);
            }));
        }

        public override void Cancel()
        {
            handle.Cancel();
        }

        public override void Pause()
        {
            handle.Pause();
        }

        public override void Resume()
        {
            handle.Resume();
        }
    }

    /// <summary>
    /// Only FractionCompleted and TotalUnitCount are read from the native snapshot; the other
    /// members return fixed values, -1 for the counts and timing, null for the operation kind and
    /// false for Indeterminate.
    /// </summary>
    public class FirebaseStorageUploadSnapshot : BaseStorageProgressEventArgs
    {
        UploadTask.TaskSnapshot handle;

        public override bool Indeterminate => false;

        /// <summary>
        /// The byte count is cast to double before dividing so that, for example, 512 of 2048 bytes
        /// gives 0.25 instead of integer 0; with a total of 0 the double division gives NaN or
        /// infinity.
        /// </summary>
        public override double FractionCompleted => (double)handle.BytesTransferred / handle.TotalByteCount;

        public override int EstimatedTimeRemaining => -1;

        public override string FileOperationKind => null;

        public override int FileCompletedCount => -1;

        public override int FileTotalCount => -1;

        public override int Throughput => -1;

        public override long TotalUnitCount => handle.TotalByteCount;

        public FirebaseStorageUploadSnapshot(UploadTask.TaskSnapshot snapshot)
        {
            handle = snapshot;
        }
    }

    /// <summary>
    /// Download version of the upload snapshot, with the same fixed values and the same fraction
    /// computation.
    /// </summary>
    public class FirebaseStorageDownloadSnapshot : BaseStorageProgressEventArgs
    {
        FileDownloadTask.TaskSnapshot handle;

        public override bool Indeterminate => false;

        public override double FractionCompleted => (double)handle.BytesTransferred / handle.TotalByteCount;

        public override int EstimatedTimeRemaining => -1;

        public override string FileOperationKind => null;

        public override int FileCompletedCount => -1;

        public override int FileTotalCount => -1;

        public override int Throughput => -1;

        public override long TotalUnitCount => handle.TotalByteCount;

        public FirebaseStorageDownloadSnapshot(FileDownloadTask.TaskSnapshot snapshot)
        {
            handle = snapshot;
        }
    }
}
