using System;
using System.Resources;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Obvodor.Framework
{
    // You exercise the TranslateExtension in your Xaml markup like so:
    // Text="{i18n:Translate WelcomeMessage}"
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }
        /// <summary>
        /// The XAML key in Text goes straight to i18n.Translate; whatever that returns for an
        /// unknown key is what the markup shows.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return i18n.Translate(Text);
        }
    }
}
