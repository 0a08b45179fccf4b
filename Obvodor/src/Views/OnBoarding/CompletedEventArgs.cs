/*
 * Event data for a finished step, carrying whether its fields were set.
 */
using System;

namespace Obvodor.Views.OnBoarding
{
	public class CompletedEventArgs : EventArgs
	{
		public bool FieldsSet { get; set; }

	}
}
