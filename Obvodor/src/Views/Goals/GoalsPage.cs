/*
 * Shows the signed-in user's active goals, newest first, from a Firestore-backed collection view
 * model that is the page's binding context. The model's listener runs only while the page is
 * visible, so the list reflects changes made elsewhere while it is shown. The plus button opens
 * the details form modally for a fresh Goal, and tapping a row pushes a view page for that goal.
 * An empty-list hint and the list share the same space, and the model's IsEmpty flag decides which
 * one shows.
 */
using System;
using Mivitor.Xampfire.Firestore;
using Mivitor.Xampfire.Firestore.ViewModels;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Models;
using Obvodor.Views.Components;
using Obvodor.Views.Controls;
using Xamarin.Forms;
using Obvodor.Views.ValueConverters;
using Obvodor.Framework;

namespace Obvodor.Views.Goals
{
    public class GoalsPage : TabRootPage
    {
        private View navBarView;

        private CollectionViewModel<Goal> ViewModel { get; set; }
        private ListView GoalsList { get; set; }

        public override View NavBarView => navBarView;

        public GoalsPage()
        {
            var RightButton = new NavBarItem(Obvodor.Resources.FontAwesome.Plus, async () =>
            {
                await Navigation.PushModalAsync(new GoalDetailsPage(new Goal()));
            });

            navBarView = new RootNavBar { RightButton = RightButton };

            Title = i18n.Goals;
            IconImageSource = "ic_action_bell";

            // Only documents whose isActive field is true are loaded. The path is read once here,
            // so it stays bound to the user who was signed in when the page was built.
            ViewModel = new CollectionViewModel<Goal>(Framework.Google.Firebase.Firestore, new WhereClause("isActive", "==", true))
            {
                ExplicitPath = App.State.AuthUser.GetSubcollectionRef<Goal>().GetPath(),
                OrderBy = "CreatedAt",
                OrderByDescending = true,
                ReportEachChange = false,
            };
            BindingContext = ViewModel;

            // Each row shows the goal's Title, RecurDesc and DisplayTime; the two SetBinding calls
            // below apply to every cell the template creates.
            var template = new DataTemplate(() =>
            {
                return new DetailCell("Title", "RecurDesc", "DisplayTime");
            });

            template.SetBinding(TextCell.TextProperty, "Title");
            template.SetBinding(TextCell.DetailProperty, "RecurType");

            GoalsList = new ListView { ItemTemplate = template, HasUnevenRows = true, VerticalOptions = LayoutOptions.FillAndExpand, };
            GoalsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");
            // The converter negates IsEmpty, so the list shows exactly when the hint label is
            // hidden.
            GoalsList.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEmpty), BindingMode.Default, new MutateConverter<bool, bool>(b => !b));

            var emptyListLabel = new EmptyListLabel(i18n.GoalsGetStarted);
            emptyListLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEmpty));

            GoalsList.ItemTapped += async (sender, e) =>
            {
                var goal = (Goal)e.Item;
                await Navigation.PushAsync(new GoalViewPage(goal));
            };

            // Both children fill the whole layout through proportional bounds (0, 0, 1, 1), and
            // visibility decides which one is seen.
            Content = new AbsoluteLayout
            {
                Children =
                {
                    {emptyListLabel,
                        new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All },
                    {GoalsList,
                        new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All }
                }
            };
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Listening starts on each appearance and stops on each disappearance, so no updates
            // arrive while another page covers this one.
            ViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.StopListening();
        }

        private class GoalCell : ViewCell
        {
            private Obvodor.Views.CustomRenderers.LinkableLabel DetailLabel { get; set; }
            private Label TimeLabel { get; set; }
            private Label RecurLabel { get; set; }

            public GoalCell() : base()
            {
                DetailLabel = new Obvodor.Views.CustomRenderers.LinkableLabel();
                DetailLabel.SetBinding(Label.TextProperty, "Content");
            }
        }
    }
}
