/*
 * Enum of the four attachment kinds: photo, link, video and widget.
 */
namespace Obvodor.Models.Types
{
    public enum AttachmentType
    {
        Photo, Link, Video, Widget
    }
}
