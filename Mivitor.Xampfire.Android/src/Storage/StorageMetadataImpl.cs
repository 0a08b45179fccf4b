/*
 * Wraps Firebase's Android StorageMetadata as IStorageMetadata. Read-only members pass straight
 * through to the native object, and the two timestamps are converted by DataConvert.ToObject from
 * the native millisecond values. Every setter builds a new native metadata with a Builder seeded
 * from the current one, changes one field and replaces Reference. StorageReferenceImpl sends
 * Reference to Firebase for uploads and metadata updates, so edits take effect only through that
 * property.
 */
using System;
using System.Collections.Generic;
using Mivitor.Xampfire.Android.Utils;
using Mivitor.Xampfire.Injections.Firebase.Storage;

namespace Mivitor.Xampfire.Android.Injections.Firebase.Storage
{
    public class StorageMetadataImpl : IStorageMetadata
    {
        /// <summary>
        /// Replaced on every property set, so a native object read from here earlier does not show
        /// later edits.
        /// </summary>
        public global::Firebase.Storage.StorageMetadata Reference { get; private set; }

        public StorageMetadataImpl(global::Firebase.Storage.StorageMetadata reference)
        {
            Reference = reference;
        }

        public string Bucket => Reference.Bucket;

        public string Generation => Reference.Generation;

        public string MetaGeneration => Reference.MetadataGeneration;

        public string Path => Reference.Path;

        public string Name => Reference.Name;

        public long Size => Reference.SizeBytes;

        public DateTime CreatedAt => DataConvert.ToObject(Reference.CreationTimeMillis);

        public DateTime UpdatedAt => DataConvert.ToObject(Reference.UpdatedTimeMillis);

        public string MD5Hash => Reference.Md5Hash;

        public string CacheControl
        {
            get => Reference.CacheControl;
            // The Builder copies every existing field from the current metadata, so only the
            // cache-control value changes; the other setters follow the same pattern.
            set => Reference = new global::Firebase.Storage.StorageMetadata.Builder(Reference)
                .SetCacheControl(value)
                .Build();
        }

        public string ContentDisposition
        {
            get => Reference.ContentDisposition;
            set => Reference = new global::Firebase.Storage.StorageMetadata.Builder(Reference)
                .SetContentDisposition(value)
                .Build();
        }

        public string ContentEncoding
        {
            get => Reference.ContentEncoding;
            set => Reference = new global::Firebase.Storage.StorageMetadata.Builder(Reference)
                .SetContentEncoding(value)
                .Build();
        }

        public string ContentLanguage
        {
            get => Reference.ContentLanguage;
            set => Reference = new global::Firebase.Storage.StorageMetadata.Builder(Reference)
                .SetContentLanguage(value)
                .Build();
        }

        public string ContentType
        {
            get => Reference.ContentType;
            set => Reference = new global::Firebase.Storage.StorageMetadata.Builder(Reference)
                .SetContentType(value)
                .Build();
        }

        public Dictionary<string, string> CustomMetadata
        {
            get
            {
                // A new dictionary is built on every read, so adding to or changing the returned
                // dictionary does not change the metadata; assign the property to apply edits.
                var result = new Dictionary<string, string>();
                foreach(var key in Reference.CustomMetadataKeys)
                {
                    result[key] = Reference.GetCustomMetadata(key);
                }

                return result;
            }

            set
            {
                // The builder starts from the current metadata, so keys missing from the new
                // dictionary keep their old values; only the given keys are added or overwritten.
                var builder = new global::Firebase.Storage.StorageMetadata.Builder(Reference);
                foreach(var pair in value)
                {
                    builder = builder.SetCustomMetadata(pair.Key, pair.Value);
                }

                Reference = builder.Build();
            }
        }
    }
}
