/*
 * File metadata for storage objects.
 */
using System;
using System.Collections.Generic;

namespace Mivitor.Xampfire.Injections.Firebase.Storage
{
    public interface IStorageMetadata
    {
		/// <summary>
		/// This first group is read-only: bucket, path, size, hash, generations and timestamps.
		/// </summary>
		string Bucket { get; }
		string Generation { get; }
		string MetaGeneration { get; }
		string Path { get; }
		string Name { get; }
		long Size { get; }
		DateTime CreatedAt { get; }
		DateTime UpdatedAt { get; }
		string MD5Hash { get; }

        /// <summary>
        /// These fields are settable, so a caller can fill an IStorageMetadata before PutFile,
        /// PutData or UpdateMetadataAsync.
        /// </summary>
        string CacheControl { get; set; }
        string ContentDisposition { get; set; }
		string ContentEncoding { get; set; }
		string ContentLanguage { get; set; }
		string ContentType { get; set; }
		Dictionary<string, string> CustomMetadata { get; set; }
	}
}
