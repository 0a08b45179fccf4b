/*
 * Gives access to Firebase Storage on Android. It wraps references from the default
 * FirebaseStorage instance, looked up by path, by URL or at the root, in StorageReferenceImpl, and
 * creates empty metadata wrapped in StorageMetadataImpl.
 */
using Mivitor.Xampfire.Injections.Firebase.Storage;

using Firebase.Storage;
using Mivitor.Xampfire.Android.Utils;
using Android.Net;
using Java.IO;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Storage
{
    public class StorageImpl : IStorage
    {
        /// <summary>
        /// Read on each access rather than stored, so every reference comes from the current
        /// FirebaseStorage.Instance.
        /// </summary>
        private FirebaseStorage Instance => FirebaseStorage.Instance;

        public IStorageReference GetReferenceFromPath(string path)
        {
            return new StorageReferenceImpl(Instance.GetReference(path));
        }

        public IStorageReference GetReferenceFromUrl(string url)
        {
            return new StorageReferenceImpl(Instance.GetReferenceFromUrl(url));
        }

        public IStorageReference GetRootReference()
        {
            return new StorageReferenceImpl(Instance.Reference);
        }

        public IStorageMetadata NewMetadataInstance()
        {
            return new StorageMetadataImpl(new StorageMetadata());
        }
    }
}
