/*
 * Lets the signed-in user edit their own name and picture and answer a group's profile fields,
 * then saves both. Init builds the layout right away, then awaits the follower record and adds one
 * ProfileFieldAnswer row per group field to FieldsLayout. HandleSave checks those rows with
 * CheckValid and copies their values into the follower. It uploads any picture ReplaceImage left
 * in NewImagePath, updates the account when the name or picture changed, and upserts the follower.
 * GroupDocRowCell and GroupFollowerCell are list cells whose labels and images bind by property
 * name to the item they show.
 */
using System;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using Xamarin.Essentials;
using Xamarin.Forms;
using Obvodor.Views.Controls;

namespace Obvodor.Views.Groups
{
    public class FollowerProfilePage : ObvodorPage
    {
        const double Spacing = 10;

        /// <summary>
        /// Bottom-only margin, so stacked inputs are separated vertically but not horizontally.
        /// </summary>
        readonly Thickness InputSpacing = new Thickness(0, 0, 0, Spacing);

        public Group OurGroup { get; set; }

        public ImageCircle ImagePreview { get; set; }
        SlimButton ReplaceImageButton { get; set; }
        Entry FirstNameEntry { get; set; }
        Entry LastNameEntry { get; set; }
        Follower OurFollower { get; set; }
        string UserId { get; set; }
        StackLayout FieldsLayout { get; set; }
        StackLayout SmallLayout { get; set; }
        /// <summary>
        /// Stays null until the user picks a picture; a non-null value makes HandleSave upload it.
        /// </summary>
        string NewImagePath { get; set; }

        /// <summary>
        /// The page's BindingContext is the group. The Save item exists from the start, and Init
        /// runs without being awaited, so the constructor returns before the follower is loaded.
        /// </summary>
        public FollowerProfilePage(Group group, string userId, bool showCancel = false) : base(false)
        {
            OurGroup = group;
            UserId = userId;

            BindingContext = OurGroup;
            Title = i18n.Profile;
            ToolbarItems.Add(new ToolbarItem(i18n.Save, null, HandleSave));

            Init();
        }

        async void Init()
        {
            ImagePreview = new ImageCircle(80)
            {
                Margin = Spacing,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Shows the account thumbnail when it has one, otherwise a fixed default picture.
            ImagePreview.Source = !string.IsNullOrEmpty(App.State.AuthUser.Thumbnail) ? App.State.AuthUser.Thumbnail : "https://images.example/user.png";

            ReplaceImageButton = new SlimButton(i18n.ReplaceImage)
            {
                HorizontalOptions = LayoutOptions.Center
            };
            ReplaceImageButton.Clicked += ReplaceImage;

            var imageTap = new TapGestureRecognizer();
            // Tapping the preview and pressing the button both open the same picker.
            imageTap.Tapped += ReplaceImage;
            ImagePreview.GestureRecognizers.Add(imageTap);

            // The name entries are prefilled from the account, not from the follower. HandleSave
            // compares them against the account to detect a change.
            FirstNameEntry = new Entry()
            {
                Margin = InputSpacing,
                Text = App.State.AuthUser.FirstName,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            LastNameEntry = new Entry()
            {
                Margin = InputSpacing,
                Text = App.State.AuthUser.LastName,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Two equal star columns place first and last name side by side, each label above its
            // entry, in cells (0,0) and (1,0).
            var namesGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                },

                Children =
                {
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new StatusLabel { Text = i18n.FirstName},
                                FirstNameEntry
                            }
                        }, 0,0
                    },
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new StatusLabel { Text = i18n.LastName},
                                LastNameEntry
                            }
                        }, 1,0
                    }
                }
            };

            // Starts empty and is filled after the follower loads. CheckValid and HandleSave cast
            // every child to ProfileFieldAnswer, so nothing else may be added here.
            FieldsLayout = new StackLayout();

            SmallLayout = new StackLayout
            {
                Padding = 15,
                Children =
                {
                    ImagePreview,
                    ReplaceImageButton,
                    namesGrid,
                    FieldsLayout
                }
            };
            Content = new ScrollView
            {
                Content = SmallLayout
            };

            IsLoading = true;
            OurFollower = await Follower.GetForGroup(OurGroup, UserId);

            IsLoading = false;
            // Someone who does not follow the group has no answers here and nothing to save.
            if (OurFollower == null)
            {
                // Removes the Save item so the page becomes read-only.
                ToolbarItems.Clear();
                return;
            }
            // The answer controls are built only after the follower loads; a save pressed before
            // then finds OurFollower still null and does nothing.
            foreach (var f in OurGroup.ProfileFields)
            {
                // TryGetValue leaves answer null when the follower has no stored answer for that
                // field id, so the row starts blank or unselected.
                OurFollower.ProfileFields.TryGetValue(f.Id, out var answer);
                FieldsLayout.Children.Add(new ProfileFieldAnswer(f, answer));
            }
        }


        async void HandleSave()
        {
            if (OurFollower == null)
            {
                return;
            }
            // For example, a required short-answer field holding three spaces trims to an empty
            // Value. CheckValid then fails, the alert is shown and nothing is written.
            if (CheckValid())
            {
                foreach (ProfileFieldAnswer a in FieldsLayout.Children)
                {
                    // Each row's Value replaces the stored answer under its field id. A null
                    // Value, such as an unselected picker, is stored as null.
                    OurFollower.ProfileFields[a.ThisField.Id] = a.Value;
                }

                // Starts from the account's current values, so any part the user did not change is
                // passed through as it was.
                var imageRef = App.State.AuthUser.ImageReference;
                string firstName = App.State.AuthUser.FirstName;
                string lastName = App.State.AuthUser.LastName;
                bool changedDisplay = false;
                if (NewImagePath != null)
                {
                    IsLoading = true;
                    // Uploads under "users/" plus the account id. The returned reference replaces
                    // the old image reference.
                    imageRef = await StorageHelper.StoreImageAsync(NewImagePath, "users/" + App.State.AuthUser.Id);
                    IsLoading = false;
                    changedDisplay = true;
                }
                // For example, with account "Ann"/"Lee" and entries "Ann"/"Li", the last names
                // differ. Both names are then taken from the entries and the display counts as
                // changed.
                if (firstName != FirstNameEntry.Text || lastName != LastNameEntry.Text)
                {
                    firstName = FirstNameEntry.Text;
                    lastName = LastNameEntry.Text;
                    changedDisplay = true;
                }

                if (changedDisplay)
                {
                    IsLoading = true;
                    // All three values are sent even when only one changed. This is why they were
                    // seeded from the account above.
                    await App.State.AuthUser.UpdateNameAndImage(firstName, lastName, imageRef);
                    IsLoading = false;

                    // Copies the account's resulting full name and thumbnail into the follower
                    // record, so the saved follower shows the updated display.
                    OurFollower.Username = App.State.AuthUser.FullName;
                    OurFollower.Thumbnail = App.State.AuthUser.Thumbnail;
                }

                IsLoading = true;
                // Only the follower record is written here; the account was updated above when the
                // display changed.
                await OurFollower.UpsertAsync(overwrite: false);
                // The page is popped only after the upsert completes.
                await Navigation.PopAsync();
                IsLoading = false;
            }
            else
            {
                await DisplayAlert(i18n.CompleteProfile, i18n.MissingFieldsMessage, i18n.Ok);
            }
        }

        /// <summary>
        /// ORs a flag for each required row whose Value is null, empty or whitespace; optional rows
        /// never fail. Returns true when no required row is blank, including when there are no rows
        /// at all.
        /// </summary>
        bool CheckValid()
        {
            bool checkBad = false;
            foreach (ProfileFieldAnswer a in FieldsLayout.Children)
            {
                if (a.IsRequired)
                {
                    checkBad |= string.IsNullOrWhiteSpace(a.Value);
                }
            }

            return !checkBad;
        }


        /// <summary>
        /// Opens the picker with cropping. A blank result, as when the user cancels, keeps any
        /// earlier selection and preview.
        /// </summary>
        async void ReplaceImage(object sender, EventArgs e)
        {
            IsLoading = true;
            var result = await MediaFilePicker.PickAndCropAsync();
            IsLoading = false;

            if (string.IsNullOrWhiteSpace(result))
            {
                return;
            }

            NewImagePath = result;
            // The preview shows the local file at once; the upload waits until HandleSave.
            ImagePreview.Source = ImageSource.FromFile(result);

        }
    }

    /// <summary>
    /// One answer row per profile field. It holds a title and exactly one input control, chosen by
    /// field kind: multiple choice first, then short answer, otherwise a multi-line editor.
    /// </summary>
    public class ProfileFieldAnswer : StackLayout
    {
        public ProfileField ThisField { get; set; }
        public StatusLabel Name { get; set; }
        public Entry ShortAnswer { get; set; }
        public Editor LongAnswer { get; set; }
        public Picker OptionsPicker { get; set; }
        public bool IsRequired => ThisField.IsRequired;

        /// <summary>
        /// Reads the same control the constructor created, tested in the same order, so it never
        /// reads a control left null. Picker answers are the selected item's ToString, or null with
        /// no selection. Text answers are trimmed, and null text stays null.
        /// </summary>
        public string Value
        {
            get
            {
                if (ThisField.IsMultChoice)
                {
                    return OptionsPicker.SelectedItem?.ToString();
                }
                if (ThisField.IsShortAnswer)
                {
                    return ShortAnswer.Text?.Trim();
                }
                return LongAnswer.Text?.Trim();
            }
        }
        public object ProfileField { get; internal set; }

        public ProfileFieldAnswer(ProfileField field, string answer)
        {
            ThisField = field;
            Name = new StatusLabel(field.Title);
            Children.Add(Name);
            if (field.IsMultChoice)
            {
                OptionsPicker = new Picker
                {
                    ItemsSource = field.MultChoiceOptions,
                    SelectedItem = field.MultChoiceOptions.FirstOrDefault(o => o.Option == answer)
                };
                Children.Add(OptionsPicker);
            }
            else if (field.IsShortAnswer)
            {
                // Short answers are capped at 50 characters, long answers at 1500.
                ShortAnswer = new Entry
                {
                    Text = answer,
                    MaxLength = 50
                };
                Children.Add(ShortAnswer);
            }
            else
            {
                LongAnswer = new Editor
                {
                    Text = answer,
                    MaxLength = 1500,
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    Keyboard = Keyboard.Default
                };
                // The editor is wrapped in a frame with 1-unit padding so the frame's background
                // shows as a thin border around it.
                var inputBox = new Frame
                {
                    Padding = 1,
                    HasShadow = false,
                    CornerRadius = 3,
                    Content = LongAnswer
                };
                // A dynamic resource, so the background follows the "SecondaryBackgroundColor"
                // resource if it changes while the page is shown.
                inputBox.SetDynamicResource(BackgroundColorProperty, "SecondaryBackgroundColor");
                Children.Add(inputBox);
            }

        }
    }


    /// <summary>
    /// List cell for a group document. An 80-unit left column holds either an image or a text
    /// detail, and the star column to its right holds title and body.
    /// </summary>
    public class GroupDocRowCell : ViewCell
    {
        Grid PostGrid { get; set; }
        Label TitleLabel { get; set; }
        Views.CustomRenderers.LinkableLabel BodyLabel { get; set; }
        Controls.ImageCircle DetailsImage { get; set; }
        Label DetailsLabel { get; set; }

        public GroupDocRowCell()
        {

            // One auto-height row, so the cell grows with its tallest column.
            PostGrid = new Grid { Padding = 8 };
            PostGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            PostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            PostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            TitleLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 5),
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            BodyLabel = new Views.CustomRenderers.LinkableLabel
            {
                FontSize = 13
            };
            DetailsImage = new Controls.ImageCircle(80)
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            DetailsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold
            };


            var imageStack = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    DetailsImage, DetailsLabel
                }
            };
            var bodyStack = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    TitleLabel, BodyLabel
                }
            };


            PostGrid.Children.Add(imageStack, 0, 0);
            PostGrid.Children.Add(bodyStack, 1, 0);

            View = PostGrid;
        }

        /// <summary>
        /// Binds by property name against the current BindingContext. Title and body hide when
        /// blank. DetailsType "image" shows only the image and "text" shows only the label; any
        /// other value hides both. DetailsContent feeds whichever one is visible.
        /// </summary>
        protected void ResetBindings()
        {
            TitleLabel.SetBinding(Label.TextProperty, "Title");
            TitleLabel.SetBinding(Label.IsVisibleProperty, "Title", converter: new Views.ValueConverters.MutateConverter<string, bool>(t => !string.IsNullOrWhiteSpace(t)));

            BodyLabel.SetBinding(Label.TextProperty, "Body");
            BodyLabel.SetBinding(Label.IsVisibleProperty, "Body", converter: new Views.ValueConverters.MutateConverter<string, bool>(b => !string.IsNullOrWhiteSpace(b)));

            DetailsImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "DetailsContent");
            DetailsImage.SetBinding(Label.IsVisibleProperty, "DetailsType", converter: new Views.ValueConverters.MutateConverter<string, bool>(t => t == "image"));

            DetailsLabel.SetBinding(Label.TextProperty, "DetailsContent");
            DetailsLabel.SetBinding(Label.IsVisibleProperty, "DetailsType", converter: new Views.ValueConverters.MutateConverter<string, bool>(t => t == "text"));
        }

        /// <summary>
        /// Calls the base first, then rebinds each time the cell is given a new item.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ResetBindings();
        }
    }

    /// <summary>
    /// List cell for one follower: thumbnail, username and an admin crown, in three columns of 40,
    /// star and 40 units.
    /// </summary>
    public class GroupFollowerCell : ViewCell
    {
        public Grid CellGrid { get; set; }
        public Label TitleLabel { get; set; }
        public Controls.ImageCircle ThumbnailImage { get; set; }
        public IconButton AdminIcon { get; set; }

        public GroupFollowerCell()
        {
            // The crown is input-transparent, so taps on it pass through to the cell. It is
            // visible only when the bound item's IsAdmin is true.
            AdminIcon = new Controls.IconButton(Resources.FontAwesome.Crown)
            {
                FontFamily = Resources.FontAwesome.FontSolid,
                TextColor = Constants.Colors.Yellow,
                InputTransparent = true
            };
            AdminIcon.SetBinding(Label.IsVisibleProperty, "IsAdmin");

            CellGrid = new Grid
            {
                Padding = new Thickness(5, 10),

                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // A single star row gives all three columns the full cell height.
                        Height = new GridLength(1, GridUnitType.Star),
                    },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(40),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(40),
                    }
                }
            };

            TitleLabel = new Label
            {
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Bindings are set once here and resolve against whatever item the list assigns as
            // BindingContext.
            TitleLabel.SetBinding(Label.TextProperty, "Username");


            ThumbnailImage = new Controls.ImageCircle
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            ThumbnailImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Thumbnail");

            CellGrid.Children.Add(ThumbnailImage, 0, 0);
            CellGrid.Children.Add(TitleLabel, 1, 0);
            CellGrid.Children.Add(AdminIcon, 2, 0);

            View = CellGrid;
        }
    }
}
