/*
 * Records the signed-in user as a participant of a post, as a document in the post's
 * "participants" subcollection keyed by that user's id. The Post constructor fills id, path, name
 * and thumbnail from the authenticated user. InsertAsync builds and saves one, and DeleteAsync
 * removes the current user's document.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using Obvodor.ViewModels;
using Obvodor.Framework.Google;

/// @cond
namespace Obvodor.Models.Groups
{
    [Collection("participants")]
    public class Participant : BaseModel, IUserStub
    {
        public string DisplayName { get; set; }
        public string Thumbnail { get; set; }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // Without both an id and a document path there is nowhere to write, so a participant
            // from the parameterless constructor is skipped without error.
            if (Id != null && DocRefPath != null)
            {
                var model = this;
                var docRef = await GetCollectionRef<Participant>().AddAsync(ref model, overwrite);
            }
        }

        public Participant()
        {
        }

        public Participant(Post post)
        {
            var user = App.State.AuthUser;
            SetId<Follower>(user.Id, post.GetSubcollectionRef<Participant>().GetDocument(user.Id).GetPath());
            DisplayName = user.FullName;
            Thumbnail = user.Thumbnail;
        }

        public static async Task InsertAsync(Post post)
        {
            var participant = new Participant(post);
            await participant.UpsertAsync();
        }

        public static async Task DeleteAsync(Post post)
        {
            var userId = App.State.AuthUser.Id;
            await post.GetSubcollectionRef<Participant>().GetDocument(userId).DeleteAsync();
        }

        /// <summary>
        /// Explicit interface member so the stub id is the model's own Id.
        /// </summary>
        string IUserStub.Id => Id;
    }

}
