/*
 * Link-handling options for challenge cells, matching the post cell enums member for member.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Obvodor.Views.Groups
{
    public enum ChallengeCellLinkBehavior
    {
        None,
        DeepLinks,
        DeepLinksAndUrls
    }
}
