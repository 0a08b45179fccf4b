/*
 * Query result that gives the matched documents as snapshots and as typed models.
 */
using Mivitor.Xampfire.Firestore.Models;
using System.Collections.Generic;



namespace Mivitor.Xampfire.Injections.Firebase.Firestore
{
    public interface IQuerySnapshot<T> where T: BaseModel
    {
        int Count { get; }

        List<T> ModelsFromData();

        /// <summary>
        /// PaginateViewModel reads the last element as the cursor for its next page.
        /// </summary>
        IDocumentSnapshot<T>[] Documents { get; }
    }

}
