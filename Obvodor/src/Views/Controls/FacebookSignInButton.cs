/*
 * A button that fills its space both ways and exposes clicked, signed-in and sign-in-error events.
 * Other code fires these through the public Raise methods; the button does not raise them itself.
 */
using Mivitor.Xampfire.Injections.Firebase;
using System;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class FacebookSignInButton : Button
    {
        /// <summary>
        /// A static list of two permission names, shared by every instance.
        /// </summary>
        public static readonly string[] Permissions = new string[] { "public_profile", "email" };

        public bool ForReauthentication;

        public event EventHandler OnClicked;
        public event EventHandler<BaseUserProfile> OnSignIn;
        public event EventHandler<ErrorEventArgs> OnSignInError;

        public FacebookSignInButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        /// <summary>
        /// Passes null as the EventArgs, so handlers must not read their second argument. With no
        /// subscribers, each Raise method does nothing.
        /// </summary>
        public void RaiseOnClicked() =>
            OnClicked?.Invoke(this, null);

        public void RaiseSignIn(BaseUserProfile profile) =>
            OnSignIn?.Invoke(this, profile);

        public void RaiseSignInError(string errorDescription) =>
            OnSignInError?.Invoke(this, new ErrorEventArgs { Description = errorDescription });
    }
}
