/*
 * Shows a summary of a confession before it is recorded: the chosen options as a bulleted list,
 * the days since the last confession, and any saved notes. The constructor stores the model and
 * calls Init, which builds a navigation bar with only a cancel button and fills the labels.
 * Tapping the confess button stamps today's date, clears the model's selections and notes, saves
 * the preferences and shows a success popup. When that popup disappears, the modal page is closed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Challenges;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Confession
{
    public partial class ConfessionCheckoutPage : ObvodorPage
    {
        Models.Confession ConfessionData { get; set; }
        /// <summary>
        /// A copy of the model's selections taken in Init, so clearing the model later leaves it
        /// intact; the confess handler then drains it one item at a time.
        /// </summary>
        ObservableCollection<Models.Confession.Option> SelectedOptions { get; set; }
        SuccessPopup DonePopup { get; set; }

        public ConfessionCheckoutPage(Models.Confession confession) : base(false)
        {
            ConfessionData = confession;
            Init();
        }

        private void Init()
        {
            InitializeComponent();

            Title = i18n.InTheConfessional;
            var navBar = new ModalNavBar(i18n.Cancel, Title, null);
            navBar.LeftButton.Clicked += (sender, e) =>
            {
                Navigation.PopModalAsync();
            };
            NavigationPage.SetTitleView(this, navBar);

            SelectedOptions = new ObservableCollection<Models.Confession.Option>(ConfessionData.SelectedOptions);
            DaysLabel.Text = i18n.ItHasBeen + UserPrefs.Confession.DaysSinceLast+ ".";
            foreach (var option in SelectedOptions)
            {
                SinsLabel.Text += "• " + option.Name + "\n";
            }
            if (!string.IsNullOrWhiteSpace(SinsLabel.Text))
            {
                // Every line, including the last, ends in a newline, so the final character is
                // trimmed: options A and B give "• A\n• B\n", which is shown as "• A\n• B".
                SinsLabel.Text = SinsLabel.Text.Remove(SinsLabel.Text.Length - 1);
            }
            else
            {
                SinsLabel.Text = i18n.NoneSelected;
            }
            var notesLabel = new Label { Padding = 0 };
            if (string.IsNullOrWhiteSpace(UserPrefs.Confession.Notes))
            {
                notesLabel.Text = i18n.NoNotes;
            }
            else
            {
                notesLabel.Text = UserPrefs.Confession.Notes;
            }
            SelectionsLayout.Children.Add(notesLabel);
        }

        async void ConfessButton_Clicked(object sender, System.EventArgs e)
        {
            // Date drops the time of day, so the stored value is local midnight of today.
            UserPrefs.Confession.ConfessedAt = System.DateTime.Now.Date;
            ConfessionData.ClearSelections();
            UserPrefs.Confession.Notes = null;

            DonePopup = new SuccessPopup(i18n.PraiseGod, null, App.Instance.CurrentThemeResource["ChainbreakLottie"] as string, true)
            {
                CloseWhenBackgroundIsClicked = true
            };
            DonePopup.Disappearing += DonePopup_Disappearing;
            await PopupNavigation.Instance.PushAsync(DonePopup);

            UserPrefs.SaveConfession();

            // The count is read once before the loop because the collection shrinks as items are
            // removed; three options take about 1.5 seconds to drain.
            var maxAnimations = SelectedOptions.Count();
            for (int i = 0; i < maxAnimations; i++)
            {
                SelectedOptions.Remove(SelectedOptions[0]);
                await Task.Delay(500);
            }
        }

        async void DonePopup_Disappearing(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
