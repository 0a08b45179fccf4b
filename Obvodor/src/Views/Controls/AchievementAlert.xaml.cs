/*
 * Declares a content view with an animation view field; its constructor takes a title, badge icon
 * and color.
 */
using Xamarin.Forms;
using SQLite;
using Lottie.Forms;
using FFImageLoading.Transformations;
using Obvodor.Resources;

namespace Obvodor.Views.Controls
{
    public class AchievementAlert : ContentView
    {
        AnimationView Lottie;
        public AchievementAlert(string title, string badgeIcon, Color badgeColor)
        {

        }
    }
}
