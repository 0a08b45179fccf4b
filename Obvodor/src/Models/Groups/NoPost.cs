using System;
using System.Threading.Tasks;
using Obvodor.Framework;
using Mivitor.Xampfire.Firestore.Models;

namespace Obvodor.Models.Groups
{
    /// <summary>
    /// Placeholder item shown in a group's post list while it has no posts; never stored.
    /// </summary>
    public class NoPost : BaseModel
    {
        public Group Group { get; set; }

        public string Message { get; set; }

        public string ButtonMessage { get; set; }

        public bool IsAdmin { get; set; }

        public NoPost(Group group)
        {
            // Pinned items are matched by id, so the placeholder must not share the group's.
            Id = $"noPost_{group.Id}";
            Group = group;
            IsAdmin = User.HasAccess(group.Id, "Admin");
            Message = IsAdmin ? i18n.NoPostsAdmin : i18n.NoPosts;
            ButtonMessage = string.Format(i18n.GetMyGroupTypeOnline, group.Type?.ToLower());
        }

        public override Task UpsertAsync(bool overwrite = false)
        {
            throw new NotSupportedException();
        }
    }
}
