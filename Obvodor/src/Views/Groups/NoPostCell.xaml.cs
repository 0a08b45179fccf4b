/*
 * A list cell for a group with no posts: it shows a bound message and a button whose text and
 * visibility come from the binding context. Pressing the button offers two actions, claiming admin
 * status for the group or opening a popup to invite someone.
 */
namespace Obvodor.Views.Groups
{
	using Obvodor.Extensions;
	using Obvodor.Framework;
	using Obvodor.Models;
	using Obvodor.Models.Groups;
	using Obvodor.Resources;
	using Obvodor.Views.CustomRenderers;
	using Obvodor.Views.ValueConverters;
	using Rg.Plugins.Popup.Pages;
	using Rg.Plugins.Popup.Services;
	using System;
	using System.Linq.Expressions;
	using Xamarin.Forms;

	/// <seealso cref="Xamarin.Forms.ViewCell" />
	public class NoPostCell : ViewCell 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NoPostCell"/> class.
		/// </summary>
		public NoPostCell()
		{
			var label = new Label()
			{
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 24,
				Margin = new Thickness(20, 70, 20, 20),
				FontFamily = ObvodorFont.DeviceThinFont,
			};

			label.SetBinding(Label.TextProperty, "Message");

			var adminButton = new Button()
			{
				HeightRequest = 40,
				Margin = 10,
			};

			// The converter negates the bound value, so the button shows only when IsAdmin is
			// false.
			adminButton.SetBinding(Button.IsVisibleProperty, new Binding("IsAdmin", converter: new MutateConverter<bool, bool>(v => !v)));
			adminButton.SetBinding(Button.TextProperty, "ButtonMessage");
			adminButton.Pressed += this.Button_Pressed;

			var basestacklayout = new StackLayout
			{
				Children = { label, adminButton },
			};

			View = basestacklayout;
		}

		/// <summary>
		/// Buttons the pressed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private async void Button_Pressed(object sender, EventArgs e)
		{
			// The binding context must be a NoPost; anything else makes the cast null and this
			// line throws.
			var group = (this.BindingContext as NoPost).Group;
			var message = string.Format(i18n.GroupAdminInviteDesc, group.Type.ToLower());

			var result = await App.Instance.MainPage.DisplayActionSheet(message, i18n.Cancel, null, i18n.IamAnAdmin, i18n.InviteSomeone);

			// The action sheet returns the chosen button's text, so choices are matched by their
			// localized strings; cancel or dismissal matches neither branch and does nothing.
			if (result == i18n.IamAnAdmin)
			{
				try
				{
					await Obvodor.Models.GroupAdmin.Create(group).UpsertAsync(false);
					await App.Instance.MainPage.DisplayAlert(i18n.Submitted, i18n.RequestInReview, i18n.Ok);
				}
				catch (Exception ex)
				{
					// An error whose message contains "permission" gets the same "submitted" alert
					// as a success; any other error shows its message.
					if (ex.Message.Contains("permission"))
					{
						await App.Instance.MainPage.DisplayAlert(i18n.Submitted, i18n.RequestInReview, i18n.Ok);
					}
					else
					{
						await App.Instance.MainPage.DisplayAlert(i18n.Error, ex.Message, i18n.Ok);
					}
				}
			}
			else if (result == i18n.InviteSomeone)
			{
				await PopupNavigation.Instance.PushAsync(new InviteAdminPopup(group), true);
			}
		}
	}
}
