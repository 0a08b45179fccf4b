/*
 * Popup with a text editor and a save button for an intention's request. The constructor fills the
 * editor from the given intention, or from a new one for the signed-in user. Save checks the text,
 * stores it trimmed, upserts the intention and then closes the popup.
 */
using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Views.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    /// <summary>
    /// Edits an intention's request and saves it; without an intention it writes a new one for
    /// the signed-in user.
    /// </summary>
    public class IntentionEditorPopup : PopupPage
    {
        Intention ThisIntention { get; }

        Editor RequestEditor { get; }

        public IntentionEditorPopup(Intention intention) : base(true)
        {
            ThisIntention = intention ?? new Intention(App.State.AuthUser);

            RequestEditor = new Editor
            {
                Text = ThisIntention.Request,
                Placeholder = i18n.EnterIntention,
                AutoSize = EditorAutoSizeOption.TextChanges
            };

            Content = new StackLayout
            {
                Children =
                {
                    RequestEditor,
                    new PrimaryButton { Text = i18n.Save, Command = new Command(Save) }
                }
            };
        }

        async void Save()
        {
            // Blank or whitespace-only text saves nothing and leaves the popup open.
            if (string.IsNullOrWhiteSpace(RequestEditor.Text))
            {
                return;
            }
            // Checked before UpsertAsync, so only an intention still new at that point is tracked.
            if (ThisIntention.IsNew)
            {
                Analytics.TrackEvent("intention_added");
            }
            ThisIntention.Request = RequestEditor.Text.Trim();
            await ThisIntention.UpsertAsync();
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
