// Stand-in for the Rg.Plugins.Popup package: the popup page, its move animation and the popup stack.
// No renderer draws here, so a popup takes its place at once; the animation only keeps its settings.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page through PopupNavigation.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public MoveAnimation Animation { get; set; }

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// Called once the page is in place after a push.
        /// </summary>
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();

        /// <summary>
        /// A tap on the dimmed area around the popup: closes it when CloseWhenBackgroundIsClicked is set.
        /// </summary>
        public void SendBackgroundClick()
        {
            if (CloseWhenBackgroundIsClicked)
                _ = PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation
    {
        public MoveAnimation(Enums.MoveAnimationOptions positionIn, Enums.MoveAnimationOptions positionOut)
        {
            PositionIn = positionIn;
            PositionOut = positionOut;
        }

        public Enums.MoveAnimationOptions PositionIn { get; set; }

        public Enums.MoveAnimationOptions PositionOut { get; set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public uint DurationIn { get; set; }

        public uint DurationOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// The screen edge a popup moves in from or out to.
    /// </summary>
    public enum MoveAnimationOptions
    {
        Top,
        Bottom
    }
}
