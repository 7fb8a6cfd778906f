/*
 * Two autocomplete search strategies; ArraySort, being first, is the default value zero.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType
    {
        ArraySort,
        Linq
    }
}
