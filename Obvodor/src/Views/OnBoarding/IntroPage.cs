/*
 * First onboarding screen: a SlideView of four slides above a full-width Get Started button that
 * pushes the login page. Both are placed in a RelativeLayout whose constraints size the slides so
 * they leave room for the fixed-height button at the bottom.
 */
using Obvodor.Resources;
using Obvodor.Framework;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Forms;

namespace Obvodor.Views.OnBoarding
{
    public class IntroPage : ObvodorPage
    {
        /// <summary>
        /// Fixed button height; both layout constraints subtract it, so changing it also resizes
        /// the slide area.
        /// </summary>
        const double ButtonHeight = 60;

        SlideView Slides { get; set; }

        public IntroPage() : base(false)
        {
            // Hides the navigation bar so nothing sits above the slides.
            NavigationPage.SetHasNavigationBar(this, false);

            Slides = new SlideView (new []{
                new Slide {
                    Title = i18n.CatholicismUnifiedTitle,
                    Icon = FontAwesome.Church,
                    FontFamily = FontAwesome.FontLight,
                    Details = i18n.CatholicismUnified
                },
                new Slide{
                    Title = i18n.PrayMoreTitle,
                    Icon = ObvodorFont.Pray,
                    FontFamily = ObvodorFont.Font,
                    Details = i18n.PrayMore
                },
                new Slide{
                    Title = i18n.PrayTogetherTitle,
                    Icon = FontAwesome.Users,
                    FontFamily = FontAwesome.FontLight,
                    Details = i18n.PrayTogether
                },
                new Slide{
                    Title = i18n.BeautifulResourcesTitle,
                    Icon = ObvodorFont.Rosary,
                    FontFamily = ObvodorFont.Font,
                    Details = i18n.BeautifulResources
                }
            }) {
                Margin = 8
            };

            var start = new PrimaryButton {
                Margin = new Thickness(20,0),
                CornerRadius = 30,
                Text = i18n.GetStarted,
                Command = new Command(ButtonPressed)
            };

            var wrapper = new RelativeLayout();

            // Slides take the parent height minus the button height and 40 units; for an 800-high
            // parent they are 700 tall.
            wrapper.Children.Add(Slides,
                Constraint.RelativeToParent(p => p.X),
                Constraint.RelativeToParent(p => p.Y),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.RelativeToParent(p => p.Height - ButtonHeight - 40));

            // The button is placed 20 units above its own height from the bottom: with an 800-high
            // parent it spans 720 to 780, leaving a 20 gap above and below it.
            wrapper.Children.Add(start,
                Constraint.RelativeToParent(p => p.X),
                Constraint.RelativeToParent(p => p.Height - ButtonHeight - 20),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.Constant(ButtonHeight));

            Content = wrapper;
        }

        void ButtonPressed()
        {
            Navigation.PushAsync(new LoginPage());
        }
    }
}
