/*
 * Collects a list of TS segment files, optionally AES-decrypts them into a sibling folder, and
 * joins them into one output file. It joins either through ffmpeg's concat demuxer or by appending
 * raw bytes. button9_Click gathers the settings on the UI thread into a struct_mergeParameter and
 * hands it to startMerge on a background thread. That thread touches controls only by Invoking the
 * delegates bound in BindingCallbackFunction. The fields stop, isStayMerge and threadTarget are
 * shared by both threads, and disabling panel1 locks the other settings through
 * panel1_EnabledChanged while work runs.
 */
namespace M3U8
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
	
	public class mergeForm : Form
	{
		private IContainer components;
		private ColumnHeader columnHeader12;
		private OpenFileDialog openFileDialog1;
		private Label label17;
		private TextBox textBox_key;
		private Label label19;
		private Label label20;
		private TextBox textBox_IV;
		private CheckBox checkBox2;
		private GroupBox groupBox3;
		private Label label21;
		private TextBox textBox1;
		private Button button2;
		private Label label22;
		private TextBox textBox2;
		private GroupBox groupBox5;
		private GroupBox groupBox4;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private Button button6;
		private Button button5;
		private Button button4;
		private Button button3;
		private Button button8;
		private Label label18;
		private FolderBrowserDialog folderBrowserDialog1;
		/// <summary>
		/// IV mode: index 0 builds the IV from the segment's position, 1 uses textBox_IV, and 2
		/// reads one IV per line from the file whose path is kept in comboBox1.Tag.
		/// </summary>
		private ComboBox comboBox1;
		/// <summary>
		/// Has four columns: name, size, format and full path. The path column has width 0, so it
		/// is hidden, and getTsPath reads it as subitem 3.
		/// </summary>
		private DoubleBufferListView doubleBufferListView1;
		private Button button1;
		private Button button9;
		private Panel panel1;
		/// <summary>
		/// Merge mode: index 0 runs ffmpeg and index 1 appends bytes directly. button9_Click copies
		/// the index into mergeWay.
		/// </summary>
		private ComboBox comboBox2;
		private Label label1;
		private Label label2;
		private ProgressBar progressBar1;
		/// <summary>
		/// Holds only the stop button. ffmpeg_merge disables it while ffmpeg runs, so the stop
		/// button can't be clicked during that step.
		/// </summary>
		private Panel panel2;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Column Tags matter at run time: ColumnClick sorts only columns tagged "2", so the hidden
		/// path column, tagged "1", is never a sort key. comboBox1.Tag starts as "555" until an IV
		/// file is chosen.
		/// </summary>
		private void InitializeComponent()
		{
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.label17 = new System.Windows.Forms.Label();
			this.textBox_key = new System.Windows.Forms.TextBox();
			this.label19 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.textBox_IV = new System.Windows.Forms.TextBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label21 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.label22 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button6 = new System.Windows.Forms.Button();
			this.button8 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.label18 = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.button1 = new System.Windows.Forms.Button();
			this.button9 = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.panel2 = new System.Windows.Forms.Panel();
			this.doubleBufferListView1 = new M3U8.DoubleBufferListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.groupBox3.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "F:\\Downloads\\TS\\360\\[解密].8766ab86501b4bf38f43d48ca377960c";
			this.openFileDialog1.Filter = "xml文件(*.xml)|*xml";
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "路径";
			this.columnHeader12.Width = 11;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(101, 21);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(35, 12);
			this.label17.TabIndex = 0;
			this.label17.Text = "密钥:";
			// 
			// textBox_key
			// 
			this.textBox_key.Enabled = false;
			this.textBox_key.Location = new System.Drawing.Point(138, 16);
			this.textBox_key.Name = "textBox_key";
			this.textBox_key.Size = new System.Drawing.Size(127, 21);
			this.textBox_key.TabIndex = 1;
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Location = new System.Drawing.Point(271, 21);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(47, 12);
			this.label19.TabIndex = 2;
			this.label19.Text = "IV类型:";
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(447, 21);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(71, 12);
			this.label20.TabIndex = 4;
			this.label20.Text = "自定义IV值:";
			// 
			// textBox_IV
			// 
			this.textBox_IV.Enabled = false;
			this.textBox_IV.Location = new System.Drawing.Point(519, 16);
			this.textBox_IV.Name = "textBox_IV";
			this.textBox_IV.Size = new System.Drawing.Size(113, 21);
			this.textBox_IV.TabIndex = 5;
			// 
			// checkBox2
			// 
			this.checkBox2.AutoSize = true;
			this.checkBox2.Location = new System.Drawing.Point(10, 20);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(84, 16);
			this.checkBox2.TabIndex = 6;
			this.checkBox2.Text = "合并前解码";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.comboBox1);
			this.groupBox3.Controls.Add(this.checkBox2);
			this.groupBox3.Controls.Add(this.textBox_IV);
			this.groupBox3.Controls.Add(this.label20);
			this.groupBox3.Controls.Add(this.label19);
			this.groupBox3.Controls.Add(this.textBox_key);
			this.groupBox3.Controls.Add(this.label17);
			this.groupBox3.Location = new System.Drawing.Point(3, 284);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(638, 45);
			this.groupBox3.TabIndex = 29;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "解密";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Enabled = false;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[] {
			"序号IV",
			"自定义IV",
			"载入IV文本(每行一个IV)"});
			this.comboBox1.Location = new System.Drawing.Point(319, 17);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(121, 20);
			this.comboBox1.TabIndex = 7;
			this.comboBox1.Tag = "555";
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox_IV_SelectedIndexChanged);
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(160, 25);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(59, 12);
			this.label21.TabIndex = 28;
			this.label21.Text = "保存目录:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(221, 19);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(367, 21);
			this.textBox1.TabIndex = 29;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(591, 18);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(42, 23);
			this.button2.TabIndex = 30;
			this.button2.Text = "浏览";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new System.Drawing.Point(7, 26);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(47, 12);
			this.label22.TabIndex = 31;
			this.label22.Text = "文件名:";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(53, 20);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(100, 21);
			this.textBox2.TabIndex = 32;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.textBox2);
			this.groupBox5.Controls.Add(this.label22);
			this.groupBox5.Controls.Add(this.button2);
			this.groupBox5.Controls.Add(this.textBox1);
			this.groupBox5.Controls.Add(this.label21);
			this.groupBox5.Location = new System.Drawing.Point(3, 335);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(638, 51);
			this.groupBox5.TabIndex = 30;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "保存设置";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.comboBox2);
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.panel1);
			this.groupBox4.Controls.Add(this.doubleBufferListView1);
			this.groupBox4.Controls.Add(this.label18);
			this.groupBox4.Location = new System.Drawing.Point(3, 0);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(638, 278);
			this.groupBox4.TabIndex = 31;
			this.groupBox4.TabStop = false;
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.FormattingEnabled = true;
			this.comboBox2.Items.AddRange(new object[] {
			"ffmpeg",
			"直接写入"});
			this.comboBox2.Location = new System.Drawing.Point(515, 144);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(120, 20);
			this.comboBox2.TabIndex = 17;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(515, 129);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 12);
			this.label1.TabIndex = 16;
			this.label1.Text = "合并模式↓";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button6);
			this.panel1.Controls.Add(this.button8);
			this.panel1.Controls.Add(this.button3);
			this.panel1.Controls.Add(this.button5);
			this.panel1.Controls.Add(this.button4);
			this.panel1.Location = new System.Drawing.Point(514, 26);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(119, 100);
			this.panel1.TabIndex = 15;
			this.panel1.EnabledChanged += new System.EventHandler(this.panel1_EnabledChanged);
			// 
			// button6
			// 
			this.button6.Location = new System.Drawing.Point(60, 77);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(56, 20);
			this.button6.TabIndex = 13;
			this.button6.Text = "下移";
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(2, 1);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(114, 20);
			this.button8.TabIndex = 8;
			this.button8.Text = "添加文件";
			this.button8.UseVisualStyleBackColor = true;
			this.button8.Click += new System.EventHandler(this.button8_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(2, 25);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(114, 20);
			this.button3.TabIndex = 10;
			this.button3.Text = "删除选中项";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(2, 77);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(56, 20);
			this.button5.TabIndex = 12;
			this.button5.Text = "上移";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(2, 51);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(114, 20);
			this.button4.TabIndex = 11;
			this.button4.Text = "全部删除";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(6, 12);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(65, 12);
			this.label18.TabIndex = 7;
			this.label18.Text = "文件列表↓";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(-1, -1);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 32;
			this.button1.Text = "停止合并";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button9
			// 
			this.button9.Location = new System.Drawing.Point(487, 391);
			this.button9.Name = "button9";
			this.button9.Size = new System.Drawing.Size(75, 23);
			this.button9.TabIndex = 33;
			this.button9.Text = "开始合并";
			this.button9.UseVisualStyleBackColor = true;
			this.button9.Click += new System.EventHandler(this.button9_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(336, 395);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(41, 12);
			this.label2.TabIndex = 34;
			this.label2.Text = "label2";
			this.label2.Visible = false;
			this.label2.VisibleChanged += new System.EventHandler(this.label2_VisibleChanged);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(3, 390);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(328, 22);
			this.progressBar1.TabIndex = 35;
			this.progressBar1.Visible = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.button1);
			this.panel2.Location = new System.Drawing.Point(568, 390);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(73, 24);
			this.panel2.TabIndex = 36;
			// 
			// doubleBufferListView1
			// 
			this.doubleBufferListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3,
			this.columnHeader4});
			this.doubleBufferListView1.FullRowSelect = true;
			this.doubleBufferListView1.GridLines = true;
			this.doubleBufferListView1.Location = new System.Drawing.Point(7, 27);
			this.doubleBufferListView1.MultiSelect = false;
			this.doubleBufferListView1.Name = "doubleBufferListView1";
			this.doubleBufferListView1.Size = new System.Drawing.Size(501, 244);
			this.doubleBufferListView1.TabIndex = 14;
			this.doubleBufferListView1.UseCompatibleStateImageBehavior = false;
			this.doubleBufferListView1.View = System.Windows.Forms.View.Details;
			this.doubleBufferListView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.doubleBufferListView1_ColumnClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Tag = "2";
			this.columnHeader1.Text = "文件名";
			this.columnHeader1.Width = 342;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Tag = "2";
			this.columnHeader2.Text = "尺寸";
			this.columnHeader2.Width = 95;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Tag = "2";
			this.columnHeader3.Text = "格式";
			// 
			// columnHeader4
			// 
			this.columnHeader4.Tag = "1";
			this.columnHeader4.Text = "路径";
			this.columnHeader4.Width = 0;
			// 
			// mergeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(648, 418);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.button9);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "mergeForm";
			this.Text = "mergeForm";
			this.Load += new System.EventHandler(this.mergeForm_Load);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		
		
		
		/// <summary>
		/// These delegate types let the merge thread run control updates on the UI thread through
		/// Control.Invoke.
		/// </summary>
		private delegate void LabelSetVisible(Label labelThis, bool value, string txt);
		private delegate void setPanelEnabled(Panel panelThis, bool value);
		private delegate void LvAddItemsDelegate(List<string> FilePath);
		private delegate void SetBarValueDelegate(int value);
		/// <summary>
		/// Set as the list's sorter on Load. It starts on column 0.
		/// </summary>
		public ListViewColumnSorter lvwColumnSorter = new ListViewColumnSorter();

		/// <summary>
		/// These stay null until BindingCallbackFunction runs in mergeForm_Load, so worker code
		/// that Invokes them depends on Load having happened first.
		/// </summary>
		private setPanelEnabled panelEnabled;
		private LvAddItemsDelegate lvAddItemsDelegate;
		private LabelSetVisible labelVisible;
		private SetBarValueDelegate SetBarValue;
		/// <summary>
		/// Holds the most recent merge thread, so the stop button can test it and abort it.
		/// </summary>
		private Thread threadTarget;
		/// <summary>
		/// isStayMerge is true only while startMerge runs, and it decides whether the stop button
		/// may be enabled. stop is set by button1_Click, polled by the decrypt and append loops,
		/// and cleared by button9_Click before each run.
		/// </summary>
		private bool isStayMerge, stop;
		

		public mergeForm()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Runs on the UI thread through panelEnabled. It logs any failure through Sharing.WriteBug
		/// instead of throwing it back into the worker's Invoke.
		/// </summary>
		private void ButtSetEnabled(Panel panelThis, bool value)
		{
			try {
				panelThis.Enabled = value;
			} catch (Exception ex) {
				Sharing.WriteBug(string.Format("发生位置:按钮设置禁止,原因:{0}", ex.Message));
			}
		}
		
		/// <summary>
		/// Setting Visible raises label2_VisibleChanged, which shows or hides the progress bar and
		/// resets it to 0.
		/// </summary>
		private void tagSetVisible(Label labelThis,bool value,string txt)
		{
			try {
				labelThis.Visible = value;
				labelThis.Text = txt;
			} catch (Exception ex) {
				Sharing.WriteBug(string.Format("发生位置:设置标签可视,原因:{0}", ex.Message));
			}
		}
		
		/// <summary>
		/// Callers pass a percentage from 0 to 100. A value outside the bar's range throws, and the
		/// failure is logged instead of rethrown.
		/// </summary>
		private void setBarValue(int Value)
		{
			try {
				progressBar1.Value = Value;
			} catch (Exception ex) {
				Sharing.WriteBug(string.Format("发生位置:置总进度,原因:{0}", ex.Message));
			}
		}
		
		/// <summary>
		/// Must run before any worker code, because every cross-thread call goes through these four
		/// fields.
		/// </summary>
		private void BindingCallbackFunction()
		{
			this.panelEnabled = new setPanelEnabled(this.ButtSetEnabled);
			this.lvAddItemsDelegate = new LvAddItemsDelegate(this.AddFile);
			this.labelVisible = new LabelSetVisible(this.tagSetVisible);
			this.SetBarValue = new SetBarValueDelegate(this.setBarValue);
		}

		void mergeForm_Load(object sender, EventArgs e)
		{
			lvwColumnSorter.SortColumn = 0;
			comboBox1.SelectedIndex = 0;
			comboBox2.SelectedIndex = 0;
			BindingCallbackFunction();
			// Merge threads Invoke the hidden label2 and progressBar1. Their handles are created
			// here on the UI thread, or the first merge thread would own them and the next
			// merge's Invoke would wait forever.
			IntPtr handle = label2.Handle;
			handle = progressBar1.Handle;
			doubleBufferListView1.ListViewItemSorter = lvwColumnSorter;
			// The default save folder is the program's startup path. A folder picked later gets a
			// trailing backslash from button2_Click.
			textBox1.Text = Sharing.StartupPath();
		}
		
		
		/// <summary>
		/// The chosen paths go to a short-lived thread that immediately Invokes AddFile. AddFile
		/// therefore still runs on the UI thread, after the dialog has closed.
		/// </summary>
		void button8_Click(object sender, EventArgs e)
		{
			try
			{
				openFileDialog1.Multiselect = true;
				openFileDialog1.Title = "打开(多选)";
				openFileDialog1.Filter = "Ts文件(*.ts)|*ts";
				if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
				{
					List<string> FilePath = new List<string>(openFileDialog1.FileNames);
					new Thread(delegate ()
					{
						doubleBufferListView1.Invoke(this.lvAddItemsDelegate, FilePath);
					}) { IsBackground = true }.Start();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "错误!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		
		/// <summary>
		/// Runs on the UI thread, so its panel1.Invoke calls run right away. Items are built first
		/// and added in one AddRange. If any file throws, for example because it no longer exists,
		/// none of the batch is added and the error is swallowed.
		/// </summary>
		void AddFile(List<string> FilePath)
		{
			panel1.Invoke(this.panelEnabled, panel1, false);
			try
			{
				if (doubleBufferListView1.Items.Count < 1)
				{
					// Sets the default output name only for the first batch into an empty list.
					// For example, "a.ts" gives "合并_a.ts".
					textBox2.Text = "合并_" + Path.GetFileNameWithoutExtension(FilePath[0]) + Path.GetExtension(FilePath[0]);
				}
				ListViewItem[] lvItems = new ListViewItem[FilePath.Count];
				int i = 0;
				foreach (string iAt in FilePath)
				{
					ListViewItem lvItem = new ListViewItem();
					lvItem.Text = Path.GetFileNameWithoutExtension(iAt);
					FileInfo fileInfo = new FileInfo(iAt);
					// A zero-length file shows an empty size, because calculationSize returns ""
					// for sizes below 1.
					lvItem.SubItems.Add(calculationSize(fileInfo.Length));
					lvItem.SubItems.Add(Path.GetExtension(iAt).Replace(".", "").ToUpper());
					lvItem.SubItems.Add(iAt);
					lvItems[i] = lvItem;
					i++;
				}
				doubleBufferListView1.Items.AddRange(lvItems);
			}
			catch
			{
			}
			finally
			{
				panel1.Invoke(this.panelEnabled, panel1, true);
			}
		}
		
		/// <summary>
		/// Picks the largest unit below the value and formats with two decimals. For example, 1023
		/// gives "1023B", 1536 gives "1.50K", and 3,221,225,472 gives "3.00G". Values of 1024⁴ or
		/// more fall to the "T" branch.
		/// </summary>
		private string calculationSize(long size)
		{
			if (size < 1)
			{
				return "";
			}
			double constValue = 1024;
			string tempStr = string.Empty;
			try
			{
				if (size < constValue)
				{
					return size + "B";
				}
				else if (size < Math.Pow(constValue, 2))
				{
					return (size / constValue).ToString("f2") + "K";
				}
				else if (size < Math.Pow(constValue, 3))
				{
					return (size / Math.Pow(constValue, 2)).ToString("f2") + "M";
				}
				else if (size < Math.Pow(constValue, 4))
				{
					return (size / Math.Pow(constValue, 3)).ToString("f2") + "G";
				}
				else
				{
					tempStr = (size / Math.Pow(constValue, 4)).ToString("f2") + "T";
				}
			}
			catch
			{
			}
			return tempStr;
		}
		
		/// <summary>
		/// Runs ffmpeg -i on the file and scrapes its console text with regexes. It takes the text
		/// between "Duration:" and the next comma, and the first "WxH" size that follows a comma.
		/// </summary>
		private mediaInformation getInformation(string mediaPath)
		{
			mediaInformation mediaIM = new mediaInformation();
			string Parameter = string.Format("-i \"{0}\"", mediaPath);
			string text = Pipeline.pipeline.executeConsole(Sharing.StartupPath() + @"commandLineExe\ffmpeg.exe", Parameter, Encoding.UTF8);
			string matchText = Sharing.RegexGetText(text, @"Duration:(.+?),", 1);
			mediaIM.duration = matchText;
			matchText = Sharing.RegexGetText(text, @",\s*(\d+x\d+)", 1);
			mediaIM.resolvingPower = matchText;
			return mediaIM;
		}
		
		/// <summary>
		/// Enables only the key box and the IV mode list. textBox_IV follows the IV mode selection
		/// instead.
		/// </summary>
		void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			bool enab = checkBox2.Checked;
			textBox_key.Enabled = enab;
			comboBox1.Enabled = enab;
		}
		
		/// <summary>
		/// Makes sure the folder ends with a backslash. For example, "C:\Videos" becomes
		/// "C:\Videos\".
		/// </summary>
		void button2_Click(object sender, EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
			{
				textBox1.Text = folderBrowserDialog1.SelectedPath;
				if (textBox1.Text.Substring(textBox1.Text.Length - 1, 1) != @"\")
				{
					textBox1.Text = textBox1.Text + @"\";
				}
			}
		}
		
		/// <summary>
		/// Choosing the IV-file mode opens the file dialog at once. Cancelling keeps the previous
		/// Tag, and ifParameterIsComplete then rejects it if no such file exists. The dialog's
		/// Filter stays changed until button8_Click sets it again.
		/// </summary>
		void comboBox_IV_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBox1.SelectedIndex == 1)
			{
				textBox_IV.Enabled = true;
			}
			else
			{
				textBox_IV.Enabled = false;
			}
			
			if (comboBox1.SelectedIndex == 2)
			{
				openFileDialog1.Filter = "Txt文件(*.Txt)|*Txt";
				if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
				{
					comboBox1.Tag = openFileDialog1.FileName;
				}
			}
		}
		
		/// <summary>
		/// After removing an item, this selects the one that moved into its place, or else the new
		/// last item. For example, removing index 2 of 3 selects index 1.
		/// </summary>
		void button3_Click(object sender, EventArgs e)
		{
			if (doubleBufferListView1.SelectedItems.Count < 1 || doubleBufferListView1.Items.Count < 1)
			{
				return;
			}
			int index = doubleBufferListView1.SelectedIndices[0];
			doubleBufferListView1.Items[index].Remove();
			if (doubleBufferListView1.Items.Count > index)
			{
				doubleBufferListView1.Items[index].Selected = true;
			}
			else if (doubleBufferListView1.Items.Count > 0)
			{
				doubleBufferListView1.Items[doubleBufferListView1.Items.Count - 1].Selected = true;
			}
			doubleBufferListView1.Focus();
		}
		
		void button4_Click(object sender, EventArgs e)
		{
			if (doubleBufferListView1.Items.Count < 1)
			{
				return;
			}
			doubleBufferListView1.Items.Clear();
		}
		
		/// <summary>
		/// Moves the selection up by swapping every subitem text with the previous row, rather than
		/// moving the ListViewItem objects. Row 0 is left alone.
		/// </summary>
		void button5_Click(object sender, EventArgs e)
		{
			if (doubleBufferListView1.SelectedItems.Count < 1)
			{
				return;
			}
			if (doubleBufferListView1.SelectedIndices[0] == 0)
			{
				return;
			}
			int selIndex = doubleBufferListView1.SelectedIndices[0];
			string[] Selected = GetItems(selIndex);
			string[] Previous = GetItems(selIndex - 1);
			if (Selected.Length == 0 || Previous.Length == 0)
			{
				return;
			}
			SetItems(Previous, selIndex);
			SetItems(Selected, selIndex - 1);
			doubleBufferListView1.Items[selIndex - 1].Selected = true;
			doubleBufferListView1.Focus();
		}
		
		/// <summary>
		/// Overwrites subitem texts in place. Items comes from GetItems, so its length equals the
		/// column count, which is four, the same number of subitems AddFile creates.
		/// </summary>
		private void SetItems(string[] Items, int Index)
		{
			for (int i = 0; i < Items.Length; i++)
			{
				doubleBufferListView1.Items[Index].SubItems[i].Text = Items[i];
			}
		}

		/// <summary>
		/// Returns one text per column for the given row, in column order.
		/// </summary>
		public string[] GetItems(int SelechIndex)
		{
			string[] Items = new string[doubleBufferListView1.Columns.Count];
			for (int i = 0; i < Items.Length; i++)
			{
				Items[i] = doubleBufferListView1.Items[SelechIndex].SubItems[i].Text;
			}
			return Items;
		}
		
		/// <summary>
		/// Mirrors button5_Click. It does nothing when the selection is already the last row.
		/// </summary>
		void button6_Click(object sender, EventArgs e)
		{
			if (doubleBufferListView1.SelectedItems.Count < 1 || doubleBufferListView1.Items.Count == 0)
			{
				return;
			}
			int selIndex = doubleBufferListView1.SelectedIndices[0];
			if (selIndex + 1 > doubleBufferListView1.Items.Count - 1)
			{
				return;
			}
			string[] Selected = GetItems(selIndex);
			string[] Later = GetItems(selIndex + 1);
			if (Selected[0].Length == 0 || Later[0].Length == 0)
			{
				return;
			}
			SetItems(Later, selIndex);
			SetItems(Selected, selIndex + 1);
			doubleBufferListView1.Items[selIndex + 1].Selected = true;
			doubleBufferListView1.Focus();
		}
		
		/// <summary>
		/// Each click on a sortable column flips Ascending and Descending, and None becomes
		/// Ascending. Because getTsPath reads rows in display order, sorting also changes the order
		/// in which segments are merged.
		/// </summary>
		void doubleBufferListView1_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			if (!doubleBufferListView1.Columns[e.Column].Tag.ToString().Equals("2"))
			{
				return;
			}
			lvwColumnSorter.SortColumn = e.Column;
			if (lvwColumnSorter.Order == SortOrder.Ascending)
			{
				lvwColumnSorter.Order = SortOrder.Descending;
			}
			else if (lvwColumnSorter.Order == SortOrder.Descending)
			{
				lvwColumnSorter.Order = SortOrder.Ascending;
			}
			else if (lvwColumnSorter.Order == SortOrder.None)
			{
				lvwColumnSorter.Order = SortOrder.Ascending;
			}
			doubleBufferListView1.Sort();
		}
		
		/// <summary>
		/// panel1 acts as the master switch for the settings. The stop button is enabled only while
		/// a merge runs and the panel is disabled, so AddFile's brief disabling never enables it.
		/// </summary>
		void panel1_EnabledChanged(object sender, EventArgs e)
		{
			bool value = panel1.Enabled;
			comboBox2.Enabled = value;
			groupBox5.Enabled = value;
			groupBox3.Enabled = value;
			button9.Enabled = value;
			
			if (isStayMerge)
			{
				button1.Enabled = !value;
			}
			else
			{
				button1.Enabled = false;
			}
		}
		
		/// <summary>
		/// Needs at least two files. The rest of the settings are copied into a struct so the
		/// worker does not read controls.
		/// </summary>
		void button9_Click(object sender, EventArgs e)
		{
			if (doubleBufferListView1.Items.Count < 2)
			{
				return;
			}
			string strError;
			if (!ifParameterIsComplete(out strError))
			{
				MessageBox.Show(this, strError, "错误.", MessageBoxButtons.OK, MessageBoxIcon.Question);
				return;
			}
			struct_mergeParameter mergeParameter = new struct_mergeParameter();
			mergeParameter.isKey = checkBox2.Checked;
			mergeParameter.IvClass = (byte)comboBox1.SelectedIndex;
			mergeParameter.IvValue = mergeParameter.IvClass == 2 ? comboBox1.Tag.ToString() : textBox_IV.Text;
			mergeParameter.key = textBox_key.Text;
			mergeParameter.mergeWay = (byte)comboBox2.SelectedIndex;
			// The dot test uses the raw text. For example, "out" becomes "out.ts", while "out.mp4"
			// keeps its own extension.
			int i = textBox2.Text.LastIndexOf(".");
			mergeParameter.saveFileName = Sharing.removeIllegalChar(textBox2.Text);
			if (i < 0)
			{
				mergeParameter.saveFileName = mergeParameter.saveFileName + ".ts";
			}
			// Decryption always merges through ffmpeg, so direct-write mode is switched back to
			// ffmpeg both in the parameters and on screen.
			if (mergeParameter.isKey && mergeParameter.mergeWay == 1)
			{
				mergeParameter.mergeWay = 0;
				comboBox2.SelectedIndex = 0;
			}
			mergeParameter.savePath = textBox1.Text;
			mergeParameter.tsPath = this.getTsPath();
			this.stop = false;
			threadTarget = new Thread(new ParameterizedThreadStart(this.startMerge));
			threadTarget.IsBackground = true;
			threadTarget.Start(mergeParameter);
		}
		
		/// <summary>
		/// Reports only the first failed check. The save folder must exist. When decryption is on,
		/// the key needs at least 16 characters, a custom IV needs at least 16 characters, and an
		/// IV file must exist.
		/// </summary>
		private bool ifParameterIsComplete(out string errorTxt)
		{
			errorTxt = "";
			bool b = true;
			if (!Directory.Exists(textBox1.Text))
			{
				b = false;
				errorTxt = "保存目录不存在!";
			}
			else if (checkBox2.Checked)
			{
				if (textBox_key.Text.Length < 16)
				{
					b = false;
					errorTxt = "密钥不能为空!";
				}
				else if ((comboBox1.SelectedIndex == 1) && textBox_IV.Text.Length < 16)
				{
					b = false;
					errorTxt = "IV不能为空!";
				}
				else if ((comboBox1.SelectedIndex == 2) && !File.Exists(comboBox1.Tag.ToString()))
				{
					b = false;
					errorTxt = "指定的IV文件不存在!";
				}
			}
			
			return b;
		}
		
		/// <summary>
		/// Runs on the background thread: decrypt when asked, merge with the chosen way, post a
		/// status, then delete the temporary decrypted folder. A stop is reported before any error,
		/// because a stopped run also ends with crucialWork false.
		/// </summary>
		private void startMerge(object Parameter)
		{
			isStayMerge = true;
			panel1.Invoke(this.panelEnabled, panel1, false);
			bool crucialWork = true;
			try
			{
				Widget.Ssp.Invoke(Form1.PSetTxt, 1, "正在合并,请稍候...");
				struct_mergeParameter mergeParameter = (struct_mergeParameter)Parameter;
				if (mergeParameter.isKey)
				{
					// From here on, tsPath holds the decrypted copies. It can be partial after a
					// stop, or empty after a failure.
					mergeParameter.tsPath = decryptToFolder(mergeParameter);
				}
				// Fewer than two paths, for example after a decryption failure cleared the list,
				// is reported as an error unless the run was stopped.
				if (mergeParameter.tsPath.Count < 2)
				{
					crucialWork = false;
				}
				else if (mergeParameter.mergeWay == 0)
				{
					crucialWork = ffmpeg_merge(Path.Combine(mergeParameter.savePath, mergeParameter.saveFileName), mergeParameter.tsPath);
				}
				else if (mergeParameter.mergeWay == 1)
				{
					crucialWork = amalgamateFile(Path.Combine(mergeParameter.savePath, mergeParameter.saveFileName), mergeParameter.tsPath);
				}
				if (this.stop)
				{
					Widget.Ssp.Invoke(Form1.PSetTxt, 1, "合并已停止.");
				}
				else if (!crucialWork)
				{
					Widget.Ssp.Invoke(Form1.PSetTxt, 1, "合并时发生错误");
				}
				else
				{
					Widget.Ssp.Invoke(Form1.PSetTxt, 1, "合并成功!");
				}
				// The decrypted copies all sit in one folder, so the folder of the first copy is
				// the one removed.
				if (mergeParameter.isKey && mergeParameter.tsPath.Count > 1)
				{
					string tempInfo = Path.GetDirectoryName(mergeParameter.tsPath[0]);
					Sharing.DelectDir(tempInfo);
				}
			}
			catch (Exception ex)
			{
				Widget.Ssp.Invoke(Form1.PSetTxt, 1, "合并时发生错误,原因:" + ex.Message);
			}
			finally
			{
				// Clears the flag before re-enabling panel1, so panel1_EnabledChanged leaves the
				// stop button disabled.
				isStayMerge = false;
				panel1.Invoke(this.panelEnabled, panel1, true);
			}
		}
		
		/// <summary>
		/// Reads full paths from the hidden fourth column, in the list's current display order.
		/// </summary>
		private List<string> getTsPath()
		{
			List<string> TsPath = new List<string>();
			try
			{
				ListView.ListViewItemCollection items = doubleBufferListView1.Items;
				foreach (ListViewItem lvItem in items)
				{
					TsPath.Add(lvItem.SubItems[3].Text);
				}
			}
			catch
			{
			}
			return TsPath;
		}
		
		/// <summary>
		/// Writes an ffmpeg concat list next to the output, runs ffmpeg with stream copy, and
		/// counts the merge as done only if the output file then exists. The list file is deleted
		/// afterwards.
		/// </summary>
		private bool ffmpeg_merge(string savePath, List<string> TsPath)
		{
			panel2.Invoke(this.panelEnabled, panel2, false);
			StringBuilder TsDescription = new StringBuilder();
			bool b = false;
			try {
				string tempFilePath = Path.GetDirectoryName(savePath);
				// The list file takes the output's base name. For example, "C:\out\x.ts" uses
				// "C:\out\x.txt".
				tempFilePath += tempFilePath.Substring(tempFilePath.Length - 1, 1).Equals(@"\") ? Path.GetFileNameWithoutExtension(savePath) + ".txt" : @"\" + Path.GetFileNameWithoutExtension(savePath) + ".txt";
				foreach (string path in TsPath) {
					// Single quotes are escaped for the concat list's quoting. For example,
					// "a'b.ts" is written as file 'a'\''b.ts'.
					TsDescription.Append(string.Format("file '{0}'\r\n", path.Replace("'", @"'\''")));
				}
				if (TsDescription.Length > 5) {
					File.WriteAllText(tempFilePath, TsDescription.ToString());
					// An old output of the same name would pass the check below even if ffmpeg fails.
					File.Delete(savePath);
					string Parameter = string.Format("-y -f concat -i \"{0}\" -c copy \"{1}\"", tempFilePath, savePath);
					Pipeline.pipeline.run(Sharing.ffmpegPath, Parameter, ProcessWindowStyle.Hidden, true);
				}
				if (File.Exists(savePath)) {
					b = true;
				}
				File.Delete(tempFilePath);
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				Sharing.WriteBug(string.Format("发生位置:ffmpeg合并,原因:{0}", ex.Message));
			} finally {
				panel2.Invoke(this.panelEnabled, panel2, true);
			}
			return b;
		}
		
		/// <summary>
		/// Decrypts each segment in place with its IV. Empty files are skipped, and a segment that
		/// decrypts to nothing is left unchanged. If the IV file has fewer lines than there are
		/// segments, the indexing throws and the method returns false.
		/// </summary>
		private bool decrypt(struct_mergeParameter mergeParameter)
		{
			bool b = true;
			byte[] byteData;
			List<string> TsPath = mergeParameter.tsPath;
			byte IvClass = mergeParameter.IvClass;
			string IvValue = mergeParameter.IvValue;
			List<string> IVTable = new List<string>();
			if (IvClass == 2)
			{
				IVTable.AddRange(File.ReadAllLines(IvValue));
			}
			try
			{
				for (int i = 0; i < TsPath.Count; i++)
				{
					if (IvClass == 0)
					{
						IvValue = SerialNumberToIv(i);
					}
					if (IvClass == 2)
					{
						IvValue = IVTable[i];
					}
					byteData = File.ReadAllBytes(TsPath[i]);
					if (byteData.Length > 0)
					{
						byteData = AESDecryptByte(byteData, mergeParameter.key, IvValue);
						if (byteData.Length > 0)
						{
							File.Delete(TsPath[i]);
							File.WriteAllBytes(TsPath[i], byteData);
						}
						if (this.stop)
						{
							break;
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch
			{
				b = false;
			}
			return b;
		}
		
		/// <summary>
		/// Writes decrypted copies into a sibling folder named "[解密]" plus the name of the first
		/// segment's folder. Every copy goes there, even when segments come from different folders.
		/// A segment that decrypts to no data, like any exception, clears the list, so startMerge
		/// then sees fewer than two paths and reports an error.
		/// </summary>
		private List<string> decryptToFolder(struct_mergeParameter mergeParameter)
		{
			this.label2.Invoke(this.labelVisible, this.label2, true, "正在解密请稍候....");
			byte[] byteData;
			List<string> TsPath = mergeParameter.tsPath;
			List<string> decryptedTsPath = new List<string>();
			byte IvClass = mergeParameter.IvClass;
			string IvValue = mergeParameter.IvValue;
			string fileDir = Path.GetDirectoryName(TsPath[0]);
			string segmentName = string.Empty, decryptedPath = string.Empty;
			List<string> IVTable = new List<string>();
			if (IvClass == 2)
			{
				IVTable.AddRange(File.ReadAllLines(IvValue));
			}
			// Returns an empty list when the folder path has no separator, which startMerge then
			// treats as too few segments.
			int pos = fileDir.LastIndexOf(Path.DirectorySeparatorChar);
			double sTemp = 0.0;
			if (pos < 0) return decryptedTsPath;
			string fileName = fileDir.Substring(pos + 1);
			// For example, the folder "C:\seg\abc" gives "C:\seg\[解密]abc".
			fileDir = string.Format(@"{0}\[解密]{1}",fileDir.Substring(0, pos), fileName);
			if (!Directory.Exists(fileDir)) {
				Directory.CreateDirectory(fileDir);
			}
			try
			{
				for (int i = 0; i < TsPath.Count; i++)
				{
					if (IvClass == 0)
					{
						IvValue = SerialNumberToIv(i);
					}
					if (IvClass == 2)
					{
						// If the IV file has fewer lines than there are segments, this throws, and
						// the catch below clears the list.
						IvValue = IVTable[i];
					}
					// An empty source file is skipped without a copy and without a progress
					// update.
					byteData = File.ReadAllBytes(TsPath[i]);
					if (byteData.Length > 0)
					{
						byteData = AESDecryptByte(byteData, mergeParameter.key, IvValue);
						segmentName = Path.GetFileName(TsPath[i]);
						if (byteData.Length > 0)
						{
							decryptedPath = string.Format(@"{0}\{1}", fileDir, segmentName);
							File.WriteAllBytes(decryptedPath, byteData);
							decryptedTsPath.Add(decryptedPath);
						}
						else
						{
							// A segment that fails to decrypt fails the whole merge.
							decryptedTsPath.Clear();
							break;
						}
						// For example, after 3 of 8 segments this gives 37.5, which
						// Convert.ToInt32 rounds to 38.
						sTemp = (i + 1) / (double)TsPath.Count * 100;
						progressBar1.Invoke(this.SetBarValue, Convert.ToInt32(sTemp));
						if (this.stop)
						{
							break;
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch
			{
				decryptedTsPath.Clear();
			}
			finally
			{
				this.label2.Invoke(this.labelVisible, this.label2, false, "正在解密请稍候....");
			}
			return decryptedTsPath;
		}
		
		/// <summary>
		/// Builds an IV text from a segment's 0-based position: the position as a 128-bit
		/// big-endian value, written as "0x" and 32 hex digits. The four bytes of the int go from
		/// the most significant one, and '0' pads on the left. For example, 300 gives "0x" plus
		/// "0000000000000000000000000000012C". AESDecryptByte reads such a text as 16 bytes.
		/// </summary>
		private string SerialNumberToIv(int SerialNumber)
		{
			StringBuilder str = new StringBuilder();
			// BitConverter gives the bytes in machine order. On a little-endian machine, reading
			// them backwards puts the most significant byte first.
			byte[] temp = BitConverter.GetBytes(SerialNumber);
			for (int i = temp.Length - 1; i >= 0; i--)
			{
				str.Append(temp[i].ToString("X2"));
			}
			// An int gives 8 hex digits, so 24 zeros are put in front.
			int count = 32 - str.Length;
			for (int i = 0; i < count; i++)
			{
				str.Insert(0, "0");
			}
			return "0x" + str.ToString();
		}
		
		/// <summary>
		/// Decrypts a whole segment with AES-CBC and PKCS7 padding. The key is the UTF-8 bytes of its
		/// text; the IV is the bytes of its hex digits when written as "0x...", else the UTF-8 bytes
		/// of its text. Any failure, such as a bad padding or a key or IV of the wrong byte
		/// length, is swallowed and returns an empty array. Callers treat that empty result as "not
		/// decrypted".
		/// </summary>
		public byte[] AESDecryptByte(byte[] DataByteS, string secretKey, string IvString)
		{
			MemoryStream mStream = null;
			CryptoStream cStream = null;
			RijndaelManaged aesProvider = null;
			List<byte> DecryptByte=new List<byte>();
			try
			{
				byte[] Key = System.Text.Encoding.UTF8.GetBytes(secretKey);
				byte[] Iv = IvString.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(IvString.Substring(2)).Value : System.Text.Encoding.UTF8.GetBytes(IvString);
				mStream = new MemoryStream(DataByteS);
				aesProvider = new RijndaelManaged();
				aesProvider.Mode = CipherMode.CBC;
				aesProvider.Padding = PaddingMode.PKCS7;
				// Assigning Key afterwards sets the key size from the key's own length, so a 16-,
				// 24- or 32-byte key is accepted. The IV must be 16 bytes.
				aesProvider.KeySize = 128;
				aesProvider.Key = Key;
				aesProvider.IV = Iv;
				cStream = new CryptoStream(mStream, aesProvider.CreateDecryptor(), CryptoStreamMode.Read);
				// The plaintext is never longer than the ciphertext, so this buffer is large
				// enough. The resize trims it to the bytes actually read, after PKCS7 padding has
				// been removed.
				byte[] tmp = new byte[DataByteS.Length + 32];
				int readCount = cStream.Read(tmp, 0, DataByteS.Length + 32);
				Array.Resize(ref tmp, readCount);
				DecryptByte.AddRange(tmp);
			}
			catch
			{
			}
			finally
			{
				if (cStream != null)
				{
					cStream.Close();
					cStream.Dispose();
				}
				if (mStream != null)
				{
					mStream.Close();
					mStream.Dispose();
				}
				if (aesProvider != null)
				{
					aesProvider.Clear();
					aesProvider.Dispose();
				}
			}
			return DecryptByte.ToArray();
		}
		
		/// <summary>
		/// Ties the progress bar to label2, and starts it at 0 each time it is shown or hidden.
		/// </summary>
		void label2_VisibleChanged(object sender, EventArgs e)
		{
			progressBar1.Visible = label2.Visible;
			this.progressBar1.Value = 0;
		}
		
		/// <summary>
		/// Appends each existing segment's bytes, in order, to one output file. Missing paths are
		/// skipped, so progress counts only the files found. Success means only that the output
		/// file exists, which stays true after a stop part-way through. startMerge checks stop
		/// first for that reason.
		/// </summary>
		private bool amalgamateFile(string savePath, List<string> TsPath)
		{
			Stream Wfile = null;
			byte[] Rfile = null;
			int num = 0;
			bool b = false;
			try {
				double sTemp = 0.0;
				label2.Invoke(this.labelVisible, this.label2, true, "正在合并请稍候....");
				// Create mode replaces any existing file of the same name.
				Wfile = new FileStream(savePath, FileMode.Create);
				int k = 0;
				foreach (string path in TsPath) {
					if (File.Exists(path)) {
						k++;
						Rfile = File.ReadAllBytes(path);
						Wfile.Write(Rfile, 0, Rfile.Length);
						num += Rfile.Length;
						sTemp = k / (double)TsPath.Count * 100;
						progressBar1.Invoke(this.SetBarValue, Convert.ToInt32(sTemp));
						if (this.stop) {
							break;
						}
					}
				}
				if (File.Exists(savePath)) {
					b = true;
				}
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				b = false;
				Sharing.WriteBug(string.Format("发生位置:二进制合并,原因:{0}", ex.Message));
			} finally {
				if (Wfile != null) {
					Wfile.Close();
					Wfile.Dispose();
				}
				label2.Invoke(this.labelVisible, this.label2, false, "正在解密请稍候....");
			}
			return b;
		}
		
		/// <summary>
		/// Sets the flag that the loops poll. In ffmpeg mode it also aborts the thread; the
		/// worker's finally blocks still run and re-enable the panels.
		/// </summary>
		void button1_Click(object sender, EventArgs e)
		{
			if (threadTarget != null && threadTarget.ThreadState.ToString().IndexOf("Background") > -1)
			{
				this.stop = true;
				if (comboBox2.SelectedIndex == 0)
				{
					threadTarget.Abort();
				}
			}
		}
	}
}
