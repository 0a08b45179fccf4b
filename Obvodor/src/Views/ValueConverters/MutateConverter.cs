/*
 * Wraps a caller-supplied function as a one-way converter, so a binding can apply any InputT to
 * OutputT transformation.
 */
using System;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
    public class MutateConverter<InputT, OutputT> : IValueConverter
    {
        Func<InputT, OutputT> MutationFunc { get; set; }

        public MutateConverter(Func<InputT, OutputT> mutateFunc)
        {
            this.MutationFunc = mutateFunc;
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing null to a value-type InputT throws, and a value of another type throws
            // InvalidCastException.
            return MutationFunc((InputT)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
