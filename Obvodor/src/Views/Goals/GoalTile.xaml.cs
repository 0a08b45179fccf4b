/*
 * A tile view that, when tapped, pushes a goal detail page for the goal it is bound to.
 */
using Obvodor.Models;
using System;
using Xamarin.Forms;

namespace Obvodor.Views.Goals
{
    public partial class GoalTile : ContentView
    {
        public GoalTile()
        {
            InitializeComponent();
        }

        void Tile_Tapped(object sender, EventArgs e)
        {
            // The cast uses as, so a binding context that is not a Goal reaches the page as null.
            App.CurrentPage.Navigation.PushAsync(new GoalViewPage(BindingContext as Goal));
        }
    }
}
