/*
 * Turns a finger press and release on a SwipeableView into one of four swipe events. The Down
 * position is stored in X1/Y1 and the Up position in X2/Y2. The axis with the larger movement then
 * picks the direction. The target element comes from OnElementChanged, so it is set before touches
 * arrive.
 */
using Android.Content;
using Android.Views;
using Obvodor.Droid.Renderers;
using Obvodor.Views.Controls;
using System;
using Xamarin.Forms.Platform.Android;

namespace Obvodor.Droid.Renderers
{
    public class SwipeableViewRenderer : ViewRenderer
    {
        public SwipeableViewRenderer(Context context) : base(context) { }

        public float X1 { get; set; }
        public float X2 { get; set; }
        public float Y1 { get; set; }
        public float Y2 { get; set; }

        public SwipeableView SwipeableView { get; set; }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Returning true on Down claims the gesture, so Android keeps sending this view the
            // matching Up event.
            if (e.ActionMasked == MotionEventActions.Down)
            {
                X1 = e.GetX();
                Y1 = e.GetY();
                return true;
            }
            else if (e.ActionMasked == MotionEventActions.Up)
            {
                X2 = e.GetX();
                Y2 = e.GetY();

                float valueX = X1 - X2;
                float valueY = Y1 - Y2;

                float absValueX = Math.Abs(valueX);
                float absValueY = Math.Abs(valueY);

                // Example: Down at (100, 50), Up at (20, 60) gives valueX 80 and valueY -10. Since
                // 80 > 10 and X1 > X2, SwipedLeft is raised. Ties, including a tap with no
                // movement, take the vertical branch; with Y1 equal to Y2 that raises SwipedDown.
                if (absValueX > absValueY)
                {
                    if (X1 > X2)
                        SwipeableView.RaiseSwipedLeft();
                    else
                        SwipeableView.RaiseSwipedRight();
                }
                else
                {
                    if (Y1 > Y2)
                        SwipeableView.RaiseSwipedUp();
                    else
                        SwipeableView.RaiseSwipedDown();
                }
            }

            // Up events fall through to here after raising their swipe, as do all other actions.
            return base.OnTouchEvent(e);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // This is the element whose Raise methods are called on Up.
            SwipeableView = (SwipeableView)e.NewElement;
        }
    }
}
