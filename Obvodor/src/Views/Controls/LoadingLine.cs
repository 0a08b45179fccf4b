/*
 * A thin, clipped strip that ignores touches and shows a colored line sliding across it while
 * IsLoading is true. Turning IsLoading on shows the line and starts the animation; turning it off
 * hides the line and aborts the named animation.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class LoadingLine : StackLayout
    {
        BoxView Line { get; set; }

        public bool IsLoading
        {
            get => Line.IsVisible;
            set
            {
                if (value != Line.IsVisible)
                {
                    Line.IsVisible = value;
                    Line.AbortAnimation("LoadingLine");
                    if (value) AnimateLine();
                }
            }
        }

        public LoadingLine()
        {
            Line = new BoxView { IsVisible = false };
            Line.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightColor");

            InputTransparent = true;
            IsClippedToBounds = true;
            HeightRequest = 8;

            Children.Add(Line);
        }

        /// <summary>
        /// Waits until layout gives the line a width, because the slide distances come from it. It
        /// then rechecks visibility in case loading stopped in the meantime.
        /// </summary>
        async void AnimateLine()
        {
            while (Line.Width <= 0) await Task.Delay(25);

            if (Line.IsVisible)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var animation = new Animation();

                    // The line stays still for the first 10%, slides right out of view by 55%,
                    // then enters from the left back to 0. Clipping hides it while it is off the
                    // strip.
                    animation.Add(0.10, 0.55,
                        new Animation(v => Line.TranslationX = v, 0, Line.Width, Easing.CubicOut));

                    animation.Add(0.55, 1,
                        new Animation(v => Line.TranslationX = v, -Line.Width, 0, Easing.CubicIn));

                    // Each cycle lasts 1100 ms at a 16 ms tick and repeats while the line stays
                    // visible.
                    animation.Commit(Line, "LoadingLine", 16, 1100, repeat: () => Line.IsVisible);
                });
            }
        }
    }
}
