/*
 * A BindableObject with only an empty constructor and no state.
 */
using Xamarin.Forms;

namespace Obvodor.Views.Confession
{
	public class ConfessionViewModel : BindableObject
	{
		public ConfessionViewModel()
		{
		}
	}
}
