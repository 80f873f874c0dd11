using System.Collections.Generic;

namespace EntityOperators
{
    public static class IndexExtension
    {
        // the index lies within the list
        public static bool IsValidIndex<T>(this IList<T> list, int index)
        {
            return list != null && index >= 0 && index < list.Count;
        }
    }
}
