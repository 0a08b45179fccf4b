// Stand-in for the Com.Airbnb.Xamarin.Forms.Lottie package: AnimationView plays for the time its frames
// take and then raises OnFinishedAnimation, as the Lottie renderer does. The animation file is not read,
// so a whole animation counts as one second.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum RepeatMode
    {
        Restart,
        Infinite
    }

    public class AnimationView : View
    {
        private const double FramesPerSecond = 30;
        private int playCount;

        /// <summary>
        /// The animation file's name.
        /// </summary>
        public string Animation { get; set; }

        public bool AutoPlay { get; set; }

        public float Speed { get; set; } = 1;

        public RepeatMode RepeatMode { get; set; }

        public event EventHandler OnFinishedAnimation;

        public void PlayAnimation() => Play(FramesPerSecond);

        public void PlayMinAndMaxFrame(int minFrame, int maxFrame) => Play(maxFrame - minFrame);

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (AutoPlay && Parent != null && Animation != null)
                PlayAnimation();
        }

        /// <summary>
        /// A new play replaces the one running. An infinite animation never finishes, and one no longer
        /// on the screen (not under the application) stops without finishing.
        /// </summary>
        private void Play(double frames)
        {
            var play = ++playCount;
            if (RepeatMode == RepeatMode.Infinite)
                return;

            Device.StartTimer(TimeSpan.FromSeconds(frames / FramesPerSecond / Speed), () =>
            {
                Element root = this;
                while (root.Parent != null)
                    root = root.Parent;

                if (play == playCount && root is Application)
                    OnFinishedAnimation?.Invoke(this, EventArgs.Empty);
                return false;
            });
        }
    }
}
