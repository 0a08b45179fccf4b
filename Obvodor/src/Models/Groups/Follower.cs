/*
 * Models one user's membership in a group, stored in a "followers" subcollection under that
 * group's document and serialized through the JsonProperty names. The constructors key each
 * follower document by the user's Id and copy the user's name and thumbnail into it. The
 * ToggleCompleted command flips the follower's participation in a post. It keeps
 * ParticipatedPosts, the post's ParticipantCount and the Participant records in step, then writes
 * the follower back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Obvodor.Framework.Google;
using Mivitor.Xampfire.Firestore.Models;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Obvodor.Models.Groups
{
    [Collection("followers")]
    public class Follower : BaseModel, IUserStub, INotifyPropertyChanged
    {
        private Dictionary<string, string> profileFields;
        [JsonProperty("profileFields")]
        public Dictionary<string, string> ProfileFields
        {
            get => GetOrInit(ref profileFields);
            set => profileFields = value;
        }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("inviteId")]
        public string InviteId { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("isAdmin"), JsonConverter(typeof(BoolConverter))]
        public bool IsAdmin { get; set; }

        [JsonProperty("donorAskedAt"), JsonConverter(typeof(Mivitor.Xampfire.Firestore.Models.DateTimeConverter))]
        public DateTime DonorAskedAt { get; set; }

        private Dictionary<string, bool> participatedPosts;

        [JsonProperty("participatedPosts")]
        public Dictionary<string, bool> ParticipatedPosts
        {
            get => GetOrInit(ref participatedPosts);
            set => participatedPosts = value;
        }

        [JsonProperty("chatId")]
        public string ChatId { get; set; }

        [JsonProperty("lastChatId")]
        public string LastChatId { get; set; }

        /// <summary>
        /// Derived flags are never serialized; for example ChatId "b" with LastChatId "a" makes
        /// both HasSmallGroup and HasNewSmallGroup true, while a blank ChatId makes both false.
        /// </summary>
        [JsonIgnore]
        public bool HasSmallGroup => !string.IsNullOrWhiteSpace(ChatId);
        [JsonIgnore]
        public bool HasNewSmallGroup => HasSmallGroup && ChatId != LastChatId;
        [JsonIgnore]
        public string DisplayName => Username;

        public ICommand ToggleCompleted { get; set; }

        public Follower()
        {
            // The command parameter is the Post; a missing key and a stored false both count as
            // not participating.
            ToggleCompleted = new Command<Post>(post =>
            {
                var participates = ParticipatedPosts.TryGetValue(post.Id, out var v) && v;
                Task participatorTask;
                if (participates)
                {
                    ParticipatedPosts.Remove(post.Id);
                    participatorTask = Participant.DeleteAsync(post);
                    post.ParticipantCount--;
                }
                else
                {
                    ParticipatedPosts[post.Id] = true;
                    participatorTask = Participant.InsertAsync(post);
                    post.ParticipantCount++;
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance
                        .PushAsync(new Views.Challenges.SuccessPopup
                        {
                            CloseWhenBackgroundIsClicked = true
                        });
                }
                // Changing the dictionary's contents does not notify bindings on its own, so the
                // change is raised by hand.
                OnPropertyChanged(nameof(ParticipatedPosts));
                // Starts the overwriting follower upsert and the participant insert or delete
                // together; the returned task is not awaited by the command.
                Task.WhenAll(UpsertAsync(true), participatorTask);
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public async static Task<Follower> GetForGroup(Group group, string userId)
        {
            // A group without an Id yields null without any query, and a missing snapshot also
            // yields null through the null-conditional call.
            if (group.Id == null)
                return null;
            return (await group.GetSubcollectionRef<Follower>()
                .GetDocument(userId)
                .GetAsync())?.ModelFromData();
        }

        public override async Task UpsertAsync(bool overwrite = false)
        {
            // AddAsync takes its model by ref, and `this` cannot be passed by ref in a class, so a
            // local copy is used.
            var model = this;
            await GetCollectionRef<Follower>().AddAsync(ref model, overwrite);
        }

        public Follower(User user, string groupId) : this()
        {
            // Builds the followers path from the group Id alone, whereas the next constructor gets
            // it from the Group object.
            SetId<Follower>(user.Id, Firebase.Firestore.GetCollection<Group>()
                .GetDocument(groupId)
                .GetCollection<Follower>().GetPath());
            Username = user.FullName;
            Thumbnail = user.Thumbnail;
        }

        public Follower(User user, Group group) : this()
        {
            SetId<Follower>(user.Id, group.GetSubcollectionRef<Follower>().GetPath());
            Username = user.FullName;
            Thumbnail = user.Thumbnail;
        }

        /// <summary>
        /// Explicit interface member that exposes the model's own Id as the user stub's Id.
        /// </summary>
        string IUserStub.Id => Id;
    }
}
