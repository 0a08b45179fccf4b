using Xamarin.Forms;

namespace Obvodor.Views.Users
{
    /// <summary>
    /// One figure of the user's stats overview.
    /// </summary>
    public class UserStatView : Label
    {
        public string Value
        {
            get => Text;
            set => Text = value;
        }
    }
}
