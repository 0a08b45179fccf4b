/*
 * Lets a member answer one step of a pathway plan and optionally attach a goal to it. The answer
 * is given either by tapping entries in the step's option list or by typing free text. The
 * constructor reads the step definition from the pathway and any saved answer from the plan,
 * builds the view, and wraps the saved step in a view model that the goal button binds to.
 * SetStepGoal and DeleteStepGoalAsync change the step's goal through that view model. SavePlan
 * writes the answer back into the plan, upserts it, recomputes the member's plan status for the
 * track and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Framework;
using static Obvodor.Framework.Google.Firebase;
using Obvodor.Models;
using Obvodor.Models.Pathways;
using Obvodor.Resources;
using Obvodor.ViewModels;
using Obvodor.Views.Controls;
using Obvodor.Views.CustomRenderers;
using Obvodor.Views.Goals;
using Obvodor.Views.ValueConverters;
using Xamarin.Forms;

namespace Obvodor.Views.Pathways
{
    public class PlanStepEditorPage : ContentPage
    {
        string StepId { get; set; }
        Plan ThisPlan { get; set; }
        Pathway ThisPathway { get; set; }
        Pathway.Step PathwayStep { get; set; }
        Editor PlanEditor { get; set; }

        ListView OptionsList { get; set; }
        List<PlanOption> OptionsSource { get; set; }

        PlanStepViewModel ViewModel { get; set; }
        bool DidSave { get; set; }

        public PlanStepEditorPage(
            string stepId,
            Plan plan,
            Pathway pathway
        ) {
            StepId = stepId;
            ThisPlan = plan;
            ThisPathway = pathway;
            // The step id must be present in the pathway's steps, because this lookup is not
            // guarded.
            PathwayStep = pathway.Steps[stepId];

            // Reuses the plan's saved step when there is one, otherwise starts an empty step; a
            // null plan.Steps falls through ?? false to the new step.
            ViewModel = new PlanStepViewModel(
                plan.Steps?.ContainsKey(stepId) ?? false
                    ? plan.Steps[stepId]
                    : new Plan.Step()
            );

            var titleLabel = new StatusLabel(PathwayStep.Title);

            var descriptionLabel = new LinkableLabel {
                Text = PathwayStep.Description
            };

            var stack = new StackLayout {
                Padding = 14,
                Children = { titleLabel, descriptionLabel }
            };

            // Options take precedence over InputType, so a step with options shows the list even
            // if its InputType is "Text". A step with neither options nor "Text" shows only its
            // title and description.
            if (PathwayStep.Options?.Count > 0) {
                var template = new DataTemplate(() => {
                    var optionTitleLabel = new Label {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    };
                    optionTitleLabel.SetBinding(Label.TextProperty, "Title");
                    var CheckLabel = new Label {
                        WidthRequest = 50,
                        FontFamily = FontAwesome.Font,
                        VerticalOptions = LayoutOptions.Center
                    };
                    CheckLabel.SetBinding(
                        Label.TextProperty,
                        "IsSelected",
                        converter: new RolesPicker.CheckmarkConverter());

                    // return an assembled ViewCell
                    return new ViewCell {
                        View = new StackLayout {
                            Children = { optionTitleLabel, CheckLabel },
                            Orientation = StackOrientation.Horizontal,
                            Margin = 10
                        }
                    };
                });

                // Keys are parsed as integers so that keys "10", "2", "1" sort as 1, 2, 10 rather
                // than in string order; a non-numeric key sorts as 0, ahead of positive keys. Each
                // option starts selected when its value is one of the saved answer's parts after
                // splitting on ", ".
                OptionsSource = PathwayStep.Options.OrderBy(s => {
                    int sortIndex;
                    return int.TryParse(s.Key, out sortIndex) ? sortIndex : 0;
                })
                    .Select(s => new PlanOption {
                        Title = s.Value,
                        IsSelected = ViewModel.PlanStep.Plan?.Split(new[] { ", " }, StringSplitOptions.None).Contains(s.Value) ?? false
                    })
                    .ToList();
                
                OptionsList = new ListView {
                    ItemsSource = OptionsSource,
                    ItemTemplate = template,
                    HasUnevenRows = true,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // For "Multiple Choice" every option is cleared before the tapped one is toggled,
                // so at most one stays selected. Tapping an already selected option there clears
                // it, then toggles it back to true, so it stays selected. Other input types let
                // any number of options be toggled.
                OptionsList.ItemTapped += (sender, e) => {
                    if (ThisPlan.Status == "Submitted") {
                        DisplayAlert(i18n.Submitted, i18n.PlanIsReadOnly, i18n.Ok);
                        return;
                    }
                    if (PathwayStep.InputType == "Multiple Choice") {
                        foreach (var other in OptionsSource) {
                            other.IsSelected = false;
                        }
                    }
                    var option = (PlanOption)e.Item;
                    option.IsSelected = !option.IsSelected;
                };
                stack.Children.Add(OptionsList);
            } else if (PathwayStep.InputType == "Text") {
                PlanEditor = new Editor {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = ViewModel.PlanStep.Plan
                };
                // On a submitted plan the editor is disabled only on its first focus, after the
                // read-only alert is shown.
                if (ThisPlan.Status == "Submitted") {
                    PlanEditor.Focused += (sender, e) => {
                        DisplayAlert(i18n.Submitted, i18n.PlanIsReadOnly, i18n.Ok);
                        PlanEditor.IsEnabled = false;
                    };
                }
                stack.Children.Add(PlanEditor);
            }

            // Steps whose InputType is "None" get neither a goal button nor a save toolbar item.
            if (PathwayStep.InputType != "None") {
                var goalButton = new SelectableButton { BindingContext = ViewModel };
                // With an empty description the button reads NewGoal; a description "X" gives the
                // EditGoal text followed by " (X)".
                goalButton.SetBinding(
                    Button.TextProperty,
                    "PlanStep.GoalDesc",
                    converter: new MutateConverter<string, string>(s => {
                        return string.IsNullOrWhiteSpace(s)
                            ? i18n.NewGoal
                            : i18n.EditGoal + " (" + s + ")";
                    })
                );
                // The button shows as selected whenever the step has a non-blank goal description.
                goalButton.SetBinding(
                    SelectableButton.SelectedProperty,
                    "PlanStep.GoalDesc",
                    converter: new MutateConverter<string, bool>(
                        s => !string.IsNullOrWhiteSpace(s)
                    )
                );

                // Opens the step's existing goal by id, or a new goal titled after the pathway
                // step when no goal id is stored.
                goalButton.Clicked += (sender, e) => {
                    var goalDetailsPage = string.IsNullOrEmpty(ViewModel.PlanStep.GoalId)
                        ? new GoalDetailsPage(new Goal{ Title = PathwayStep.Title })
                        : new GoalDetailsPage(ViewModel.PlanStep.GoalId);
                    Navigation.PushAsync(goalDetailsPage);
                };
                stack.Children.Add(goalButton);

                // So can save without popping page with Xamarin hamburger menu item
                var saveItem = new ToolbarItem {
                    Command = new Command(SavePlan)
                };
                // Only the label changes for submitted plans; SavePlan still runs and shows the
                // submitted alert.
                saveItem.Text = plan.Status == "Submitted"
                    ? i18n.Submitted
                    : i18n.Save;
                ToolbarItems.Add(saveItem);
            }

            Content = stack;
        }

        /// <summary>
        /// Row item for one option; IsSelected goes through SetProperty so the bound checkmark
        /// updates when it is toggled.
        /// </summary>
        public class PlanOption : BaseViewModel
        {
            bool isSelected;
            public bool IsSelected {
                get { return isSelected; }
                set { SetProperty(ref isSelected, value); }
            }

            public string Title { get; set; }
        }

        /// <summary>
        /// Holds the plan step being edited; the goal button binds through its PlanStep property.
        /// </summary>
        public class PlanStepViewModel : BaseViewModel
        {
            Plan.Step planStep;
            public Plan.Step PlanStep {
                get => planStep;
                set => SetProperty(ref planStep, value);
            }

            /// <summary>
            /// Replaces PlanStep with a new object rather than changing the old one, so SetProperty
            /// raises a change and bindings on "PlanStep.GoalDesc" refresh. The plan text is
            /// carried over; a null goal clears both the goal id and the description.
            /// </summary>
            public void SetGoal(Goal goal) {
                PlanStep = new Plan.Step {
                    Plan = planStep.Plan,
                    GoalId = goal?.Id,
                    GoalDesc = goal?.RecurDesc
                };
            }

            public PlanStepViewModel(Plan.Step step) {
                planStep = step;
            }
        }

        public void SetStepGoal(Goal goal) {
            ViewModel.SetGoal(goal);
        }

        /// <summary>
        /// Clears the goal locally first. It also nulls the goalId and goalDesc fields in the plan
        /// document, via dotted field paths, only when the step is already stored in the plan.
        /// </summary>
        public async Task DeleteStepGoalAsync(Goal goal) {
            ViewModel.SetGoal(null);
            if (ThisPlan.Steps != null && ThisPlan.Steps.ContainsKey(StepId) && ThisPlan.Steps[StepId] != null) {
                await ThisPlan.GetDocumentRef<Plan>()
                    .UpdateAsync(new Dictionary<string, object> {
                        { $"steps.{StepId}.goalId", null },
                        { $"steps.{StepId}.goalDesc", null }
                    });
            }
        }

        /// <summary>
        /// Bound as the toolbar Command, so it is async void and its own awaits keep their order.
        /// </summary>
        async void SavePlan() {
            if (ThisPlan.Status == "Submitted") {
                await DisplayAlert(i18n.Submitted, i18n.PathwaysPlanSubmitted, i18n.Ok);
                return;
            }

            if (ThisPlan.Steps == null) {
                ThisPlan.Steps = new Dictionary<string, Plan.Step>();
            }

            // The option list wins over the editor, matching the constructor; with neither,
            // planValue stays null and counts as empty.
            string planValue = null;
            if (OptionsSource != null) {
                // Selected titles are joined with ", ", for example "Pray, Serve". That same text
                // is split on ", " to preselect matching options later.
                planValue = string.Join(
                    ", ",
                    OptionsSource.Where(o => o.IsSelected).Select(o => o.Title)
                );
            } else if (PlanEditor != null) {
                planValue = PlanEditor.Text;
            }

            // An empty or blank answer removes the step and upserts only if the step was stored;
            // otherwise nothing is written to the plan.
            if (string.IsNullOrWhiteSpace(planValue)) {
                if (ThisPlan.Steps.ContainsKey(StepId)) {
                    ThisPlan.Steps.Remove(StepId);
                    await ThisPlan.UpsertAsync(true);
                }
            } else {
                ViewModel.PlanStep.Plan = planValue;
                ThisPlan.Steps[StepId] = ViewModel.PlanStep;
                // The status becomes "Draft" only when the pathway requires approval and no status
                // is set yet.
                if (ThisPathway.RequiresApproval && string.IsNullOrEmpty(ThisPlan.Status))
                    ThisPlan.Status = "Draft";
                await ThisPlan.UpsertAsync(true);
            }

            // Only counts are compared: with four pathway steps, one of them "None", three stored
            // steps give Completed, two give Incomplete and zero give NotStarted.
            string memberStatus = MemberPlanStatus.Incomplete;
            if (ThisPlan.Steps.Count == 0) {
                memberStatus = MemberPlanStatus.NotStarted;
            } else if (ThisPlan.Steps.Count == ThisPathway.Steps.Values.Where(s => s.InputType != "None").ToList().Count) {
                memberStatus = MemberPlanStatus.Completed;
            }
            // Records the status in the current user's member document under the pathway's track,
            // at the field "plans.<plan id>".
            await Firestore.GetCollection<Track>()
                .GetDocument(ThisPathway.TrackId)
                .GetCollection<Member>()
                .GetDocument(App.State.AuthUser.Id)
                .UpdateAsync(new Dictionary<string, object> {
                    { "plans." + ThisPlan.Id, memberStatus }
                });

            DidSave = true;
            await Navigation.PopAsync();
        }
    }
}
