using Xamarin.Forms;

namespace Obvodor.Views.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while it is not a well-formed e-mail address.
    /// </summary>
    public class EmailValidator : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var isValid = EmailValidation.EmailValidator.Validate(e.NewTextValue ?? "");
            ((Entry)sender).TextColor = isValid ? Color.Default : Constants.Colors.Red;
        }
    }
}
