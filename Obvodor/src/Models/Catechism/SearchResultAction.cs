/*
 * Two-value enum that tells apart opening a search result and loading more results.
 */
namespace Obvodor.Models.Catechism
{
    public enum SearchResultAction
    {
        OpenSearchResult,
        LoadMore
    }
}
