/*
 * Turns a video frame or an image file into JPEG bytes whose longer side is scaled to a requested
 * length. Both public methods pass a bitmap to one resize step that scales both sides by the same
 * factor.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Media;
using Android.Provider;
using Obvodor.Injections;
using Java.Nio;

using Android.Graphics;

using MonoBitmapFactory = Android.Graphics.BitmapFactory;

using System.IO;
using System.Threading.Tasks;
using Obvodor.Injections;

namespace Obvodor.Droid.Injections
{
    public class ImageHelper_Android : IImageHelper
    {
        public async Task<byte[]> ImageDataFromVideoAsync(string videoPath, float largestSide)
        {
            var tcs = new TaskCompletionSource<byte[]>();

            // Takes the mini-kind thumbnail frame of the video as the source bitmap.
            var thumbImage = await ThumbnailUtils.CreateVideoThumbnailAsync(videoPath, ThumbnailKind.MiniKind);
            byte[] newImage = await ResizeImageAsync(thumbImage, largestSide);

            tcs.SetResult(newImage);
            return await tcs.Task;
        }

        private Task<byte[]> ResizeImageAsync(Bitmap image, float largestSide)
        {
            var tcs = new TaskCompletionSource<byte[]>();

            var imageHeight = image.Height;
            var imageWidth = image.Width;

            // For example, 1920x1080 with largestSide 480 gives scale 4, so the result is 480x270;
            // images smaller than largestSide are enlarged.
            var scale = Math.Max(imageHeight, imageWidth) / largestSide;

            var newImageWidth = imageWidth / scale;
            var newImageHeight = imageHeight / scale;

            // The int casts truncate fractional sizes; false turns off bilinear filtering.
            var newImage = Bitmap.CreateScaledBitmap(image, (int)newImageWidth, (int)newImageHeight, false);

            using (var ms = new MemoryStream())
            {
                newImage.Compress(Bitmap.CompressFormat.Jpeg, Constants.Values.ImageCompressionQuality, ms);

                // The task is already complete when returned, so all of this work runs on the
                // caller's thread.
                tcs.SetResult(ms.ToArray());
            }

            return tcs.Task;
        }

        public Task<byte[]> ResizedImageFromFileAsync(string imagePath, float largestSide) => ResizeImageAsync(MonoBitmapFactory.DecodeFile(imagePath), largestSide);
    }
}
