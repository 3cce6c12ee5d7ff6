/*
 * Extension that copies any sequence, such as a LINQ query result, into a new
 * ObservableCollection.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace MITATO.Helpers
{
    public static class LinqHelpers
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> linqResult)
        {
            return new ObservableCollection<T>(linqResult);
        }
    }
}
