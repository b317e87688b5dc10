/*
 * Shows a small fixed-size message window with a centred label and either one confirm button or a
 * yes/no pair. It reports the user's choice through the MsgBoxButtonCover event. The constructors
 * only store the text, caption and button mode. The Load handler copies these onto the window and
 * label, and the Shown handler then builds the buttons below the label. Clicking a button raises
 * the event with OK, Yes or No and closes the window.
 */
using System;

namespace M3U8
{
    public class Form_InformationBox : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label_text = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_text
            // 
            this.label_text.Dock = System.Windows.Forms.DockStyle.Top;
            this.label_text.Location = new System.Drawing.Point(0, 0);
            this.label_text.Name = "label_text";
            this.label_text.Size = new System.Drawing.Size(268, 59);
            this.label_text.TabIndex = 0;
            this.label_text.Text = "label1";
            this.label_text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Form_InformationBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 98);
            this.Controls.Add(this.label_text);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_InformationBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form_InformationBox";
            this.Load += new System.EventHandler(this.Form_InformationBox_Load);
            this.Shown += new System.EventHandler(this.Form_InformationBox_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label_text;

        /// <summary>
        /// 确定按钮
        /// </summary>
        System.Windows.Forms.Button KoButton = new System.Windows.Forms.Button();

        /// <summary>
        /// 初始化信息窗口
        /// </summary>
        /// <param name="text">内容</param>
        /// <param name="caption">标题</param>
        /// <param name="isInquiryButtons">是否使用是和否按钮</param>
        public Form_InformationBox(string text, string caption, bool isInquiryButtons = false)
        {
            // The stored values are read only in Load, so changing the properties after
            // construction but before showing the window still takes effect.
            InitializeComponent();
            _text = text;
            _caption = caption;
            _isInquiryButtons = isInquiryButtons;
        }

        /// <summary>
        /// 初始化信息窗口
        /// </summary>
        /// <param name="text">内容</param>
        /// <param name="caption">标题</param>
        /// <param name="msgBoxButtonCover">覆盖按钮</param>
        /// <param name="isInquiryButtons">是否使用是和否按钮</param>
        public Form_InformationBox(string text, string caption, MsgBoxCallback msgBoxButtonCover, bool isInquiryButtons = false)
        {
            InitializeComponent();
            _text = text;
            _caption = caption;
            // A null callback leaves the event without subscribers, so clicking a button then only
            // closes the window.
            this.MsgBoxButtonCover = msgBoxButtonCover;
            _isInquiryButtons = isInquiryButtons;
        }

        #region 属性

        /// <summary>
        /// 提示文本
        /// </summary>
        public string _text { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string _caption { get; set; }
        /// <summary>
        /// 是否使用是和否按钮
        /// </summary>
        public bool _isInquiryButtons { get; set; }

        /// <summary>
        /// 是和否的按钮覆盖事件
        /// </summary>
        public event MsgBoxCallback MsgBoxButtonCover;

        #endregion

        /// <summary>
        /// 否
        /// </summary>
        System.Windows.Forms.Button NoButton;

        /// <summary>
        /// 窗口加载
        /// </summary>
        private void Form_InformationBox_Load(object sender, EventArgs e)
        {
            // The window takes the icon of Widget.FormMain, which must be available by the time
            // this form loads.
            Icon = Widget.FormMain.Icon;
            Text = _caption;
            label_text.Text = _text;
        }

        /// <summary>
        /// 调整按钮
        /// </summary>
        private void adjustmentButton()
        {
            try
            {
                // 确定按钮位置
                int KoButton_Y = label_text.Top + label_text.Height + 11;
                // The label keeps its designed 59-pixel height at the top, so KoButton_Y is 0 + 59
                // + 11 = 70 and a lone confirm button sits at (101, 66).
                KoButton.Location = new System.Drawing.Point(101, KoButton_Y - 4);
                KoButton.Name = "KoButton";
                KoButton.Size = new System.Drawing.Size(66, 23);
                KoButton.TabIndex = 2;
                // In inquiry mode this same button reads "是" and reports Yes instead of OK.
                KoButton.Text = _isInquiryButtons == true ? "是" : "确定";
                Controls.Add(KoButton);
                KoButton.Click += KoButton_Click;

                if (_isInquiryButtons == true)
                {
                    // 使用提问按钮
                    int KoButton_X = (Width - 132) / 2;
                    NoButton = new System.Windows.Forms.Button();
                    // The pair spans 66 + 6 + 66 pixels. For a window width of 284, the base X is
                    // (284 - 132) / 2 = 76, which places the yes button at 70 and the no button at
                    // 142.
                    KoButton.Location = new System.Drawing.Point(KoButton_X - 6, KoButton_Y);
                    NoButton.Location = new System.Drawing.Point(KoButton.Left + 66 + 6, KoButton_Y);
                    NoButton.Name = "NoButton";
                    NoButton.Size = new System.Drawing.Size(66, 23);
                    NoButton.TabIndex = 2;
                    NoButton.Text = "否";
                    Controls.Add(NoButton);
                    NoButton.Click += NoButton_Click;
                }
            }
            catch { }
        }

        /// <summary>
        /// 确定按钮点击
        /// </summary>
        private void KoButton_Click(object sender, EventArgs e)
        {
            // The event is raised before Close, so a handler still receives the open form as the
            // sender.
            if (MsgBoxButtonCover != null) MsgBoxButtonCover(this, _isInquiryButtons == true ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.OK);
            Close();
        }

        /// <summary>
        /// 否定按钮点击
        /// </summary>
        private void NoButton_Click(object sender, EventArgs e)
        {
            // Unlike the confirm button, this button closes the window first and raises the No
            // result afterwards.
            Close();
            if (MsgBoxButtonCover != null) MsgBoxButtonCover(this, System.Windows.Forms.DialogResult.No);
        }

        /// <summary>
        /// 窗口被显示
        /// </summary>
        private void Form_InformationBox_Shown(object sender, EventArgs e)
        {
            // The buttons are added here, after the window is first displayed, so they are absent
            // during Load.
            adjustmentButton();
        }
    }
}
