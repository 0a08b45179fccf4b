/*
 * Shows a list of roles from RolesPickerViewModel, bound to its Roles collection, and lets the
 * user toggle them. The view model starts listening when the page appears, with IsLoading set
 * until that finishes, and stops listening when the page disappears. Selecting a parent role opens
 * a popup organization picker for that role's track, which is handed the view model's
 * UpsertMemberClaim as its callback. The nested label and converters draw each row: an arrow on
 * parent rows that turns when selected, and a checkmark on selected rows.
 */
using System;
using System.Globalization;
using Obvodor.ViewModels;
using Obvodor.Views.Components;
using Xamarin.Forms;
using Obvodor.Views.Controls;
using Obvodor.Resources;
using Rg.Plugins.Popup.Services;
using static Obvodor.ViewModels.Pathways.RolesPickerViewModel;

namespace Obvodor.Views.Pathways
{
    public class RolesPicker : ObvodorPage
    {
        ListView RolesList;
        ViewModels.Pathways.RolesPickerViewModel ViewModel;

        public RolesPicker() : base(false)
        {
            Title = "Select Roles";
            ViewModel = new ViewModels.Pathways.RolesPickerViewModel();
            BindingContext = ViewModel;

            // Each row shows an arrow for parent roles or a blank spacer for other roles, then the
            // title, then a checkmark.
            var template = new DataTemplate(() => {

                var rotaterLabel = new RotaterLabel();
                var textLabel = new Label {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                var checkLabel = new Label {
                    FontFamily = FontAwesome.Font,
                    VerticalOptions = LayoutOptions.Center
                };
                rotaterLabel.SetBinding(RotaterLabel.IsSelectedProperty, "IsSelected");
                rotaterLabel.SetBinding(
                    Label.TextProperty,
                    "IsParent",
                    converter: new IndentConverter());
                textLabel.SetBinding(Label.TextProperty, "Title");
                checkLabel.SetBinding(
                    Label.TextProperty,
                    "IsSelected",
                    converter: new CheckmarkConverter());

                // return an assembled ViewCell
                return new ViewCell {
                    View = new StackLayout {
                        Children = { rotaterLabel, textLabel, checkLabel },
                        Orientation = StackOrientation.Horizontal,
                        Margin = 10
                    }
                };
            });

            RolesList = new ListView {
                ItemTemplate = template,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            RolesList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Roles");
            // The toggle is awaited first, so IsSelected already holds the new state. The popup
            // opens only when a parent role becomes selected, not when it is deselected.
            RolesList.ItemTapped += async (sender, e) => {
                var item = (RoleListItem)e.Item;
                await ViewModel.ToggleRole(item);
                if (item.IsParent && item.IsSelected) {
                    await PopupNavigation.Instance.PushAsync(
                        new PathwaysTrackOrgPicker(
                            ViewModel.GetTrack(item.Id),
                            ViewModel.UpsertMemberClaim
                        )
                    );
                }
            };

            Content = new StackLayout {
                Children = { RolesList }
            };
        }

        /// <summary>
        /// IsLoading stays true until StartListening completes.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            IsLoading = true;
            await ViewModel.StartListening();
            IsLoading = false;
        }

        /// <summary>
        /// Pairs with OnAppearing, so each appearance starts listening again after a stop.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.StopListening();
        }

        /// <summary>
        /// Label with a bindable IsSelected whose changes turn the label.
        /// </summary>
        public class RotaterLabel : Label
        {
            public static readonly BindableProperty IsSelectedProperty =
                BindableProperty.Create(
                    nameof(IsSelected),
                    typeof(bool),
                    typeof(Label),
                    defaultValue: false,
                    defaultBindingMode: BindingMode.OneWay);
            
            public bool IsSelected {
                get => (bool)GetValue(IsSelectedProperty);
                set => SetValue(IsSelectedProperty, value);
            }

            /// <summary>
            /// Turns the label to 90 degrees when selected and back to 0 when not. The animation is
            /// queued on the main thread because RotateTo animates the view.
            /// </summary>
            protected override void OnPropertyChanged(string propertyName = null)
            {
                base.OnPropertyChanged(propertyName);
                if (propertyName == nameof(IsSelected)) {
                    Device.BeginInvokeOnMainThread(async () => {
                        await this.RotateTo(IsSelected ? 90 : 0);
                    });
                }
            }

            public RotaterLabel()
            {
                FontFamily = FontAwesome.Font;
                VerticalOptions = LayoutOptions.Center;
            }
        }

        /// <summary>
        /// True gives the angle-right glyph; false or a non-bool gives two spaces as a blank
        /// spacer. It converts one way only.
        /// </summary>
        public class IndentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is bool b) {
                    if (b) return FontAwesome.AngleRight;
                }
                return "  ";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// True gives the check glyph, anything else an empty string; PlanStepEditorPage also uses
        /// it for its option rows.
        /// </summary>
        public class CheckmarkConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is bool b) {
                    if (b) return FontAwesome.Check;
                }
                return "";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
