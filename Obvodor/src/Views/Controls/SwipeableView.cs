/*
 * Exposes four swipe events that fire only when a caller invokes the matching Raise method; the
 * view does no gesture detection itself. A Raise call with no subscribers does nothing.
 */
using System;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class SwipeableView : ContentView
    {
        public event EventHandler SwipedUp;
        public event EventHandler SwipedDown;
        public event EventHandler SwipedLeft;
        public event EventHandler SwipedRight;

        public void RaiseSwipedUp() { SwipedUp?.Invoke(this, new EventArgs()); }

        public void RaiseSwipedDown() { SwipedDown?.Invoke(this, new EventArgs()); }

        public void RaiseSwipedLeft() { SwipedLeft?.Invoke(this, new EventArgs()); }

        public void RaiseSwipedRight() { SwipedRight?.Invoke(this, new EventArgs()); }

    }
}
