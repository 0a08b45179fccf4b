/*
 * Uploads a local image to Firebase Storage as a full-size copy and a thumbnail under one storage
 * path, then returns both download URLs. StoreImageAsync resizes the file twice through the
 * injected image helper and starts both uploads together. For each upload, it waits for the upload
 * to finish before asking for its URL.
 */
using Mivitor.Xampfire.Injections.Firebase.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Obvodor.Framework.Google
{
    public static class StorageHelper
    {
        /// <summary>
        /// Builds a new metadata object on each read, so each upload gets its own instance tagged
        /// image/jpeg.
        /// </summary>
        public static IStorageMetadata ImageMetadata
        {
            get
            {
                var metadata = Firebase.Storage.NewMetadataInstance();
                metadata.ContentType = "image/jpeg";
                return metadata;
            }
        }

        public static async Task<string> PutAndGetUrl(Task<IStorageMetadata> task, IStorageReference reference)
        {
            await task;
            return await reference.GetDownloadUrlAsync();
        }

        public static async Task<ImageReference> StoreImageAsync(string imagePath, string storagePath)
        {
            ImageReference result = null;
            var storageRef = Firebase.Storage.GetReferenceFromPath(storagePath);
            var imageRef = storageRef.GetChild("image");
            var thumbRef = storageRef.GetChild("thumb");
            // Resizing runs before the try block, so a failure here propagates to the caller
            // instead of yielding null.
            var imageData = await DependencyService.Get<Injections.IImageHelper>().ResizedImageFromFileAsync(imagePath, largestSide: Constants.Values.ImageSize);
            var thumbData = await DependencyService.Get<Injections.IImageHelper>().ResizedImageFromFileAsync(imagePath, largestSide: Constants.Values.ThumbnailSize);
            try
            {
                // Task.WhenAll keeps input order, so urls[0] is the image and urls[1] the
                // thumbnail. If either upload or URL lookup fails, the exception is logged and
                // null is returned.
                var urls = await Task.WhenAll(new List<Task<string>>
                {
                    PutAndGetUrl(imageRef.PutData(imageData, ImageMetadata).Task, imageRef),
                    PutAndGetUrl(thumbRef.PutData(thumbData, ImageMetadata).Task, thumbRef),
                });
                result = new ImageReference
                {
                    ImageUrl = urls[0],
                    ThumbUrl = urls[1]
                };
            }
            catch (System.Exception ex) { System.Console.WriteLine(ex); }
            return result;
        }

        public class ImageReference
        {
            public string ImageUrl { get; set; }
            public string ThumbUrl { get; set; }
        }
    }
}
