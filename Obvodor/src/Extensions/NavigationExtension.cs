/*
 * Removes pages from a Xamarin.Forms navigation stack before one final pop, so a caller can go
 * back several pages at once. RemoveTo trims pages above a target page type but leaves the top
 * page, which PopToAsync then pops.
 */
using Xamarin.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Obvodor.Extensions
{
    public static class NavigationExtension
    {
        public static Task PopToAsync(this INavigation navigation, params Type[] types)
        {
            navigation.RemoveTo(types);

            return navigation.PopAsync();
        }


        public static Task PopCountAsync(this INavigation navigation, int pageCount)
        {
            // Zero or negative counts are treated as a single pop.
            pageCount = Math.Max(pageCount, 1);

            if (pageCount == 1)
                return navigation.PopAsync();

            // Pages above the root number Count - 1, so asking for that many or more goes to the
            // root; for example, a stack of 4 with pageCount 3 pops to root.
            if (pageCount >= navigation.NavigationStack.Count - 1)
                return navigation.PopToRootAsync();

            // Pages just below the top are removed first, then one pop. For a stack of 5 with
            // pageCount 3, two pages are removed and the pop lands on index 1.
            var pagesToRemove = pageCount - 1;
            for (var i = 0; i < pagesToRemove; i++)
                navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
            return navigation.PopAsync();
        }

        public static void RemoveTo(this INavigation navigation, params Type[] types)
        {
            var pagesToRemove = 0;
            for (var i = 0; i < navigation.NavigationStack.Count; i++)
            {
                var currentPage = navigation.NavigationStack[i];
                if (!types.Contains(currentPage.GetType()))
                    continue;
                
                // Only the lowest match counts. For stack [A,B,C,D] with target B at i=1, 4 - 2 -
                // 1 = 1, so C is removed and the pop from D lands on B; no match removes nothing.
                pagesToRemove = navigation.NavigationStack.Count - (i + 1) - 1;
                break;
            }
            
            for (var i = 0; i < pagesToRemove; i++)
                navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
        }
    }

}
