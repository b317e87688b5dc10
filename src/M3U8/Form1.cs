/*
 * Parses an M3U8 playlist, from a URL or from a local file, into a list of segments and shows them
 * as rows of the list view. It then downloads those segments with a pool of HttpReadFile tasks and
 * joins them into one file, using ffmpeg or a plain byte append. Worker threads reach controls
 * only through the delegate fields bound in BindingCallbackFunction and passed to Control.Invoke.
 * The regex in sign selects which rows to fetch. startDownload hands out the next matching row
 * after index and calls itself until the pool is full, and scheduleCallback, under locker, calls
 * it again each time a task ends. complete(bool) detects the end of a pass, runs one retry pass
 * for failures, then writes the XML index and merges. tsList and the list rows are matched by
 * position, so every removal must touch both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Linq;

namespace M3U8
{
    public partial class Form1 : Form
    {
        #region 类成员 

        /// <summary>
        /// Parsed segments. Entry i describes list row i; the title, key, IV and encryption data
        /// are read by index when downloading, writing the XML and merging.
        /// </summary>
        private List<Catalog_Struct> tsList = new List<Catalog_Struct>();
        /// <summary>
        /// Row of the last segment handed out. getDownloadItem and both complete overloads scan
        /// from index + 1, and loadParameter resets it to -1 so a pass starts at row 0.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// True while a single row is downloaded from the menu. It stops pool refilling, skips the
        /// progress-bar update and the merge, and routes completion to the three-argument complete.
        /// </summary>
        private bool single = false;
        /// <summary>
        /// Set by the stop button. startDownload then adds no task, and scheduleCallback calls Stop
        /// on any downloader that reports a positive code.
        /// </summary>
        private bool Stop = false;
        /// <summary>
        /// Finished plus failed segments in the current run, used for the percentage. It is a
        /// double so (NumberOfCompleted + 1) / rows divides as floating point.
        /// </summary>
        private double NumberOfCompleted = 0;
        /// <summary>
        /// Failed segments in the current pass. A non-zero value triggers the automatic retry pass,
        /// blocks the merge, and makes the start button read 补刀下载.
        /// </summary>
        private int errorFrequency = 0;
        private string cookie;
        /// <summary>
        /// Regex tested against the status column (column 4) to pick rows to download. The default
        /// also matches 下载失败 because it contains 失败.
        /// </summary>
        private string sign = "(等待|失败|终止)";
        /// <summary>
        /// Downloaders currently running. Its count is compared with NumberOfTasks to decide
        /// whether startDownload starts another one.
        /// </summary>
        private List<HttpReadFile> HttpFile = new List<HttpReadFile>();
        /// <summary>
        /// Serializes scheduleCallback bodies and the first startDownload call, so the shared
        /// counters and HttpFile are changed by one thread at a time.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Holds NumberOfTasks, Timeout in milliseconds and mergeMode: 0 merges and deletes the
        /// segments, 1 only writes the XML, 2 merges and keeps the segments.
        /// </summary>
        private parameter optionParameter = new parameter();
        /// <summary>
        /// Playlist state shared by parsing, downloading and merging. getCatalog fills it by ref,
        /// and loadParameter sets savePath, the segment folder, and fileName.
        /// </summary>
        private m3u8_Url urlTxt = new m3u8_Url();
        /// <summary>
        /// Set when a full pass ends. It enables the manual-merge menu item and makes timer2 switch
        /// itself off.
        /// </summary>
        private bool complete_ = false;
        private object newThread_locker = new object();
        /// <summary>
        /// Last background thread started for parsing, downloading or manual merging; the stop
        /// button aborts it when no download is running.
        /// </summary>
        private Thread thread_;
        /// <summary>
        /// Set when button_Analysis becomes disabled and used by DateDiff for the elapsed-time
        /// tips.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// These delegate fields are bound in BindingCallbackFunction and passed to Control.Invoke,
        /// so that worker threads run the UI updates on the thread that owns the controls.
        /// </summary>
        private PSetItemsTxt SetBarValue;
        public PrunEnabled emptyItems;
        public static textSetText_Delegate textSetTxt;
        public labelSetText_Delegate LabelSetText;
        public setEnabled ButtonEnabled;
        public buttonSetText_Delegate buttonSetTxt;
        public LvAddItemsDelegate lvAddItemsDelegate;
        private LvSetItemsColorDelegate LvSetColor;
        private PSetItemsTxt lvLineScroll;

        #endregion 类成员 
        public Form1()
        {
            InitializeComponent();
        }
        #region 绑定回调函数

        /// <summary>
        /// Must run before any Invoke that uses these delegates. initialization calls it after the
        /// ffmpeg check. The static ones are shared by every Form1 instance.
        /// </summary>
        private void BindingCallbackFunction()
        {
            lvSetCaptionDelegate = new LvSetCaptionDelegate(LvSetCaption);
            getLvItemsDelegate = new GetLvItemsDelegate(getColCaption);
            PSetTxt = new PSetItemsTxt(setPrompt);
            PEnabled = new PrunEnabled(runEnabled);
            lvLineScroll = new PSetItemsTxt(LineScroll);
            buttonSetTxt = new buttonSetText_Delegate(ButtonSetText);
            lvAddItemsDelegate = new LvAddItemsDelegate(lvAddIst);
            ButtonEnabled = new setEnabled(ButtSetEnabled);
            LabelSetText = new labelSetText_Delegate(labelSetText);
            textSetTxt = new textSetText_Delegate(textSetText);
            emptyItems = new PrunEnabled(emptyComboItems);
            SetBarValue = new PSetItemsTxt(setBarValue);
            LvSetColor = new LvSetItemsColorDelegate(setItemsColor);
        }

        #endregion 绑定回调函数
        #region 委托回调函数

        /// <summary>
        /// Updates the total progress bar only for values up to 100. The string argument is unused;
        /// it is there so the method fits PSetItemsTxt.
        /// </summary>
        public void setBarValue(int Value, string en)
        {
            try
            {
                if (Value <= 100)
                {
                    Widget.totalProgressBar.Value = Value;
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:置总进度,原因:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Clears comboBox1. The bool parameter is unused and only matches the PrunEnabled
        /// signature.
        /// </summary>
        public void emptyComboItems(bool value)
        {
            try
            {

                comboBox1.Items.Clear();
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:清空组合框项目,原因:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Serves as both setter and getter. A non-null caption is appended to the end of the box,
        /// not put in place of its text. A null caption returns the current text, which is how
        /// getRequestHeaders and getCookie read boxes from worker threads.
        /// </summary>
        public string textSetText(TextBox textThis, string caption)
        {
            try
            {
                if (caption != null)
                {
                    textThis.AppendText(caption);//AppendText 方法一次性直接往 TextBox 尾部插入文本内容
                }
                else
                {

                    caption = textThis.Text;
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:编辑框置标题或取标题,原因:{0}", ex.Message));
            }

            return caption;
        }

        /// <summary>
        /// Sets the label only when caption is not null and returns caption unchanged; failures are
        /// logged through Sharing.WriteBug.
        /// </summary>
        public string labelSetText(Label labelThis, string caption)
        {
            try
            {
                if (caption != null)
                {
                    labelThis.Text = caption;
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:标签置标题,原因:{0}", ex.Message));
            }
            return caption;
        }

        public void ButtSetEnabled(Button buttonThis, bool value)
        {
            try
            {
                buttonThis.Enabled = value;
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:按钮设置禁止,原因:{0}", ex.Message));
            }

        }

        public void ButtonSetText(Button buttonThis, string caption)
        {
            try
            {
                buttonThis.Text = caption;

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:按钮置标题或取标题,原因:{0}", ex.Message));
            }
            
        }

        /// <summary>
        /// Colours one row. Failures turn it red in scheduleCallback; completion and SetState turn
        /// it white again.
        /// </summary>
        public void setItemsColor(int line, Color ItemsColor)
        {
            try
            {
               Widget.List.Items[line].BackColor = ItemsColor;
            }catch(Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:自动滚行,原因:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Selects the row and scrolls it into view when the index is inside the list, so the row
        /// just started stays visible; the string argument is unused.
        /// </summary>
        public void LineScroll(int line,string en)
        {
            try
            {
                if (line < Widget.List.Items.Count)
                {
                    Widget.List.Items[line].Selected = true;
                    Widget.List.EnsureVisible(line);
                }
            }catch(Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:自动滚行,原因:{0}", ex.Message));
            }
           
        }

        private delegate void LvSetCaptionDelegate(int ItemsIndex, int SubItemsIndex, string Txt);
        private static LvSetCaptionDelegate lvSetCaptionDelegate;
        
        private delegate void LvSetItemsColorDelegate(int line, Color ItemsColor);

        public delegate string GetLvItemsDelegate(int ItemsIndex, int SubItemsIndex);
        public static GetLvItemsDelegate getLvItemsDelegate;

        public delegate void buttonSetText_Delegate(Button buttonThis, string caption);
        public delegate string labelSetText_Delegate(Label labelThis, string caption);
        public delegate void setEnabled(Button buttonThis, bool value);
        public delegate string textSetText_Delegate(TextBox textThis, string caption);

        /// <summary>
        /// Writes one cell. Callers use column 1 for the title, 3 for size or progress, 4 for
        /// status and 5 for the full address. Negative rows are ignored.
        /// </summary>
        public static void LvSetCaption(int ItemsIndex, int SubItemsIndex, string Txt)
        {
            try
            {
                if ((ItemsIndex < 0) || (ItemsIndex > Widget.List.Items.Count)) return;
                Widget.List.Items[ItemsIndex].SubItems[SubItemsIndex].Text = Txt;
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:置列表标题,原因:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the cell text. An out-of-range row or an exception gives an empty string, so
        /// callers test for empty rather than null.
        /// </summary>
        private string getColCaption(int ItemsIndex, int SubItemsIndex)
        {
            try
            {
                if ((ItemsIndex < 0) || (ItemsIndex > Widget.List.Items.Count)) return "";
                return Widget.List.Items[ItemsIndex].SubItems[SubItemsIndex].Text;
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:取列表标题,原因:{0}", ex.Message));
                return "";
            }

        }
        //更新状态栏
        public delegate void PSetItemsTxt(int itemsIndex, string txt);
        public static PSetItemsTxt PSetTxt;
        /// <summary>
        /// Sets a status-strip item. Callers put messages in item 1 and the percentage text in item
        /// 3.
        /// </summary>
        private static void setPrompt(int itemsIndex, string txt)
        {
            try
            {
                Widget.Ssp.Items[itemsIndex].Text = txt;
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:设置状态栏文本,原因:{0}", ex.Message));
            }
        }

        public delegate void PrunEnabled(bool value);
        public static PrunEnabled PEnabled;
        /// <summary>
        /// Toggles Widget.start, which initialization points at button_Analysis. Changing it raises
        /// button_Analysis_EnabledChanged, which locks or unlocks the settings.
        /// </summary>
        private static void runEnabled(bool value)
        {
            try
            {
                Widget.start.Enabled = value;
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:禁止其它操作,原因:{0}", ex.Message));
            }
        }

        public delegate void LvAddItemsDelegate(List<Catalog_Struct> urls);
        /// <summary>
        /// Rebuilds the list from the segments. Each row gets a 1-based number, the title, the URL,
        /// a placeholder size, the status 等待 and the full address in the zero-width column 5. It
        /// clears doubleBufferListView1 and adds to Widget.List; both are the same control once
        /// initialization has run.
        /// </summary>
        private void lvAddIst(List<Catalog_Struct> urls)
        {
            int i = 1;
            doubleBufferListView1.Items.Clear();
            ListViewItem lvi;
            foreach (Catalog_Struct url in urls)
            {
                lvi = new ListViewItem();//序号
                lvi.Text = i.ToString();
                lvi.SubItems.Add(url.title);//文件名
                lvi.SubItems.Add(url.urlTxt);//文件名
                lvi.SubItems.Add("-------");//大小&时长
                lvi.SubItems.Add("等待");//状态
                lvi.SubItems.Add(url.completeUrlTxt);//地址
                Widget.List.Items.Add(lvi);

                i++;
            }
            Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "获取目录成功!" });
        }

        #endregion 委托回调函数
        #region 开始分析

        /// <summary>
        /// The button caption is the state. 开始解析 parses, 开始下载 downloads every row, and 补刀下载
        /// downloads again only the rows that failed or are waiting.
        /// </summary>
        private void button_Analysis_Click(object sender, EventArgs e)
        {
            if (button_Analysis.Text.Equals("开始解析"))
            {
                SetAlbum();
                Widget.TipsBox.Text = string.Empty;
                textBox_FileName.Text = string.Empty;
                
                // Parsing runs on a background thread, so the UI stays responsive while getCatalog
                // fetches the playlist.
                thread_ = new Thread(startAnalysis);// 开始解析
                thread_.IsBackground = true;
                thread_.Start();
            }
            else
            {
                // With no segments, calling the TextChanged handler drops back to the parse state
                // if the list still has rows.
                if (tsList.Count < 1)
                {
                    textBox_M3U8Url_TextChanged(textBox_M3U8Url, new EventArgs());
                    return;
                }

                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在下载请稍候...." });
                Widget.start.Invoke(PEnabled, new object[] { false });
                // In repair mode statuses are not reset, so completed rows keep 完成 and are skipped
                // by the retry pattern.
                bool repair = (button_Analysis.Text.Equals("补刀下载"));//是否补刀
                if (!repair)
                {
                    SetState();
                }
                
                // If loading the parameters fails, the start button is re-enabled, because it was
                // disabled just above.
                if (!loadParameter(repair))
                {
                    Widget.start.Invoke(PEnabled, new object[] { true });
                    return;
                }

                Sharing.setTips("开始下载");
                // Callbacks call startDownload under locker, so the first call takes it too.
                thread_ = new Thread(() => { lock (locker) startDownload(); });//开始下载m3u8
                thread_.IsBackground = true;
                thread_.Start();
            }

        }

        //重置全部状态
        private void SetState()
        {
            // Puts every row back to 等待 on a white background, so the default sign pattern selects
            // all rows again.
            try
            {
                
                for (int i=0;i<Widget.List.Items.Count;i++)
                {
                    Widget.List.Items[i].SubItems[4].Text = "等待";
                    Widget.List.Invoke(LvSetColor, new object[]{i,Color.White});               
                }

            }catch(Exception ex){
                Sharing.WriteBug(string.Format("发生位置:重置状态,原因:{0}", ex.Message));
            }
        }

        //开始解析
        private void startAnalysis()
        {
            // A URL with fewer than 3 characters after removing spaces returns at once; the
            // finally block still re-enables the button.
            try
            {
                if (textBox_M3U8Url.Text.Replace(" ", "").Length < 3) return;

                Sharing.setTips("开始解析M3U8");
                button_Analysis.Invoke(ButtonEnabled, new object[] { button_Analysis, false });
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在提取目录,请稍候..." });

                //提取目录
                tsList.Clear();
                analysis analysis_ = new analysis();
                urlTxt.urlTxt = textBox_M3U8Url.Text.Replace(" ", "");
                // A header box whose text ends with the Tag text 可被忽略 counts as empty. Otherwise
                // spaces are removed.
                urlTxt.Header = textBox_Header.Text.EndsWith("可被忽略") ? "" : textBox_Header.Text.Replace(" ", "");
                urlTxt.isEjectWindow = false;
                readHtml.RequestHeaders_class requestHeaders = getRequestHeaders(urlTxt.urlTxt);
                analysis_._RequestHeaders = requestHeaders;
                cookie = getCookie();
                analysis_._Cookie = cookie;

                // getCatalog fills urlTxt by ref with the success flag, Header, Duration,
                // Extension and any error text, and returns the segments.
                tsList = analysis_.getCatalog(ref urlTxt);

                //查看提取状态
                if ((tsList.Count > 0) && (urlTxt.analysisIsSuccess))
                {
                    Widget.List.Invoke(lvAddItemsDelegate, new object[] { tsList });//列表
                    textBox_Header.Invoke(textSetTxt, new object[] { this.textBox_Header, urlTxt.Header });
                    textBox_FileName.Invoke(textSetTxt, new object[] { this.textBox_FileName, getFileName() });
                    button_Analysis.Invoke(buttonSetTxt, new object[] { this.button_Analysis, "开始下载" });
                    SetAlbum(urlTxt);
                }
                else
                {
                    Sharing.setTips("提取目录失败!");
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "解析失败!" });
                }

                // Errors that analysis marks for display are shown in a message box whether or not
                // parsing succeeded.
                if (urlTxt.isEjectWindow)
                {
                    Sharing.setTips(urlTxt.errorTXT);
                    MessageBox.Show(urlTxt.errorTXT, "提示....", MessageBoxButtons.OK, MessageBoxIcon.Error
                        , MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly);
                }


                // startTime was set when the button was disabled at the start of this method, so
                // this reports the parse time.
                Sharing.setTips(string.Format("解析耗时:{0}", DateDiff(startTime, DateTime.Now)));



            }catch(ThreadAbortException)
            {
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "终止解析" });
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:开始解析,原因:{0}", ex.Message));
            }
            finally
            {
                // Re-enabling the button raises EnabledChanged, which turns the stop button back
                // to 清空 and unlocks the settings.
                button_Analysis.Invoke(ButtonEnabled, new object[] { button_Analysis, true });
            }

        }

        //置专辑信息
        private void SetAlbum()
        {
            // Resets the four info labels to their bare captions before a new parse or after
            // clearing.
            try
            {
                label8.Invoke(LabelSetText, new object[] { label8, "片段总数:" });       //片段总数
                label9.Invoke(LabelSetText, new object[] { label9, "解密密钥:" });       //秘钥
                label10.Invoke(LabelSetText, new object[] { label10, "加密类型:" });     //加密类型
                label7.Invoke(LabelSetText, new object[] { label7, "预估时长:" });//预估时长
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:置专辑信息1,原因:{0}", ex.Message));
            }
        }

        //置专辑信息
        private void SetAlbum(m3u8_Url album)
        {
            // Key and method are read from the first segment only, so tsList must not be empty;
            // both callers check Count first. An empty key or method is shown as 无加密. The duration
            // is Duration / 60, rounded to one decimal, shown as minutes.
            try
            {
                label8.Invoke(LabelSetText, new object[] { label8, "片段总数:" + tsList.Count.ToString() });       //片段总数
                label9.Invoke(LabelSetText, new object[] { label9, "解密密钥:" + (tsList[0].Key.key == string.Empty ? "无加密" : tsList[0].Key.key.ToUpper()) });       //秘钥
                label10.Invoke(LabelSetText, new object[] { label10, "加密类型:" + (tsList[0].Key.keyWay == string.Empty ? "无加密" : tsList[0].Key.keyWay.ToUpper()) });     //加密类型
                //Duration计算
                label7.Invoke(LabelSetText, new object[] { label7, "预估时长:" + (Math.Round((album.Duration / 60), 1).ToString() + "分钟") });//预估时长
                string s = string.Format("解析成功!片段总数:{0},预估时长:{1}", tsList.Count, Math.Round((album.Duration / 60), 1).ToString() + "分钟");
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, s });
                Sharing.setTips("解析成功!");
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:置专辑信息,原因:{0}", ex.Message));
            }

        }

        //获取文件名
        private string getFileName()
        {
            // Builds "TS_" followed by year, day of year, hour, second and millisecond, run
            // together with no padding or separator and without the minute.
            DateTime d1 = DateTime.Now;
            string strNowTime = string.Format("{0}{1}{2}{3}{4}", d1.Year, d1.DayOfYear, d1.Hour, d1.Second, d1.Millisecond);//获取当前时间
            return "TS_" + strNowTime;
        }

        #endregion 开始分析

        private void Form1_Load(object sender, EventArgs e)
        {
            initialization();
        }

        #region 初始化

        /// <summary>
        /// Publishes the controls into the Widget slots, sets defaults, resolves the ffmpeg path
        /// from Register.ini with a fallback to the commandLineExe folder, and closes the form if
        /// ffmpeg is missing. It then binds callbacks, restores the save folder and applies the
        /// IsMy layout.
        /// </summary>
        private void initialization()
        {
            try
            {
                
                Widget.List = doubleBufferListView1;
                Widget.MenuStrip = contextMenuStrip1;
                Widget.start = button_Analysis;
                Widget.TipsBox = textBox4;
                Widget.totalProgressBar.VisibleChanged += toolStripProgressBar1_VisibleChanged;
                this.textBox_cookie.LostFocus += TB_routine_LostFocus;  // 将分别绑定GotFocus事件和LostFocus事件的处理函数
                this.textBox_cookie.GotFocus += TB_routine_GotFocus;

                comboBox1.SelectedIndex = 0;
                optionParameter.NumberOfTasks = 4;
                optionParameter.Timeout = 60000;
                optionParameter.mergeMode = 0;
                comboBox_mergeWay.SelectedIndex = 0;
                // Raises the per-host connection limit above the .NET Framework client default of
                // 2, so parallel segment requests to one host are not queued.
                ServicePointManager.DefaultConnectionLimit = 50;
                Sharing.ffmpegPath = Initialization.ini.GetKeyText(Sharing.StartupPath() + "Register.ini", "程序配置", "ffmpeg", Sharing.StartupPath() + "commandLineExe\\\\ffmpeg.exe");
                if (!File.Exists( Sharing.ffmpegPath))
                {
                    Sharing.ffmpegPath = Sharing.StartupPath() + "commandLineExe\\\\ffmpeg.exe";
                }
                if (!File.Exists(Sharing.ffmpegPath)) 
                {
                    MessageBox.Show(this, "未能找到ffmpeg.exe,请把ffmpeg.exe程序放在commandLineExe目录下.");
                    this.Close();
                }
                BindingCallbackFunction();//绑定回调

                //载入配置
                string savePath = Initialization.ini.GetKeyText(Sharing.StartupPath() + @"Register.ini", "程序配置", "保存目录", Sharing.StartupPath());//绑定目录
                // The saved folder is used only if it still exists; otherwise the startup path is
                // shown.
                textBox_saveFile.Text = savePath;
                if (!Directory.Exists(savePath))
                {
                    textBox_saveFile.Text = Sharing.StartupPath();
                }

                // With IsMy set in Register.ini, the single-download and delete-row menu items and
                // the merge-mode combo are shown, and the timeout, task and checkbox controls are
                // moved to make room.
                if (Initialization.ini.GetKeyBool(Sharing.StartupPath() + "Register.ini", "程序配置", "IsMy", false))// 
                {
                    下载选中项ToolStripMenuItem.Visible = true;
                    textBox_Timeout.Size = new System.Drawing.Size(40, 21);
                    label15.Location = new System.Drawing.Point(316, 50);
                    numericUpDown_NumberOfTasks.Location = new System.Drawing.Point(380, 45);
                    label6.Location = new System.Drawing.Point(413, 50);
                    
                    checkBox1.Text = "完成后关机";

                    comboBox_mergeWay.Location = new System.Drawing.Point(453, 45);

                    checkBox1.Location =new System.Drawing.Point(555,49);
                    comboBox_mergeWay.Enabled = true;
                    comboBox_mergeWay.Visible = true;

                    删除选中项ToolStripMenuItem.Visible = true;
                   
                }
                else
                {
                    // Without IsMy the combo stays hidden and disabled, so loadParameter falls
                    // back to merge mode 0.
                    comboBox_mergeWay.Location = new System.Drawing.Point(checkBox1.Left + checkBox1.Width, 45);
                }

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:M3U8窗口初始化,原因:{0}", ex.Message));
            }

            try
            {
                // Enables TLS 1.0 to 1.2 for HTTPS playlists. Any exception, such as a runtime
                // without these values, is ignored.
                ServicePointManager.SecurityProtocol =  SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            catch
            { }
        }
        // 在GotFocus事件的处理函数中，如果TextBox控件内的文本和Tag属性内的文本相同（说明当前是提示文本）
        //  则将TextBox控件的文本清空（Text设置为空字符串），将文本颜色设为黑色
        private void TB_routine_LostFocus(object sender, EventArgs e)
        {
            // Restores the hint from Tag in grey when the box is left empty, so getCookie can
            // recognise an unused box by comparing with Tag.
            TextBox tb = (TextBox)sender;
            if (tb.Text == string.Empty || tb.Text.Length < 1)
            {
                tb.Text = tb.Tag.ToString();
                tb.ForeColor = Color.Gray;
            }
        }

        private void TB_routine_GotFocus(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb.Text.Equals(tb.Tag.ToString()))
            {
                tb.Text = string.Empty;
                tb.ForeColor = Color.Black;
            }

        }

        #endregion 初始化
        #region 菜单事件

        // 复制地址    
        #region 菜单打开事件

        private void contextMenuStrip1_Opened(object sender, EventArgs e)
        {
            // Row actions need a selected row and an idle start button. Ad removal also needs at
            // least 10 rows. Manual merge further requires a finished pass (complete_).
            bool enabled = this.doubleBufferListView1.SelectedIndices.Count > 0 && button_Analysis.Enabled==true;
            下载选中项ToolStripMenuItem.Enabled = enabled;
            删除选中项ToolStripMenuItem.Enabled = enabled;
            toolStripMenuItem2.Enabled = enabled;
            删除硬性广告ToolStripMenuItem.Enabled = (Widget.List.Items.Count < 10) ? false : enabled;
            手动合并ToolStripMenuItem.Enabled = (enabled != true) ? enabled : complete_;//合并菜单是否可用
        }
        #endregion 菜单打开事件

        #region

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (Widget.List.SelectedItems.Count < 1) return;
            int index = this.doubleBufferListView1.SelectedIndices[0];
            // Column 5 holds the full segment address. SetDataObject with true keeps the data on
            // the clipboard after the program exits.
            string urlTxt = Widget.List.Items[index].SubItems[5].Text;

            if (urlTxt != string.Empty)
            {
                System.Windows.Forms.Clipboard.SetDataObject(urlTxt, true);
            }
            else
            {
                MessageBox.Show(this, "提取地址失败!", "提取地址失败!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion 复制地址
        #endregion 菜单事件

        #region 更改地址
        private void textBox_M3U8Url_TextChanged(object sender, EventArgs e)
        {
            // Removes pasted line breaks. Writing Text raises this handler once more, and the
            // second pass finds nothing to remove.
            this.textBox_M3U8Url.Text = this.textBox_M3U8Url.Text.Replace("\r\n", "");
            // Only an idle form with rows is reset, so editing the URL during a download does not
            // clear the list.
            if (Widget.List.Items.Count> 0 && button_Analysis.Enabled==true)
            {
                this.doubleBufferListView1.Items.Clear();
                this.tsList.Clear();
                errorFrequency = 0;
                this.button_Analysis.Text = "开始解析";
                this.textBox_Header.Text = string.Empty;
                this.textBox_FileName.Text = string.Empty;
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "准备就绪" });
            }
        }
        #endregion 更改地址
        #region 下载
        #region 载入下载参数
        /// <summary>
        /// 载入下载参数
        /// </summary>
        /// <param name="repair">是否补刀</param>
        /// <returns></returns>
        private bool loadParameter(bool repair)
        {
            // Returns false only when the try block throws. The save folder and its subfolder are
            // created before that block.
            bool bot = true;
            Sharing.setTips("载入下载参数.");
            // A hidden merge combo means mode 0, whatever it last held.
            optionParameter.mergeMode = comboBox_mergeWay.Visible ? comboBox_mergeWay.SelectedIndex : 0;
            sign = repair ? "(下载失败|等待)" : "(等待|失败|终止)";
            
            // The segment folder is the save folder followed directly by the cleaned file name, so
            // the save folder must end with a backslash, as button1_Click_1 ensures.
            string savePath = this.textBox_saveFile.Text + Sharing.removeIllegalChar(this.textBox_FileName.Text);//保存路径
            urlTxt.savePath = savePath;
            if (!Directory.Exists(savePath)) { Directory.CreateDirectory(urlTxt.savePath);}
            urlTxt.fileName = this.textBox_FileName.Text;
            // Repair mode removes the failures from the finished count so they are counted again
            // when retried. For example, 100 rows with 5 failures leave 100, which becomes 95.
            NumberOfCompleted = repair ? NumberOfCompleted - errorFrequency : 0;
            errorFrequency = 0;
            // Together with the reset flags this starts a new pass from row 0, with no stop
            // request and no single-row mode.
            index = -1;
            Stop = false;
            single = false;
            complete_ = false;
            try
            {
                optionParameter.NumberOfTasks = Convert.ToInt32(this.numericUpDown_NumberOfTasks.Value);
                cookie = getCookie();
                if (!sign.Equals("(选中项)"))
                {
                    Widget.totalProgressBar.Visible = true;
                    timer2.Enabled = true;
                }
                    
                // Any downloaders left from an earlier run lose their files and are removed, so
                // the pool starts empty.
                if (HttpFile.Count >= 1)
                {
                    foreach (HttpReadFile fileDownload in HttpFile.ToArray())
                    {

                        if (File.Exists(fileDownload._Path))
                        {
                            File.Delete(fileDownload._Path);
                        }
                        deleteHttpFileObject(fileDownload);
                    }
                }
                
                
                //超时参数
                int time;
                // Seconds become milliseconds. Non-numeric text, zero or a negative value gives
                // 60000; "30" gives 30000.
                if (!int.TryParse(this.textBox_Timeout.Text, out time))
                {
                    time = 60;
                }
                optionParameter.Timeout = (time > 0) ? 1000 * time : 60000;
               
            }catch(Exception ex){
                Sharing.WriteBug(string.Format("发生位置:载入下载参数,原因:{0}", ex.Message));
                bot = false;
            }
            return bot; 
        }
        #endregion 载入下载参数

        #region 开始下载
        /// <summary>
        /// Each call starts at most one task and then calls itself while fewer than NumberOfTasks
        /// are running. With 4 tasks, four nested calls fill the pool, and each later callback adds
        /// one task as a slot frees up.
        /// </summary>
        public void startDownload()
        {
            string DownloadItem;
            int id;
            try
            {
                // A missing save folder ends the run through complete(true) before any task
                // starts.
                if (!Directory.Exists(this.textBox_saveFile.Text))
                {
                    complete(true);
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "保存目录不存在!" });
                    return;
                }

                // An enabled start button means no run is active, so a late callback cannot start
                // new work after the run ended.
                if (this.button_Analysis.Enabled == true)
                {
                    return;
                }

                DownloadItem = getDownloadItem(out id);
                    
                if (id > -1)
                {
                    index = id;
                }
                // id stays -1 when no matching row is left after index; only the completion check
                // below then runs.
                if ((id > -1) && this.button_Analysis.Enabled == false)
                {

                    // An address containing none of .ts, .m4a, http or .html is marked 下载失败
                    // without starting a task; this does not add to errorFrequency.
                    if (Sharing.RegexGetText(DownloadItem, "(\\.ts|\\.m4a|http|\\.html)", 1) == string.Empty)// 通过类型判断是否为ts文件
                    {
                        index = id;
                        DownloadItem = string.Empty;
                    }
                    if (DownloadItem != string.Empty)
                    {

                        // Target file: the segment folder, the title from column 1, and the
                        // extension from getExtension, such as ".~ts".
                        string TsSaveFile = urlTxt.savePath + "\\" + Widget.List.Invoke(getLvItemsDelegate, new object[] { index, 1 }) + getExtension(DownloadItem);

                        if (!Stop)
                        {
                            // Any existing file is deleted first so the new download does not mix
                            // with old bytes.
                            if (File.Exists(TsSaveFile)) File.Delete(TsSaveFile);//如果文件存在删除
                            if (!addDownload(index, DownloadItem, DownloadItem, TsSaveFile))//添加任务
                            {
                                Widget.List.Invoke(lvSetCaptionDelegate, new object[] { index, 4, "下载失败" });
                                // In single-row mode a failed start also ends the run, since no
                                // callback will arrive for it.
                                if (single) complete(true);
                            }
                        }
                    }
                    else
                    {
                        Widget.List.Invoke(lvSetCaptionDelegate, new object[] { index, 4, "下载失败" });
                    }
                }

                //判断完成
                if (complete(false) || Stop)
                {
                    if (HttpFile.Count < 1) { complete(true);}
                    
                }
                else if (single == false && Stop == false && HttpFile.Count < optionParameter.NumberOfTasks) { startDownload(); }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:开始下载,原因:{0}", ex.Message));
                // The scan in complete(false) still re-enables the controls when a stopped run has
                // no active task.
                complete(false);
            }
        }

        //取待的下载项
        public string getDownloadItem(out int id)
        {

            // Reads the status of each later row through Invoke and returns the column 5 address
            // of the first match. For example, with index 3, row 4 at 完成 and row 5 at 等待, it
            // returns row 5's address with id 5.
            for (int i = index + 1; i < doubleBufferListView1.Items.Count; i++)
            {
                if (Sharing.RegexGetText(Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 4 }).ToString(), sign, 1) != string.Empty)
                {
                    id = i;
                    return Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 5 }).ToString();
                }
            }
            id = -1;
            return string.Empty;
        }
        //添加线程
        private bool addDownload(int ID, string Referer, string audioUrl, string saveCatalog)
        {
            // Encryption is turned on only when both the method and the key of the segment are
            // non-empty; then the segment's own flag decides.
            bool Bot = false;
            try
            {
                if (audioUrl != string.Empty)
                {
                    HttpReadFile FileDownload = new HttpReadFile(scheduleCallback);

                    FileDownload._Retry = -1;//重试
                    
                    if(tsList[ID].Key.keyWay==string.Empty)
                    {
                        FileDownload._IsEncryption = false;
                    }
                    else if(tsList[ID].Key.key==string.Empty)
                    {
                        FileDownload._IsEncryption = false;
                    }
                    else 
                    {
                        FileDownload._IsEncryption = tsList[ID].Key.isEncryption;
                    }
                    
                    FileDownload._METHOD = tsList[ID].Key.keyWay;//加密方式
                    FileDownload._Key = tsList[ID].Key.key;//密钥
                    FileDownload._Timeout = optionParameter.Timeout;//超时
                    FileDownload._IvValue = tsList[ID].Key.IvValue;//vi
                    FileDownload._Cookie = cookie;//cookie
                    // Headers are built per segment URL, so a derived Referer and Host follow each
                    // segment's location.
                    readHtml.RequestHeaders_class requestHeaders = getRequestHeaders(audioUrl);
                    if (FileDownload.startDownload(ID, audioUrl, saveCatalog, requestHeaders))//开始下载
                    {
                        // The task is added to the pool only after it has started; a start that
                        // fails leaves HttpFile unchanged and returns false.
                        HttpFile.Add(FileDownload);//线程集合
                        Widget.List.Invoke(lvLineScroll, new object[] { ID, "" });
                        try
                        {
                            if (single == false)
                            {

                                // The percentage counts the task just started. For example, 9
                                // finished of 40 rows gives (9 + 1) / 40 × 100 = 25.
                                double totalItems = ((NumberOfCompleted + 1) / doubleBufferListView1.Items.Count) * 100;
                                Widget.Ssp.Invoke(SetBarValue, new object[] { Convert.ToInt32(totalItems), string.Empty });
                                Widget.Ssp.Invoke(PSetTxt, new object[] { 3, Math.Round(totalItems, 2).ToString("0.00") + "%" });
                            }

                        }
                        catch { }
                        Bot = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:添加下载任务,原因:{0}", ex.Message));
                Bot = false;
            }
            return Bot;
        }
        //集体完成
        private bool complete(bool isAction)
        {
            // Unlike getDownloadItem, the scan keeps the last matching row, but only whether one
            // exists matters: any match makes the method return false.
            int id = -1;
            for (int i = index + 1; i < doubleBufferListView1.Items.Count; i++)
            {
                if (Sharing.RegexGetText(Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 4 }).ToString(), sign, 1) != string.Empty)
                {
                    id = i;
                }
            }
            // A stopped run with no active task re-enables the start and stop buttons and reports
            // 已停止.
            if (Stop && HttpFile.Count < 1)
            {
                errorFrequency = 0;
                Widget.start.Invoke(PEnabled, new object[] { true });
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, true });
                id = -1;
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "已停止" });
                Sharing.setTips("下载停止!");
            }
            else if (isAction && id == -1 && HttpFile.Count < 1)
            {
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, false });
                // Automatic retry happens once: after it, sign ends with the retry pattern, so a
                // second round of failures leads to the finish branch.
                if (errorFrequency > 0 && sign.EndsWith("(下载失败|等待)") == false && single == false)
                {
                    // Setting id makes this call return false, since the retry pass is still
                    // running.
                    id = 1;
                    index = -1;
                    sign = "(下载失败|等待)";
                    Sharing.setTips("正在尝试重新下载失败项.");
                    // Failed rows are taken off the finished count before being fetched again; for
                    // example, 40 with 3 failures becomes 37.
                    NumberOfCompleted = NumberOfCompleted - errorFrequency;
                    errorFrequency = 0;
                    // The retry pass starts on the current thread; when reached from
                    // scheduleCallback, locker is still held.
                    startDownload();
                }
                else
                {
                    complete_ = true;
                    Widget.Ssp.Invoke(SetBarValue, new object[] { 100, string.Empty });
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 3, "100%" });
                    // Merging is skipped in single-row mode and after a stop.
                    if (!(single || Stop)) merge();
                    // Enabling the start button hides the progress bar, stops timer2, and sets the
                    // caption to 补刀下载 if failures remain.
                    Widget.start.Invoke(PEnabled, new object[] { true });
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "下载完成!"});
                    Sharing.setTips(string.Format("耗时:{0}", DateDiff(startTime, DateTime.Now)));
                    // With failures left, this message takes the place of 下载完成 in status item 1.
                    if(errorFrequency>0)Widget.Ssp.Invoke(PSetTxt, new object[] { 1, string.Format("合并视频无法进行!原因:{0}个片段下载失败.",errorFrequency) });
                }
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, true });

                if (checkBox1.Checked)
                {
                    // timer1 repeats the shutdown call every 21 ticks, about every 2.1 s at the
                    // default 100 ms interval.
                    ShutDownSys.Shut();
                    timer1.Enabled = true;
                }
            }
            if (id != -1) return false;
            return true;
        }
        //简单完成判断
        private bool complete()
        {
            // Returns true when some row after index still matches sign, the opposite sense to
            // complete(bool); timer2 uses it.
            int id = -1;
            for (int i = index + 1; i < doubleBufferListView1.Items.Count; i++)
            {
                if (Sharing.RegexGetText(Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 4 }).ToString(), sign, 1) != string.Empty)
                {
                    id = i; break;
                }
            }
            return id != -1;
        }
        //完成
        private bool complete(bool isAction,int index,String pathT)
        {
            
            // Single-row finish. When no task is left, an encrypted segment is rewritten by ffmpeg
            // into a "[临时]" copy in the same folder, which then takes the original's place. The
            // method always returns true.
            if (isAction && HttpFile.Count < 1)
            {
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, false });

              
                

                if (single&&tsList[index].Key.isEncryption&&File.Exists(pathT))
                {
                    try
                    {
                        
                        
                        String dirPath=Path.GetDirectoryName(pathT);
                        String newPath= dirPath+"\\[临时]"+Path.GetFileName(pathT);

                        String argsCat = string.Format("-y -i \"{0}\" \"{1}\"",  pathT,newPath);
                        

                        Pipeline.pipeline.run(Sharing.ffmpegPath, argsCat, ProcessWindowStyle.Hidden, true);
                        if (File.Exists(newPath))
                        {
                            File.Delete(pathT); File.Move(newPath,pathT);
                        }
                    }catch(Exception ex)
                    {
                        Sharing.WriteBug(string.Format("发生位置:完成任务(单),原因:{0}", ex.Message));
                    }
                }



                Widget.start.Invoke(PEnabled, new object[] { true });
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "下载完成!" });
                Sharing.setTips(string.Format("耗时:{0}", DateDiff(startTime, DateTime.Now)));
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, true });
                if (checkBox1.Checked)
                {
                    ShutDownSys.Shut();
                    timer1.Enabled = true;
                }
            }
            return true;
            
        }
        #region 合并视频文件
        private void ffmpeg_merge()
        {
            StringBuilder concat=new StringBuilder();
            string tsPath;
            // The output path is the segment folder path plus the extension, made unique by
            // reName. For example, ...\TS_1 gives ...\TS_1.ts, or TS_1(1).ts if that exists.
            string savePath=reName(urlTxt.savePath,urlTxt.Extension);
            try
            {
                Sharing.setTips("下载完成!\r\n正在合并文件,请稍候...");
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在合并文件,请稍候..." });
                
                //创建concat文件
                int len = Widget.List.Items.Count;
                if (len > 0)
                {
                    // Removing "~" turns a saved extension such as ".~ts" into ".ts" in the list
                    // entries.
                    for (int i = 0; i < len; i++)
                    {
                        // The concat list has one "file '...'" line per row, using the title
                        // column and the extension the segment was saved with. List order fixes
                        // the order of the joined video.
                        tsPath = urlTxt.savePath + "\\" + Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 1 }).ToString() + getExtension(Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 5 }).ToString()).Replace("~", "");
                        concat.Append(string.Format("file '{0}'\r\n", tsPath));
                    }

                    // Anything over 5 characters means at least one entry was written.
                    if (concat.Length > 5)
                    {
                        File.WriteAllText(urlTxt.savePath + ".txt", concat.ToString());
                        // ffmpeg reads the list file beside the folder with the concat demuxer,
                        // and -c copy joins the streams without re-encoding.
                        string argsCat = string.Format("-y -f concat -i \"{0}.txt\" -c copy \"{1}\"", urlTxt.savePath, savePath);

                        Pipeline.pipeline.run(Sharing.ffmpegPath, argsCat, ProcessWindowStyle.Hidden, true);

                    }
                }
                // The output file existing is the only success test. On failure the byte-append
                // fallback runs, and the folder is deleted afterwards only in mode 0.
                if (File.Exists(savePath))
                {
                    Sharing.setTips("合并文件成功!");//合并文件清除
                    if(optionParameter.mergeMode != 2)Sharing.DelectDir(urlTxt.savePath);
                }
                else
                {
                    Sharing.setTips("ffmpeg合并文件失败!");
                    if (amalgamateFile(savePath, urlTxt.savePath))
                    {
                        if (optionParameter.mergeMode == 0) Sharing.DelectDir(urlTxt.savePath);
                    }
                }
                // The concat list is removed in both cases.
                File.Delete(urlTxt.savePath + ".txt");

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:ffmpeg合并,原因:{0}", ex.Message));
            }
            
        }
        #endregion 合并视频文件
        //重命名合并后的视频文件
        private string reName(string PathText,string Extension)
        {
            // Tries "path + ext", then "path(1)ext", "path(2)ext" and so on. If TS_1.ts and
            // TS_1(1).ts exist, it returns TS_1(2).ts. After (99) the last candidate is returned
            // even if it exists.
            int s = 1;
            string PathTS = PathText + Extension;
            while (File.Exists(PathTS))
            {
                
                PathTS = string.Format("{0}({1}){2}", PathText, s, Extension);
                s++;
                if (s >= 100) break;
            }
            return PathTS;

        }
        //合并
        private void merge() 
        {
            // Any failed segment stops the join; the XML index is still written so a later manual
            // merge can use it.
            if (errorFrequency > 0)
            {
                writeXml(urlTxt.savePath+"\\"+urlTxt.fileName);
                Sharing.setTips(string.Format("合并视频无法进行!原因:{0}个片段下载失败.", errorFrequency));
                MessageBox.Show(string.Format("合并视频无法进行!原因:{0}个片段下载失败.", errorFrequency), "提示....", MessageBoxButtons.OK, MessageBoxIcon.Information
    , MessageBoxDefaultButton.Button2, MessageBoxOptions.ServiceNotification
    );
                return;
            }
            // Modes 0 and 2 write the index and join; mode 1 only writes the index.
            if (optionParameter.mergeMode == 0||optionParameter.mergeMode==2)
            {
                writeXml(urlTxt.savePath + "\\" + urlTxt.fileName);
                ffmpeg_merge();
            }
            else if (optionParameter.mergeMode == 1)
            {
                writeXml(urlTxt.savePath + "\\" + urlTxt.fileName);
            }

        }
        //合并前加处理
        private void laterStage(string TsPath)
        {
            // Remuxes every top-level file with the playlist extension in the folder through
            // ffmpeg into a "[转换]" copy, which then takes the original's place. A missing folder
            // or no matching file returns at once.
            string[] paths = null;
            if (!Directory.Exists(TsPath)) { return; }
            try
            {
                paths = Directory.GetFiles(TsPath, "*" + urlTxt.Extension, SearchOption.TopDirectoryOnly);
                if (paths.Length < 1) return;
                String newPath, argsCat;

                foreach (string pathTxt in paths)
                {
                    newPath = "[转换]" + Path.GetFileName(pathTxt);

                    argsCat = string.Format("-y -i \"{0}\" \"{2}\\{1}\"", pathTxt, newPath,TsPath);

                    Pipeline.pipeline.run(Sharing.ffmpegPath, argsCat, ProcessWindowStyle.Hidden, true);
                    newPath = string.Format("{1}\\{0}", newPath, TsPath);
                    if (File.Exists(newPath))
                    {
                        File.Delete(pathTxt); File.Move(newPath, pathTxt);
                    }


                }

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:laterStage合并,原因:{0}", ex.Message));
            }
        }

        //写入xml
        private void writeXml(string xmlPath)
        {
            // Builds the XML from the Resource1.XmlTxt template. Root attributes take the URL and
            // the first segment's key data. One Ts child per segment holds the file name, and an
            // IV attribute is added when the segment is encrypted. structureTxt(xml, txt) reads it
            // back for manual merging.
            try
            {
                
                //表头部
                if (tsList.Count < 1) return;                      
                XmlDocument xml = new XmlDocument();
                // Any old index is deleted first so the saved file holds only this pass.
                if (File.Exists(xmlPath + ".xml")) File.Delete(xmlPath + ".xml");

                xml.LoadXml(Resource1.XmlTxt);
                XmlElement root = xml.DocumentElement;
                root.Attributes["URL"].Value = urlTxt.urlTxt;
                root.Attributes["isEncryption"].Value = tsList[0].Key.isEncryption.ToString();
                root.Attributes["Key"].Value = tsList[0].Key.key == null? "无": tsList[0].Key.key;


                //视频列表
                for (int i = 0; i < tsList.Count; i++)
                {

               
                    XmlElement mark = xml.CreateElement("Ts");
                    //AES-128才有这些属性
                    if (tsList[i].Key.isEncryption) {
                        XmlAttribute ivAttribute = xml.CreateAttribute("IV");
                        ivAttribute.InnerText = tsList[i].Key.IvValue == null ? "无" : tsList[i].Key.IvValue;

                        mark.SetAttributeNode(ivAttribute);
                    
                    
                    
                    }
                    // The file name comes from list row i, so the list and tsList must still line
                    // up.
                    mark.InnerText = Widget.List.Invoke(getLvItemsDelegate, new object[] { i, 1 }).ToString() + urlTxt.Extension;
                    root.AppendChild(mark);

                }
                xml.Save(xmlPath + ".xml");

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:写xml,原因:{0}", ex.Message));
            }
        }
        //修改扩展名,加密视频设为 .~ts
        private string getExtension(string urlTxt)
        {
            // The first substring found wins, in the order .ts, .mp3, .m4a, .mp4; the check uses >
            // 0, so a match at position 0 is ignored. "x/a.mp4?k=1" gives ".~mp4", but
            // "cdn.tsv.com/a.mp4" gives ".~ts". No match defaults to ".~ts".
            string ExtensionStr=".~ts";
            //查找扩展
            if (urlTxt.IndexOf(".ts") > 0) { ExtensionStr = ".~ts"; }
            else if (urlTxt.IndexOf(".mp3") > 0) { ExtensionStr = ".~mp3"; }
            else if (urlTxt.IndexOf(".m4a") > 0) { ExtensionStr = ".~m4a"; }
            else if (urlTxt.IndexOf(".mp4") > 0) { ExtensionStr = ".~mp4"; }
            else { ExtensionStr = ".~ts"; }
            return ExtensionStr;

        }
        //下载回调函数
        private void scheduleCallback(HttpReadFile sender, sbyte CloseIndex, int id, double prog)
        {
            if (Stop == true && CloseIndex > 0)//关闭进程
            {
                sender.Stop();
            }
            lock (locker)
            {
                try
                {
                    switch (CloseIndex)
                    {
                        // A failed file is deleted and its downloader removed. The failure counts
                        // as both an error and a finished item, and the pool is refilled.
                        case -1://关闭状态                  
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 4, "下载失败" });
                            Widget.List.Invoke(LvSetColor, new object[] { id, Color.Red });
                            File.Delete(sender._Path);//删除垃圾文件
                            deleteHttpFileObject(sender);
                            if (single == false)
                            {
                                errorFrequency++;
                                NumberOfCompleted++;
                                startDownload();
                            }
                            else
                            {
                                complete(true);//
                            }
                            break;
                        // A stopped task frees its slot; the last one to stop triggers the final
                        // completion.
                        case 0://退出下载
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 4, "终止" });
                            File.Delete(sender._Path);//删除垃圾文件
                            deleteHttpFileObject(sender);
                            if (HttpFile.Count < 1) complete(true);
                            break;

                        case 2://显示进程大小
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 3, prog.ToString() });
                            break;
                        // The saved file name becomes the title in both the list and tsList, since
                        // the merge and manual-merge steps build paths from those titles.
                        case 3://完成
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 4, "完成" });
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 1, Path.GetFileNameWithoutExtension(sender._Path) });
                            tsList[id].title = Path.GetFileNameWithoutExtension(sender._Path);
                            Widget.List.Invoke(LvSetColor, new object[] { id, Color.White });
                            NumberOfCompleted++;
                            deleteHttpFileObject(sender);
                            if (single == false)
                            {
                                startDownload();
                            }
                            else
                            {
                                // Single-row completion receives the row id and the file path,
                                // which the encryption remux needs.
                                complete(true, sender._Id, sender._Path);
                            }
                            break;
                        case 4://下载中
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 4, "下载中" });
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 3, calculationSize(sender._TotalBytes) });
                            break;
                        case 6://重试
                            Widget.List.Invoke(lvSetCaptionDelegate, new object[] { id, 4, "重试中" });
                            break;

                    }
                }
                catch (ThreadAbortException){ }
                catch (Exception ex)
                {
                    Sharing.WriteBug(string.Format("发生位置:下载回调函数,原因:{0}", ex.Message));
                }


            }
        }
        //计算大小
        private string calculationSize(long size)
        {
            // Uses 1024-based units with two decimals: 1536 gives "1.50K" and 5242880 gives
            // "5.00M". Sizes below 1 give an empty string.
            if (size < 1) return "";
            double z = 1024;
            string Txt = string.Empty;
            try
            {


                if (size < z)
                {
                    return size + "B";
                }
                else if (size < Math.Pow(z, 2))
                {
                    return (size / z).ToString("f2") + "K";
                }
                else if (size < Math.Pow(z, 3))
                {
                    return (size / Math.Pow(z, 2)).ToString("f2") + "M";
                }
                else if (size < Math.Pow(z, 4))
                {
                    return (size / Math.Pow(z, 3)).ToString("f2") + "G";
                }
                else
                {
                    Txt = (size / Math.Pow(z, 4)).ToString("f2") + "T";
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:转换大小,原因:{0}", ex.Message));
            }
            return Txt;
        }

        //List中删除线程对象
        private void deleteHttpFileObject(HttpReadFile FileDownload)
        {
            // Matches by reference and removes the first hit; an object not in the list leaves it
            // unchanged.
            int n = -1;
            try
            {
                for (int i = 0; i < HttpFile.Count; i++)
                {
                    if (FileDownload == HttpFile[i])
                    {
                        n = i;
                        break;
                    }
                }
                if (n > -1) HttpFile.RemoveAt(n);
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:删除线程,原因:{0}", ex.Message));
            }
        }

        //菜单 立即单独下载
        private void 下载选中项ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Marks the chosen row 选中项 and sets sign to match only that text, so the scan from row
            // 0 finds just this row.
            single = true;
            index = -1;
            int id = this.doubleBufferListView1.SelectedIndices[0];

            doubleBufferListView1.Items[id].SubItems[4].Text = "选中项";
            // The start button is disabled synchronously before the thread starts, because
            // startDownload returns at once while that button is enabled.
            Widget.MenuStrip.Invoke(PEnabled, new object[] { false });
            sign = "(选中项)";
            // In single mode the segment is saved directly into the save folder, not into a
            // subfolder named after the file name.
            urlTxt.savePath = this.textBox_saveFile.Text;
            urlTxt.fileName = Sharing.removeIllegalChar(this.textBox_FileName.Text);
            
            if (!Directory.Exists(urlTxt.savePath)) Directory.CreateDirectory(urlTxt.savePath);
            
            Stop = false;
            errorFrequency = 0;

            Thread newThread = new Thread(()=>{
                startDownload();
                
            });
            newThread.IsBackground = true;
            newThread.Start();



        }


        #endregion
        #endregion 下载

        //浏览
        private void button1_Click_1(object sender, EventArgs e)
        {
            if (Directory.Exists(this.textBox_saveFile.Text))
            {
                folderBrowserDialog1.SelectedPath = this.textBox_saveFile.Text;
            }
            
            if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
            {
                this.textBox_saveFile.Text = this.folderBrowserDialog1.SelectedPath;
                // A trailing backslash is added because loadParameter appends the file name
                // straight to this text. The folder is then stored in Register.ini.
                if (this.textBox_saveFile.Text.Substring(this.textBox_saveFile.Text.Length - 1, 1) != "\\")
                {
                    this.textBox_saveFile.Text = this.textBox_saveFile.Text + "\\";
                }
                Initialization.ini ini = new Initialization.ini(Sharing.StartupPath() + "Register.ini");
                ini.SetKeyText("程序配置", "保存目录", this.textBox_saveFile.Text);
            }
        }

        //解析下载按钮状态改变
        private void button_Analysis_EnabledChanged(object sender, EventArgs e)
        {
            try
            {
                // All enable changes of the start button end up here: the progress bar is hidden
                // and timer2 stopped, the stop button reads 停止 while busy and 清空 when idle, and
                // the settings follow the button.
                bool Bot = button_Analysis.Enabled;
                if (Widget.totalProgressBar.Visible)
                {
                    Widget.totalProgressBar.Visible = false; timer2.Enabled = false; 
                }
                button_Stop.Text = (Bot == false) ? "停止" : "清空";
                if (!button_Analysis.Text.Equals("开始解析"))
                {
                    // Outside the parse state, the caption shows whether the last pass left
                    // failures.
                    button_Analysis.Text = (errorFrequency > 0) ? "补刀下载" : "开始下载";
                }
                // In the 开始下载 state the stop button stays usable even while idle, so the list can
                // be cleared.
                if (button_Analysis.Text.Equals("开始下载"))
                {
                    button_Stop.Enabled = true;
                }
                else
                {
                    button_Stop.Enabled = Bot;
                }
                textBox_FileName.Enabled = Bot;
                textBox_saveFile.Enabled = Bot;
                textBox_Header.Enabled = Bot;
                comboBox1.Enabled = Bot;
                textBox_Header.Enabled = Bot;
                numericUpDown_NumberOfTasks.Enabled = Bot;
                textBox_M3U8Url.Enabled = Bot;
                button1.Enabled = Bot;
                textBox_Timeout.Enabled = Bot;
                checkBox1.Enabled = Bot;
                // A disable marks the start of a parse or download, so elapsed times are measured
                // from here.
                if (Bot == false) startTime = DateTime.Now;

                if (comboBox_mergeWay.Visible) comboBox_mergeWay.Enabled = Bot;

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:button_Analysis_EnabledChanged,原因:{0}", ex.Message));
            }
        }

        //停止
        private void button_Stop_Click(object sender, EventArgs e)
        {
            
            try
            {   
                // During a download, Stop is set and every downloader is told to stop, and their
                // code 0 callbacks finish the run. During a parse or manual merge, thread_ is
                // aborted, which raises ThreadAbortException inside that thread.
                if (button_Stop.Text.Equals("停止"))
                {
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在停止中..." });
                    button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, false });
                    if (this.button_Analysis.Text.Equals("开始下载") == true)
                    {
                        Stop = true;
                        errorFrequency = 0;
                        foreach (HttpReadFile fileDownload in HttpFile)
                        {
                            fileDownload.Stop();
                        
                        }
                    }
                    else thread_.Abort();
                    
                }
                else if (button_Stop.Text.Equals("清空"))
                {
                    // Clearing discards the list, tsList, the downloader list and the Header and
                    // file name boxes, and returns to the parse state.
                    if (Widget.List.Items.Count < 1) return;
                    doubleBufferListView1.Items.Clear();
                    tsList.Clear();
                    HttpFile.Clear();
                    errorFrequency = 0;
                    button_Analysis.Text = "开始解析";
                    textBox_Header.Text = string.Empty;
                    textBox_FileName.Text = string.Empty;
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "准备就绪" });
                    SetAlbum();
                }
            }
            catch { }
        }

        //进度条可见性更改
        private void toolStripProgressBar1_VisibleChanged(object sender, EventArgs e)
        {
            // The elapsed-time label follows the progress bar's visibility and is emptied each
            // time it appears.
            bool bools = Widget.totalProgressBar.Visible;
            Widget.timeConsumingLabel.Visible = bools;
            if (bools)
            {
                Widget.timeConsumingLabel.Text = string.Empty;
            }
        }
        //重置参数
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
        }
        #region 计算时差
        /// <summary>   
        /// 计算时差   
        /// </summary>   
        /// <param name="DateTime1"></param>   
        /// <param name="DateTime2"></param>   
        /// <returns></returns>   
        #endregion
        private string DateDiff(DateTime DateTime1, DateTime DateTime2)//计算时差
        {
            // Uses the absolute difference and leaves out zero parts. For example, 65.25 s gives
            // "1分钟5秒250毫秒", and equal times give an empty string.
            StringBuilder dateDiff = new StringBuilder();
            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();


            if (ts.Days > 0) { dateDiff.Append(ts.Days.ToString() + "天"); }
            if (ts.Hours > 0) { dateDiff.Append(ts.Hours.ToString() + "小时"); }
            if (ts.Minutes > 0) { dateDiff.Append(ts.Minutes.ToString() + "分钟"); }
            if (ts.Seconds > 0) { dateDiff.Append(ts.Seconds.ToString() + "秒"); }
            if (ts.Milliseconds > 0) { dateDiff.Append(ts.Milliseconds.ToString() + "毫秒"); }
            return dateDiff.ToString();
        }

        private void button2_Click(object sender, EventArgs e)
        {

        }
        #region 获取请求头
        public readHtml.RequestHeaders_class getRequestHeaders(string m4a)
        {

            readHtml.RequestHeaders_class RequestHeader = new readHtml.RequestHeaders_class();

            try
            {
                string text = textBox_Referer.Invoke(textSetTxt, new object[] { this.textBox_Referer, null }).ToString();
                if (text != string.Empty && text.Length > 5)
                {
                    RequestHeader._Referer = text;
                }
                else
                {
                    int index = m4a.LastIndexOf("/");
                    if (index < 2)
                    {
                        RequestHeader._Referer = m4a;
                    }
                    else
                    {
                        RequestHeader._Referer = m4a.Substring(0, index + 1);
                    }
                }
                text = textBox_Host.Invoke(textSetTxt, new object[] { this.textBox_Host, null }).ToString();
                //3. Host



                if (text != string.Empty && text.Length > 0)
                {
                    RequestHeader._Host = text;
                }
                else
                {
                    // With no Host typed, the host is taken between the scheme and the first '/',
                    // so the example above gives "a.com".
                    RequestHeader._Host = Sharing.RegexGetText(m4a, "https*://(.*?)/", 1);
                }
                text = textBox_UserAgent.Invoke(textSetTxt, new object[] { this.textBox_UserAgent, null }).ToString();
                //2. UserAgent
                if (text != string.Empty && text.Length > 0)
                {
                    RequestHeader._UserAgent = text;
                }



            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:取HTTP请求头,原因:{0}", ex.Message));
                // On an exception only the Referer is set, to the URL itself.
                RequestHeader._Referer = m4a;
            }


            return RequestHeader;
        }
        #endregion 获取请求头

        #region 取自定义cookie
        /// <summary>
        /// Returns "" for an empty box or one still showing the Tag hint. Each line is joined with
        /// ';', so "a=1\r\nb=2\r\n" gives "a=1;b=2;;", the last ';' coming from the empty final
        /// line.
        /// </summary>
        private string getCookie()
        {
            StringBuilder Cookie=new StringBuilder();
            try
            {
                string cookieSource = textBox_cookie.Invoke(textSetTxt, new object[] { textBox_cookie, null }).ToString();
                if (cookieSource.Equals(textBox_cookie.Tag.ToString()) || cookieSource==string.Empty) return "";
                string[] sourceList = cookieSource.Split('\n');
               
                if (sourceList.Length > 0)
                {
                    foreach (String row in sourceList)
                    {
                        if (row.IndexOf(";") > -1)
                        {
                            // For lines that already contain ';', group 1 of each regex match is
                            // appended with its own ';'.
                            string[] rowsTxt = Sharing.RegexGetTextLin(row.Replace("\r", "") + ';', "([^;].+?);", 1);
                            foreach (string colTxt in rowsTxt)
                            {

                                if (colTxt.EndsWith("\r") == false)
                                {
                                    Cookie.Append(colTxt + ';');
                                }
                            }

                        }
                        else
                        {
                            Cookie.Append(row.Replace("\r", "")+';');
                        }
                    }
                }
                
            }
            catch(Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:取自定义cookie,原因:{0}", ex.Message));
            }
            return Cookie.ToString();
        }
        #endregion 取自定义cookie
        /// <summary>
        /// Lets only backspace and digit characters into the box; any other key is marked handled
        /// and dropped.
        /// </summary>
        private void textBox_Timeout_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((Keys)(e.KeyChar) == Keys.Back)
            {
                return;
            }

            if (Sharing.RegexGetText(e.KeyChar.ToString(), "(\\d)", 1) != string.Empty)//分析
            {
                e.Handled = false;
                return;
            }

            e.Handled = true;
        }
        /// <summary>
        /// Tick counter for timer1; it is reset to 0 every time the shutdown call repeats.
        /// </summary>
        int s = 0;
        /// <summary>
        /// After the shutdown checkbox fires, every 21st tick calls ShutDownSys.Shut again.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            s++;

            if (s > 20)
            {
                s = 0;
                ShutDownSys.Shut();
            }
        }
        #region 手动合并
        private void 手动合并ToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Both paths come from the last download, so a merge requires that loadParameter or
            // the single-row download has run and the segment folder still exists.
            if (urlTxt.fileName == string.Empty && urlTxt.savePath == string.Empty)
            {
                MessageBox.Show(this, "要和合并的源文件不存在", "文件不存在.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!Directory.Exists(urlTxt.savePath))
            {
                MessageBox.Show(this, "要和合并的源文件不存在", "文件不存在.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The save dialog offers only the playlist's extension.
            saveFileDialog1.Filter = "*" + urlTxt.Extension + "|*" + urlTxt.Extension;

            saveFileDialog1.DefaultExt = urlTxt.Extension.Replace(".", "");
            if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                thread_ = new Thread(new ParameterizedThreadStart(ManualMerge));// 
                thread_.IsBackground = true;
                thread_.Start(saveFileDialog1.FileName);
            }

        }

        /// <summary>
        /// Builds the concat list from the XML index if present, otherwise from tsList titles, and
        /// counts missing segments. It asks before merging when any are missing, runs ffmpeg with
        /// the byte-append fallback, opens the folder on success, and re-enables the buttons in
        /// finally.
        /// </summary>
        void ManualMerge(object PathTxt)
        {
            string savePath = string.Empty;
            try
            {

                button_Analysis.Invoke(ButtonEnabled, new object[] { button_Analysis, false });
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, false });
                Sharing.setTips("正在合并文件,请稍候...");
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在合并文件,请稍候..." });
                savePath = PathTxt.ToString();
                int es = 0;
                string xmlPath = string.Format("{0}\\{1}.xml", urlTxt.savePath, urlTxt.fileName);
                if (File.Exists(xmlPath))
                {
                    es = structureTxt(xmlPath, urlTxt.savePath);
                }
                else
                {
                    es = structureTxt(urlTxt.savePath);
                }
                // structureTxt writes the list only when at least one segment exists, so a missing
                // list means none was found.
                if (!File.Exists(urlTxt.savePath + ".txt"))
                {
                    MessageBox.Show("合并文件时出现错误.", "发生错误.", MessageBoxButtons.OK, MessageBoxIcon.Warning
    , MessageBoxDefaultButton.Button2, MessageBoxOptions.ServiceNotification
    );
                    Sharing.setTips("合并文件失败!");
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "合并文件失败!" });
                }
                else if (es > 0 && MessageBox.Show(string.Format("共有{0}个源文件不存在,请问是否要进行合并?", es), "询问.", MessageBoxButtons.YesNo, MessageBoxIcon.Warning
                            , MessageBoxDefaultButton.Button2, MessageBoxOptions.ServiceNotification

                            ) != DialogResult.Yes)
                {
                    Sharing.setTips("合并文件失败!");
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "合并文件失败!" });
                }
                else
                {
                    string argsCat = string.Format("-y -f concat -i \"{0}.txt\" -c copy \"{1}\"", urlTxt.savePath, savePath);

                    Pipeline.pipeline.run(Sharing.ffmpegPath, argsCat, ProcessWindowStyle.Hidden, true);

                    // If ffmpeg produced no file, the byte-append fallback writes to the same
                    // path, and the check below covers both outcomes.
                    if (!File.Exists(savePath))
                    {

                        
                        Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "ffmpeg合并文件失败!" });
                        Sharing.setTips("ffmpeg合并文件失败!");
                        amalgamateFile(savePath, urlTxt.savePath);  //合并视频文件
                    }

                    if (File.Exists(savePath))
                    {
                        Sharing.setTips("合并文件成功");
                        Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "合并文件成功" });
                        System.Diagnostics.Process.Start(Path.GetDirectoryName(savePath));
                    }
                    else
                    {
                        Sharing.setTips("合并文件失败!");
                        Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "合并文件失败!" });
                        MessageBox.Show("合并文件失败!", "合并失败!", MessageBoxButtons.OK, MessageBoxIcon.Information
                            , MessageBoxDefaultButton.Button2, MessageBoxOptions.ServiceNotification

                            );
                    }

                }
                File.Delete(urlTxt.savePath + ".txt");

            }
            catch (ThreadAbortException)
            {
                Sharing.setTips("终止合并!");
                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "终止合并!" });
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:手动合并,原因:{0}", ex.Message));
            }
            finally
            {
                errorFrequency = 0;
                button_Analysis.Invoke(ButtonEnabled, new object[] { button_Analysis, true });
                button_Stop.Invoke(ButtonEnabled, new object[] { button_Stop, true });
            }


        }
        //手动合并 构造合并列表
        private int structureTxt(string txtPath)
        {
            // Looks for each tsList title plus the extension in the segment folder. It writes
            // txtPath + ".txt" only when at least one file exists and returns the number of
            // missing files.
            int fileIsLeak = 0;
            StringBuilder Strtxt = new StringBuilder();
            int count = 0;
            try
            {
                count = tsList.Count;
                for (int i = 0; i < count; i++)
                {
                    string TsPath = urlTxt.savePath + "\\" + tsList[i].title + urlTxt.Extension;
                    if (File.Exists(TsPath))
                    {
                        Strtxt.Append(string.Format("file '{0}'\r\n", TsPath));
                    }
                    else { fileIsLeak++; }
                }
                if (Strtxt.Length > 5)File.WriteAllText(txtPath + ".txt", Strtxt.ToString());
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:构造合并列表,原因:{0}", ex.Message));
            }
            return fileIsLeak;
        }
        //手动合并 构造合并列表
        private int structureTxt(string xmlPath, string txtPath)
        {
            // Lists the Ts entries of the XML index in document order, relative to the index's own
            // folder. Without the index it falls back to tsList and returns the number of missing
            // files.
            int fileIsLeak = 0;
            StringBuilder Strtxt = new StringBuilder();
            try
            {
                string TsPath;
                XmlDocument xml = new XmlDocument();
                if (!File.Exists(xmlPath))
                {
                    fileIsLeak = structureTxt(txtPath);
                    return fileIsLeak;
                }
                xml.LoadXml(File.ReadAllText(xmlPath));
                XmlElement root = xml.DocumentElement;
                XmlNodeList list = root.SelectNodes("Ts");
                xmlPath = Path.GetDirectoryName(xmlPath);
                foreach (XmlNode node in list)
                {
                    TsPath = xmlPath + "\\" + node.InnerText;


                    if (File.Exists(TsPath))
                    {
                        Strtxt.Append(string.Format("file '{0}'\r\n", TsPath));
                    }
                    else { fileIsLeak++; }
                }
                if (Strtxt.Length > 5) File.WriteAllText(txtPath + ".txt", Strtxt.ToString());

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:构造合并列表,原因:{0}", ex.Message));
            }
            return fileIsLeak;
        }
        /// <summary>
        /// 合并视频文件
        /// </summary>
        /// <param name="tsSavePath">保存路径</param>
        /// <param name="tsTemporaryPath">ts临时目录</param>
        public bool amalgamateFile(string tsSavePath, string tsTemporaryPath)
        {
            // Appends each existing segment, in tsList order, to the output file, which is opened
            // in Append mode. For example, three 100-byte files into a new file give length 300
            // and written 300, so the result is true; a target that already had bytes fails the
            // length check.
            FileStream outputStream = null;
            bool result = true;
            try
            {
                // An empty tsList returns true without opening any file.
                if (tsList.Count < 1) return result;

                Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在尝试以二进制方式合并文件,请稍候..." });
                Sharing.setTips("正在尝试以二进制方式合并文件,请稍候...");
                double shedProgress = 0;
                Widget.Ssp.Invoke(SetBarValue, new object[] { Convert.ToInt32(shedProgress), string.Empty });
                Widget.Ssp.Invoke(PSetTxt, new object[] { 3, "0%" });
                string fileUrlPath;//文件路径
                outputStream = new FileStream(tsSavePath, FileMode.Append);
                int ii = 0;
                byte[] tsArray;//取出的二进制数据
                int writtenLength = 0;//记录字节长度
                foreach (Catalog_Struct item in tsList)
                {


                    //文件路径
                    fileUrlPath = tsTemporaryPath + "\\" + item.title + urlTxt.Extension;
                    if (File.Exists(fileUrlPath))
                    {
                        ii++;
                        tsArray = File.ReadAllBytes(fileUrlPath);
                        outputStream.Write(tsArray, 0, tsArray.Length);
                        writtenLength = writtenLength + tsArray.Length;

                        // Progress counts only the files found; with 40 segments, the 10th found
                        // gives 25.
                        shedProgress = ((double)ii / tsList.Count) * 100;
                        Widget.Ssp.Invoke(SetBarValue, new object[] { Convert.ToInt32(shedProgress), string.Empty });
                        Widget.Ssp.Invoke(PSetTxt, new object[] { 3, Math.Round(shedProgress, 1).ToString("0.00") + "%" });

                    }



                }



                if (outputStream.Length == writtenLength && outputStream.Length > 0)
                {
                    Sharing.setTips("合并文件成功!");
                    result = true;


                }
                else
                {
                    Sharing.setTips("合并文件失败!");
                    result = false;
                }

            }
            catch (Exception e)
            {
                Sharing.WriteBug(string.Format("发生位置:合并视频文件,原因:{0}", e.Message));
                result = false;
            }
            finally
            {
                if (outputStream != null)
                {
                    outputStream.Close();
                    outputStream.Dispose();
                }
            }
            return result;

        }

        #endregion 手动合并

        private void Form1_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Parses a local playlist on the UI thread with the same steps as startAnalysis. The URL
        /// box still supplies the base URL and the request headers.
        /// </summary>
        private void 载入本地M3u8文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {

            try
            {
                if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
                {
                    string sourceTxt = File.ReadAllText(openFileDialog1.FileName);
                    textBox_FileName.Text = string.Empty;
                    Sharing.setTips("开始解析M3U8");
                    button_Analysis.Invoke(ButtonEnabled, new object[] { button_Analysis, false });
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "正在提取目录,请稍候..." });

                    //提取目录
                    tsList.Clear();
                    analysis analysis_ = new analysis();
                    urlTxt.urlTxt = textBox_M3U8Url.Text.Replace(" ", "");
                    urlTxt.Header = textBox_Header.Text.EndsWith("可被忽略") ? "" : textBox_Header.Text.Replace(" ", "");
                    readHtml.RequestHeaders_class requestHeaders = getRequestHeaders(urlTxt.urlTxt);
                    analysis_._RequestHeaders = requestHeaders;
                    cookie = getCookie();
                    analysis_._Cookie = cookie;
                    tsList = analysis_.getCatalog(ref urlTxt,sourceTxt);

                    //查看提取状态
                    if ((tsList.Count > 0) && (urlTxt.analysisIsSuccess))
                    {
                        Widget.List.Invoke(lvAddItemsDelegate, new object[] { tsList });//列表
                        textBox_Header.Invoke(textSetTxt, new object[] { this.textBox_Header, urlTxt.Header });
                        textBox_FileName.Invoke(textSetTxt, new object[] { this.textBox_FileName, getFileName() });
                        button_Analysis.Invoke(buttonSetTxt, new object[] { this.button_Analysis, "开始下载" });
                        SetAlbum(urlTxt);
                    }
                    else
                    {
                        Sharing.setTips("提取目录失败!");
                        Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "提取目录失败!" });
                    }
                    button_Analysis.Invoke(ButtonEnabled, new object[] { button_Analysis, true });
                    if (urlTxt.isEjectWindow)
                    {
                        MessageBox.Show(urlTxt.errorTXT, "提示....", MessageBoxButtons.OK, MessageBoxIcon.Error
                            , MessageBoxDefaultButton.Button2, MessageBoxOptions.ServiceNotification);
                    }

                }

            }
            catch (Exception ex)
            {
                Sharing.WriteBug(string.Format("发生位置:开始解析,原因:{0}", ex.Message));
            }
        }

        /// <summary>
        /// With IsMy set, any button other than left opens the local-file menu at the cursor.
        /// </summary>
        private void button_Analysis_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (!Initialization.ini.GetKeyBool(Sharing.StartupPath() + "Register.ini", "程序配置", "IsMy", false)) return;
                if (e.Button == MouseButtons.Left) return;
                Point PointA = Control.MousePosition;
                this.contextMenuStrip2.Show(PointA);
            }
            catch { }

        }

        /// <summary>
        /// Runs every 60 s while a download is active and switches itself off once complete_ is
        /// set. Otherwise, with no task running and the progress bar disabled, it calls
        /// complete(true) when rows still match sign.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            if (complete_)
            {
                timer2.Enabled = false;
            }
            else
            {
                if (Widget.totalProgressBar.Enabled == false && HttpFile.Count < 1 && complete())
                {
                    complete(true);
                }
            }
        }

        /// <summary>
        /// The merge mode changes at once; loadParameter reads the combo again when a download
        /// starts.
        /// </summary>
        private void comboBox_mergeWay_SelectedIndexChanged(object sender, EventArgs e)
        {
            optionParameter.mergeMode = comboBox_mergeWay.SelectedIndex;
            
        }

        private void 删除选中项ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Removes the row and its tsList entry at the same index so the two stay aligned; the
            // number column is not renumbered.
            if (Widget.List.SelectedItems.Count < 1) return;
            int id = this.doubleBufferListView1.SelectedIndices[0];
            doubleBufferListView1.Items.RemoveAt(id);
            tsList.RemoveAt(id);
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        #region 删除硬性广告
        /// <summary>
        /// 删除硬性广告
        /// </summary>
        private void 删除硬性广告ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "共删除:" + deleteAdvertisement().ToString() + "个片段" });
        }
        /// <summary>
        /// Groups the rows by the host of their full address and removes every row of the host with
        /// the fewest rows, the first one on a tie. With 37 rows on a.com and 3 on b.com, the 3
        /// b.com rows go. With only one host nothing is removed and 0 is returned.
        /// </summary>
        private int deleteAdvertisement()
        {
            int id;

            // Disabling groupBox1 also locks the settings and the list through
            // groupBox1_EnabledChanged while rows are counted and removed.
            this.groupBox1.Enabled = false;
            Widget.totalProgressBar.Visible = true;
            Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "分析中.请稍候..." });

            id = -1;
            int count = 0;
            try
            {
                ListView.ListViewItemCollection Items = Widget.List.Items;
                List<struct_Advertisement> sList = new List<struct_Advertisement>();

                for (int i=0;i<Items.Count;i++)
                {
                    // Rows are grouped by the host of their full address. entryNumber counts the
                    // rows of each host, which is the count reported as removed.
                    id = sList.FindIndex(t => t.domainName == Sharing.RegexGetText(Items[i].SubItems[5].Text, "https*://(.*?)/", 1));

                    if (id == -1)//没找到
                    {
                        struct_Advertisement adVitem = new struct_Advertisement();
                        adVitem.domainName = Sharing.RegexGetText(Items[i].SubItems[5].Text, "https*://(.*?)/", 1);
                        adVitem.entryNumber = 1;
                        sList.Add(adVitem);
                    }
                    else
                    {
                        sList[id].entryNumber++;
                    }
                    Widget.totalProgressBar.Value = i * 100 / Items.Count;
                }
                count = sList.Min(t => t.entryNumber);
                id = sList.FindIndex(t => t.entryNumber == count);

                if (id == -1 || sList.Count < 2)
                {
                    count = 0;
                }
                else
                {
                    Widget.Ssp.Invoke(PSetTxt, new object[] { 1, "删除中.请稍候..." });
                    // Rows are removed from the end so the remaining indices stay valid, and
                    // tsList loses the same index each time; the match is a substring test on the
                    // address.
                    for (int i = Items.Count - 1; i > -1; i--)
                    {
                        if (Items[i].SubItems[5].Text.IndexOf(sList[id].domainName) > -1)
                        {
                            Widget.List.Items.RemoveAt(i);
                            tsList.RemoveAt(i);

                        }
                    }
                }
                id = 0;

            }
            finally
            {
                // The controls come back and the progress bar is hidden even when the removal
                // throws.
                this.groupBox1.Enabled = true;
                Widget.totalProgressBar.Visible = false;
            }
            return count;
            
        }

        private void groupBox1_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the settings group and the list in the same enabled state as the URL group.
            bool b = groupBox1.Enabled;
            groupBox2.Enabled = b;
            doubleBufferListView1.Enabled = b;
            

        }
        
        #endregion 删除硬性广告
    }
}
