/*
 * A popup page that by default wraps its content in a rounded, unshadowed frame, and redirects its
 * BackgroundColor and Content to that frame when one exists, otherwise to the page itself.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class PopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private bool HasFrame { get; set; }

        public Frame BorderFrame { get; set; }

        /// <summary>
        /// Declared with new, so the redirect applies only when code refers to this type; a
        /// reference typed as the base popup page reaches the page's own property.
        /// </summary>
        protected new Color BackgroundColor
        {
            get => HasFrame ? BorderFrame.BackgroundColor : base.BackgroundColor;
            set
            {
                if (HasFrame)
                {
                    BorderFrame.BackgroundColor = value;
                }
                else
                {
                    base.BackgroundColor = value;
                }
            }
        }

        protected new View Content
        {
            get => HasFrame ? BorderFrame.Content : base.Content;
            set
            {
                if (HasFrame)
                {
                    BorderFrame.Content = value;
                }
                else
                {
                    base.Content = value;
                }
            }
        }

        /// <summary>
        /// With hasFrame false, BorderFrame stays null; the frame's colour follows the
        /// PrimaryBackgroundColor resource until BackgroundColor is set, and the 20 padding applies
        /// to the page either way.
        /// </summary>
        public PopupPage(bool hasFrame = true)
        {
            HasFrame = hasFrame;
            if (hasFrame)
            {
                BorderFrame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    CornerRadius = 5,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                
                BorderFrame.SetDynamicResource(
                    BackgroundColorProperty,
                    "PrimaryBackgroundColor"
                );
                base.Content = BorderFrame;
            }
            
            Padding = 20;
        }
    }
}
