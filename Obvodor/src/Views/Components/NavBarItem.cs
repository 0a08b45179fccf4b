/*
 * Builds a navigation-bar cell: an icon button that fills the whole cell, plus an optional small
 * circle badge laid over it whose visibility follows a binding the caller supplies. SetBadge can
 * be called more than once; it creates the badge the first time and afterwards only swaps its
 * visibility binding. The nested HeaderBadge is a frame that keeps its corners rounded to half its
 * width as it is resized.
 */
using System;
using Obvodor.Extensions;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class NavBarItem : AbsoluteLayout
    {
        public IconButton Button { get; set; }
        private Label Badge { get; set; }

        public NavBarItem(string icon, Action action)
        {
            Button = new IconButton(icon, action)
            {
                FontSize = 22
            };

            Button.SetDynamicResource(Xamarin.Forms.Button.TextColorProperty, "NavigationBarTextColor");

            // The proportional rectangle (0,0,1,1), with all flags proportional, makes the button
            // fill the whole item.
            Children.Add(Button, new Rectangle(0, 0, 1, 1), 
                AbsoluteLayoutFlags.All);
        }

        public void SetBadge(object context, Binding visibleBinding)
        {
            // The context is applied only when the badge is first created; later calls keep the
            // first context and change only the binding.
            if (Badge == null)
            {
                // End/Start alignment puts the circle glyph in the top-right corner, and
                // InputTransparent lets taps pass through to the button underneath.
                Badge = new Label {
                    BindingContext = context,
                    FontFamily = FontAwesome.FontSolid,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Start,
                    Text = FontAwesome.Circle,
                    FontSize = 12,
                    InputTransparent = true
                };

                Badge.SetDynamicResource(Label.TextColorProperty, "AccentYellow");
                Children.Add(Badge, new Rectangle(0, 0, 1, 1), 
                    AbsoluteLayoutFlags.All);
            }

            // Removing the old binding first means each call replaces the previous visibility
            // binding instead of stacking on top of it.
            Badge.RemoveBinding(IsVisibleProperty);
            Badge.SetBinding(IsVisibleProperty, visibleBinding);
        }

        public class HeaderBadge : Frame
        {
            double LastWidth = 0;
            double LastHeight = 0;

            public HeaderBadge()
            {
                HasShadow = false;
                SetDynamicResource(BackgroundColorProperty, "HighlightColor");
            }

            protected override void OnSizeAllocated(double width, double height)
            {
                base.OnSizeAllocated(width, height);

                if (!LastWidth.IsApproximatelyEqualTo(width) || 
                    !LastHeight.IsApproximatelyEqualTo(height))
                {
                    // The cast applies before the division, so a width of 31.6 becomes 31 and
                    // integer division gives a radius of 15.
                    CornerRadius = (int)width / 2;

                    LastWidth = width;
                    LastHeight = height;
                }
            }
        }
    }
}
