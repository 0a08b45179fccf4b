/*
 * Shows a pathway's steps, each paired with the current plan's entry for it, and keeps that list
 * in step with the plan's Firestore document. Refresh merges the fixed pathway with whatever plan
 * copy is current; it runs once in the constructor and again on every document update. Tapping a
 * step either opens its resource in the browser or pushes the step editor. When the pathway
 * requires approval, a toolbar button shows the plan's status and lets a draft be submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvodor.Models.Pathways;
using Obvodor.ViewModels;
using Mivitor.Xampfire.Firestore.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Obvodor.Views.Pathways
{
    public class PlanDetailsPage : ContentPage
    {
        ListView PathwayItems { get; set; }

        PlanViewModel ViewModel { get; set; }
        Plan ThisPlan { get; set; }
        Pathway ThisPathway { get; set; }
        DocumentViewModel<Plan> PlanDocViewModel { get; set; }

        ToolbarItem SubmitButton { get; set; }
        
        public PlanDetailsPage(Plan plan, Pathway pathway)
        {
            ThisPlan = plan;
            ThisPathway = pathway;

            Title = pathway.Title;

            ViewModel = new PlanViewModel();

            // Listens to the plan document by id; each update replaces ThisPlan and rebuilds the
            // step list, while ThisPathway keeps the copy passed in.
            PlanDocViewModel = new DocumentViewModel<Plan>(Framework.Google.Firebase.Firestore, plan.Id);
            PlanDocViewModel.Updated += (sender, e) =>
            {
                ThisPlan = e.Model;
                Refresh();
            };

            BindingContext = ViewModel;

            var itemTemplate = new DataTemplate(() => {

                var title = new Label
                {
                    FontAttributes = FontAttributes.Bold
                };
                title.SetBinding(Label.TextProperty, "PathwayStep.Title");

                var detail = new Label();
                detail.SetBinding(Label.TextProperty, "PathwayStep.Description");
                
                var planDetail = new Label();
                planDetail.SetBinding(Label.TextProperty, "PlanStep.Plan");
                
                var layout = new StackLayout
                {
                    Margin = 10,
                    Children = {
                        title,
                        detail,
                        planDetail,
                    }
                };

                return new ViewCell { View = layout };
            });

            PathwayItems = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = itemTemplate,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            PathwayItems.SetBinding(ListView.ItemsSourceProperty, "Steps");
            PathwayItems.ItemTapped += (sender, e) =>
            {
                var step = (PathwayPlanStep)e.Item;
                // Only the exact string "Resource" opens a link; every other input type goes to
                // the editor.
                if (step.PathwayStep.InputType == "Resource")
                {
                    var url = step.PathwayStep.ResourceUrl;
                    if (!url.Contains("http"))
                    {
                        url = "http://" + url;
                    }

                    // The catch covers the Uri constructor throwing on a malformed string, which
                    // shows an error alert including the text that was tried.
                    try
                    {
                        Browser.OpenAsync(new Uri(url));

                    } catch
                    {
                        DisplayAlert(Framework.i18n.Error, Framework.i18n.ErrorBadUrl + "\n\n" + url, Framework.i18n.Ok);
                    }


                } else
                {
                    // Non-resource steps open the editor with the current plan, including any
                    // copy replaced by later updates.
                    Navigation.PushAsync(new PlanStepEditorPage(step.StepId, ThisPlan, pathway));
                }
            };

            // SubmitButton is only created here, so it stays null on pathways that do not require
            // approval.
            if (pathway.RequiresApproval)
            {
                // Submitted and Approved plans show their translated status as the button text;
                // any other status shows the Submit label.
                var title = (ThisPlan.Status == "Submitted" || ThisPlan.Status == "Approved") ? Framework.i18n.Translate(ThisPlan.Status) : Framework.i18n.Submit;

                SubmitButton = new ToolbarItem
                {
                    Text = title,
                    Command = new Command(SubmitPlanForApproval)
                };

                ToolbarItems.Add(SubmitButton);
            }

            // Filling the view model before Content is set means the list is populated on first
            // display.
            Refresh();

            Content = new StackLayout
            {
                Margin = 10,
                Children = { PathwayItems }
            };
        }

        void Refresh()
        {
            var steps = new List<PathwayPlanStep>();

            foreach (var step in ThisPathway.Steps)
            {
                // The plan entry is null when the plan has no Steps map or no entry under this
                // step's key, which leaves the plan line of that cell empty.
                var planStep = (ThisPlan.Steps != null && ThisPlan.Steps.ContainsKey(step.Key)) ? ThisPlan.Steps[step.Key] : null;

                steps.Add(new PathwayPlanStep
                {
                    PathwayStep = step.Value,
                    PlanStep = planStep,
                    StepId = step.Key
                });
            }

            // Steps are sorted by each pathway step's Order, not by dictionary order, and a new
            // list is assigned so SetProperty raises a change and the list view rebinds.
            ViewModel.Steps = steps
                .OrderBy(s => s.PathwayStep.Order)
                .ToList();
        }

        async void SubmitPlanForApproval()
        {
            // Submitted and Approved only show an informational alert; any other status is treated
            // as a draft that can be submitted.
            switch (ThisPlan.Status)
            {
                case "Submitted":
                    await DisplayAlert(Framework.i18n.Submitted, Framework.i18n.PathwaysPlanSubmitted, Framework.i18n.Ok);
                    break;

                case "Approved":
                    await DisplayAlert(Framework.i18n.Approved, Framework.i18n.PathwaysPlanApproved, Framework.i18n.Ok);
                    break;

                default:
                    var submit = await DisplayAlert(Framework.i18n.Draft, Framework.i18n.PathwaysPlanSubmit, Framework.i18n.Submit, Framework.i18n.Cancel);
                    if (submit)
                    {
                        // The status and button text change locally before the save is awaited, so
                        // the button reflects the submission immediately.
                        ThisPlan.Status = "Submitted";
                        SubmitButton.Text = Framework.i18n.Translate(ThisPlan.Status);
                        // overwrite is false here, so stored fields missing from the local copy are
                        // left alone.
                        await ThisPlan.UpsertAsync(overwrite: false);
                    }
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            PlanDocViewModel.StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PlanDocViewModel.StopListening();
        }

        /// <summary>
        /// Holds the merged step list that PathwayItems binds to; Refresh replaces it as a whole
        /// rather than editing it in place.
        /// </summary>
        public class PlanViewModel : BaseViewModel
        {
            List<PathwayPlanStep> steps;
            public List<PathwayPlanStep> Steps
            {
                get { return steps; }
                set { SetProperty(ref steps, value); }
            }

            public PlanViewModel()
            {
                // Starts with an empty list so the bound list view never sees a null source.
                Steps = new List<PathwayPlanStep>();
            }
        }

        /// <summary>
        /// Pairs one pathway step with the plan's entry for it under the same key; the plan entry
        /// may be null, and only PlanStep raises change notifications.
        /// </summary>
        public class PathwayPlanStep : BaseViewModel
        {
            Plan.Step planStep;
            public Plan.Step PlanStep
            {
                get { return planStep; }
                set { SetProperty(ref planStep, value); }
            }

            public Pathway.Step PathwayStep { get; set; }

            public string StepId { get; set; }
        }
    }
}
