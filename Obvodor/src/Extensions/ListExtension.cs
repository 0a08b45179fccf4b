/*
 * Runs an async callback on each list item in order, awaiting each call before starting the next
 * item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obvodor.Extensions
{
    public static class ListExtension
    {
        public static async Task ForEachAsync<T>(this List<T> list, Func<T, Task> func)
        {
            foreach (var value in list)
            {
                await func(value);
            }
        }
    }
}
