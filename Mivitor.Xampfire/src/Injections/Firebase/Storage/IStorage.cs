/*
 * Entry point for storage references from the root, a path or a URL.
 */
namespace Mivitor.Xampfire.Injections.Firebase.Storage
{
    public interface IStorage
    {
        IStorageReference GetRootReference();
        IStorageReference GetReferenceFromPath(string path);
        IStorageReference GetReferenceFromUrl(string url);

        /// <summary>
        /// Gives an empty metadata object to fill in before an upload or metadata update.
        /// </summary>
        IStorageMetadata NewMetadataInstance();
    }

}
