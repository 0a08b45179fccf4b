/*
 * Builds a page for writing or editing a group's challenge post, with English and Spanish titles
 * and bodies, a link toggle, start and end dates, a card color and an icon. The constructor fills
 * every control from the challenge when it already exists. As the user makes choices, the color
 * picker writes color keys straight onto ThisChallenge, and the icon menu sets SelectedIcon.
 * Saving checks the English fields, copies text, tags, dates and icon onto the challenge, and
 * writes it to the group's Challenge subcollection. It then sends the group's whole customLinks
 * map back and pops the page. Deleting removes the link entry, deletes the document, drops the
 * item from the nearest posts list on the navigation stack and pops back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Models.Groups;
using Obvodor.Resources;
using Obvodor.ViewModels;
using Obvodor.Views.Components;
using EmailValidation;
using FFImageLoading.Forms;
using Mivitor.Xampfire.Firestore.Models;
using Plugin.ContactService.Shared;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using MenuItem = Obvodor.Views.Components.MenuPopup.MenuItem;

// ReSharper disable AssignNullToNotNullAttribute

namespace Obvodor.Views.Groups
{
    public class ObvodorPostEditor : AutocompletePage
    {

		Post ThisPost { get; set; }

        Challenge ThisChallenge { get; set; }

        Label EnTitleLabel { get; set; }
		Label EsTitleLabel { get; set; }
		Entry EnTitleEntry { get; set; }
		Entry EsTitleEntry { get; set; }

		Label EnBodyLabel { get; set; }
		Label EsBodyLabel { get; set; }
		HintEditor EnRichEditor { get; set; }
		HintEditor EsRichEditor { get; set; }

		StackLayout MainLayout { get; set; }

		Label SwitchLabel { get; set; }
		Switch LinkTitleSwitch { get; set; }
		StackLayout LinkLayout { get; set; }

		Label StartDateLabel { get; set; }
		Label EndDateLabel { get; set; }
		DatePicker StartDatePicker { get; set; }
		DatePicker EndDatePicker { get; set; }

		Label ColorLabel { get; set; }
		Picker ColorPicker { get; set; }

        Label IconLabel { get; set; }
		Button IconPickerButton { get; set; }

		Button DeleteButton { get; set; }

		/// <summary>
		/// The group that owns the challenge; its CustomLinks dictionary is read by the link switch
		/// and both editors, and is changed in place by save and delete before being written back.
		/// </summary>
		public Group ThisGroup { get; set; }

        string selectedIcon;

		/// <summary>
		/// Keeps the chosen icon glyph and mirrors it onto the button. It changes the button's text
		/// and font only once IconPickerButton exists, so setting it before the button is built
		/// only stores the value.
		/// </summary>
		string SelectedIcon
		{
			get => selectedIcon;
			set
			{
				selectedIcon = value;
				if(IconPickerButton != null)
				{
					IconPickerButton.Text = value;
					IconPickerButton.FontFamily = FontAwesome.FontLight;
				}
			}
		}

		/// <summary>
		/// Holds the most recent icon popup; a new one replaces it on each tap of the icon button.
		/// </summary>
		MenuPopup Menu { get; set; }

		/// <summary>
		/// Wires up every control in a fixed order. Each control must exist before it is placed in
		/// MainLayout, and SelectedIcon must be set after IconPickerButton is created so the setter
		/// can update the button. For an existing challenge, each text field is filled with only
		/// its own language (tryOtherLang: false), so an empty Spanish translation stays empty
		/// rather than showing the English text.
		/// </summary>
		public ObvodorPostEditor(Group group, Challenge challenge)
        : base(false)
        {
            ShouldSlideForKeyboard = true;
			ThisGroup = group;

            ThisChallenge = challenge;
            // Challenge is assignable to Post, so both properties refer to the same object.
            ThisPost = ThisChallenge;

			Title = ThisChallenge.IsNew ? i18n.NewPost : i18n.EditPost;

			// The toolbar label depends on whether the challenge is new, but either way the button
			// runs SavePost.
			ToolbarItems.Add(new ToolbarItem(ThisChallenge.IsNew ? i18n.PostVerb : i18n.Save, null, SavePost));

            DeleteButton = new Button()
            {
                BackgroundColor = Constants.Colors.Red,
                TextColor = Constants.Colors.White,
				VerticalOptions = LayoutOptions.End,
				Text = i18n.Delete,

				IsVisible = !ThisChallenge.IsNew
            };

            DeleteButton.Clicked += DeleteButton_Clicked;

			EnTitleLabel = new Label()
            {
                Text = "English Title:"
            };

			// Starts with the plain Title. For an existing challenge, the English translation
			// below replaces it.
			EnTitleEntry = new Entry()
			{
				Text = ThisChallenge.Title,
				MaxLength = 50
			};

			if (!ThisChallenge.IsNew)
			{
				EnTitleEntry.Text = ThisChallenge.TranslatedTitle.GetTranslated(lang: "en", tryOtherLang: false);
			}

			EnBodyLabel = new Label()
            {
                Text = "English Content:"
            };

            // Both editors are given the same CustomLinks dictionary instance from the group, not
            // a copy made here.
            EnRichEditor = new HintEditor(this, ThisGroup.CustomLinks);
            EnRichEditor.Editor.Language = "en";

            EnRichEditor.Editor.MaxLength = 40000;
            EnRichEditor.Editor.Placeholder = i18n.SaySomething;
            EnRichEditor.Editor.FontSize = 14;
            EnRichEditor.Editor.ShowAutocompleteResultsAbove = false;
            EnRichEditor.BackgroundColor = Constants.Colors.PrimaryBackgroundColor;

			if (!ThisChallenge.IsNew)
			{
				EnRichEditor.Editor.Text = ThisChallenge.TranslatedBody.GetTranslated(lang: "en", tryOtherLang: false);
			}

			Frame enEditorFrame = new Frame()
            {
                HasShadow = false,
                CornerRadius = 3,
                Padding = new Thickness(1),
                Content = EnRichEditor,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            enEditorFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, nameof(Constants.Colors.SecondaryBackgroundColor));

			EsTitleLabel = new Label()
			{
				Text = "Spanish Title:"
			};

			// A new challenge shows the same Title in both title entries. An existing one is
			// refilled below with its Spanish text only.
			EsTitleEntry = new Entry()
			{
				Text = ThisChallenge.Title,
				Placeholder = "Defaults to English if omitted",
				MaxLength = 50
			};

			if (!ThisChallenge.IsNew)
			{
				EsTitleEntry.Text = ThisChallenge.TranslatedTitle.GetTranslated(lang: "es", tryOtherLang: false);
			}

			EsBodyLabel = new Label()
			{
				Text = "Spanish Content:"
			};

			EsRichEditor = new HintEditor(this, ThisGroup.CustomLinks);
            EsRichEditor.Editor.Language = "es";

			EsRichEditor.Editor.MaxLength = 24950;
			EsRichEditor.Editor.Placeholder = "Defaults to English if omitted";
			EsRichEditor.Editor.FontSize = 14;
			EsRichEditor.Editor.ShowAutocompleteResultsAbove = false;
			EsRichEditor.BackgroundColor = Constants.Colors.PrimaryBackgroundColor;

			if (!ThisChallenge.IsNew)
			{
				EsRichEditor.Editor.Text = ThisChallenge.TranslatedBody.GetTranslated(lang: "es", tryOtherLang: false);
			}

			Frame esEditorFrame = new Frame()
			{
				HasShadow = false,
				CornerRadius = 3,
				Padding = new Thickness(1),
				Content = EsRichEditor,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			esEditorFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, nameof(Constants.Colors.SecondaryBackgroundColor));

			SwitchLabel = new Label
			{
				Text = "Allow this page to be linked?",
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// The switch starts on when the group's links already hold this challenge's document
			// path. The empty-string fallback covers a new challenge with no path yet, because
			// Dictionary.ContainsKey throws on a null key.
			LinkTitleSwitch = new Switch()
			{
                IsToggled = ThisGroup.CustomLinks.ContainsKey(ThisChallenge.DocRefPath ?? ""),
                HorizontalOptions = LayoutOptions.End
			};

			LinkLayout = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					SwitchLabel,
					LinkTitleSwitch
				}
			};

			StartDateLabel = new Label()
            {
                Text = "Start Date:"
            };

			// MinimumDate is taken when the page is built, so dates earlier than that cannot be
			// picked, other than an existing challenge's stored dates (below).
			StartDatePicker = new DatePicker
			{
                MinimumDate = DateTime.Now
			};

			EndDateLabel = new Label()
            {
                Text = "End Date:"
            };

			EndDatePicker = new DatePicker
			{
				MinimumDate = DateTime.Now
			};

            // Only existing challenges load their stored dates. New ones keep the picker default.
            // A stored date earlier than the minimum lowers it, so saving keeps the date.
            if (!ThisChallenge.IsNew)
            {
                if (ThisChallenge.StartsAt < StartDatePicker.MinimumDate)
                    StartDatePicker.MinimumDate = ThisChallenge.StartsAt;
                StartDatePicker.Date = ThisChallenge.StartsAt;
            }

			if (!ThisChallenge.IsNew)
			{
				if (ThisChallenge.EndsAt < EndDatePicker.MinimumDate)
					EndDatePicker.MinimumDate = ThisChallenge.EndsAt;
				EndDatePicker.Date = ThisChallenge.EndsAt;
			}

			IconLabel = new Label()
            {
                Text = "Icon:"
            };

			// During construction SelectedIcon is still null here, so the button first reads
			// "Choose an icon". For an existing challenge, the text is replaced a few lines below
			// through the SelectedIcon setter.
			IconPickerButton = new Button()
            {
                HeightRequest = 40,
                FontSize = 18,
                Text = SelectedIcon == null ? "Choose an icon" : SelectedIcon
			};

            IconPickerButton.SetDynamicResource(Button.TextColorProperty, nameof(Constants.Colors.FadedTextColor));
			IconPickerButton.SetDynamicResource(BackgroundColorProperty, nameof(Constants.Colors.SecondaryBackgroundColor));

			if (!ThisChallenge.IsNew)
			{
				IconPickerButton.FontFamily = FontAwesome.FontLight;
				SelectedIcon = ThisChallenge.Icon;
			}

			IconPickerButton.Clicked += IconPickerButton_Clicked;

			ColorLabel = new Label()
			{
                Text = "Card Color:"
			};

			// While this initializer runs, ColorPicker has not been assigned yet, so the Title
			// expression evaluates to "Select a color".
			ColorPicker = new Picker()
			{
                ItemsSource = new List<string>() 
                {
                    "Yellow",
                    "White",
                    "Blue",
                    "Purple",
                    "Green",
                    "Red"
                },
                Title = (ColorPicker?.SelectedItem == null ? "Select a color" : ColorPicker.SelectedItem.ToString())
			};

			// The picker's items are the plain color names, which match the values stored in
			// CompletedCardColor, so that field is used to preselect the entry. This is done
			// before the handler is attached, so loading an existing challenge does not rerun the
			// color mapping.
			ColorPicker.SelectedItem = ThisChallenge?.CompletedCardColor;	
            ColorPicker.SetDynamicResource(Picker.TitleColorProperty, nameof(Constants.Colors.SecondaryTextColor));

			ColorPicker.SelectedIndexChanged += ColorPicker_SelectedIndexChanged;

			StackLayout detailsLayout = new StackLayout()
			{
				Children =
				{
					StartDateLabel,
					StartDatePicker,
					EndDateLabel,
					EndDatePicker,
					ColorLabel,
					ColorPicker,
					IconLabel,
					IconPickerButton
				}
			};
            
			// The English fields and the link switch come first, then the Spanish fields, then
			// dates, color and icon. The delete button is last and is shown only for an existing
			// challenge.
			MainLayout = new StackLayout()
            {
                Children =
                {
					EnTitleLabel,
					EnTitleEntry,
                    EnBodyLabel,
                    enEditorFrame,
					LinkLayout,
					EsTitleLabel,
					EsTitleEntry,
					EsBodyLabel,
					esEditorFrame,
                    detailsLayout,
                    DeleteButton
                }
            };

            MainLayout.Margin = new Thickness(20, 10);

            Content = new ScrollView()
            {
                Content = MainLayout
            };
        }

        /// <summary>
        /// Turns the picked color name into four color keys on ThisChallenge: the card and
        /// completed-card colors, and the matching text colors. For example, "Blue" gives CardColor
        /// "AccentBlue", CompletedCardColor "Blue", and White for both text colors. Yellow and
        /// White use DarkGray text.
        /// </summary>
        void ColorPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (ColorPicker.SelectedItem.ToString())
            {
                case "Yellow":
                {
                    ThisChallenge.CardColor = "AccentYellow";
                    ThisChallenge.CompletedCardColor = "Yellow";
                    ThisChallenge.TextColor = "DarkGray";
                    ThisChallenge.CompletedTextColor = "DarkGray";
                }
                break;
				case "White":
				{
					ThisChallenge.CardColor = "OffWhite";
					ThisChallenge.CompletedCardColor = "White";
					ThisChallenge.TextColor = "DarkGray";
					ThisChallenge.CompletedTextColor = "DarkGray";
				}
				break;
                case "Blue":
				{
					ThisChallenge.CardColor = "AccentBlue";
					ThisChallenge.CompletedCardColor = "Blue";
					ThisChallenge.TextColor = "White";
					ThisChallenge.CompletedTextColor = "White";
				}
				break;
                case "Purple":
				{
					ThisChallenge.CardColor = "AccentPurple";
					ThisChallenge.CompletedCardColor = "Purple";
					ThisChallenge.TextColor = "White";
					ThisChallenge.CompletedTextColor = "White";
				}
				break;
                case "Green":
				{
					ThisChallenge.CardColor = "AccentGreen";
					ThisChallenge.CompletedCardColor = "Green";
					ThisChallenge.TextColor = "White";
					ThisChallenge.CompletedTextColor = "White";
				}
				break;
                case "Red":
				{
					ThisChallenge.CardColor = "AccentRed";
					ThisChallenge.CompletedCardColor = "Red";
					ThisChallenge.TextColor = "White";
					ThisChallenge.CompletedTextColor = "White";
				}
				break;
                // Any name not in the list falls back to the same values as "Yellow".
                default:
				{
					ThisChallenge.CardColor = "AccentYellow";
					ThisChallenge.CompletedCardColor = "Yellow";
					ThisChallenge.TextColor = "DarkGray";
					ThisChallenge.CompletedTextColor = "DarkGray";
				}
                break;
            }
        }

		/// <summary>
		/// The popup is rebuilt on every tap so that selected reflects the current icon. Each
		/// option's action sets SelectedIcon, which updates the button through the setter.
		/// </summary>
		async void IconPickerButton_Clicked(object sender, EventArgs e)
		{
			// Each option's selected flag compares the stored glyph with its own glyph, so the
			// current icon shows as chosen when the popup opens.
			MenuItem bellOption = new MenuItem(
				"Bell",
				() => { SelectedIcon = FontAwesome.Bell; },
				icon: FontAwesome.Bell,
				selected: SelectedIcon == FontAwesome.Bell
			);

			MenuItem bibleOption = new MenuItem(
				"Bible",
				() => { SelectedIcon = FontAwesome.Bible; },
				icon: FontAwesome.Bible,
				selected: SelectedIcon == FontAwesome.Bible
			);

			MenuItem hostOption = new MenuItem(
				"Host",
				() => { SelectedIcon = FontAwesome.PlusCircle; },
				icon: FontAwesome.PlusCircle,
				selected: SelectedIcon == FontAwesome.PlusCircle
			);

			MenuItem chaliceOption = new MenuItem(
				"Chalice",
				() => { SelectedIcon = FontAwesome.Chalice; },
				icon: FontAwesome.Chalice,
				selected: SelectedIcon == FontAwesome.Chalice
			);

			MenuItem kingOption = new MenuItem(
				"Crown 1",
				() => { SelectedIcon = FontAwesome.ChessKing; },
				icon: FontAwesome.ChessKing,
				selected: SelectedIcon == FontAwesome.ChessKing
			);

			MenuItem queenOption = new MenuItem(
				"Crown 2",
				() => { SelectedIcon = FontAwesome.ChessQueen; },
				icon: FontAwesome.ChessQueen,
				selected: SelectedIcon == FontAwesome.ChessQueen
			);

			MenuItem crownOption = new MenuItem(
				"Crown 3",
				() => { SelectedIcon = FontAwesome.Crown; },
				icon: FontAwesome.Crown,
				selected: SelectedIcon == FontAwesome.Crown
			);

			MenuItem churchOption = new MenuItem(
				"Church",
				() => { SelectedIcon = FontAwesome.Church; },
				icon: FontAwesome.Church,
				selected: SelectedIcon == FontAwesome.Church
			);

			MenuItem crossOption = new MenuItem(
				"Cross",
				() => { SelectedIcon = FontAwesome.Cross; },
				icon: FontAwesome.Cross,
				selected: SelectedIcon == FontAwesome.Cross
			);

			MenuItem doveOption = new MenuItem(
				"Dove",
				() => { SelectedIcon = FontAwesome.Dove; },
				icon: FontAwesome.Dove,
				selected: SelectedIcon == FontAwesome.Dove
			);

			MenuItem dumbbellOption = new MenuItem(
				"Dumbbell",
				() => { SelectedIcon = FontAwesome.Dumbbell; },
				icon: FontAwesome.Dumbbell,
				selected: SelectedIcon == FontAwesome.Dumbbell
			);

			MenuItem fireOption = new MenuItem(
				"Fire",
				() => { SelectedIcon = FontAwesome.Fire; },
				icon: FontAwesome.Fire,
				selected: SelectedIcon == FontAwesome.Fire
			);

			MenuItem fishOption = new MenuItem(
				"Fish",
				() => { SelectedIcon = FontAwesome.Fish; },
				icon: FontAwesome.Fish,
				selected: SelectedIcon == FontAwesome.Fish
			);

			MenuItem prayKneelOption = new MenuItem(
				"PrayKneel",
				() => { SelectedIcon = FontAwesome.Pray; },
				icon: FontAwesome.Pray,
				selected: SelectedIcon == FontAwesome.Pray
			);

			MenuItem prayOption = new MenuItem(
				"Pray",
				() => { SelectedIcon = FontAwesome.PrayingHands; },
				icon: FontAwesome.PrayingHands,
				selected: SelectedIcon == FontAwesome.PrayingHands
			);

			// Only the options listed here appear in the popup, in this order. Their order here
			// decides the order the user sees, not the order in which they were declared above.
			Menu = new MenuPopup(
				bellOption,
				bibleOption,
				kingOption,
				queenOption,
				crownOption,
				doveOption,
				fireOption,
				fishOption,
				hostOption,
				chaliceOption,
				prayKneelOption,
				prayOption
			)
			{
				IsSelectable = true
			};

			// The push returns once the popup is shown. The icon changes later, when an option's
			// action runs.
			await PopupNavigation.Instance.PushAsync(Menu);
		}

        /// <summary>
        /// Deletes the challenge and leaves the editor. The link entry is removed from the group
        /// first, then the challenge document is deleted, then the open list is updated so it no
        /// longer shows the item.
        /// </summary>
        async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            IsLoading = true;

			string docRefPath = ThisChallenge.DocRefPath;

			// The group is updated only when it actually had a link for this challenge, which
			// avoids a write when there is nothing to remove.
			if (ThisGroup.CustomLinks.ContainsKey(docRefPath))
			{
				ThisGroup.CustomLinks.Remove(docRefPath);
                await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new Dictionary<string, object>()
                    {
                        { "customLinks", ThisGroup.CustomLinks }
                    });
			}

			await ThisGroup.GetSubcollectionRef<Challenge>().GetDocument(ThisChallenge.Id).DeleteAsync();

			IsLoading = false;

			// Walks the navigation stack from the top down and removes the challenge from the
			// first posts list it finds. It might be a tab viewer, a group profile or a journey
			// profile, and break stops after that one page.
			foreach (var page in Navigation.NavigationStack.Reverse())
            {
                if (page is TabViewer tabViewer)
                {
                    tabViewer.PostsViewModel.RemoveItem(ThisChallenge);
                    break;
                }
                else if (page is GroupProfilePage<Models.Groups.Group> profilePage)
                {
                    profilePage.PostsViewModel.RemoveItem(ThisChallenge);
                    break;
                }
                else if (page is GroupProfilePage<Journey> journeyPage)
                {
                    journeyPage.PostsViewModel.RemoveItem(ThisChallenge);
                    break;
                }
            }

			// Returns to the tab viewer when one is on the stack. Otherwise it returns to the
			// group profile page.
			if(Navigation.NavigationStack.Any(p => p is TabViewer))
			{
				await Navigation.PopToAsync(typeof(TabViewer));
			}
			else
			{
				await Navigation.PopToAsync(typeof(GroupProfilePage<Models.Groups.Group>));
			}
        }

        /// <summary>
        /// Saves the edited challenge. An empty English title or body stops the save with an alert
        /// before anything is changed. Once past the checks, the challenge is rebuilt from the
        /// controls, written to Firestore, the group's link map is updated, and the page is popped.
        /// </summary>
        async void SavePost()
        {
            if (string.IsNullOrWhiteSpace(EnTitleEntry.Text))
            {
                await DisplayAlert(i18n.Warning, i18n.MissingTitleMessage, i18n.Ok);
                return;
            }

			if (string.IsNullOrWhiteSpace(EnRichEditor.Editor.Text))
			{
				await DisplayAlert(i18n.Warning, i18n.MissingContentMessage, i18n.Ok);
				return;
			}

            // Fresh translation objects and tag lists are made on every save. Text left over from
            // before is dropped, and only what is in the four fields now is kept.
            ThisChallenge.TranslatedTitle = new TranslatedString();
            ThisChallenge.TranslatedBody = new TranslatedString();

			ThisChallenge.TranslatedTags = new Dictionary<string, List<TagIndex>>();
			ThisChallenge.TranslatedTags.Add("en", new List<TagIndex>());
			ThisChallenge.TranslatedTags.Add("es", new List<TagIndex>());

			ThisChallenge.TranslatedTitle.SetTranslated(EnTitleEntry.Text.Trim(), lang: "en");
			ThisChallenge.TranslatedBody.SetTranslated(EnRichEditor.Editor.Text.Trim(), lang: "en");
            ThisChallenge.TranslatedTags["en"] = EnRichEditor.Editor.Tags;

			// The Spanish fields may be empty or null; null becomes an empty string before Trim,
			// so an untouched Spanish field is stored as "".
			ThisChallenge.TranslatedTitle.SetTranslated((EsTitleEntry.Text ?? "").Trim(), lang: "es");
			ThisChallenge.TranslatedBody.SetTranslated((EsRichEditor.Editor.Text ?? "").Trim(), lang: "es");
			ThisChallenge.TranslatedTags["es"] = EsRichEditor.Editor.Tags;


            // The pickers' dates are copied back as they are. For an existing challenge, the
            // pickers were set from the stored dates in the constructor, so unchanged dates are
            // saved as before.
            ThisChallenge.StartsAt = StartDatePicker.Date;
            ThisChallenge.EndsAt = EndDatePicker.Date;
			ThisChallenge.Icon = SelectedIcon;

			IsLoading = true;

            // Only a new challenge gets a generated id. An existing one keeps its id and path, so
            // the save writes to the same document.
            if (ThisChallenge.IsNew)
            {
				// ThisChallenge is typed as Challenge, so the check holds for any non-null value
				// and the path comes from the group's Challenge subcollection.
				var path = ThisChallenge is Challenge ? ThisGroup.GetSubcollectionRef<Challenge>().GetPath() : ThisGroup.GetSubcollectionRef<Post>().GetPath();
				ThisChallenge.SetId<Models.Groups.Post>(Obvodor.Framework.Google.Firebase.Firestore.GenerateUid(), path);
            }

			var challenge = ThisChallenge;
			await ThisGroup.GetSubcollectionRef<Challenge>().AddAsync(ref challenge);

            // The link map is keyed by the challenge's document path, read here after the save
            // call.
            var docRefPath = this.ThisChallenge.DocRefPath;

            // When the switch is on, the link's value is the English title as typed, without
            // trimming. When it is off, any existing link for this path is removed.
            if(LinkTitleSwitch.IsToggled)
            {
				ThisGroup.CustomLinks[docRefPath] = EnTitleEntry.Text;
            }
            else if(ThisGroup.CustomLinks.ContainsKey(docRefPath))
            {
                ThisGroup.CustomLinks.Remove(docRefPath);
            }

            // The whole customLinks map is sent as one field. This runs on every save, even when
            // the switch caused no change.
            await ThisGroup.GetDocumentRef<Group>().UpdateAsync(new Dictionary<string, object>()
            {
                { "customLinks", ThisGroup.CustomLinks }
            });

            IsLoading = false;

            // IsLoading is cleared before popping, so the spinner is off by the time the previous
            // page shows.
            await Navigation.PopAsync();
        }

        protected override void OnAppearing()
		{	
			base.OnAppearing();
		}
        void SetBell()
        {
            SelectedIcon = FontAwesome.Bell;
        }
	}
}
