/*
 * Lists the signed-in user's active plans from Firestore, newest first, and lets the user open one
 * or pick roles. The constructor builds a collection view model filtered and sorted on the server
 * side, binds it as the page's context, and lays a list and an empty-state label over each other
 * so that only one shows. Tapping a plan loads its pathway before pushing the details page. The
 * Firestore listener runs only while the page is on screen, being started in OnAppearing and
 * stopped in OnDisappearing.
 */
using System;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Obvodor.Models.Pathways;
using Obvodor.Views.Components;
using Xamarin.Forms;
using Obvodor.Views.Controls;
using Obvodor.Views.ValueConverters;

namespace Obvodor.Views.Pathways
{
    public class PathwaysPage : ObvodorPage
    {
        CollectionViewModel<Plan> ViewModel { get; set; }
        ListView PlansList { get; set; }

        public PathwaysPage() : base(false)
        {
            Title = "Pathways";

            // The user id is read once here, so the filter stays fixed to whoever was signed in
            // when the page was built; both clauses must match for a plan to be listed.
            ViewModel = new CollectionViewModel<Plan>(Framework.Google.Firebase.Firestore, new WhereClause("userId", "==", App.State.AuthUser.Id), new WhereClause("isActive", "==", true))
            {
                OrderBy = "CreatedAt",
                OrderByDescending = true
            };
            BindingContext = ViewModel;

            DataTemplate itemTemplate = new DataTemplate(typeof(TextCell));
            itemTemplate.SetBinding(TextCell.TextProperty, "Title");
            itemTemplate.SetBinding(TextCell.DetailProperty, "TrackTitle");

            PlansList = new ListView
            {
                ItemTemplate = itemTemplate,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            PlansList.SetBinding(ListView.ItemsSourceProperty, "Items");
            // The converter negates IsEmpty, so the list and the empty label always take opposite
            // visibility.
            PlansList.SetBinding(ListView.IsVisibleProperty, "IsEmpty", converter: new MutateConverter<bool, bool>((b) => !b));

            var emptyListLabel = new EmptyListLabel(Framework.i18n.PathwaysGetStarted);
            emptyListLabel.SetBinding(ListView.IsVisibleProperty, "IsEmpty");

            PlansList.ItemTapped += async (sender, e) =>
            {
                var plan = (Plan)e.Item;
                // The pathway is fetched on every tap, and the details page is only pushed once
                // that fetch completes.
                var pathway = await Pathway.GetAsync(plan.PathwayId);
                await Navigation.PushAsync(new PlanDetailsPage(plan, pathway));
            };

            var roleButton = new ToolbarItem
            {
                Text = Framework.i18n.Roles,
                Command = new Command(() => ShowRolePicker())
            };

            ToolbarItems.Add(roleButton);

            AbsoluteLayout content = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Both children fill the whole layout with proportional bounds; the list is added
            // second and so sits on top, but only one of the two is visible at a time.
            content.Children.Add(emptyListLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            content.Children.Add(PlansList, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            Content = content;
        }

        void ShowRolePicker()
        {
            // Leaves without doing anything while any modal is already shown, so repeated toolbar
            // taps cannot stack a second picker.
            if (Navigation.ModalStack.Count > 0)
            {
                return;
            }

            // The picker is wrapped in its own navigation page so it gets a toolbar for the Done
            // button, which pops this modal.
            var navPage = new NavigationPage(new RolesPicker());
            navPage.ToolbarItems.Add(new ToolbarItem
            {
                Text = Framework.i18n.Done,
                Command = new Command((obj) => this.Navigation.PopModalAsync())
            });

            Navigation.PushModalAsync(navPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.StopListening();
        }
    }
}
