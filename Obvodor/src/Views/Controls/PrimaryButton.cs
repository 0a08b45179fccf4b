/*
 * Styles a button either filled, with a blue background, or outlined, with a transparent fill and
 * a highlight border. SetOutline can be called again later to switch between the two.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Obvodor.Views.Controls
{
	[DesignTimeVisible(true)]
	public class PrimaryButton : BaseButton
	{
		/// <summary>
		/// Gives a true parameterless constructor, which the optional-parameter overload alone does
		/// not provide.
		/// </summary>
		public PrimaryButton()
			  : this(false)
		{
		}
		
		public PrimaryButton(bool outline = false)
		{
            SetOutline(outline);
		}

		public void SetOutline(bool outline)
		{
			if (outline)
			{
				// The dynamic resource is removed first so a theme update cannot later replace the
				// transparent value set next.
				RemoveDynamicResource(BackgroundColorProperty);
				BackgroundColor = Color.Transparent;

				SetDynamicResource(TextColorProperty, "HighlightTextColor");
				SetDynamicResource(BorderColorProperty, "HighlightColor");
			}
			else
			{
				RemoveDynamicResource(BorderColorProperty);
				BorderColor = Color.Transparent;

				SetDynamicResource(BackgroundColorProperty, "Blue");
            	SetDynamicResource(TextColorProperty, "PrimaryTextColor");
			}
		}
	}
}
