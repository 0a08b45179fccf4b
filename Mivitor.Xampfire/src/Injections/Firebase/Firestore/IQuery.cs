/*
 * Query builder for a typed collection that chains filtering, ordering, cursor offsets and limits,
 * and then runs once or listens for snapshots.
 */
using System;
using Mivitor.Xampfire.Firestore.Models;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
    /// <summary>
    /// A query instance is used for ordering, filtering, offsetting and limiting/pagination
    /// </summary>
    public interface IQuery<T> where T: BaseModel
    {
        /// <summary>
        /// Every builder returns an IQuery&lt;T&gt;, so callers reassign the result, as
        /// PaginateViewModel does.
        /// </summary>
        IQuery<T> Where(string path, string comparator, object value);
        IQuery<T> Where(Mivitor.Xampfire.Firestore.WhereClause whereClause);

        /// <summary>
        /// With inclusive false the page starts after the given document; PaginateViewModel pages
        /// this way.
        /// </summary>
        IQuery<T> StartOffset(IDocumentSnapshot<T> snapshot, bool inclusive);
        IQuery<T> StartOffset(object[] fieldValues, bool inclusive);

        IQuery<T> EndOffset(IDocumentSnapshot<T> snapshot, bool inclusive);
        IQuery<T> EndOffset(object[] fieldValues, bool inclusive);

        IQuery<T> OrderBy(string field, bool descending = false);
        IQuery<T> Limit(int limit);

        Task<IQuerySnapshot<T>> QueryAsync();

        /// <summary>
        /// onDocumentChange receives a DocumentChangeType with each changed document snapshot.
        /// </summary>
        Action AddSnapshotListener(Action<IQuerySnapshot<T>> onUpdate, Action<DocumentChangeType, IDocumentSnapshot<T>> onDocumentChange, Action<string> onError);
    }

}
