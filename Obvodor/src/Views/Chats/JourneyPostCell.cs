/*
 * Builds a list cell for one journey post: a divider line above a grid holding a round thumbnail,
 * a bold title with a check badge, a subtitle and a comment count. The layout is built once in the
 * constructor. Bindings are attached in ResetBindings each time OnBindingContextChanged receives a
 * Post, and that post is also kept in ThisPost for the badge converter. The badge binds to
 * App.State rather than to the post, so it follows the current follower's participated posts. A
 * long-press handler offers copy to clipboard and, for group admins, delete.
 */
using System;
using System.Collections.Generic;

using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

using Obvodor.Models;
using Obvodor.Models.Chats;
using Obvodor.Models.Groups;
using Obvodor.Views.Controls;
using Obvodor.Views.Groups;
using Obvodor.Extensions;
using Obvodor.Framework;
using static Obvodor.Framework.Google.Firebase;
using Obvodor.Resources;
using Obvodor.Views.ValueConverters;

namespace Obvodor.Views.Chats
{
	public class JourneyPostCell : ViewCell
	{
		/// <summary>
		/// Two auto-height rows: the top row holds the thumbnail and the post text, and the bottom
		/// row holds only the comment count, in column 1.
		/// </summary>
		protected Grid PostGrid { get; set; }
		Label NameLabel { get; set; }
		Label CompletionBadge { get; set; }
		Label ContentLabel { get; set; }
		Label CommentsLabel { get; set; }
		StackLayout ContentLayout { get; set; }
		ImageCircle Thumbnail { get; set; }
		/// <summary>
		/// The badge converter receives only the participated-posts dictionary, so it reads the
		/// post's Id and CanParticipate from here.
		/// </summary>
		Post ThisPost { get; set; }

		public JourneyPostCell()
		{
			PostGrid = new Grid { Padding = new Thickness(5, 10) };
			PostGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			PostGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			// Column 0 is a fixed 50 units for the thumbnail, and column 1 takes the remaining
			// width.
			PostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute)});
			PostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)});

			NameLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.StartAndExpand,
			};

			CommentsLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.End,
				HorizontalTextAlignment = TextAlignment.End
			};
			// A dynamic resource lets the color follow changes to the resource dictionary without
			// rebuilding the cell.
			CommentsLabel.SetDynamicResource(Label.TextColorProperty, nameof(Constants.Colors.FadedTextColor));

			Thumbnail = new ImageCircle
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
			};

			ContentLabel = new Label();
			// An explicitly set BindingContext is not replaced by the one the cell inherits, so
			// the badge's binding path resolves against App.State.
			CompletionBadge = new Label
			{
				BindingContext = App.State,
				FontFamily = FontAwesome.FontSolid,
				Text = FontAwesome.CheckCircle,
				FontSize = 20,
				HorizontalOptions = LayoutOptions.End,
				TextColor = Constants.Colors.Green
			};

			var nameHeaderLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					NameLabel,
					CompletionBadge
				}
			};

			var contentLayout = new StackLayout
			{
				Children =
				{
					nameHeaderLayout,
					ContentLabel
				}
			};

			var commentCountLayout = new StackLayout
			{
				Children =
				{
					CommentsLabel
				}
			};

			PostGrid.Children.Add(Thumbnail, 0, 0);
			PostGrid.Children.Add(contentLayout, 1, 0);
			PostGrid.Children.Add(commentCountLayout, 1, 1);

			// A one-unit-high line drawn above each post separates neighbouring cells.
			var borderLine = new BoxView{ HeightRequest = 1 };
			borderLine.SetDynamicResource(VisualElement.BackgroundColorProperty, nameof(Constants.Colors.InboundChatBubbleColor));

			ContentLayout = new StackLayout
			{
				Children =
				{
					borderLine,
					PostGrid
				}
			};

			View = ContentLayout;
		}

		protected void ResetBindings()
		{
			// Null when the current page is not a journey profile page, and then every post stays
			// fully opaque.
			var journeyPage = App.CurrentPage as GroupProfilePage<Journey>;

			var dayLockConverter = new MutateConverter<int, double>(dayNum =>
			{
				// DayNum is passed as dayNum - 1, so day 1 checks offset 0. The comparison with !=
				// true also covers a null page or group. For example, DayNum 3 checks offset 2,
				// and only a true result dims the post to 0.40.
				if (journeyPage?.ThisGroup?.StartsAt.IsDayFuture(dayNum - 1) != true)
					return 1;

				return 0.40;
			});

			ContentLayout.SetBinding(StackLayout.OpacityProperty, nameof(Post.DayNum), converter: dayLockConverter);
			Thumbnail.SetBinding(CachedImage.SourceProperty, nameof(Post.UserThumbnail));
			NameLabel.SetBinding(Label.TextProperty, nameof(Post.JourneyTitle));

			var completionBadgeConverter = new MutateConverter<Dictionary<string, bool>, bool>(participatedPosts =>
			{
				// Only the presence of the key counts; the bool stored under it is not read.
				return ThisPost?.CanParticipate == true && participatedPosts.ContainsKey(ThisPost.Id);
			});

			// This path is resolved against App.State, the badge's own binding context, not
			// against the post.
			CompletionBadge.SetBinding(VisualElement.IsVisibleProperty, $"{nameof(App.State.CurrentGroupFollower)}.{nameof(Follower.ParticipatedPosts)}", converter: completionBadgeConverter);
			ContentLabel.SetBinding(Label.TextProperty, nameof(Post.JourneySubtitle));

			// The singular resource is used only for exactly 1. Both 0 and 2 or more take the
			// plural, for example "0 " followed by the plural text.
			var badgeConverter = new MutateConverter<int, string>((m) => m == 1 ? $"{m} {Framework.i18n.Comment}" : $"{m} {Framework.i18n.Comments}");
			CommentsLabel.SetBinding(Label.TextProperty, nameof(Post.MessageCount), converter: badgeConverter);
		}


		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// The context will be null if ItemSource Changes so we need to check for that.
			ThisPost = BindingContext as Post;
			// On a null context the earlier bindings are left in place rather than cleared.
			if (ThisPost != null)
				ResetBindings();
		}

		async void HandleLongPress(string postContent)
		{
			Post thisPost = this.BindingContext as Post;
			if (thisPost == null) return;

			// While this stays null, the action sheet shows no destructive button, so non-admins
			// can only copy or cancel.
			string RemoveButton = null;
			string groupId = null;
			// The group Id is taken from a group profile page or a tab viewer; on any other page
			// it stays null when passed to HasAccess.
			if(App.CurrentPage is GroupProfilePage<Group> groupProfilePage)
			{
				groupId = groupProfilePage.ThisGroup.Id;
			}
			else if (App.CurrentPage is TabViewer tabViewer)
			{
				groupId = tabViewer.ThisGroup.Id;
			}

			if (User.HasAccess(groupId, "Admin"))
			{
				RemoveButton = Framework.i18n.Delete;
			}

			// The sheet returns the chosen button's text, which is then compared with the same
			// localized strings.
			string action = await App.CurrentPage.DisplayActionSheet(Framework.i18n.Actions, Framework.i18n.Cancel, RemoveButton, Framework.i18n.CopyToClipboard);
			if (action == Framework.i18n.Delete)
			{
				await thisPost.DeleteAsync();
			}
			else if (action == Framework.i18n.CopyToClipboard)
			{
				await Clipboard.SetTextAsync(postContent);
			}
		}
	}
}
