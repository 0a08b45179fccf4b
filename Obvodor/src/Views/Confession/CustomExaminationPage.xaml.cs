/*
 * Edits free-form confession notes. The editor's text is bound to UserPrefs.Confession.Notes,
 * which an Editor binds two-way by default, and the prefs are saved when the page disappears.
 */
using Obvodor.Framework;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Confession
{
    public partial class CustomExaminationPage : ObvodorPage
    {
        public CustomExaminationPage() : base(false)
        {
            Init();
        }

        void Init()
        {
            InitializeComponent();

            ShouldSlideForKeyboard = true;

            Title = i18n.MyNotes;

            NotesEditor.BindingContext = UserPrefs.Confession;
            NotesEditor.SetBinding(Editor.TextProperty, nameof(UserPrefs.Confession.Notes));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UserPrefs.SaveConfession();
        }
    }
}
