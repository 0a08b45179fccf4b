/*
 * Collects onboarding answers: location and parish, preferred Bible, language, age, vocation,
 * profession and gender. Callers read them through public read-only properties. A private view
 * model is the BindingContext and holds the parish, location, Bible and the IsAdult and IsLaity
 * flags. Bindings on those flags show or hide the vocation, profession and details inputs as
 * answers change. After every control is built, Init prefills them from App.State.AuthUser. The
 * parish and Bible pickers open as modal pages and write their result back into the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Obvodor.Framework;
using Obvodor.Models.Groups;
using static Obvodor.Models.User;
using Obvodor.Models.Bible;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Obvodor.ViewModels;
using static Obvodor.Models.User.ProfileObject;

namespace Obvodor.Views.OnBoarding
{
    public class SurveyView : ContentView
    {
        /// <summary>
        /// This instance is the BindingContext, so every SetBinding path below names one of its
        /// properties.
        /// </summary>
        SurveyViewModel ViewModel { get; set; }
        
        public Group SelectedParish => ViewModel.SelectedParish;

        public HomeLocObject SelectedLocation => ViewModel.SelectedLocation;

        public BibleVersion SelectedBible
        {
            get => ViewModel.SelectedBible;
            set => ViewModel.SelectedBible = value;
        }

        ParishPickerPage ParishPicker { get; set; }

        SelectableButton BiblePickerButton { get; set; }

        SelectableButton MaleButton { get; set; }
        SelectableButton FemaleButton { get; set; }
        /// <summary>
        /// Returns null when neither button is selected. The button commands set both flags
        /// together, so at most one ends up selected.
        /// </summary>
        public string Gender
        {
            get
            {
                if (MaleButton.Selected) return "Male";
                else if (FemaleButton.Selected) return "Female";
                else return null;
            }
        }

        Picker AgePicker { get; set; }

        public int Age
        {
            get
            {
                // Returns -1 when the selected item is not an integer string, such as the
                // placeholder at index 0 or no selection at all.
                if (int.TryParse((string)AgePicker.SelectedItem, out var age))
                    return age;
                return -1;
            }
        }

        Picker VocationPicker { get; set; }

        public string Vocation
        {
            get
            {
                // Index 0 is the "Select" placeholder and -1 means no selection, so both return
                // null.
                if (VocationPicker.SelectedIndex <= 0)
                    return null;
                return (string)VocationPicker.SelectedItem;
            }
        }

        Picker JobPicker { get; set; }

        public string Profession
        {
            get
            {
                // As with Vocation, the placeholder at index 0 or no selection returns null.
                if (JobPicker.SelectedIndex <= 0)
                    return null;
                return (string)JobPicker.SelectedItem;
            }
        }

        Picker LanguagePicker { get; set; }

        public string PreferredLanguage
        {
            get
            {
                // Needs a selected language. With none, SelectedItem is null and reading Name
                // throws.
                return ((System.Globalization.CultureInfo)LanguagePicker.SelectedItem).Name;
            }
        }

        Entry VocationDetailsEntry { get; set; }

        public string VocationDetails => VocationDetailsEntry.Text;

        readonly Thickness InputSpacing = new Thickness(0,0,0,10);

        public SurveyView()
        {
            ViewModel = new SurveyViewModel();
            BindingContext = ViewModel;
            
            // The button's Selected state and text come only from the SelectedLocation bindings
            // set below.
            var ParishPickerButton = new SelectableButton
            {
                Margin = InputSpacing,
                Command = new Command(OpenParishPicker),
            };
            var ParishLabel = new Label() { HorizontalTextAlignment = TextAlignment.Center };

            // The initial Selected value is replaced once the SelectedBible binding below is
            // applied.
            BiblePickerButton = new SelectableButton
            {
                Margin = InputSpacing,
                Command = new Command(OpenBiblePicker),
                Selected = true
            };

            // One ParishPickerPage is created here and reused for every open, so its state carries
            // over between opens.
            ParishPicker = new ParishPickerPage();
            // A chosen home sets both parish and location in the view model, which updates the
            // bound button and label, and then closes the modal.
            ParishPicker.HomeSelected += (sender, e) =>
            {
                ViewModel.SelectedParish = e.Parish;
                ViewModel.SelectedLocation = e.Location;
                Navigation.PopModalAsync();
            };
            // The button appears selected once a location exists. Its text is the city, or the
            // MyLocation label when no location is set.
            ParishPickerButton.SetBinding(
                SelectableButton.SelectedProperty,
                nameof(ViewModel.SelectedLocation),
                converter: new ValueConverters.MutateConverter<HomeLocObject, bool>(g => g != null));
            ParishPickerButton.SetBinding(
                Button.TextProperty,
                nameof(ViewModel.SelectedLocation),
                converter: new ValueConverters.MutateConverter<HomeLocObject, string>(g => g?.City ?? i18n.MyLocation));

            ParishLabel.SetBinding(
                Label.TextProperty,
                nameof(ViewModel.SelectedParish),
                converter: new ValueConverters.MutateConverter<Group, string>(g => g?.Name ?? i18n.NoParish));

            // The Bible button is selected only while a version is set, and it shows that
            // version's Title.
            BiblePickerButton.SetBinding(
                SelectableButton.SelectedProperty,
                nameof(ViewModel.SelectedBible),
                converter: new ValueConverters.MutateConverter<BibleVersion, bool>(b => b != null));
            BiblePickerButton.SetBinding(
                Button.TextProperty,
                nameof(ViewModel.SelectedBible),
                converter: new ValueConverters.MutateConverter<BibleVersion, string>(b => b?.Title));

            // Range yields 87 consecutive ages starting at MinimumAge, so if MinimumAge were 13
            // the list would run from "13" to "99". The placeholder is then inserted at index 0.
            var ages = Enumerable.Range(Constants.Values.MinimumAge, 87).Select(i => i.ToString()).ToList();
            ages.Insert(0, i18n.Select);

            AgePicker = new Picker()
            {
                Margin = InputSpacing,
                ItemsSource = ages,
                SelectedIndex = 0
                
            };
            // IsAdult is true only when the pick parses and is at least AdultAge. The placeholder
            // gives false, which hides the whole vocation section.
            AgePicker.SelectedIndexChanged += (sender, e) =>
            {
                ViewModel.IsAdult = int.TryParse(AgePicker.SelectedItem.ToString(), out var age) && age >= Constants.Values.AdultAge;
            };

            // Items are stored as untranslated keys, and ItemDisplayBinding translates them only
            // for display. So Vocation returns the key, for example "Married", not the shown text.
            VocationPicker = new Picker()
            {
                Margin = InputSpacing,
                ItemsSource = new List<string>()
                {
                    "Select",
                    "Single",
                    "Married",
                    "Widow",
                    "Deacon",
                    "Priest",
                    "Religious",
                    "Seminarian",
                    "Novitiate"
                },
                ItemDisplayBinding = new Binding(".", converter: new ValueConverters.MutateConverter<string,string>(Framework.i18n.Translate))
            };
            VocationPicker.SelectedIndexChanged += (sender, e) =>
            {
                // Single, Married and Widow count as laity. IsLaity shows the profession picker
                // and hides the details entry.
                ViewModel.IsLaity = VocationPicker.SelectedItem != null && (
                    VocationPicker.SelectedItem.Equals("Single") ||
                    VocationPicker.SelectedItem.Equals("Married") ||
                    VocationPicker.SelectedItem.Equals("Widow"));
            };

            // Like VocationPicker, this stores keys and translates only what is displayed, so
            // Profession returns keys such as "Retired".
            JobPicker = new Picker()
            {
                Margin = InputSpacing,
                ItemsSource = new List<string>()
                {
                    "Select",
                    "Student",
                    "Working",
                    "StayAtHomeParent",
                    "Unemployed",
                    "Retired"
                },
                ItemDisplayBinding = new Binding(".", converter: new ValueConverters.MutateConverter<string,string>(Framework.i18n.Translate))
            };
            var JobPickerStack = new StackLayout
            {
                Children =
                {
                    new StatusLabel { Text=i18n.Profession },
                    JobPicker
                }
            };
            // The profession input shows only for laity.
            JobPickerStack.SetBinding(IsVisibleProperty, nameof(ViewModel.IsLaity));

            // It starts hidden, and after that only the binding below controls whether it shows.
            VocationDetailsEntry = new Entry
            {
                Margin = InputSpacing,
                IsVisible = false,
                Placeholder = Framework.i18n.ParishOrOrder
            };
            // IsLaity is raised on every vocation pick, so the converter reads the new index. It
            // shows the entry for a chosen vocation that is not laity.
            VocationDetailsEntry.SetBinding(IsVisibleProperty,
                nameof(ViewModel.IsLaity),
                converter: new ValueConverters.MutateConverter<bool, bool>(b => !b && VocationPicker.SelectedIndex > 0)
                );

            // Each gender command sets both buttons' Selected flags, which keeps the two choices
            // exclusive.
            MaleButton = new SelectableButton()
            {
                Text = i18n.Male,
                WidthRequest = 120,
                Command = new Command(() =>
                {
                    MaleButton.Selected = true;
                    FemaleButton.Selected = false;
                })
            };

            FemaleButton = new SelectableButton
            {
                Text = i18n.Female,
                WidthRequest = 120,
                Command = new Command(() =>
                {
                    MaleButton.Selected = false;
                    FemaleButton.Selected = true;
                })
            };

            var GenderPickerStack = new StackLayout
            {
                Margin = InputSpacing,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children =
                {
                    MaleButton,
                    FemaleButton
                }
            };

            // The initial index is the first supported culture whose two-letter code equals
            // App.CurrentLanguage. With no match FindIndex gives -1, and nothing is selected.
            LanguagePicker = new Picker()
            {
                Margin = InputSpacing,
                ItemsSource = i18n.Language.SupportedLanguages,
                ItemDisplayBinding = new Binding("EnglishName"),
                SelectedIndex = i18n.Language.SupportedLanguages.FindIndex(_ => _.TwoLetterISOLanguageName == App.CurrentLanguage)
            };

            var VocationPickerStack = new StackLayout
            {
                Children =
                {
                    new StatusLabel { Text = i18n.Vocation },
                    VocationPicker,
                    VocationDetailsEntry,
                    JobPickerStack,
                    GenderPickerStack
                }
            };

            // Vocation, details, profession and gender show only while IsAdult is true. Hidden
            // controls keep their values, and the public properties still return them.
            VocationPickerStack.SetBinding(IsVisibleProperty, nameof(ViewModel.IsAdult));

            var content = new StackLayout
            {
                Children =
                {
                    new StatusLabel(i18n.MyLocation),
                    ParishPickerButton,
                    new StatusLabel(i18n.Parish),
                    ParishLabel,
                    new StatusLabel(i18n.PreferredBible),
                    BiblePickerButton,
                    new StatusLabel(i18n.PreferredLanguage),
                    LanguagePicker,
                    new StatusLabel(i18n.Age),
                    AgePicker,
                    VocationPickerStack
                }
            };

            Content = content;
            // Init runs last because it sets selections on controls that must already exist.
            Init();
        }

        void Init()
        {
            // Moving VocationPicker from no selection to the placeholder runs its handler, which
            // sets IsLaity to false and refreshes the details entry.
            VocationPicker.SelectedIndex = 0;
            JobPicker.SelectedIndex = 0;
            AgePicker.SelectedIndex = 0;
            // The user's stored Bible preference replaces whatever the view model held.
            SelectedBible = App.State.AuthUser.Preferences.BibleVersion;
            var profile = App.State.AuthUser.Profile;
            if (profile != null)
            {
                ViewModel.SelectedLocation = profile.HomeLocation;
                // The parish Group is built only from the profile's stored id and name, not loaded
                // from anywhere.
                ViewModel.SelectedParish = new Group
                {
                    Id = profile.HomeParishId,
                    Name = profile.HomeParishName
                };
                // A non-blank MissingParishLocation becomes the parish's address.
                if (!string.IsNullOrWhiteSpace(profile.MissingParishLocation))
                {
                    ViewModel.SelectedParish.Location = new GroupLocation
                    {
                        Address = profile.MissingParishLocation,
                    };
                }
                // Any gender value other than exactly "Male" or "Female" leaves both buttons
                // unselected.
                MaleButton.Selected = profile.Gender == "Male" ? true : false;
                FemaleButton.Selected = profile.Gender == "Female" ? true : false;
                if (profile.BirthYear > 0)
                    AgePicker.SelectedItem = (DateTime.Now.Year - profile.BirthYear).ToString();
                if (!string.IsNullOrWhiteSpace(profile.Vocation))
                    VocationPicker.SelectedItem = profile.Vocation;
                if (!string.IsNullOrWhiteSpace(profile.Profession))
                    JobPicker.SelectedItem = profile.Profession;
                // The details text is restored even when the entry is hidden.
                VocationDetailsEntry.Text = profile.VocationDetails;
            }
        }

        void OpenBiblePicker(object obj)
        {
            // The picker starts with the current Bible, and its Selected event writes the new
            // version into the view model through SelectedBible.
            var picker = new BiblePicker(SelectedBible);
            picker.Selected += Bible_Selected;
            Navigation.PushModalAsync(new NavigationPage(picker));
        }

        void Bible_Selected(object sender, BiblePicker.SelectedArgs e)
        {
            SelectedBible = e.SelectedBibleVersion;
        }

        void OpenParishPicker()
        {
            // Each open wraps the same ParishPicker in a new NavigationPage. The bar colors use
            // dynamic resources, so they follow the PrimaryColor and PrimaryTextColor resources.
            NavigationPage navigationPage = new NavigationPage(ParishPicker);
            navigationPage.SetDynamicResource(NavigationPage.BarBackgroundColorProperty, "PrimaryColor");
            navigationPage.SetDynamicResource(NavigationPage.BarTextColorProperty, "PrimaryTextColor");
            navigationPage.ToolbarItems.Add(new ToolbarItem
            {
                Text = i18n.Cancel,
                Command = new Command(CloseParishPicker)
            });
            Navigation.PushModalAsync(navigationPage);
        }

        void CloseParishPicker()
        {
            // Because ParishPicker is reused across opens, cancelling clears its HasShown flag
            // before the modal is popped.
            ParishPicker.HasShown = false;
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Changes to these properties drive the bindings on the buttons, the parish label and the
        /// visibility of the vocation section.
        /// </summary>
        class SurveyViewModel : BaseViewModel
        {
            Group selectedParish;
            public Group SelectedParish
            {
                get => selectedParish;
                set => SetProperty(ref selectedParish, value);
            }

            BibleVersion selectedBible;
            public BibleVersion SelectedBible
            {
                get => selectedBible;
                set => SetProperty(ref selectedBible, value);
            }

            HomeLocObject selectedLocation;
            public HomeLocObject SelectedLocation
            {
                get => selectedLocation;
                set => SetProperty(ref selectedLocation, value);
            }

            bool isLaity;
            public bool IsLaity
            {
                get => isLaity;
                set
                {
                    // The change is raised on every assignment, even an unchanged value. So
                    // switching from Deacon to Priest, which is false to false, still refreshes
                    // the details entry binding.
                    isLaity = value;
                    OnPropertyChanged();
                }
            }

            bool isAdult;
            public bool IsAdult
            {
                get => isAdult;
                set => SetProperty(ref isAdult, value);
            }
        }
    }
}
