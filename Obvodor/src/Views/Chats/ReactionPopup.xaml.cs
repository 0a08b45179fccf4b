/*
 * Fills a popup's XAML-defined containers in code. Five reaction buttons go into the first row of
 * ReactionsGrid, in columns 0 to 4. Six prayer buttons are appended in order to PrayersLayout; the
 * last one uses a search glyph and passes true instead of false.
 */
using Obvodor.Framework;
using Rg.Plugins.Popup.Pages;
using Obvodor.Models.Chats;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Obvodor.Views.Chats
{
    public partial class ReactionPopup : PopupPage
    {
        public ReactionPopup()
        {
            // This must run first, because ReactionsGrid and PrayersLayout are created by it.
            InitializeComponent();
            // The two numbers are the column and row, so each button takes its own column in row
            // 0.
            ReactionsGrid.Children.Add(new ReactionButton("Like", "Like"), 0, 0);
            ReactionsGrid.Children.Add(new ReactionButton("Praise", "Praise"), 1, 0);
            ReactionsGrid.Children.Add(new ReactionButton("Wow", "Wow"), 2, 0);
            ReactionsGrid.Children.Add(new ReactionButton("Mourn", "Mourn"), 3, 0);
            ReactionsGrid.Children.Add(new ReactionButton("Joy", "Joy"), 4, 0);
            PrayersLayout.Children.Add(new PrayReactionButton("🙏", i18n.OurFatherTitle, false));
            PrayersLayout.Children.Add(new PrayReactionButton("🙏", i18n.HailMaryTitle, false));
            PrayersLayout.Children.Add(new PrayReactionButton("🙏", i18n.GloryBeTitle, false));
            PrayersLayout.Children.Add(new PrayReactionButton("🙏", "Memorare", false));
            PrayersLayout.Children.Add(new PrayReactionButton("🙏", "St. Michael", false));
            PrayersLayout.Children.Add(new PrayReactionButton(Obvodor.Resources.FontAwesome.Search, i18n.Search, true));
        }
    }
}
