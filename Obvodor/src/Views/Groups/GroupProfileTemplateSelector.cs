/*
 * Chooses the cell for each row of the group profile list. The group row gets a header cell, each
 * post gets a post cell, and both use journey variants when the group is a Journey. The NoPost row
 * gets the empty-state cell.
 */
using Xamarin.Forms;
using Obvodor.Models.Groups;
using Obvodor.Views.Chats;

namespace Obvodor.Views.Groups
{
    public class GroupProfileTemplateSelector: DataTemplateSelector
    {
        readonly DataTemplate GroupProfileHeaderTemplate;
        readonly DataTemplate JourneyProfileHeaderTemplate;
        readonly DataTemplate GroupPostTemplate;
        readonly DataTemplate GroupNoPostTemplate;

        public GroupProfileTemplateSelector(Group group)
        {
            // Templates are built once per selector from the group's runtime type.
            GroupProfileHeaderTemplate = group is Journey ? new DataTemplate(typeof(JourneyProfileHeaderCell)) : new DataTemplate(typeof(GroupProfileHeaderCell));
            GroupPostTemplate = group is Models.Groups.Journey ? new DataTemplate(typeof(JourneyPostCell)) : new DataTemplate(typeof(GroupPostCellWithUrls));
            GroupNoPostTemplate = new DataTemplate(typeof(NoPostCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Group)
            {
                return GroupProfileHeaderTemplate;
            }
            else if (item is Post)
            {
                return GroupPostTemplate;
            }
            else if (item is NoPost)
            {
                return GroupNoPostTemplate;
            }
            // Any other item type gets no template.
            return null;
        }
    }
}
