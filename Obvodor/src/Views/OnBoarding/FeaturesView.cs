/*
 * Content view that shows only a single "Features" text label inside a StackLayout, built once in
 * the constructor.
 */
using System;
using Obvodor.Framework;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.OnBoarding
{
	public class FeaturesView : ContentView
	{
        public EventHandler<Controls.BusyEventArgs> Busy;

        public FeaturesView()
        {
            var label = new Label { Text = "Features" };

            Content = new StackLayout { Children = { label } };
        }
    }
}
