using System.Collections.Generic;

public static class ExtendList
{
    // Removes and returns the last element, like a stack (the callers Add at the end).
    public static T Pop<T>(this List<T> list)
    {
        int last = list.Count - 1;
        T item = list[last];
        list.RemoveAt(last);
        return item;
    }
}
