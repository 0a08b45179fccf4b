/*
 * Shows a menu with a Profile entry, which pushes a ProfilePage onto the current page's navigation
 * stack, and a Logout entry, which starts the logout on a background task without awaiting it.
 */
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Views.Users;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public partial class ProfileMenuPopup : MenuPopup
    {
        public ProfileMenuPopup() : base(
            new MenuItem(i18n.Profile, Profile),
            new MenuItem(i18n.Logout, Logout))
        {

        }

        private static void Profile()
        {
            _ = App.CurrentPage.Navigation.PushAsync(new ProfilePage());
        }

        private static void Logout()
        {
            _ = Task.Run(App.State.AuthUser.LogoutAsync);
        }
    }
}
