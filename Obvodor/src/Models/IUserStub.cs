/*
 * Read-only contract exposing a user's identifier, display name and thumbnail.
 */
namespace Obvodor.Models
{
    public interface IUserStub
    {
        string Id { get; }
        string DisplayName { get; }
        string Thumbnail { get; }
    }
}
