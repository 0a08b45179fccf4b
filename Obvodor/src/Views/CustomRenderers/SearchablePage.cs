using System.Runtime.CompilerServices;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.CustomRenderers
{
    /// <summary>
    /// Page with a search bar above its content; subclasses answer the bar through the two
    /// virtual methods.
    /// </summary>
    public class SearchablePage : ObvodorPage
    {
        SearchBar SearchBar { get; } = new SearchBar();

        StackLayout SearchLayout { get; } = new StackLayout { Spacing = 0 };

        View SearchContent { get; set; }

        public virtual string SearchBarPlaceholder => null;

        public string SearchBarText => SearchBar.Text;

        public SearchablePage()
        {
            SearchBar.Placeholder = SearchBarPlaceholder;
            SearchBar.TextChanged += (sender, e) => OnSearchBarTextChanged(e.NewTextValue ?? string.Empty);
            SearchBar.SearchButtonPressed += (sender, e) => OnSearchBarSearched(SearchBar.Text ?? string.Empty);
            SearchLayout.Children.Add(SearchBar);
        }

        public virtual void OnSearchBarSearched(string text)
        {
        }

        public virtual void OnSearchBarTextChanged(string text)
        {
        }

        /// <summary>
        /// Content set by a subclass gives way to SearchLayout and goes under the search bar once
        /// the page has let go of it (OnChildRemoved).
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == ContentProperty.PropertyName && Content != null && Content != RootLayout && Content != SearchLayout)
            {
                SearchContent = Content;
                Content = SearchLayout;
                return;
            }
            base.OnPropertyChanged(propertyName);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child == SearchContent)
            {
                if (SearchLayout.Children.Count > 1)
                {
                    SearchLayout.Children.RemoveAt(1);
                }
                SearchLayout.Children.Add(SearchContent);
            }
        }
    }
}
