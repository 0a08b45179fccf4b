/*
 * Configures GroupPostCell with fixed binding paths, enabling deep links and URLs.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Chats
{
  public class GroupPostCellWithUrls : GroupPostCell
  {
    public GroupPostCellWithUrls() : base(
      "UserThumbnail",
      "DisplayTitle",
      "Content",
      "CreatedAt",
      "MessageCount",
      GroupPostCellLinkBehavior.DeepLinksAndUrls)
    {
    }
  }
}
