namespace Obvodor.Views.Groups
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Obvodor.Extensions;
	using Obvodor.Models.Groups;
	using Mivitor.Xampfire.Firestore.Models;
	using Mivitor.Xampfire.Injections.Firebase.Firestore;
	using Obvodor.Framework;
	using Obvodor.Views.Components;
	using Xamarin.Forms;

	/// <seealso cref="Obvodor.Views.Components.AutocompletePage" />
	public class PostEditor : AutocompletePage
	{
        /// <value>
        /// The this post.
        /// </value>
        private Post ThisPost { get; set; }

        /// <summary>
        /// Gets or sets the title label.
        /// </summary>
        /// <value>
        /// The title label.
        /// </value>
        private Label TitleLabel { get; set; }

        /// <summary>
        /// Gets or sets the title entry.
        /// </summary>
        /// <value>
        /// The title entry.
        /// </value>
        private Entry TitleEntry { get; set; }

        /// <summary>
        /// Gets or sets the body label.
        /// </summary>
        /// <value>
        /// The body label.
        /// </value>
        private Label BodyLabel { get; set; }

        /// <summary>
        /// Gets or sets the rich editor.
        /// </summary>
        /// <value>
        /// The rich editor.
        /// </value>
        private HintEditor RichEditor { get; set; }

        /// <summary>
        /// Gets or sets the main layout.
        /// </summary>
        /// <value>
        /// The main layout.
        /// </value>
        private StackLayout MainLayout { get; set; }

        /// <summary>
        /// The label for the switch.
        /// </summary>
        /// <value>
        /// The switch label.
        /// </value>
        private Label SwitchLabel { get; set; }

        /// <summary>
        /// Gets or sets the switch to determine whether the title of the post should also be the name of the link.
        /// </summary>
        /// <value>
        /// The link title switch.
        /// </value>
        private Switch LinkTitleSwitch { get; set; }

        /// <summary>
        /// Gets or sets the link layout.
        /// </summary>
        /// <value>
        /// The link layout.
        /// </value>
        private StackLayout LinkLayout { get; set; }

        /// <summary>
        /// Gets or sets the delete button.
        /// </summary>
        /// <value>
        /// The delete button.
        /// </value>
        private Button DeleteButton { get; set; }

        /// <summary>
        /// This thid group.
        /// </summary>
        /// <value>
        /// This group.
        /// </value>
        public Models.Groups.Group ThisGroup { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostEditor"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="post">The post.</param>
        public PostEditor(Models.Groups.Group group, Post post) : base(false)
        {
            this.ShouldSlideForKeyboard = true;

            this.ThisGroup = group;
            this.ThisPost = post;
            // IsNew decides both the title and whether the toolbar action reads as posting or
            // saving.
            this.Title = this.ThisPost.IsNew ? i18n.NewPost : i18n.EditPost;
            this.ToolbarItems.Add(new ToolbarItem(this.ThisPost.IsNew ? i18n.PostVerb : i18n.Save, null, this.SavePost, 0, 0));

            // Create Layout
            this.TitleLabel = new Label() { Text = i18n.Title };
            this.TitleEntry = new Entry()
            {
                Text = this.ThisPost.Title,
                MaxLength = 50,
            };

            this.SwitchLabel = new Label()
            {
                Text = i18n.AllowLink,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The switch starts on when this post's path is already a key in the group's link
            // list; a new post has no path yet, so the empty-string fallback keeps the lookup from
            // receiving null.
            this.LinkTitleSwitch = new Switch()
            {
                IsToggled = this.ThisGroup.CustomLinks.ContainsKey(this.ThisPost.DocRefPath ?? ""),
                HorizontalOptions = LayoutOptions.End,
            };

            this.LinkLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = { this.SwitchLabel, this.LinkTitleSwitch },
            };

            this.BodyLabel = new Label() { Text = i18n.Content };
            // The editor is given the group's link list, presumably for autocomplete suggestions.
            this.RichEditor = new HintEditor(this, this.ThisGroup.CustomLinks, null);
            this.RichEditor.Editor.MaxLength = 40000;
            this.RichEditor.Editor.Placeholder = i18n.SaySomething;
            this.RichEditor.Editor.FontSize = 14;
            this.RichEditor.Editor.ShowAutocompleteResultsAbove = false;
            this.RichEditor.BackgroundColor = Constants.Colors.PrimaryBackgroundColor;

            var frame = new Frame()
            {
                Padding = 1,
                HasShadow = false,
                CornerRadius = 3,
                Content = this.RichEditor,
            };

            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryBackgroundColor");

            if (!this.ThisPost.IsNew)
            {
                this.RichEditor.Editor.Text = this.ThisPost.Content;
            }

            this.DeleteButton = new Button()
            {
                BackgroundColor = Constants.Colors.Red,
                TextColor = Constants.Colors.White,
                VerticalOptions = LayoutOptions.End,
                Text = i18n.Delete,
                IsVisible = !this.ThisPost.IsNew,
            };

            this.DeleteButton.Clicked += this.DeleteButton_Clicked;

            this.MainLayout = new StackLayout()
            {
                Margin = new Thickness(20, 10, 20, 10),
                Children =
                {
                    this.TitleLabel,
                    this.TitleEntry,
                    this.LinkLayout,
                    this.BodyLabel,
                    frame,
                    this.DeleteButton,
                },
            };

            this.Content = new ScrollView() { Content = this.MainLayout };
        }

        /// <summary>
        /// Handles the Clicked event of the DeleteButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            this.IsLoading = true;
            var path = this.ThisPost.DocRefPath;
            // The group's link entry is removed before the post document so the list never keeps a
            // name for a deleted post.
            if (this.ThisGroup.CustomLinks.ContainsKey(path))
            {
                this.ThisGroup.CustomLinks.Remove(path);
                await this.ThisGroup.GetDocumentRef<Models.Groups.Group>().UpdateAsync(new Dictionary<string, object>()
                {
                    { "customLinks", this.ThisGroup.CustomLinks },
                });
            }
            await this.ThisGroup.GetSubcollectionRef<Post>().GetDocument(this.ThisPost.Id).DeleteAsync();
            this.IsLoading = false;
            // Walks from the top of the stack down so the nearest list showing this post is
            // updated, and stops after the first match.
            foreach(var page in Navigation.NavigationStack.Reverse())
            {
                var tabViewer = page as TabViewer;
                if (tabViewer != null)
                {
                    tabViewer.PostsViewModel.RemoveItem(this.ThisPost);
                    break;
                }
                var gpp = page as GroupProfilePage<Models.Groups.Group>;

                if (gpp != null)
                {
                    gpp.PostsViewModel.RemoveItem(this.ThisPost);
                    break;
                }

                var gpj = page as GroupProfilePage<Journey>;
                if (gpj != null)
                {
                    gpj.PostsViewModel.RemoveItem(this.ThisPost);
                    break;
                }
            }

            // Returns to a tab viewer when one is on the stack, otherwise to the journey or group
            // profile page.
            if (this.Navigation.NavigationStack.Any(p => p is TabViewer))
            {
                await this.Navigation.PopToAsync(typeof(TabViewer));
            }
            else if (this.Navigation.NavigationStack.Any(p => p is GroupProfilePage<Journey>))
            {
                await this.Navigation.PopToAsync(typeof(GroupProfilePage<Journey>));
            }
            else
            {
                await this.Navigation.PopToAsync(typeof(GroupProfilePage<Models.Groups.Group>));
            }
        }

        /// <summary>
        /// Saves the post.
        /// </summary>
        private async void SavePost()
        {
            // Title and content are checked in turn; the title is trimmed and stored on the post
            // before content is checked, even if content is then missing.
            if (string.IsNullOrWhiteSpace(this.TitleEntry.Text))
			{
				await this.DisplayAlert(i18n.Warning, i18n.MissingTitleMessage, i18n.Ok);
			}
            else
            {
                this.ThisPost.Title = this.TitleEntry.Text.Trim();
				if (string.IsNullOrWhiteSpace(this.RichEditor.Editor.Text))
				{
					await this.DisplayAlert(i18n.Warning, i18n.MissingContentMessage, i18n.Ok);
				}
				else
				{
					this.ThisPost.Content = this.RichEditor.Editor.Text.Trim();
					this.ThisPost.Tags = this.RichEditor.Editor.AllTags;
					this.IsLoading = true;
					if (this.ThisPost.IsNew)
					{
						// A new post gets its id and path before saving, so DocRefPath is
						// available below as the link list key.
						this.ThisPost.SetId<Post>(Obvodor.Framework.Google.Firebase.Firestore.GenerateUid(), this.ThisGroup.GetSubcollectionRef<Post>().GetPath());
					}
					var post = this.ThisPost;
					// Content made of nothing but one http or https address, with optional
					// surrounding whitespace, marks the post as a link; any other text leaves Type
					// as it was.
					if(Regex.IsMatch(post.Content, @"^\s*http(s)?:\/\/[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+\s*$", RegexOptions.IgnoreCase))
					{
						this.ThisPost.Type = "Link";
					}
					// The post is passed by reference and may be replaced by the call, which is
					// why a local copy is used.
					await this.ThisGroup.GetSubcollectionRef<Post>().AddAsync(ref post, false);
					var path = this.ThisPost.DocRefPath;
					if (this.LinkTitleSwitch.IsToggled)
					{
						// The link name is stored from the untrimmed entry text, unlike the post
						// title trimmed above.
						this.ThisGroup.CustomLinks[path] = this.TitleEntry.Text;
					}
					else if (this.ThisGroup.CustomLinks.ContainsKey(path))
					{
						this.ThisGroup.CustomLinks.Remove(path);
					}

					// The whole link map is written back on every save, even when nothing in it
					// changed.
					await this.ThisGroup.GetDocumentRef<Models.Groups.Group>().UpdateAsync(new Dictionary<string, object>()
					{
						{ "customLinks", this.ThisGroup.CustomLinks},
					});
					this.IsLoading = false;
					await this.Navigation.PopAsync();
				}
			}
        }

        /// <summary>
        /// Ons the appearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus is set here rather than in the constructor because the editor must be on
            // screen to take focus.
            RichEditor.Editor.Focus();
        }
    }
}
