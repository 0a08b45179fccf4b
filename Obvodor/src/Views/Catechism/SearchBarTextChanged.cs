/*
 * Declares an internal class with only an empty parameterless constructor.
 */
namespace Obvodor.Views.Catechism
{
    internal class SearchBarTextChanged
    {
        public SearchBarTextChanged()
        {
        }
    }
}
