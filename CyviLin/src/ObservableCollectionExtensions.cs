using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyviLin
{
    /// <summary>
    /// Adds a range of items to an observable collection, one by one, so that each raises its change notification
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
