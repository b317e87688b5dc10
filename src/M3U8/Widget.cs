using System.Collections.Generic;
using System.Windows.Forms;

namespace M3U8
{
    /// <summary>
    /// 回调弹窗口
    /// </summary>
    /// <param name="sender">窗口类型</param>
    /// <param name="buttons">点击的按钮</param>
    public delegate void MsgBoxCallback(object sender, DialogResult buttons);

    /// <summary>
    /// 此工程常用的窗口控件合集
    /// </summary>
    public static class Widget
    {
        /// <summary>
        /// 主窗口
        /// </summary>
        public static mainForm FormMain;
        /// <summary>
        /// 任务列表
        /// </summary>
        public static DoubleBufferListView List;
        /// <summary>
        /// 合并队列
        /// </summary>
        public static ListView List_Merge;
        /// <summary>
        /// 开始按钮
        /// </summary>
        public static Button start;
        /// <summary>
        /// 底部工具栏
        /// </summary>
        public static StatusStrip Ssp;
        /// <summary>
        /// 右键菜单工具栏
        /// </summary>
        public static ContextMenuStrip MenuStrip;
        /// <summary>
        /// These static fields are null until assigned. Controls must be used from the thread that
        /// created them, so code running in download callbacks has to go through Invoke.
        /// </summary>
        public static ToolStripProgressBar totalProgressBar;
        public static ToolStripStatusLabel timeConsumingLabel;
        public static TextBox TipsBox;
    }
}
