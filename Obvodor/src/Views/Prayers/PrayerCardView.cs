/*
 * Builds a full-size prayer card. A bound image fills the background, a gradient covers its lower
 * half, and a scroll view holding subtitle, title, body and swipe hint lies on top. Scrolling the
 * text zooms or fades the image. Size changes push the subtitle down when the prayer has an image,
 * so the text starts near the bottom of the first screen. The prayer used for these checks is
 * captured on each binding context change.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Obvodor.Framework;
using Obvodor.Views.CustomRenderers;

namespace Obvodor.Views.Prayers
{
	public class PrayerCardView : AbsoluteLayout
	{
		private const double ImageMaxFade = 0.25;
		private bool IsSwipeVisible { get; set; }

		Label TitleLabel { get; set; }
		Label SubtitleLabel { get; set; }
		LinkableLabel BodyLabel { get; set; }
		StackLayout ReflectionLayout { get; set; }
		StackLayout SwipeLayout { get; set; }
		CachedImage DevotionalImage { get; set; }
		public ScrollView StationsScroller { get; set; }
		Models.Prayer ThisPrayer { get; set; }

		/// <summary>
		/// Passing false, as PrayerDetailsPage does, hides the swipe hint and shrinks the title's
		/// bottom margin from 40 to 20.
		/// </summary>
		public PrayerCardView(bool isSwipeVisible = true)
		{
			IsSwipeVisible = isSwipeVisible;

			TitleLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				Margin = new Thickness(0, 0, 0, 40)
			};
			TitleLabel.SetBinding(Label.TextProperty, nameof(Models.Prayer.Title));
			if (!IsSwipeVisible)
			{
				TitleLabel.Margin = new Thickness(0, 0, 0, 20);
			}

			SubtitleLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold
			};
			SubtitleLabel.SetBinding(Label.TextProperty, nameof(Models.Prayer.Subtitle));

			SizeChanged += OnSizeChanged;
			TitleLabel.SizeChanged += OnSizeChanged;

			BodyLabel = new LinkableLabel
			{
				Margin = new Thickness(0,0,0,40)
			};
			BodyLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
			BodyLabel.SetBinding(Label.TextProperty, nameof(Models.Prayer.Body));

			var leftChevron = new Label
			{
				Text = Obvodor.Resources.FontAwesome.ChevronLeft,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = Obvodor.Resources.FontAwesome.FontLight
			};
			var rightChevron = new Label
			{
				Text = Obvodor.Resources.FontAwesome.ChevronRight,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = Obvodor.Resources.FontAwesome.FontLight
			};
			var continueLabel = new Label
			{
				Text = i18n.SwipeToContinue,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Padding = new Thickness(10, 0)
			};
			SwipeLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					leftChevron,
					continueLabel,
					rightChevron
				},
				Margin = new Thickness(0, 0, 0, 30),
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = isSwipeVisible
			};

			ReflectionLayout = new StackLayout
			{
				Padding = 20,
				Children = {
					SubtitleLabel,
					TitleLabel,
					BodyLabel,
					SwipeLayout
				}
			};

			// Init must run after ReflectionLayout exists, because the scroll view wraps it.
			Init();
		}

		void Init()
		{
			DevotionalImage = new CachedImage
			{
				Aspect = Aspect.AspectFill,
			};

			DevotionalImage.SetBinding(CachedImage.SourceProperty, nameof(Models.Prayer.ImageUrl));

			StationsScroller = new ScrollView
			{
				Content = ReflectionLayout
			};

			var gradientFade = new Image{
				Aspect = Aspect.Fill
			};
			gradientFade.SetDynamicResource(Image.SourceProperty, "GradientFade");

			// Children added later draw on top, so the order is image, then gradient, then text. A
			// y of 1 with a height of 0.5 pins the gradient to the bottom half.
			Children.Add(DevotionalImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			Children.Add(gradientFade, new Rectangle(0, 1, 1, 0.5), AbsoluteLayoutFlags.All);
			Children.Add(StationsScroller, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			StationsScroller.Scrolled += (sender, e) =>
			{
				// Pulling past the top gives a negative ScrollY, which zooms the image: ScrollY
				// -40 gives scale 1.2.
				if (e.ScrollY <= 0)
				{
					DevotionalImage.Scale = 1 + (-e.ScrollY * 0.005);
					DevotionalImage.Opacity = 1;
				}
				else
				{
					// Scrolling down fades the image as the body nears the top. With BodyLabel.Y
					// at 400, ScrollY 200 gives 0.5, and ScrollY 360 gives 0.1, which is held at
					// the 0.25 floor.
					DevotionalImage.Opacity = Math.Max(ImageMaxFade, (1 - (e.ScrollY / BodyLabel.Y)));
				}
			};
		}

		/// <summary>
		/// Runs on both the card's and the title's SizeChanged, so the offset follows either
		/// height. A null prayer counts as having no image.
		/// </summary>
		void OnSizeChanged(object sender, EventArgs e)
		{
			if (!IsSwipeVisible)
			{
				if (string.IsNullOrWhiteSpace(ThisPrayer?.ImageUrl))
				{
					SubtitleLabel.IsVisible = false;
				}
			}
			
			// ReflectionLayout Padding is 20
			if (!string.IsNullOrWhiteSpace(ThisPrayer?.ImageUrl))
			{
				// A height of 800 and a title height of 60 give a 660 top margin.
				SubtitleLabel.Margin = new Thickness(0, Height - TitleLabel.Height - 80, 0, 0);
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			ThisPrayer = BindingContext as Models.Prayer;
		}
	}
}
