/*
 * Kinds of document change passed to a query snapshot listener's onDocumentChange callback.
 */
namespace Mivitor.Xampfire.Firestore.Models
{
    public enum DocumentChangeType
    {
        Added,
        Removed,
        Modified
    }
}
