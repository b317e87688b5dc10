/*
 * Main window holding the download and merge pages as tabs above one shared status strip. It hands
 * the strip and its controls to Widget before Load shows the pages.
 */
using System;
using System.Windows.Forms;

namespace M3U8
{
    /// <summary>
    /// 主窗口:下载页和合并页,下方是共用的状态栏
    /// </summary>
    public partial class mainForm : Form
    {
        public mainForm()
        {
            InitializeComponent();
            // 两个页面的Load会用到这些控件,要在页面显示之前设置
            Widget.FormMain = this;
            Widget.Ssp = statusStrip1;
            Widget.totalProgressBar = toolStripProgressBar1;
            Widget.timeConsumingLabel = toolStripStatusLabel4;
        }

        private void mainForm_Load(object sender, EventArgs e)
        {
            // Both pages are forms with TopLevel false, docked inside tab pages; Show makes them
            // visible and raises their own Load.
            form1.Show();
            mergeForm1.Show();
        }
    }
}
