/*
 * Non-generic comparer for list views with a settable sort key and direction.
 */
using System.Collections;
using System.ComponentModel;

namespace DRAVANOR.GUI
{
    public interface IListViewCustomComparer : IComparer
    {
        string SortBy { get; set; }
        ListSortDirection SortDirection { get; set; }
    }
}
