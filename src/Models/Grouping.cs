namespace ZalroVel.Models
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// One group of a grouped list: its key and its items.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public Grouping(K key, IEnumerable<T> items)
            : base(items)
        {
            this.Key = key;
        }

        public K Key { get; private set; }
    }
}
