/*
 * A horizontally filling button that exposes clicked, signed-in and sign-in-error events. Other
 * code raises these through its Raise methods, and the error event wraps the description in
 * ErrorEventArgs.
 */
using Mivitor.Xampfire.Injections.Firebase;
using System;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class GoogleSignInButton : Button
    {
        public bool ForReauthentication;

        public event EventHandler OnClicked;
        public event EventHandler<BaseUserProfile> OnSignIn;
        public event EventHandler<ErrorEventArgs> OnSignInError;

        public GoogleSignInButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        /// <summary>
        /// Sends null EventArgs. With no subscribers, each Raise method does nothing.
        /// </summary>
        public void RaiseOnClicked() =>
            OnClicked?.Invoke(this, null);

        public void RaiseSignIn(BaseUserProfile args) =>
            OnSignIn?.Invoke(this, args);

        public void RaiseSignInError(string errorDescription) =>
            OnSignInError?.Invoke(this, new ErrorEventArgs { Description = errorDescription });
    }
}
