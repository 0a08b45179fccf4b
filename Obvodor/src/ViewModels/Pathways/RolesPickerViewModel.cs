/*
 * Lets the signed-in user pick tracks and the roles inside them, and keeps the user's stored
 * roles, per-track membership documents and per-pathway plans in step with each pick.
 * StartListening has to run first: it loads the active tracks for the user's diocese, builds a
 * child role list per track and fills Roles with one parent entry per track. It also expands the
 * tracks already chosen so their roles appear just below them. ToggleRole then flips an entry and
 * writes the changes in order: the user's role map first, then membership, then plans. Membership
 * documents are cached per track id in TrackMembers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Models.Pathways;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;

namespace Obvodor.ViewModels.Pathways
{
    public class RolesPickerViewModel : BaseViewModel
    {
        /// <summary>
        /// One row in the flat picker list. A track row has IsParent set and no ParentId; a role
        /// row has ParentId set to its track's id.
        /// </summary>
        public class RoleListItem : BaseViewModel
        {
            bool isSelected;
            public bool IsSelected
            {
                get { return isSelected; }
                set { SetProperty(ref isSelected, value); }
            }
            public bool IsParent { get; set; }
            public string Title { get; set; }
            public string Id { get; set; }
            public string ParentId { get; set; }
        }

        private List<Track> Tracks { get; set; }

        /// <summary>
        /// Child role rows for each track id, kept even when collapsed, so their IsSelected values
        /// persist while they are not shown in Roles.
        /// </summary>
        Dictionary<string, List<RoleListItem>> TrackRoles { get; set; }
        Dictionary<string, Member> TrackMembers { get; set; }
        ObservableCollection<RoleListItem> roles;
        public ObservableCollection<RoleListItem> Roles
        {
            get { return roles; }
            set { SetProperty(ref roles, value); }
        }

        private List<Pathway> Pathways { get; set; }
        private CollectionViewModel<Plan> PlansViewModel { get; set; }

        public RolesPickerViewModel() : base()
        {
            // Filtered by the user id at construction, so AuthUser must already be set when this
            // view model is created.
            PlansViewModel = new CollectionViewModel<Plan>(
                Obvodor.Framework.Google.Firebase.Firestore,
                new WhereClause("userId", "==", App.State.AuthUser.Id)
            );
        }

        public async Task ToggleRole(RoleListItem roleItem)
        {
            if (roleItem == null) return;

            // Flipped first, so every step below reads the new selection state.
            roleItem.IsSelected = !roleItem.IsSelected;
            var impactedTrack = GetTrack(roleItem.IsParent ? roleItem.Id : roleItem.ParentId);

            if (roleItem.IsParent)
            {
                if (roleItem.IsSelected)
                {
                    // Loads the track's pathways if needed and shows its role rows before the role
                    // map is saved.
                    await SelectTrack(impactedTrack.Id);
                    await UpdateUserRoles(roleItem);
                }
                else
                {
                    // Clears and hides every child role, so the role map saved next leaves out all
                    // of this track's roles.
                    foreach (var roleListItem in TrackRoles[impactedTrack.Id])
                    {
                        roleListItem.IsSelected = false;
                        Roles.Remove(roleListItem);
                    }
                    await UpdateUserRoles(roleItem);
                    // Each child's plans are removed only after the role map has been updated,
                    // because RemovePlansForRole checks the user's stored roles.
                    foreach (var roleListItem in TrackRoles[impactedTrack.Id])
                    {
                        await RemovePlansForRole(roleListItem);
                    }

                    var member = await GetMemberForTrackAsync(impactedTrack);
                    if(member != null)
                    {
                        await member.DeleteAsync();
                        TrackMembers.Remove(impactedTrack.Id);
                    }

                }
            }
            else
            {
                
                await UpdateUserRoles(roleItem);
                await UpdateTrackMemberRoles(impactedTrack, roleItem);
            }

            // The row's own id is also a role key, so a track row adds or removes plans for
            // pathways keyed directly to the track.
            if (roleItem.IsSelected)
            {
                await AddPlansForRole(roleItem);
            }
            else
            {
                await RemovePlansForRole(roleItem);
            }
        }

        public Track GetTrack(string id)
        {
            return Tracks.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// With no organization the claim is withdrawn by toggling the track row whose id matches.
        /// With one, a membership document is created and cached only when none exists.
        /// </summary>
        public async void UpsertMemberClaim(string trackId, Group organization)
        {
            if (organization == null)
            {
                await ToggleRole(Roles.FirstOrDefault(r => r.Id == trackId));
            }
            else
            {
                var track = GetTrack(trackId);
                var member = await GetMemberForTrackAsync(track);
                if (member == null)
                {
                    member = track.NewMember(App.State.AuthUser, organization);
                    
                    await member.UpsertAsync(false);
                    TrackMembers[trackId] = member;
                }
            }
        }

        /// <summary>
        /// Caches a member by track id once found. A null result is not cached, so a missing member
        /// is queried again on each call.
        /// </summary>
        public async Task<Member> GetMemberForTrackAsync(Track track)
        {
            if (!TrackMembers.ContainsKey(track.Id))
            {
                var member = await track.GetMemberAsync(App.State.AuthUser.Id);
                if (member == null) return null;

                TrackMembers[track.Id] = member;
            }
            return TrackMembers[track.Id];
        }

        private List<Pathway> PathwaysForRole(string roleId)
        {

            // A pathway belongs to a role when its Roles map has that role id as a key.
            return Pathways.Where(p => p.Roles.Any(r => r.Key == roleId)).ToList();
        }

        private async Task AddPlansForRole(RoleListItem roleItem)
        {
            foreach (var pathway in PathwaysForRole(roleItem.Id))
            {
                var plan = PlansViewModel.Items.FirstOrDefault(item => (item as Plan)?.PathwayId == pathway.Id)
                    as Plan;

                var userId = App.State.AuthUser.Id;
                // An existing plan for the pathway is reused; otherwise the id is built from user
                // and pathway, e.g. user "u1" and pathway "p9" give "u1_p9".
                plan = plan ?? new Plan
                {
                    Id = $"{userId}_{pathway.Id}",
                    UserId = userId,
                    UserDisplayName = App.State.AuthUser.FullName,
                    PathwayId = pathway.Id,
                    DioceseId = pathway.DioceseId,
                    TrackId = roleItem.IsParent ? roleItem.Id : roleItem.ParentId
                };
                plan.Title = pathway.Title;
                // Title fields are refreshed and the plan marked active even when it already
                // existed.
                plan.TrackTitle = GetTrack(plan.TrackId).Title;

                plan.IsActive = true;
                await plan.UpsertAsync(false);
            }
        }

        private async Task RemovePlansForRole(RoleListItem roleItem)
        {
            foreach (var pathway in PathwaysForRole(roleItem.Id))
            {
                var plan = PlansViewModel.Items.FirstOrDefault(item => (item as Plan)?.PathwayId == pathway.Id)
                    as Plan;

                if (plan == null) continue;

                // A plan is kept while any of the user's stored roles still maps to the pathway.
                // Otherwise a plan with steps is only made inactive and kept, while a plan with no
                // steps is deleted.
                if (!App.State.AuthUser.Pathways.Roles.Any(r => pathway.Roles.ContainsKey(r.Key)))
                {
                    if (plan.Steps?.Count > 0)
                    {
                        plan.IsActive = false;
                        await plan.UpsertAsync(false);

                    }
                    else
                    {
                        await plan.GetDocumentRef<Plan>().DeleteAsync();
                    }
                }
            }
        }

        private async Task SelectTrack(string trackId)
        {
            // Pathways for a track are fetched only once; later selections reuse the cached ones.
            if (Pathways.FirstOrDefault(p => p.TrackId == trackId) == null)
            {
                var response = await Obvodor.Framework.Google.Firebase.Firestore
                    .GetCollection<Pathway>().Where("trackId", "==", trackId).QueryAsync();
                Pathways.AddRange(response.ModelsFromData());
            }

            var trackItem = Roles.FirstOrDefault(p => p.Id == trackId);
            foreach (var role in TrackRoles[trackId])
            {
                // Each role is inserted directly below the track row, so they end up in reverse
                // order: roles A, B, C are shown as C, B, A.
                Roles.Insert(Roles.IndexOf(trackItem) + 1, role);
            }
        }

        /// <summary>
        /// Builds the whole role map from scratch, id to title, from selected track rows and their
        /// selected child roles, and saves it in one call.
        /// </summary>
        private async Task UpdateUserRoles(RoleListItem callingItem)
        {
            var roleIds = new Dictionary<string, object>();
            foreach (var trackId in TrackRoles.Keys)
            {
                bool trackIsSelected = Roles.FirstOrDefault(r => r.Id == trackId)?.IsSelected ?? false;
                if (trackIsSelected)
                {
                    roleIds[trackId] = GetTrack(trackId)?.Title;
                }
                var trackRoles = TrackRoles[trackId];
                foreach (var role in trackRoles)
                {
                    if (role.IsSelected)
                    {
                        roleIds[role.Id] = role.Title;
                    }
                }
            }

            await App.State.AuthUser.SetPathwayRolesAsync(roleIds);
        }

        private async Task UpdateTrackMemberRoles(Track track, RoleListItem selectedItem)
        {
            var member = await GetMemberForTrackAsync(track);
            if (member == null) return;

            if (member.Roles == null) member.Roles = new Dictionary<string, string>();
            // Deselection stores null under the role id instead of removing the key, both locally
            // and in the dotted "submittedRoles" field update.
            var title = selectedItem.IsSelected ? selectedItem.Title : null;
            member.Roles[selectedItem.Id] = title;
            await member.GetDocumentRef<Member>().UpdateAsync(new Dictionary<string, object>()
            {
                { $"submittedRoles.{selectedItem.Id}", title },
            });
        }

        public async Task StartListening()
        {
            PlansViewModel.StartListening();
            Pathways = new List<Pathway>();
            TrackMembers = new Dictionary<string, Member>();
            var tracksResponse = await Obvodor.Framework.Google.Firebase.Firestore.GetCollection<Track>()
                .Where("dioceseId", "==", App.State.AuthUser.Pathways?.DioceseId)
                .Where("isActive", "==", true).QueryAsync();
            Tracks = tracksResponse.ModelsFromData();


            // A user with no pathway data gets an empty map, so nothing starts selected.
            var userRoles = App.State.AuthUser.Pathways?.Roles ?? new Dictionary<string, string>();

            TrackRoles = new Dictionary<string, List<RoleListItem>>();
            Roles = new ObservableCollection<RoleListItem>();
            foreach (var track in Tracks)
            {
                TrackRoles[track.Id] = new List<RoleListItem>();
                foreach (var role in track.Roles ?? new Dictionary<string, string>())
                {
                    var isSelected = userRoles.ContainsKey(role.Key);
                    var roleListItem = new RoleListItem
                    {
                        Title = role.Value,
                        Id = role.Key,
                        ParentId = track.Id,
                        IsSelected = isSelected
                    };
                    TrackRoles[track.Id].Add(roleListItem);
                }

                var trackIsSelected = userRoles.ContainsKey(track.Id);
                Roles.Add(new RoleListItem
                {
                    Title = track.Title,
                    Id = track.Id,
                    IsParent = true,
                    IsSelected = trackIsSelected
                });
                // Awaited within the loop, so a chosen track's roles are inserted before the next
                // track's row is added, which keeps each role group under its own track.
                if (trackIsSelected)
                {
                    await SelectTrack(track.Id);
                }

            }

        }

        public void StopListening()
        {
            // Clears only the visible list. TrackRoles and the caches stay until the next
            // StartListening rebuilds them.
            Roles.Clear();
            PlansViewModel.StopListening();
        }
    }
}
