/*
 * Draws one chosen column of a list view as a progress bar and leaves headers and every other
 * column to default drawing. The constructor turns owner drawing on. Each time a cell in the
 * progress column is painted, its text is parsed as a percentage, clamped, and passed to
 * DrawProgress. DrawProgress fills a bar, draws a border and centers the text. Value writes a new
 * percentage into that column's cell by row. Colors and the column index are settable fields, and
 * the index starts at -1, which matches no column.
 */
using System.Windows.Forms;
using System.Drawing;

namespace M3U8
{
    public class ListViewEx : DoubleBufferListView
    {
        #region 字段集

        #region 进度条的色块颜色 进度条的背景色
        /// <summary>
        /// 进度条的背景色
        /// </summary>
        public Color _ProgressColor { set { ProgressColor = value; } get { return ProgressColor; } } private Color ProgressColor = Color.Green;

        #endregion

        #region 进度条字体的颜色
        /// <summary>
        /// 进度条字体的颜色
        /// </summary>
        public Color _ProgressTextColor { set { ProgressTextColor = value; } get { return ProgressTextColor; } } Color ProgressTextColor = Color.Black;

        #endregion

        #region 进度条的列号
        /// <summary>
        /// 进度条的列号
        /// </summary>
        public int _ProgressColumIndex { set { progressIndex = value; } get { return progressIndex; } }   int progressIndex = -1;

        #endregion

        #region 边框颜色
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color _BorderColor { set { borderColor = value; } get { return borderColor; } }  private Color borderColor = Color.Blue;


        #endregion

        #endregion
                
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ListViewEx()
        {
            /// 必须调用此方法来设置进度条
            InitializeComponent();
        }

        /// <summary>
        /// 进度条
        /// </summary>
        private void InitializeComponent()
        {
            //OwnerDraw 属性，获取或设置一个值，该值指示是由系统绘制控件，还是由您绘制控件 为true则进度条才会显示 是拖动的块
            OwnerDraw = true;
        }
        #endregion

        #region 释放资源
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region 绘制进度条
        /// <summary>
        /// 绘制标题行
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;//自绘标题太丑啦！交给系统执行
            base.OnDrawColumnHeader(e);
        }
        /// <summary>
        /// 绘制项
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            // Every column except the chosen one is drawn by the system, so with the default index
            // of -1 the whole list draws normally.
            if (e.ColumnIndex != progressIndex)//不是索引的列 交给DefaultDraw处理
            {
                e.DrawDefault = true;
                base.OnDrawSubItem(e);
                return;
            }
            float percent;//只有索引列才执行画进度条的操作
            // Text that is not a number leaves the cell blank, because DrawDefault stays false on
            // this path.
            if (float.TryParse(e.Item.SubItems[e.ColumnIndex].Text, out percent))
            {
                // Values under 1 become 0 and values over 100 become 100, so 0.5 shows as 0.0% and
                // 150 as 100.0%.
                if (percent > 100 || percent < 1)//防止变为0或者大于100的值
                {
                    percent = percent < 1 ? 0 : 100;
                }
                Rectangle rect;
                Rectangle bounds = e.Bounds;
                rect = new Rectangle(bounds.X, e.Bounds.Y , e.Bounds.Width, e.Bounds.Height);
                DrawProgress(rect, percent, e.Graphics);
            }
        }
        /// <summary>
        /// 实质绘制
        /// </summary>
        private void DrawProgress(Rectangle rect, float percent, Graphics g)
        {
            if (rect.Height > 2 && rect.Width > 2)//防止矩形太小绘制出错
            {
                //计算所占宽度
                int thisWidth = (int)percent * rect.Width / 100;
                ///绘制进度条填充色块的矩形
                Rectangle rectInner = new Rectangle(rect.Left + 1, rect.Top + 1, thisWidth - 2, rect.Height - 2);
                ///进度条色块
                using (Brush brush = new SolidBrush(_ProgressColor))
                {
                    // The fill width casts only percent to int before multiplying. 45.7 in a
                    // 200-pixel cell gives 45 * 200 / 100 = 90, and the one-pixel inset on each
                    // side leaves 88 pixels filled.
                    g.FillRectangle(brush, rectInner);
                }
                ///绘制进度条边框
                rectInner = new Rectangle(rect.Left + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2);
                ///进度条边框
                using (Pen pen = new Pen(_BorderColor))
                {
                    // The border covers the whole cell inset by one pixel, whatever the fill width
                    // is.
                    g.DrawRectangle(pen, rectInner);
                }
                ///绘制百分比样式
                using (var sf = new StringFormat())
                {
                    sf.Alignment = sf.LineAlignment = StringAlignment.Center;
                    // Text too wide for the cell ends in an ellipsis instead of overflowing.
                    sf.Trimming = StringTrimming.EllipsisCharacter;
                    rectInner = new Rectangle(rect.Left + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2);
                    ///进度条值所在位置的画刷
                    using (Brush brush = new SolidBrush(ProgressTextColor))
                    {
                        // The text has one decimal place, so 45.7 shows as 45.7% while the bar is
                        // sized from 45. It uses the control's Font and ProgressTextColor.
                        g.DrawString(percent.ToString("0.0") + "%", Font, brush, rectInner, sf);
                    }
                }
            }
        }
        #endregion

        #region 更新进度条和值

        /// <summary>
        /// 更新进度条和值
        /// </summary>
        /// <param name="itemsIndex">索引</param>
        /// <param name="text">状态(值)</param>
        public void Value(int itemsIndex, string text)
        {
            // Rows out of range and an unset column (-1) are ignored, and a row with too few
            // subitems throws inside the try and is ignored as well.
            try
            {
                //正确的索引列 大于-1
                if (itemsIndex > -1 && itemsIndex < Items.Count && progressIndex > -1)
                {
                    Items[itemsIndex].SubItems[progressIndex].Text = text;
                }
            }
            catch
            {
            }
        }
        #endregion

    }
}
