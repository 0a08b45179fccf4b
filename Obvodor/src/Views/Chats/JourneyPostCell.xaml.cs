/*
 * Declares the same three link-handling options as the group post cell enum, but separately for
 * journey posts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Views.CustomRenderers;
using Obvodor.Models.Types;
using Xamarin.Essentials;

namespace Obvodor.Views.Chats
{
    public enum JourneyPostCellLinkBehavior
    {
        None,
        DeepLinks,
        DeepLinksAndUrls
    }
}
