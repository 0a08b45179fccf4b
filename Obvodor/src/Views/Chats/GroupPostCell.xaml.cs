/*
 * Enum with three link-handling options: none, deep links only, or deep links together with URLs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Obvodor.Models.Types;
using Obvodor.Views.CustomRenderers;

namespace Obvodor.Views.Chats
{
    public enum GroupPostCellLinkBehavior
    {
        None, 
        DeepLinks, 
        DeepLinksAndUrls
    }
}
