/*
 * Popup asking the user to join a journey. Join works on the journey GroupProfilePage underneath:
 * it shows that page's loading state, follows its group with the optional chat Id, refreshes it
 * and closes the popup. Back closes the popup and also pops the page underneath.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Journeys
{
    public partial class JoinPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        string ChatId { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist and the buttons are wired
        /// before the binding is set.
        /// </summary>
        public JoinPage(Models.Groups.Journey journey, string chatId = null) : this()
        {
            BindingContext = journey;
            ChatId = chatId;
        }

        public JoinPage()
        {
            InitializeComponent();
            BackButton.Clicked += BackButton_Clicked;
            JoinButton.Clicked += JoinButton_Clicked;
        }

        void BackButton_Clicked(object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            App.CurrentPage.Navigation.PopAsync();
        }

        async void JoinButton_Clicked(object sender, System.EventArgs e)
        {
            var page = App.CurrentPage as Groups.GroupProfilePage<Models.Groups.Journey>;
            page.IsLoading = true;
            await App.State.AuthUser.FollowAsync(page.ThisGroup, true, false, null, ChatId);
            page.RefreshState();
            page.IsLoading = false;
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
