/*
 * Converts through a lookup table built from the key and value pairs. When a key is repeated, the
 * later pair overwrites the earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
	public class MappedConverter<T> : IValueConverter
	{

		Dictionary<object, T> ValueMappings { get; set; }

		public MappedConverter(params (object, T)[] pairs)
		{
			ValueMappings = new Dictionary<object, T>();
			foreach(var pair in pairs)
			{
				ValueMappings[pair.Item1] = pair.Item2;
			}
		}


		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null or unmapped value yields default(T).
			return value != null && ValueMappings.ContainsKey(value) ? ValueMappings[value] : default(T);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Returns the key of the first matching value in dictionary enumeration order. When
			// nothing matches, the result is a null key.
			return ValueMappings.FirstOrDefault(v => v.Value.Equals(value)).Key;
		}


	}
}
