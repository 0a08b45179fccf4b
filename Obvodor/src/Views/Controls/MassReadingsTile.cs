/*
 * A tile whose button offers today's readings, the next Sunday's readings, or a day chosen in a
 * hidden date picker, then opens a ReadingsPage for the choice. The first time a day is chosen,
 * the picker is added to the tile's layout, then focused to open it. The selected date is
 * remembered and used when the picker loses focus.
 */
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Resources;
using Obvodor.Views.Bible;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
    public class MassReadingsTile : Tile
    {
        DatePicker Picker { get; set; }
        DateTime SelectedDate { get; set; }

        public MassReadingsTile() : base(i18n.MassReadings, ObvodorFont.EucharistSolid)
        {
            Picker = new DatePicker { IsVisible = false };
            SelectedDate = DateTime.Now;

            Picker.DateSelected += (sender, e) => SelectedDate = e.NewDate;
            // Losing focus navigates using the last selected date, then resets the picker to today
            // for the next use.
            Picker.Unfocused += (sender, e) =>
            {
                Navigation.PushAsync(new ReadingsPage(SelectedDate));
                Picker.Date = DateTime.Now;
            };

            Button.Clicked += Button_Clicked;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            var choices = new List<string>
            {
                i18n.TodaysReadings,
                i18n.ReadingForSunday,
                i18n.ChooseADay
            };

            // An answer that matches none of the three texts, such as cancel, does nothing.
            var answer = await App.Instance.MainPage.DisplayActionSheet(i18n.MassReadings, i18n.Cancel, null, choices.ToArray());

            if (answer == i18n.TodaysReadings)
                await Navigation.PushAsync(new ReadingsPage(DateTime.Now));
            else if (answer == i18n.ReadingForSunday)
                await Navigation.PushAsync(new ReadingsPage(DateTimeExtension.Next(DateTime.Now, DayOfWeek.Sunday)));
            else if (answer == i18n.ChooseADay)
            {
                // Adds the picker on the first choice; a repeated choice reuses it.
                if (!MainLayout.Children.Contains(Picker))
                    MainLayout.Children.Add(Picker);
                Picker.Focus();
            }
        }
    }
}
