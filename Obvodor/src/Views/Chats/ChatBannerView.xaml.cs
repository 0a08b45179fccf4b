/*
 * Stack layout banner that hides itself whenever its binding context is a journey stub marked
 * finished.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Obvodor.Models.Groups;

namespace Obvodor.Views.Chats
{
    public partial class ChatBannerView : StackLayout
    {
        public ChatBannerView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // For any other binding context, including null, IsVisible keeps its previous value.
            if (this.BindingContext is JourneyStub x)
            {
                this.IsVisible = !x.IsFinished;
            }
        }
    }
}
