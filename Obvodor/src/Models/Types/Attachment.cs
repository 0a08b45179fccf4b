/*
 * Plain data holder that links a URL to its owning user and an attachment type.
 */
namespace Obvodor.Models.Types
{
    public class Attachment
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Url { get; set; }
        public AttachmentType Type { get; set; }
    }
}
