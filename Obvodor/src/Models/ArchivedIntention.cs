/*
 * Firestore model for an intention kept in the intentionsArchive collection. It inherits all of
 * Intention's data and adds writes that save, delete or update the archived document itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mivitor.Xampfire.Injections.Firebase.Firestore;

namespace Obvodor.Models
{
    [Collection("intentionsArchive")]
    public class ArchivedIntention : Intention
    {
        public ArchivedIntention() { }

        public ArchivedIntention(User user) : base(user) { }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // AddAsync takes the model by ref, and a class cannot pass this by ref, so a local
            // copy of the reference is passed instead.
            var model = this;
            await GetCollectionRef<ArchivedIntention>().AddAsync(ref model, overwrite);
        }

        public async Task DeleteAsync()
        {
            await GetDocumentRef<ArchivedIntention>().DeleteAsync();
        }

        /// <summary>
        /// Only sets isActive to true on the document in intentionsArchive; the document stays in
        /// that collection.
        /// </summary>
        public async Task UnarchiveAsync()
        {
            await GetDocumentRef<ArchivedIntention>().UpdateAsync(new Dictionary<string, object>
            {
                { "isActive", true }
            });
        }
    }
}
