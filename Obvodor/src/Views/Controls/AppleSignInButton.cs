/*
 * A full-width button that exposes click, sign-in and sign-in-error events. Outside code reports
 * outcomes through the Raise methods, and each Raise method fires its event only when the event
 * has subscribers.
 */
using System;
using Mivitor.Xampfire.Injections.Firebase;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class AppleSignInButton : Xamarin.Forms.Button
    {
        public event EventHandler OnClicked;
        public event EventHandler<BaseUserProfile> OnSignIn;
        public event EventHandler<ErrorEventArgs> OnSignInError;

        public bool ForReauthentication = false;

        public AppleSignInButton() : base()
        {
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        public void RaiseOnClicked()
        {
            // The event args are null, so handlers must not read them.
            OnClicked?.Invoke(this, null);
        }

        public void RaiseSignIn(BaseUserProfile args)
        {
            OnSignIn?.Invoke(this, args);
        }

        public void RaiseSignInError(string errorDescription)
        {
            // The plain error text is wrapped in ErrorEventArgs so that handlers receive it as
            // Description.
            OnSignInError?.Invoke(this, new ErrorEventArgs { Description = errorDescription });
        }
    }
}
