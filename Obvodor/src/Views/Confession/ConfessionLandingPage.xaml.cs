/*
 * Shows the confession landing screen. It loads the confession data asynchronously, builds the
 * toolbar and buttons in code, and binds most controls to the shared UserPrefs.Confession object.
 * The options of the chosen examination are listed, grouped by section. The examination is
 * restored at start from the saved id or picked from a popup menu, and choosing one regroups the
 * list and stores its id in the prefs. Tapping an option toggles its IsSelected flag, and the
 * prefs are saved when the date changes and whenever the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.ValueConverters;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using static Obvodor.Views.Components.MenuPopup;

namespace Obvodor.Views.Confession
{
    public partial class ConfessionLandingPage : ObvodorPage
    {
        /// <summary>
        /// Each read of this property creates a new Confession resource instance.
        /// </summary>
        protected override Models.PrayResource CurrentResource => new Models.PrayResource.Confession();

        private Models.Confession ConfessionData { get; set; }

        private List<ListGrouping<string, Models.Confession.Option>> SelectedOptions { get; set; }

        /// <summary>
        /// This snapshot of the saved selection ids is refreshed in OnAppearing.
        /// </summary>
        private ObservableCollection<string> LastSelectedIds { get; set; }

        private Models.Confession.Examination selectedExaminationSet;

        /// <summary>
        /// The setter does all the work of switching examinations: it regroups the options,
        /// persists the id and rebinds the list. Assign through the property, not the field.
        /// </summary>
        private Models.Confession.Examination SelectedExaminationSet {
            get => selectedExaminationSet;
            set
            {
                selectedExaminationSet = value;

                // Each section becomes one group, keyed by its name and holding its options. A
                // null examination makes SelectedOptions null, which empties the list.
                SelectedOptions = SelectedExaminationSet
                    ?.Sections.Select(s => new ListGrouping<string, Models.Confession.Option>(s.Name, s.Options))
                    ?.ToList();

                // The id is kept in the prefs so that Init can restore the same examination next
                // time.
                UserPrefs.Confession.ExaminationId = SelectedExaminationSet?.Id;

                // ExaminationListView exists only after InitializeComponent has run, so this
                // setter must not be used earlier in Init.
                ExaminationListView.ItemsSource = SelectedOptions;
            }
        }

        public ConfessionLandingPage() : base(false)
        {
            // Init is async void, so the constructor returns at its first await. The controls are
            // built and bound only after the data has loaded.
            Init();
        }

        private async void Init()
        {
            ConfessionData = await Models.Confession.GetAsync();

            // The context is set before InitializeComponent, so the XAML's bindings start from the
            // loaded data.
            BindingContext = ConfessionData;

            InitializeComponent();

            // Set Help item in toolbar
            var helpToolbarItem = new ToolbarItem(i18n.Help, null, () => Help_Clicked(), ToolbarItemOrder.Default, 0)
            {
                IconImageSource = new FontImageSource()
                {
                    FontFamily = FontAwesome.FontSolid,
                    Size = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    Glyph = FontAwesome.QuestionCircle
                }
            };

            ToolbarItems.Add(helpToolbarItem);

            Title = i18n.Confession;

            IntroLayout.BindingContext = UserPrefs.Confession;
            // The intro panel shows while IsIntroVisible is true. The examination list is bound to
            // the inverse further down, so the two take turns.
            IntroLayout.SetBinding(IsVisibleProperty, nameof(UserPrefs.Confession.IsIntroVisible));

            IntroLayoutBackground.Source = "https://media.example/resources/confession.jpg";

            // Set help button in intro layout
            var introButton = new CustomButton(
                () => Help_Clicked(),
                i18n.LearnMoreAboutConfession)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(70, 0),
            };

            introButton.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.SecondaryButtonColor));
            introButton.TextLabel.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));

            InnerIntroLayout.Children.Add(introButton);

            // Set my notes button
            var notesButton = new CustomButton(
                () => Navigation.PushAsync(new CustomExaminationPage()),
                i18n.MyNotes,
                FontAwesome.Pencil)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            notesButton.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.PrimaryBackgroundColor));
            notesButton.TextLabel.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));
            notesButton.IconLabel.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.SecondaryTextColor));
            notesButton.SetDynamicResource(Frame.BorderColorProperty, nameof(Constants.Colors.FadedTextColor));

            ButtonsLayout.Children.Add(notesButton);

            // Set confess button
            var confessBtn = new CustomButton(
                () => {
                    // The checkout page opens modally inside its own NavigationPage and receives
                    // the same ConfessionData this page loaded.
                    Navigation.PushModalAsync(
                        new NavigationPage(new ConfessionCheckoutPage(ConfessionData))
                    );
                })
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // This color is looked up by a literal key, not through Constants.Colors.
            confessBtn.SetDynamicResource(BackgroundColorProperty, "TertiaryButtonColor");
            confessBtn.TextLabel.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.PrimaryBackgroundColor));

            confessBtn.BindingContext = UserPrefs.Confession;
            // Both branches format SelectionIds.Count into the localized ConfessNumber text, so a
            // count of 3 fills its placeholder with 3. Android gets the upper-cased text.
            if (Device.RuntimePlatform == Device.Android)
            {
                confessBtn.TextLabel.SetBinding(
                    Label.TextProperty,
                    path: "SelectionIds.Count",
                    stringFormat: i18n.ConfessNumber.ToUpper() ?? "");
            }
            else
            {
                confessBtn.TextLabel.SetBinding(
                    Label.TextProperty,
                    path: "SelectionIds.Count",
                    stringFormat: i18n.ConfessNumber ?? "");
            }

            ButtonsLayout.Children.Add(confessBtn);

            // Other
            var updateLabelTapGestureRecognizer = new TapGestureRecognizer();
            // Tapping UpdateLabel focuses the date picker through Tap_Tapped.
            updateLabelTapGestureRecognizer.Tapped += Tap_Tapped;
            UpdateLabel.GestureRecognizers.Add(updateLabelTapGestureRecognizer);

            // Get selected examination
            SelectedExaminationSet = ConfessionData.Examinations.FirstOrDefault(r => r.Id == UserPrefs.Confession.ExaminationId);

            // Each group header shows its grouping's Key, which is the section name.
            ExaminationListView.GroupHeaderTemplate = new DataTemplate(() => new Controls.SimpleSectionHeaderCell(nameof(ListGrouping<string,string>.Key)));

            ExaminationListView.BindingContext = UserPrefs.Confession;
            // The converter negates the bool, so the list is hidden while the intro is visible.
            ExaminationListView.SetBinding(IsVisibleProperty, nameof(UserPrefs.Confession.IsIntroVisible), BindingMode.Default, new MutateConverter<bool, bool>(b => !b));

            // Maps the saved id to its examination's name. An id that matches no examination, or a
            // null id, falls back to the SelectAnExamination prompt.
            var examinationIdConverter = new MutateConverter<string, string>(id =>
                ConfessionData
                .Examinations
                .FirstOrDefault(r => r.Id == id)?.Name

                ?? i18n.SelectAnExamination
            );

            ExaminationLabel.BindingContext = UserPrefs.Confession;
            ExaminationLabel.SetBinding(Label.TextProperty, "ExaminationId", converter: examinationIdConverter);

            LastConfessionLabel.BindingContext = UserPrefs.Confession;

            // Latest conf
            LastConfessionPicker.MaximumDate = DateTime.Today;
        }

        void Tap_Tapped(System.Object sender, System.EventArgs e)
        {
            // Focusing the DatePicker opens its date selection from the label tap.
            LastConfessionPicker.Focus();
        }

        void ExaminationListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var sectionOption = e.Item as Models.Confession.Option;

            // Flips the option's own flag, so a second tap deselects it.
            sectionOption.IsSelected = !sectionOption.IsSelected;
        }

        void UpdateLastConfession()
        {
            // The picker's date is copied into the prefs and saved at once, without waiting for
            // OnDisappearing.
            UserPrefs.Confession.ConfessedAt = LastConfessionPicker.Date;
            UserPrefs.SaveConfession();
        }

        void LastConfessionPicker_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            UpdateLastConfession();
        }

        void ExaminationPicker_Clicked(object sender, EventArgs e)
        {
            // Examinations without a name are left out of the menu. Each item's action assigns
            // through SelectedExaminationSet, so picking one regroups the list and stores its id.
            var menuItems = from r in ConfessionData.Examinations
                            where r.Name != null
                            select new MenuPopup.MenuItem(r.Name, () =>
                            {
                                SelectedExaminationSet = r;
                            }
                            );

            PopupNavigation.Instance.PushAsync(new MenuPopup(menuItems.ToArray()));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The new collection is a copy, so later changes to SelectionIds do not alter this
            // snapshot.
            LastSelectedIds = new ObservableCollection<string>(UserPrefs.Confession.SelectionIds);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Persists changes made while the page was visible, including the examination id
            // written by the setter.
            UserPrefs.SaveConfession();
        }

        async void Help_Clicked()
        {
            // The toolbar item and the intro button share this handler. The help page opens
            // modally inside its own NavigationPage.
            await Navigation.PushModalAsync(new NavigationPage(new ConfessionHelpPage()));
        }
    }
}
