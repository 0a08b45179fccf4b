/*
 * Lets the user choose between following the OS theme automatically and picking light or dark by
 * hand. Each choice is written to UserPrefs and applied through App.Instance, and
 * SetButtonOutlines re-reads the stored theme after every change to mark the selected button. The
 * manual buttons hide themselves through a binding to the automatic switch, so no handler has to
 * change their visibility.
 */
using System;
using Obvodor.Framework;
using Obvodor.Injections;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class ThemePickerView : ContentView
    {
        private Grid innerLayout;
        private SwitchCell setAutomaticallyCell;
        private SelectableButton lightThemeButton;
        private SelectableButton darkThemeButton;
        private Models.User user { get { return App.State.AuthUser; } }

        public ThemePickerView()
        {
            // Clearing the preference first keeps the stored flag false on systems that cannot
            // follow the OS, where the switch is never shown.
            if(!Environment.OsSupportsDarkMode)
            {
                UserPrefs.SelectThemeAutomatically = false;
            }

            var innerStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            setAutomaticallyCell = new SwitchCell
            {
                Text = i18n.SetThemeAutomatically
            };

            // The initial value is set before the Toggled handler is attached, so building the
            // view neither writes the preference nor refreshes the theme.
            setAutomaticallyCell.Switch.IsToggled = UserPrefs.SelectThemeAutomatically;

            setAutomaticallyCell.Switch.Toggled += HandleSetAutomaticallyCellToggled;

            innerLayout = new Grid {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // Binding to the switch itself, through the inverting converter, shows the button grid
            // only while automatic selection is off.
            innerLayout.BindingContext = setAutomaticallyCell.Switch;

            innerLayout.SetBinding(IsVisibleProperty, 
                "IsToggled", BindingMode.Default, 
                new MutateConverter<bool, bool>(t => !t));

            innerLayout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            // Two equal star columns give each theme button half of the width.
            innerLayout.ColumnDefinitions.Add(new ColumnDefinition {
                Width = new GridLength(1, GridUnitType.Star)
            });
            innerLayout.ColumnDefinitions.Add(new ColumnDefinition {
                Width = new GridLength(1, GridUnitType.Star)
            });


            lightThemeButton = new SelectableButton {
                Text = i18n.LightTheme
            };

            lightThemeButton.Command = new Command(() => {
                HandleThemeButtonPressed(AppTheme.Light);
            });

            darkThemeButton = new SelectableButton
            {
                Text = i18n.DarkTheme
            };

            darkThemeButton.Command = new Command(() => {
                HandleThemeButtonPressed(AppTheme.Dark);
            });

            innerLayout.Children.Add(lightThemeButton, 0, 0);
            innerLayout.Children.Add(darkThemeButton, 1, 0);

            innerStack.Children.Add(new StatusLabel(i18n.ThemeOptions));

            if(Environment.OsSupportsDarkMode)
            {
                innerStack.Children.Add(setAutomaticallyCell);
            }

            innerStack.Children.Add(innerLayout);

            SetButtonOutlines();

            Content = innerStack;
        }

        void SetButtonOutlines()
        {
            // Any stored value other than "Light" or "Dark" leaves the selection of both buttons
            // as it was.
            switch(UserPrefs.SelectedTheme)
            {
                case "Light":
                    lightThemeButton.Selected = true;
                    darkThemeButton.Selected = false;
                    break;
                case "Dark":
                    lightThemeButton.Selected = false;
                    darkThemeButton.Selected = true;
                    break;
            }
        }

        async void HandleThemeButtonPressed(AppTheme theme)
        {
            // The preference is stored as the enum name, so AppTheme.Dark becomes "Dark", which is
            // the value SetButtonOutlines matches.
            UserPrefs.SelectedTheme = theme.ToString();
            App.Instance.SetTheme(theme);

            SetButtonOutlines();
        }

        async void HandleSetAutomaticallyCellToggled(object sender, ToggledEventArgs e)
        {
            UserPrefs.SelectThemeAutomatically = e.Value;
                            
            // Turning automatic selection on re-applies the theme at once; turning it off keeps
            // the current theme until a button is pressed.
            if(UserPrefs.SelectThemeAutomatically)
            {
                App.Instance.RefreshTheme();
            }

            SetButtonOutlines();
        }
    }
}
