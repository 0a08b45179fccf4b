/*
 * Stacks a large rounded button showing buttonText above a small centered caption showing
 * reactionName. The two texts are passed separately, so the button face and the caption can
 * differ. Clicks are routed to Button_Clicked.
 */
using Obvodor.Framework;
using System;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Models.Chats;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using static System.Net.Mime.MediaTypeNames;
using Device = Xamarin.Forms.Device;

namespace Obvodor.Views.Chats
{
    public class ReactionButton : StackLayout
    {
        Button Button { get; set; }
        public ReactionButton(string buttonText, string reactionName)
        {
            Button = new Button
            {
                Text = buttonText,
                CornerRadius = 20,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            // The background follows the "InboundChatBubbleColor" resource and updates if that
            // resource changes.
            Button.SetDynamicResource(BackgroundColorProperty, "InboundChatBubbleColor");
            Button.Clicked += Button_Clicked;

            var label = new Label
            {
                Text = reactionName,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            Children.Add(Button);
            Children.Add(label);
        }

        void Button_Clicked(object sender, EventArgs e)
        {

        }
    }
}
