/*
 * Builds a page where the signed-in user edits their profile, with every starting value read from
 * App.State.AuthUser. The constructor builds the whole layout in one pass: image and optional
 * stats grid, name entries, an email row chosen by auth provider, survey, theme picker, analytics
 * labels, logout button and version label, plus a Save toolbar item. Picking an image through
 * ReplaceImage only records a local path and updates the preview. OnSaveClicked uploads that
 * image, sends the entry and survey values to UpdateFullProfile, and on success upserts the user,
 * reinitialises the root tabs and pops the page. EmailEntry is created only on the password
 * branch, so otherwise the save sends a null email.
 */
using FFImageLoading.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Models;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Obvodor.Views.Components;
using Obvodor.Views.OnBoarding;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Users
{
    public class ProfilePage : ObvodorPage
    {
        /// <summary>
        /// One value serves as margin, ScrollView padding, logout top margin and the version
        /// label's font size, so changing it changes all of them.
        /// </summary>
        const double Spacing = 10;
        /// <summary>
        /// Only the bottom side is set, so stacked entries get a gap below each one and none above.
        /// </summary>
        readonly Thickness InputSpacing = new Thickness(0, 0, 0, Spacing);

        ImageCircle ImagePreview { get; set; }
        UserStatsOverview StatsOverview { get; set; }
        SlimButton ReplaceImageButton { get; set; }
        SlimButton InviteFriendButton { get; set; }
        Entry FirstNameEntry { get; set; }
        Entry LastNameEntry { get; set; }
        Entry EmailEntry { get; set; }
        SurveyView Survey { get; set; }
        /// <summary>
        /// Expression-bodied, so each access reads App.State.AuthUser again rather than a value
        /// captured when the page was built.
        /// </summary>
        User ThisUser => App.State.AuthUser;
        /// <summary>
        /// Stays null until a pick returns a non-blank path; OnSaveClicked uploads an image only
        /// when this is non-null.
        /// </summary>
        string NewImagePath { get; set; }

        public ProfilePage() : base(false)
        {
            Title = i18n.Profile;

            // Falls back to a fixed placeholder image when the thumbnail is null or empty.
            ImagePreview = new ImageCircle(80)
            {
                Margin = Spacing,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = !string.IsNullOrEmpty(App.State.AuthUser.Thumbnail) 
                    ? App.State.AuthUser.Thumbnail
                    : "https://obvodor.example/assets/images/user-thumb.png"
            };

            ReplaceImageButton = new SlimButton(i18n.ReplaceImage)
            {
                HorizontalOptions = LayoutOptions.Center
            };
            // The button and a tap on the image both call the same ReplaceImage handler.
            ReplaceImageButton.Clicked += ReplaceImage;
            var tapImageRecognizer = new TapGestureRecognizer();
            tapImageRecognizer.Tapped += ReplaceImage;
            ImagePreview.GestureRecognizers.Add(tapImageRecognizer);

            // Starts with the current first name; OnSaveClicked reads .Text back from this same
            // instance.
            FirstNameEntry = new Entry
            {
                Margin = InputSpacing,
                Text = App.State.AuthUser.FirstName,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            LastNameEntry = new Entry
            {
                Margin = InputSpacing,
                Text = App.State.AuthUser.LastName,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            Survey = new SurveyView();

            var gridTextTop = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength (1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)}
                },
                Children =
                {
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new StatusLabel(null)
                                {
                                    Text = i18n.FirstName
                                },
                                FirstNameEntry,
                            }
                        },
                        0,
                        0
                    },
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new StatusLabel(null)
                                {
                                    Text = i18n.LastName
                                },
                                LastNameEntry,
                            }
                        },
                        1,
                        0
                    },
                }
            };

            var gridTextBottom = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength (1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)}
                },
                Children =
                {
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new StatusLabel(i18n.FirstName),
                                FirstNameEntry,
                            },
                             HorizontalOptions = LayoutOptions.FillAndExpand
                        },
                        0,
                        0
                    },
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new StatusLabel(i18n.LastName),
                                LastNameEntry,
                            },
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        },
                        1,
                        0
                    },
                }
            };

            // Row one (star height) holds the image and row two (35 absolute) holds the replace
            // button; it starts with one column, and a second is added only when stats are shown.
            var gridImageAndStats = new Grid
            {
                Margin = new Thickness(0, 0, 0, 20),
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition{ Height = new GridLength(35, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength (1, GridUnitType.Star) },
                }
            };
            gridImageAndStats.Children.Add(ImagePreview, 0, 0);
            gridImageAndStats.Children.Add(ReplaceImageButton, 0, 1);

            // When ShowUserStats is off, StatsOverview and InviteFriendButton stay null and the
            // single column centres the image across the full width.
            if (App.State.Globals.ShowUserStats)
            {
                gridImageAndStats.ColumnDefinitions.Add(
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                );

                StatsOverview = new UserStatsOverview
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };

                InviteFriendButton = new SlimButton(i18n.InviteAFriend)
                {
                    HorizontalOptions = LayoutOptions.Center
                };
            
            
                // The invite popup is pushed with animation and the returned task is not awaited.
                InviteFriendButton.Clicked += (sender, e) => 
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance
                        .PushAsync(new Invites.AppInvitePage(), true);
                };

                gridImageAndStats.Children.Add(StatsOverview, 1, 0);
                gridImageAndStats.Children.Add(InviteFriendButton, 1, 1);
            }
            

            // The order of these children, followed by the Add calls below, sets the top-to-bottom
            // order on screen.
            var stackLayout = new StackLayout
            {
                Children =
                {
                    gridImageAndStats,
                    gridTextBottom,
                    new StatusLabel(i18n.Email)
                }
            };

            // The provider checks run in a fixed order and only the first match adds a row, so a
            // user with several linked providers sees one. An OAuth match shows the email
            // read-only through OauthLayout. The password match adds an editable entry. If nothing
            // matches, the email label has nothing under it and EmailEntry stays null.
            var authProviders = Framework.Google.Firebase.Auth.AuthProviderIds;
            if (authProviders.Contains("apple.com"))
            {
                stackLayout.Children.Add(OauthLayout(FontAwesome.Apple));
            }
            else if (authProviders.Contains("google.com"))
            {
                stackLayout.Children.Add(OauthLayout(FontAwesome.Google));
            }
            else if (authProviders.Contains("facebook.com"))
            {
                stackLayout.Children.Add(OauthLayout(FontAwesome.Facebook));
            }
            // password
            else if (authProviders.Contains("password"))
            {
                EmailEntry = new Entry
                {
                    Margin = InputSpacing,
                    Text = App.State.AuthUser.Email,
                };

                stackLayout.Children.Add(EmailEntry);
            }

            stackLayout.Children.Add(Survey);
            stackLayout.Children.Add(new ThemePickerView());

            stackLayout.Children.Add(new StatusLabel(i18n.Analytics));
            stackLayout.Children.Add(new StatusLabel(i18n.AnalyticsDescription));

            var logoutButton = new Button { Text = i18n.Logout, Margin = new Thickness(0, Spacing, 0, 0) };
            // LogoutAsync is started on a thread-pool task that is not awaited, so the command
            // returns at once.
            logoutButton.Command = new Command(() =>
            {
                Task.Run(App.State.AuthUser.LogoutAsync);
            });
            logoutButton.BackgroundColor = Constants.Colors.Red;
            logoutButton.TextColor = Constants.Colors.White;
            stackLayout.Children.Add(logoutButton);

            // Shows VersionName and VersionCode joined by a dot after a leading "v", in the small
            // Spacing-sized font.
            stackLayout.Children.Add(new Label
            {
                Text = $"v{Environment.VersionName}.{Environment.VersionCode}",
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Spacing
            });

            // Save runs OnSaveClicked; no other handler on this page writes the edited values
            // back.
            ToolbarItems.Add(new ToolbarItem
            {
                Text = i18n.Save,
                Command = new Command(OnSaveClicked),
            });
            
            // base layout
            Content = new ScrollView
            {
                Padding = Spacing,
                Content = stackLayout
            };
        }

        /// <summary>
        /// A null or blank path, as when the picker is dismissed, returns early and keeps both the
        /// previous preview and NewImagePath. Nothing is uploaded here; the upload waits for Save.
        /// </summary>
        async void ReplaceImage(object sender, EventArgs e)
        {
            var imgPath = await MediaFilePicker.PickAndCropAsync();
            if (string.IsNullOrWhiteSpace(imgPath)) return;
            NewImagePath = imgPath;
            ImagePreview.Source = ImageSource.FromFile(imgPath);
        }

        /// <summary>
        /// Builds a horizontal row of a brand glyph from the icon font followed by the user's email
        /// as plain text. The email cannot be edited here.
        /// </summary>
        StackLayout OauthLayout(string brandIcon)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, Spacing)
            };
            layout.Children.Add(new Label
            {
                FontFamily = FontAwesome.FontBrands,
                Text = brandIcon,
                FontSize = 26,
                VerticalOptions = LayoutOptions.Center
            });
            layout.Children.Add(new Label
            {
                Text = App.State.AuthUser.Email,
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center
            });
            return layout;
        }

        async void OnSaveClicked()
        {
            // Only the first name is checked, and whitespace alone counts as empty. The last name
            // and survey values are passed on unchecked.
            if (string.IsNullOrWhiteSpace(FirstNameEntry.Text)) 
            {
                await App.Instance.MainPage.DisplayAlert(i18n.NameInvalid, i18n.NameCriteria, i18n.Ok);
                return;
            }

            // IsLoading is reset at the end even when the upload or update below throws.
            IsLoading = true;
            try
            {
                // Keeps the stored image reference unless a new image was picked. A new image is
                // stored under "users/" plus the user id, and the call returns the reference that
                // replaces it.
                var imageReference = App.State.AuthUser.ImageReference;
                if (NewImagePath != null)
                {
                    imageReference = await Framework.Google.StorageHelper.StoreImageAsync(NewImagePath, $"users/{App.State.AuthUser.Id}");
                }

                var updated = await ThisUser.UpdateFullProfile(
                    firstName: FirstNameEntry.Text,
                    lastName: LastNameEntry.Text,
                    imageRef: imageReference,
                    email: EmailEntry?.Text,
                    homeParish: Survey.SelectedParish,
                    homeLocation: Survey.SelectedLocation,
                    age: Survey.Age,
                    gender: Survey.Gender,
                    vocation: Survey.Vocation,
                    vocationDetails: Survey.VocationDetails,
                    profession: Survey.Profession,
                    preferredLanguage: Survey.PreferredLanguage,
                    bibleVersion: Survey.SelectedBible
                );

                // When the update returns false, nothing follows: the page stays open and no
                // message is shown. On true, the pop waits for the upsert and the tab Init, so an
                // exception from either lands in the catch and the page stays open.
                if (updated)
                {
                    await App.State.AuthUser.UpsertAsync(false);
                    App.Instance.RootTabPage.Init();
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // The page stays open with the edits in place.
            }
            finally
            {
                // Runs on success, on false and after an exception, so the loading state never
                // stays on.
                IsLoading = false;
            }
        }
    }
}
