/*
 * Plain data holder pairing a version number with notes.
 */
namespace Obvodor.Models.Bible
{
    public class Info
    {
        public int version { get; set; }
        public string notes { get; set; }
    }
}
