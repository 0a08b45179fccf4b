/*
 * Horizontal day picker showing WindowSize consecutive days centred on SelectedDay. Chevron
 * buttons on each side move the selection by a whole window. Render rebuilds the entire grid from
 * the two bindable properties, and every change to either of them calls Render again, so tapping a
 * day or a chevron just sets SelectedDay and lets the property-changed callback redraw.
 */
using System;
using Xamarin.Forms;

namespace Obvodor.Views.Components
{
    public class SlidingWindowCalendar : ContentView
    {
        #region Bindable Properties
        /// <summary>
        /// Defaults to 5 days. A change re-renders the row.
        /// </summary>
        public static readonly BindableProperty WindowSizeProperty =
            BindableProperty.Create("WindowSize", typeof(int), typeof(SlidingWindowCalendar), 5, BindingMode.TwoWay,
                propertyChanged: WindowSizePropertyChanged);
        /// <summary>
        /// The default is captured once, when the type is initialised, and it includes the time of
        /// day. That time is carried through every day button and chevron step.
        /// </summary>
        public static readonly BindableProperty SelectedDayProperty =
            BindableProperty.Create("SelectedDay", typeof(DateTime), typeof(SlidingWindowCalendar), DateTime.Now, BindingMode.TwoWay,
                propertyChanged: SelectedDayPropertyChanged);
        #endregion

        #region Properties
        public int WindowSize
        {
            get { return (int)GetValue(WindowSizeProperty); }
            set { SetValue(WindowSizeProperty, value); }
        }

        public DateTime SelectedDay
        {
            get { return (DateTime)GetValue(SelectedDayProperty); }
            set { SetValue(SelectedDayProperty, value); }
        }

        /// <summary>
        /// Replaced with a new Grid on each Render; it is never updated in place.
        /// </summary>
        Grid grid;
        #endregion

        public SlidingWindowCalendar()
        {
            Render();
        }

        void Render()
        {
            // Day offset from the window's first cell to the selected day. With 5: floor(2.5) = 2,
            // so the days shown run from SelectedDay-2 to SelectedDay+2. With 4: the index is
            // still 2, so the days shown run from -2 to +1.
            var middleIndex = (int)Math.Floor((decimal)WindowSize / 2);
            var dayCursor = SelectedDay.Subtract(new TimeSpan(middleIndex, 0, 0, 0));

            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            for (int i = 0; i < WindowSize; i++)
            {
                // A per-iteration copy is needed because dayCursor is advanced after each pass. A
                // lambda capturing dayCursor itself would see only its final value, so every
                // button would select the same day.
                var dayCursorInstance = dayCursor;
                var dayButton = new Button
                {
                    Text = $"{dayCursor.ToString("MMM")} {dayCursor.Day.ToString()}",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Command = new Command(obj =>
                    {
                        SelectedDay = dayCursorInstance;
                    }),
                    FontSize = 12
                };

                var circle = new Frame
                {
                    CornerRadius = 100,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = 0,
                    Padding = 0,
                    Content = dayButton,
                };
                circle.SetDynamicResource(Frame.BorderColorProperty, nameof(Constants.Colors.TertiaryColor));

                // The cell at middleIndex is always SelectedDay and is shown in bold. Both
                // branches add the same star-width column.
                if (i == middleIndex)
                {
                    dayButton.FontAttributes = FontAttributes.Bold;
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
                else
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }

                // Days occupy columns 1 to WindowSize, leaving column 0 free for the left chevron.
                grid.Children.Add(circle, i + 1, 0);

                dayCursor = dayCursor.Add(new TimeSpan(1, 0, 0, 0));
            }

            // These two extra columns bring the total to WindowSize + 2. The last one, index
            // WindowSize + 1, holds the right chevron, and the other stays empty.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grid.Children.Add(new Button
            {
                Text = Obvodor.Resources.FontAwesome.ChevronLeft,
                FontFamily = Obvodor.Resources.FontAwesome.Font,
                Command = new Command(obj =>
                {
                    // Steps back a full window, so with 5 days a selected 10th becomes the 5th,
                    // and the redraw centres the row on it.
                    SelectedDay = SelectedDay.Subtract(new TimeSpan(WindowSize, 0, 0, 0));
                })
            }, 0, 0);

            grid.Children.Add(new Button
            {
                Text = Obvodor.Resources.FontAwesome.ChevronRight,
                FontFamily = Obvodor.Resources.FontAwesome.Font,
                Command = new Command(obj =>
                {
                    // Steps forward a full window, mirroring the left chevron.
                    SelectedDay = SelectedDay.Add(new TimeSpan(WindowSize, 0, 0, 0));
                })
            }, grid.ColumnDefinitions.Count - 1, 0);

            Content = grid;
        }

        /// <summary>
        /// Shared by WindowSize changes; it simply rebuilds the grid for the new size.
        /// </summary>
        private static void WindowSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (SlidingWindowCalendar)bindable;
            calendar.Render();
        }

        /// <summary>
        /// A change of selection redraws the whole row, so the bold middle cell always follows
        /// SelectedDay.
        /// </summary>
        private static void SelectedDayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (SlidingWindowCalendar)bindable;
            calendar.Render();
        }
    }
}
