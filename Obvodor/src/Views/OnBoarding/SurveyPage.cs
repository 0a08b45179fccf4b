/*
 * Shows a short explanation above a SurveyView in a scroll area, with a Done button below it. Done
 * requires a parish to be chosen, then stores a diocese on the signed-in user, saves the user and
 * replaces the page content with an animated confirmation whose action goes to the homepage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.Multilingual;

using Obvodor.Framework;
using Obvodor.Models;
using Obvodor.Resources;
using Obvodor.Views.Controls;
using Obvodor.Views.Pathways;

namespace Obvodor.Views.OnBoarding
{
	public class SurveyPage : ContentPage
    {
        SurveyView Survey { get; set; }

        public SurveyPage()
        {
            // Keeps the content clear of notches and rounded corners on iOS.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Survey = new SurveyView();
            var actionButton = new SecondaryButton(false)
            {
                Text = i18n.Done,
                Command = new Command(HandleSurveyActionClick),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            var surveyReasonLabel = new Label
            {
                Margin = new Thickness(0, 30, 0, 15),
                FontSize = 18,
                Text = i18n.SurveyReason
            };
            var scrollview = new Xamarin.Forms.ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                {
                        surveyReasonLabel,
                    Survey
                }
                }
            };
            Content = new StackLayout
            {
                Margin = 8,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
            {
                    scrollview,
                    actionButton
                }
            };
        }
        async void HandleSurveyActionClick()
        {
            if (Survey.SelectedParish == null)
            {
                await App.Instance.MainPage.DisplayAlert(i18n.ParishNeededTitle, i18n.ParishNeeded, i18n.Ok);
                return;
            }

            var user = App.State.AuthUser;
            // Falls back to the user's current diocese when the chosen parish has none.
            var dioceseId = Survey.SelectedParish.DioceseId ?? user.DioceseId;
            user.DioceseId = dioceseId;
            // Replaces the whole Pathways object, so it keeps only the diocese id afterwards.
            user.Pathways = new User.PathwaysObject
            {
                DioceseId = dioceseId
            };
            await user.UpsertAsync();

            var alert = new AnimatedAlert(i18n.SurveySubmitted, i18n.Amen, () =>
            {
                App.Instance.GoToHomepage();
            }, "lot_checkbox.json")
            {
                Padding = 20
            };
            // Swaps the page content in place rather than navigating; leaving happens through the
            // alert's callback.
            Content = alert;
            alert.Play();
        }
    }
}
