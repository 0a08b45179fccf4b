// Stand-in for the Xam.Plugin.Media package: taking or picking a photo returns the file whose path the
// phone stand-in gives through TakeFile / PickFile; a null path is a cancel. Without a hook the device
// has no camera or gallery.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        /// <summary>
        /// Set by the phone stand-in: returns the path of the photo taken with the camera, or null.
        /// </summary>
        public Func<Task<string>> TakeFile { get; set; }

        /// <summary>
        /// Set by the phone stand-in: returns the path of the photo picked from the gallery, or null.
        /// </summary>
        public Func<Task<string>> PickFile { get; set; }

        public bool IsCameraAvailable => TakeFile != null;

        public bool IsTakePhotoSupported => TakeFile != null;

        public bool IsPickPhotoSupported => PickFile != null;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => GetFileAsync(TakeFile);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => GetFileAsync(PickFile);

        private static async Task<MediaFile> GetFileAsync(Func<Task<string>> source)
        {
            if (source == null)
                throw new NotSupportedException("No photo source on this device");

            var path = await source();
            return path == null ? null : new MediaFile(path);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public enum PhotoSize
    {
        Full
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    /// <summary>
    /// Thrown when the user refuses the camera or photo permission.
    /// </summary>
    public class MediaPermissionException : Exception
    {
    }
}
