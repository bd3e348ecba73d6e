using System;
using System.Collections;
using System.Windows.Forms;

namespace RapMan
{
    /// <summary>
    /// Compares two list rows by the text in SortColumn (column 0 is the row's own text). Two
    /// numbers compare as numbers, other text ignoring case; Descending reverses the result.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn = 0;
        public SortOrder Order = SortOrder.None;

        public int Compare(object x, object y)
        {
            string a = ((ListViewItem)x).SubItems[SortColumn].Text;
            string b = ((ListViewItem)y).SubItems[SortColumn].Text;
            double na, nb;
            int result = double.TryParse(a, out na) && double.TryParse(b, out nb)
                ? na.CompareTo(nb) : String.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);

            if (Order == SortOrder.Descending) return -result;
            return Order == SortOrder.Ascending ? result : 0;
        }
    }
}
