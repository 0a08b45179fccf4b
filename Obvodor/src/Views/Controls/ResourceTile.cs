/*
 * Shows an 80-point square image beside a title, both bound by property name to the PrayResource
 * set as BindingContext. A tap hands that resource's Link to the app's deep-link handler.
 */
using Obvodor.Models;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    /// <summary>
    /// Image and title of the PrayResource it is bound to; a tap opens the resource's link.
    /// </summary>
    public class ResourceTile : ContentView
    {
        public ResourceTile()
        {
            var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 80, WidthRequest = 80 };
            image.SetBinding(Image.SourceProperty, nameof(PrayResource.Image));

            var title = new Label { VerticalOptions = LayoutOptions.Center };
            title.SetBinding(Label.TextProperty, nameof(PrayResource.Title));
            title.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { image, title }
            };

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => App.OnLocalDeepLinkReceived((BindingContext as PrayResource)?.Link))
            });
        }
    }
}
