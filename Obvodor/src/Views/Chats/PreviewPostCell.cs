/*
 * Configures GroupPostCell with fixed binding paths and GroupPostCellLinkBehavior.None.
 */
namespace Obvodor.Views.Chats
{
  public class PreviewPostCell : GroupPostCell
  {
    public PreviewPostCell() : base(
      "UserThumbnail",
      "DisplayTitle",
      "Content",
      "CreatedAt",
      "MessageCount",
      GroupPostCellLinkBehavior.None)
    {
    }
  }
}
