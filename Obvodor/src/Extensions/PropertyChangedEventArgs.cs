/*
 * Extends the standard property-change arguments to carry the property's previous and current
 * values, both set once in the constructor.
 */
using System.ComponentModel;

namespace Obvodor.Extensions
{
	public class PropertyChangedEventArgs<T> : PropertyChangedEventArgs
	{
      public T PreviousValue {get; private set;}
      public T CurrentValue {get; private set;}

      public PropertyChangedEventArgs(string propertyName, T previousValue, T currentValue) :  base(propertyName) {
         this.PreviousValue = previousValue;
         this.CurrentValue = currentValue;
      }
	}
}
