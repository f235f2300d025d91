/*
 * Holds one group's items as objects under a Key. GetEnumerator returns the base list's enumerator
 * typed as IEnumerator<object>.
 */
using System.Collections.Generic;   

namespace Shared.BaseClass
{
    public class GroupingItemList<T> : List<object>
    {
        public object Key { get; set; }

        new public IEnumerator<object> GetEnumerator()
        {
            return base.GetEnumerator();
        }
    }
}
