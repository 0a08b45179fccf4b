/*
 * Shows an action sheet listing only the photo sources the device supports, runs the chosen camera
 * or gallery call and wraps its result. Pick returns null on cancel, on an unmatched answer, or
 * after showing a permission error alert. PickAndCropAsync reduces the result to the file path or
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Resources;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Obvodor.Views.Controls
{
    /// <summary>
    /// PickAndCropAsync treats both a null selection and a null File as no result.
    /// </summary>
    public class MediaFileSelection
    {
        public MediaFile File { get; set; }
    }

    /// <summary>
    /// Small custom picker wrapper to display an action sheet with photo options
    /// </summary>
    public static class MediaFilePicker
    {
        static Task<MediaFile> TakePhotoAsync(int imageSize)
        {
            var photoOptions = new StoreCameraMediaOptions()
            {
                PhotoSize = PhotoSize.Full
            };

            return CrossMedia.Current.TakePhotoAsync(photoOptions);
        }

        static Task<MediaFile> PickPhotoAsync(int imageSize)
        {
            var photoOptions = new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Full
            };

            return CrossMedia.Current.PickPhotoAsync(photoOptions);
        }

        public static async Task<MediaFileSelection> Pick(int imageSize = Constants.Values.ImageSize)
        {
            // The plugin is initialized before its availability flags are read.
            await CrossMedia.Current.Initialize();

            // Maps each displayed label to the call it starts. Only supported sources are added,
            // so the sheet may list two options, one or none.
            var choices = new Dictionary<string, System.Func<Task<MediaFile>>>();

            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
                choices.Add(i18n.PhotoFromCamera, () => TakePhotoAsync(imageSize));

            if (CrossMedia.Current.IsPickPhotoSupported)
                choices.Add(i18n.PhotoFromGallery, () => PickPhotoAsync(imageSize));

            var action = await App.CurrentPage.DisplayActionSheet(i18n.SelectPhoto, i18n.Cancel, null, choices.Keys.ToArray());

            // A dismissed sheet yields null, which becomes an empty key that never matches. The
            // cancel label is not a key either.
            if (choices.ContainsKey(action ?? ""))
            {
                try
                {
                    var file = await choices[action]();
                    return new MediaFileSelection { File = file };
                }
                catch (MediaPermissionException)
                {
                    // Only permission failures are caught and reported. Other exceptions from the
                    // media call propagate to the caller.
                    await App.CurrentPage.DisplayAlert(i18n.MissingPermissions, i18n.MissingPermissionsMessage, i18n.Ok);
                }
            }

            return null;
        }

        public static async Task<string> PickAndCropAsync()
        {
            var result = await Pick();
            if (result?.File == null)
                return null;
            else
                return result.File.Path;
        }
    }
}
