/*
 * A scrollable popup with a centered title, a centered LinkableLabel body and a button at the
 * bottom that dismisses it. All content is fixed at construction from the three strings.
 */
using Obvodor.Views.Components;
using Obvodor.Views.CustomRenderers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class InfoAlert : PopupPage
    {
        public InfoAlert(string title, string bodyText, string buttonText) : base(true)
        {
            var titleLabel = new Label()
            {
                Text = title,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };

            var bodyLabel = new LinkableLabel()
            {
                Text = bodyText,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10)
            };

            // A height of 60 with a corner radius of 30 fully rounds the ends. ToUpper needs
            // buttonText to be non-null. The command pops every page on the popup stack, not just
            // this one, so any other open popups close as well.
            var button = new PrimaryButton
            {
                HeightRequest = 60,
                CornerRadius = 30,
                Text = buttonText.ToUpper(),
                VerticalOptions = LayoutOptions.End,
                Command = new Command(() => PopupNavigation.Instance.PopAllAsync())
            };

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        titleLabel,
                        bodyLabel,
                        button
                    },
                    Padding = 30
                }
            };
        }
    }
}
