/*
 * Orders ListView rows by the text of one column. Order None makes every pair equal, so rows keep
 * their insertion order; otherwise rows compare case-insensitively on SubItems[SortColumn].
 */
using System.Collections;
using System.Windows.Forms;

namespace M3U8
{
    /// <summary>
    /// 列表按列排序
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// 排序的列
        /// </summary>
        public int SortColumn { get; set; }
        /// <summary>
        /// 排序方式,None时保持添加的顺序
        /// </summary>
        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None) return 0;
            // 按该列文本比较,不区分大小写
            int result = string.Compare(((ListViewItem)x).SubItems[SortColumn].Text, ((ListViewItem)y).SubItems[SortColumn].Text, true);
            // For example, "a" against "B" gives a negative result, so "a" comes first when
            // ascending and after "B" when descending.
            return (Order == SortOrder.Ascending) ? result : -result;
        }
    }
}
