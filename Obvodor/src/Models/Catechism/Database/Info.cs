/*
 * Carries one integer, version, and nothing else.
 */
namespace Obvodor.Models.Catechism.Database
{
    public class Info
    {
        public int version { get; set; }
    }
}
