using System.Threading.Tasks;
using Mivitor.Xampfire.Firestore.Models;

namespace Mivitor.Xampfire.Injections.Firebase.Storage
{
    /// <summary>
    /// Google provides a custom talk pipeline in their native sdks. 
    /// 
    /// For now, we're only supporting talking to the bucket via the REST api.<br/>
    /// However, we do provide instructions for adding native pipeline support by extending/extending<br/>
    /// IStorage and IStorageReference.
    /// </summary>
    public interface IStorageReference
    {
		string GetBucket();
		string GetFullPath();

		IStorageReference GetRoot();
		IStorageReference GetParent();

		/// <summary>
		/// path is relative to this reference.
		/// </summary>
		IStorageReference GetChild(string path);

        /// <summary>
        /// Uploads return task objects, not Task, so progress can be followed.
        /// </summary>
        BaseStorageUploadTask PutFile(string url, IStorageMetadata metadata = null);
		BaseStorageUploadTask PutData(byte[] data, IStorageMetadata metadata = null);
        /// <summary>
        /// Downloads the object to a local destination.
        /// </summary>
        BaseStorageDownloadTask WriteToPath(string path);
		BaseStorageDownloadTask WriteToFile(string filename);

        Task DeleteAsync();

		Task<string> GetDownloadUrlAsync();
		Task<IStorageMetadata> GetMetadataAsync();
		/// <summary>
		/// Returns the metadata as the server holds it after the update.
		/// </summary>
		Task<IStorageMetadata> UpdateMetadataAsync(IStorageMetadata metadata);
    }

}
