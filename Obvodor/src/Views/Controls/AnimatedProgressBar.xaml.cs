/*
 * Draws a progress bar whose fill width and percentage label follow AnimProgress, and animates
 * that value from 0 up to Progress over two seconds whenever Progress changes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Obvodor.Views.ValueConverters;
namespace Obvodor.Views.Controls
{
    [DesignTimeVisible(true)]
	public partial class AnimatedProgressBar : StackLayout
	{
		public AnimatedProgressBar()
		{
			InitializeComponent();
			this.BindingContext = this;
			// The converter multiplies by the bar's Width at conversion time, so AnimProgress 0.42
			// on a bar 300 wide requests a fill 126 wide, and the label's 0% format shows "42%".
			this.ProgressBar.SetBinding(Frame.WidthRequestProperty,
							new Binding("AnimProgress",
								converter: new MutateConverter<double, double>((d) => d * this.Width)));
			this.PercentLabel.SetBinding(Label.TextProperty, new Binding("AnimProgress", stringFormat: "{0:0%}"));   
		}
		public static readonly BindableProperty AnimProgressProperty =
			BindableProperty.Create("AnimProgress", typeof(double), typeof(AnimatedProgressBar), null, BindingMode.TwoWay, null, null, null);
       
		public double AnimProgress
		{
			get { return (double)GetValue(AnimProgressProperty); }
			set { SetValue(AnimProgressProperty, value); }
		}

		public static readonly BindableProperty ProgressProperty =
			BindableProperty.Create("Progress", typeof(double), typeof(AnimatedProgressBar), null, BindingMode.TwoWay, null,
									new BindableProperty.BindingPropertyChangedDelegate(ProgressChanged), null, null);
		public double Progress
		{
			get { return (double)GetValue(ProgressProperty); }
			set { SetValue(ProgressProperty, value); }
		}


		static async void ProgressChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var thisBar = bindable as AnimatedProgressBar;
	
			if (oldValue != newValue)
			{
				// A zero target resets the fill at once, with no animation.
				if (thisBar.Progress == 0)
				{
					thisBar.AnimProgress = 0;
					return;
				}
				// Polls every 50 ms until layout gives a width of at least 10, because the fill is
				// a fraction of Width.
				while (thisBar.Width < 10)
				{
					await Task.Delay(50);
				}
				
				// Stops any running animation under the same name so the new one, ticking every 16
				// ms on the main thread, starts from 0 instead of overlapping it.
				thisBar.AbortAnimation("AnimatedProgressBar");
				Device.BeginInvokeOnMainThread(() =>
				{
					var animation = new Animation(v => thisBar.AnimProgress = v, 0, thisBar.Progress, Easing.CubicOut);
					animation.Commit(thisBar, "AnimatedProgressBar", 16, 2000);
				});
			}
		}
       

		public string Text
		{
			get
			{
				return LabelText.Text;
			}
			set
			{
				LabelText.Text = value;
			}
		}
	}
}
