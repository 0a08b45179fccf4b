/*
 * Onboarding form where a signed-in user confirms a first name, an optional last name and a
 * profile thumbnail, pre-filled from App.State.AuthUser. Tapping the image or the replace button
 * runs ReplaceImage, which picks and crops a file and only remembers its path for later. The Get
 * Started button runs HandleSave. HandleSave checks the first name, uploads any picked image,
 * compares the names with the stored ones, and raises Completed only if something changed, before
 * awaiting the profile update. The form scrolls beneath a fixed button laid over the bottom of the
 * page.
 */
using System;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.Models;
using Obvodor.Models.Bible;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.OnBoarding
{
    public class UserInfoIntroPage : ObvodorPage
    {
        /// <summary>
        /// A public delegate field, raised only from HandleSave when a name or the image changed,
        /// with FieldsSet set to true.
        /// </summary>
        public EventHandler<CompletedEventArgs> Completed;
        /// <summary>
        /// Height of the bottom button. The last-name margin and the button's position constraints
        /// both depend on it.
        /// </summary>
        private const double ButtonHeight = 60;
        private const double Spacing = 15;

        private Label IntroLabel { get; set; }
        private Label DescLabel { get; set; }

        private ImageCircle ImagePreview { get; set; }
        private Entry FirstNameEntry { get; set; }
        private Entry LastNameEntry { get; set; }
        private Button ReplaceImageButton { get; set; }

        private Button NextButton { get; set; }

        private StackLayout InfoLayout { get; set; }

        /// <summary>
        /// Null until the user picks an image. HandleSave uploads it only when set.
        /// </summary>
        private string NewImagePath { get; set; }

        public UserInfoIntroPage() : base(false)
        {
            // Hides the navigation bar, so the user cannot navigate back from this page.
            NavigationPage.SetHasNavigationBar(this, false);
            Init();
        }

        private void Init()
        {
            IntroLabel = new Label
            {
                Text = i18n.InfoPageTitle,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };

            DescLabel = new Label
            {
                Text = i18n.InfoPageDesc,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Italic
            };

            var thumbnailLabel = new Label
            {
                Text = i18n.Thumbnail + ":"
            };

            var size = 120;
            ImagePreview = new ImageCircle(size)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // An empty or null stored thumbnail shows a default avatar image.
            ImagePreview.Source = string.IsNullOrEmpty(App.State.AuthUser.Thumbnail) ? "https://obvodor.example/user.png" : App.State.AuthUser.Thumbnail;
  
            ReplaceImageButton = new SlimButton(i18n.ReplaceImage)
            {
                HorizontalOptions = LayoutOptions.Center
            };
            // The button and a tap on the image (below) share one handler, so either one starts
            // the same picker.
            ReplaceImageButton.Clicked += ReplaceImage;

            var replaceImageTap = new TapGestureRecognizer();
            replaceImageTap.Tapped += ReplaceImage;
            ImagePreview.GestureRecognizers.Add(replaceImageTap);

            FirstNameEntry = new Entry
            {
                Text = App.State.AuthUser.FirstName,
            };

            var firstNameStack = new StackLayout
            {
                Children =
                {
                    new Label { Text = i18n.FirstName + ":" },
                    FirstNameEntry
                }
            };

            // The last name is optional: CheckValid checks only the first name.
            LastNameEntry = new Entry
            {
                Text = App.State.AuthUser.LastName,
                Placeholder = i18n.Optional,
            };

            var lastNameStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 75),
                Children =
                {
                    new Label { Text = i18n.LastName + ":" },
                    LastNameEntry
                }
            };

            InfoLayout = new StackLayout
            {
                Margin = Spacing,
                Spacing = Spacing,
                Children =
                {
                    IntroLabel,
                    DescLabel,
                    thumbnailLabel,
                    ImagePreview,
                    ReplaceImageButton,
                    firstNameStack,
                    lastNameStack
                }
            };

            var nextButton = new PrimaryButton
            {
                CornerRadius = 30,
                Text = i18n.GetStarted,
                Command = new Command(HandleSave)
            };

            // The scroll view fills the parent, and the button is added after it, so it is drawn
            // on top at the bottom.
            var layout = new RelativeLayout();
            layout.Children.Add(
                    new ScrollView
                    {
                        Content = InfoLayout
                    },
                    Constraint.RelativeToParent(p => p.X),
                    Constraint.RelativeToParent(p => p.Y),
                    Constraint.RelativeToParent(p => p.Width),
                    Constraint.RelativeToParent(p => p.Height)
                );
            // The button insets 15 from the left edge and is 30 narrower, giving 15 on each side.
            // In a 400x800 parent at the origin it sits at (15, 725), 370 wide and 60 tall.
            layout.Children.Add(
                    nextButton,
                    Constraint.RelativeToParent(p => p.X + Spacing),
                    Constraint.RelativeToParent(p => p.Height - ButtonHeight - Spacing),
                    Constraint.RelativeToParent(p => p.Width - 30),
                    Constraint.Constant(ButtonHeight)
                );

            Content = layout;
        }

        async void HandleSave()
        {
            if (CheckValid())
            {
                // Starts from the stored values, so an unchanged part is sent back as it was.
                var imageReference = App.State.AuthUser.ImageReference;
                var firstName = App.State.AuthUser.FirstName;
                var lastName = App.State.AuthUser.LastName;
                var isNameOrImageUpdated = false;

                if (NewImagePath != null)
                {
                    IsLoading = true;
                    // The picked file is stored under "users/{id}", and the returned reference
                    // replaces the old one.
                    imageReference = await StorageHelper.StoreImageAsync(NewImagePath, "users/" + App.State.AuthUser.Id);
                    IsLoading = false;
                    isNameOrImageUpdated = true;
                }
                // Any difference from the stored names counts as a change, and both entry values
                // are then used.
                if (firstName != FirstNameEntry.Text || lastName != LastNameEntry.Text)
                {
                    firstName = FirstNameEntry.Text;
                    lastName = LastNameEntry.Text;
                    isNameOrImageUpdated = true;
                }

                if (isNameOrImageUpdated)
                {
                    IsLoading = true;
                    // Completed fires before the profile update is awaited, so listeners see it
                    // while the update is still running.
                    Completed?.Invoke(this, new CompletedEventArgs
                    {
                        FieldsSet = true
                    });
                    await App.State.AuthUser.UpdateNameAndImage(firstName, lastName, imageReference);
                    IsLoading = false;
                }
            }
            else
            {
                await DisplayAlert(
                    i18n.CompleteProfile,
                    i18n.NameCriteria,
                    i18n.Ok);
            }
        }

        private bool CheckValid()
        {
            var isInvalid = false;
            // Whitespace-only text counts as empty.
            if (string.IsNullOrWhiteSpace(FirstNameEntry.Text)) { isInvalid = true; }

            return !isInvalid;
        }

        async void ReplaceImage(object sender, EventArgs e)
        {
            // The loading indicator covers the whole pick-and-crop step.
            IsLoading = true;

            var path = await MediaFilePicker.PickAndCropAsync();

            IsLoading = false;

            // A cancelled pick returns an empty path, which keeps any earlier picked image and
            // preview.
            if (string.IsNullOrWhiteSpace(path)) { return; }

            NewImagePath = path;
            ImagePreview.Source = ImageSource.FromFile(path);

        }

    }
}
