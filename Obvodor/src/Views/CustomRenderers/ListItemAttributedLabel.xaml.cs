/*
 * Label style enum that has Bold as its only member.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.CustomRenderers
{
    public enum AttributedLabelStyle
    {
        Bold
    }
}
