/*
 * Shows one goal through a small bindable view model. The page can be built from a goal object, or
 * from an id; with an id, the goal is read on a background task from the signed-in user's goal
 * subcollection, and Init then runs on the main thread. Init sets the binding context, loads the
 * XAML and adds a menu for editing or deleting. Saving in the edit page swaps the new goal into
 * the view model.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Resources;
using Mivitor.Xampfire.Firestore.Models;
using Obvodor.Views.CustomRenderers;
using Mivitor.Xampfire.Injections.Firebase.Firestore;
using Obvodor.Views.Components;


namespace Obvodor.Views.Goals
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GoalViewPage : ContentPage
	{
		/// <summary>
		/// Set only in Init and not replaced after an edit; deletion acts on this instance.
		/// </summary>
		Goal ThisGoal { get; set; }
		GoalViewModel ViewModel { get; set; }

		public GoalViewPage (string goalId)
		{
		    // The task is not awaited, so the constructor returns at once and the page stays empty
		    // until the fetch completes.
		    Task.Run(() =>
		    {
                return FetchGoal(goalId);
            });
		}

        public GoalViewPage(Goal goal) {
            Init(goal);
        }

        async Task FetchGoal(string goalId) {
            var doc = await App.State.AuthUser.GetSubcollectionRef<Goal>().GetDocument(goalId).GetAsync();

            // Init builds the UI, so it has to run on the main thread.
            Device.BeginInvokeOnMainThread(() => {
                Init(doc.ModelFromData());
            });
        }

        void Init(Goal goal) {
            ViewModel = new GoalViewModel() { GoalModel = goal };
            BindingContext = ViewModel;
            ThisGoal = goal;

            // The title follows the bound goal, so replacing GoalModel also updates the title.
            SetBinding(TitleProperty, new Binding("GoalModel.Title"));

            // The XAML is loaded only after BindingContext is set, which is why it happens here
            // rather than in the constructors.
            InitializeComponent ();

            var edit = new MenuPopup.MenuItem(i18n.Edit, HandleEditItem, FontAwesome.Edit);
            var delete = new MenuPopup.MenuItem(i18n.Delete, DeleteGoal, FontAwesome.Trash);

            var settingsButton = new ToolbarItem(i18n.Settings, "ic_ellipsis_v", () => {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new MenuPopup(edit, delete));
            });

            ToolbarItems.Add(settingsButton);
        }

		public void HandleEditItem () {
			var detailsPage = new GoalDetailsPage (ViewModel.GoalModel);
			detailsPage.Modified += Editor_Modified;

			Navigation.PushModalAsync (new NavigationPage (detailsPage));
		}

        async void DeleteGoal() {
		    var delete = await DisplayAlert(i18n.DeleteGoalTitle, i18n.DeleteGoalMessage, i18n.Delete, i18n.Cancel);
            // Nothing happens unless the user confirms; the page is popped only after the
            // deactivation finishes.
            if (delete) {
                Analytics.TrackEvent("goal_removed");
                await ThisGoal.DeactivateAsync();
                await Navigation.PopAsync();
            }
        }

		void Editor_Modified (object sender, GoalDetailsPage.GoalModifiedEventArgs e) {
			if (e.Type == GoalDetailsPage.GoalModifiedEventArgsType.Saved) {
				// Setting null first makes the property change fire even when the saved goal is
				// the same instance, since SetValue raises no change for an equal value.
				ViewModel.GoalModel = null;
				ViewModel.GoalModel = e.Goal;
			}
		}

		class GoalViewModel : BindableObject {
			public static readonly BindableProperty GoalModelProperty =
				BindableProperty.Create (propertyName: "GoalModel", returnType: typeof(Goal), declaringType: typeof(GoalViewModel), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

			public Goal GoalModel {
				get { return (Goal)GetValue (GoalModelProperty); }
				set { SetValue (GoalModelProperty, value);}
			}
		}
	}

}
