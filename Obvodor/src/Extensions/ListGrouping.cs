/*
 * Pairs a key with an observable collection filled from the given items; adding through the inner
 * Items list raises no change notifications during construction.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obvodor.Extensions
{
    public class ListGrouping<K, T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public K Key { get; private set; }

        public ListGrouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
