/*
 * Harness that runs the real program against a local HTTP server. TestServer serves in-memory
 * files and logs each request. App writes Register.ini, opens mainForm, reaches private controls
 * by reflection and pumps the message loop on the test thread until a run has ended. Data builds
 * encrypted segments, videos and playlists. A test creates a server and an App, parses before
 * downloading, and disposes both, which removes the ini and the save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

// 窗口和 Widget 是全局的, 测试一个接一个地跑
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace M3U8.Tests
{
    /// <summary>
    /// 测试用的 HTTP 服务, 在 127.0.0.1 上提供播放列表、密钥和片段
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Files are keyed by request path without the leading slash, for example "v/p0.ts".
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        /// <summary>收到的请求: "方法 路径 User-Agent Referer"</summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>大于 0 时片段的每 1KB(包括第一块)之前停顿这么多毫秒</summary>
        public int ChunkDelay;
        public readonly string Root;

        public TestServer()
        {
            // Binding a TcpListener to port 0 makes the system pick a free port; the port is read,
            // the probe is stopped, and HttpListener reuses that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Add(string path, byte[] body) { lock (files) files[path] = body; }
        public void Add(string path, string text) { Add(path, Encoding.UTF8.GetBytes(text)); }
        public void Remove(string path) { lock (files) files.Remove(path); }

        /// <summary>放上 v/p0.ts, v/p1.ts ... 和列出它们的 v/index.m3u8, 返回列表地址</summary>
        public string Playlist(byte[][] segments)
        {
            var names = segments.Select((s, i) => "p" + i + ".ts").ToArray();
            Add("v/index.m3u8", Data.Playlist(names));
            for (int i = 0; i < segments.Length; i++) Add("v/" + names[i], segments[i]);
            return Root + "v/index.m3u8";
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, which ends this background
                // thread.
                try { context = listener.GetContext(); } catch { return; }
                // Each request runs on the thread pool, so a slow chunked reply does not hold up
                // the key or playlist requests that follow it.
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            // A missing header becomes an empty string in the concatenation, so requests without a
            // Referer end with a trailing space.
            lock (Requests) Requests.Add(context.Request.HttpMethod + " " + path + " " + context.Request.UserAgent + " " + context.Request.Headers["Referer"]);
            byte[] body;
            // The body is looked up under the lock, but written outside it, so that Add and Remove
            // from the test thread are never blocked by a slow reply.
            lock (files) files.TryGetValue(path, out body);
            try
            {
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    // ContentLength64 is set even for HEAD, so a client can learn a file's size
                    // without fetching the bytes.
                    context.Response.ContentLength64 = body.Length;
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        // Only .ts files are chunked when a delay is set. For example, a
                        // 40000-byte segment is sent in 40 writes of at most 1024 bytes, each
                        // preceded by a pause. Without a delay the whole body goes in one write
                        // after Sleep(0).
                        int step = (ChunkDelay > 0 && path.EndsWith(".ts")) ? 1024 : body.Length;
                        for (int i = 0; i < body.Length; i += step)
                        {
                            Thread.Sleep(ChunkDelay);
                            context.Response.OutputStream.Write(body, i, Math.Min(step, body.Length - i));
                        }
                    }
                }
                // A client that drops the connection, as a stopped download does, makes the writes
                // or Close throw; the empty catch ignores it.
                context.Response.Close();
            }
            catch { }
        }

        public void Dispose() { listener.Close(); }
    }

    /// <summary>
    /// 像 Program 那样打开主窗口, 设置放在程序旁的 Register.ini 里
    /// </summary>
    public sealed class App : IDisposable
    {
        /// <summary>
        /// The ini path follows the program's own startup folder, so only one App can exist at a
        /// time; this is why parallel tests are disabled.
        /// </summary>
        public static readonly string StartupDir = Sharing.StartupPath();
        public static readonly string Ini = StartupDir + "Register.ini";
        public static readonly string Ffmpeg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "commandLineExe", "ffmpeg.exe");
        public readonly string SaveDir;
        public readonly mainForm Main;
        public readonly Form1 Page;
        public readonly mergeForm Merge;

        /// <summary>程序弹出并被关掉的消息框的文本</summary>
        public readonly List<string> MessageBoxes = new List<string>();
        /// <summary>
        /// Records each message box already answered, so that a box still visible on a later tick
        /// is not clicked again.
        /// </summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };

        /// <summary>ini 为空时写入默认设置</summary>
        public App(bool isMy = false, string ffmpeg = null, string ini = null)
        {
            SaveDir = NewDir();
            // The ini is written before mainForm is created, so the pages see this save folder,
            // ffmpeg path and IsMy value when they load. Passing ini replaces the whole file.
            File.WriteAllText(Ini, ini ?? string.Format("[程序配置]\r\nffmpeg={0}\r\n保存目录={1}\r\nIsMy={2}\r\n", ffmpeg ?? Ffmpeg, SaveDir, isMy));
            // 消息框等人点击, 这里替人点确定
            closer.Tick += delegate
            {
                // ToList takes a snapshot, so OpenForms is not enumerated while boxes close.
                // answered.Add returns false for a box already seen, which filters it out.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && answered.Add(f)).ToList())
                {
                    MessageBoxes.Add(Field<string>(box, "msgbox_text"));
                    // The click is posted with BeginInvoke so that it runs after this Tick
                    // returns, inside the message box's own modal loop.
                    box.BeginInvoke((MethodInvoker)delegate { Field<Button[]>(box, "buttons")[0].PerformClick(); });
                }
            };
            closer.Start();
            Main = new mainForm();
            Main.Show();
            Page = Field<Form1>(Main, "form1");
            Merge = Field<mergeForm>(Main, "mergeForm1");
            // Pumping for 300 ms lets mainForm's Load and both pages' Load handlers run before a
            // test touches any control.
            Pump(300);
        }

        public void ShowMergePage()
        {
            Field<TabControl>(Main, "tabControl1").SelectedIndex = 1;
            Pump(200);
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "m3u8-test-" + Guid.NewGuid().ToString("N").Substring(0, 8)) + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Each base type is searched in turn, because GetField with NonPublic does not return
        /// private fields that a base class declares. Fields such as a dialog's inner form are
        /// found this way.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return (T)field.GetValue(owner);
            }
        }

        public T Get<T>(string name) { return Field<T>(Page, name); }
        public T GetMerge<T>(string name) { return Field<T>(Merge, name); }

        /// <summary>
        /// Items[1] is the stretching label next to the fixed status caption, which holds the
        /// current status text.
        /// </summary>
        public string Status { get { return Widget.Ssp.Items[1].Text; } }
        public string Tips { get { return Widget.TipsBox.Text; } }
        public ListView.ListViewItemCollection Rows { get { return Widget.List.Items; } }

        /// <summary>
        /// Tests run on the UI thread, so waiting must call DoEvents; otherwise timers, BeginInvoke
        /// calls and the program's own UI updates would never run.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>处理窗口消息直到条件成立, 超时则失败</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // The timeout message carries the current status text, so a hung run shows how far
                // it got.
                if (DateTime.Now > end) throw new TimeoutException("等待超时: " + Widget.Ssp.Items[1].Text);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>在地址栏填入地址并开始解析, 等到解析结束</summary>
        public void Parse(string url)
        {
            Get<TextBox>("textBox_M3U8Url").Text = url;
            Button start = Get<Button>("button_Analysis");
            start.PerformClick();
            Pump(200);
            // Parsing disables the start button, and its re-enabling marks the end of the parse.
            // The 200 ms pump first lets the click disable it.
            WaitFor(() => start.Enabled);
        }

        /// <summary>开始下载, 等到这一轮结束</summary>
        public void Download()
        {
            Button start = Get<Button>("button_Analysis");
            start.PerformClick();
            // The first wait proves the run really started; without it, a button that never got
            // disabled would pass the second wait at once.
            WaitFor(() => !start.Enabled, 10);
            WaitFor(() => start.Enabled);
            // 按钮恢复后还有状态文字和关机请求在后面
            Pump(300);
        }

        /// <summary>对话框打开后用定时器回答它: 文件对话框填入 path 后确定, 目录对话框直接确定</summary>
        public static void Answer(CommonDialog dialog, string path = null)
        {
            // The timer must be started before the menu click that opens the dialog. ShowDialog
            // then blocks the caller while its modal loop keeps this timer ticking.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form form = Field<Form>(dialog, "form");
                // The dialog's inner form is looked for on every tick until it exists and is
                // visible; the timer then stops, so the dialog is answered once.
                if (form == null || !form.Visible) return;
                timer.Stop();
                if (dialog is FileDialog)
                {
                    Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                    Field<Button>(dialog, "openSaveButton").PerformClick();
                }
                else
                {
                    Field<Button>(dialog, "okButton").PerformClick();
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            closer.Stop();
            Main.Close();
            Main.Dispose();
            // The pump lets the close messages run before the ini and the save folder are deleted.
            // The folder delete ignores errors from files that are still open.
            Pump(100);
            File.Delete(Ini);
            try { Directory.Delete(SaveDir, true); } catch { }
        }
    }

    /// <summary>
    /// 测试数据
    /// </summary>
    public static class Data
    {
        public const string Key = "0123456789abcdef";

        /// <summary>AES-128-CBC 加密, 密钥取文本的 UTF-8 字节, IV 是序列号的 128 位大端表示(HLS 没给 IV 时的规则)</summary>
        public static byte[] Encrypt(byte[] plain, string key, int sequence)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                // Twelve zero bytes followed by the sequence reversed from BitConverter's
                // little-endian order give a 16-byte big-endian IV. For sequence 9 this ends in 00
                // 00 00 09.
                aes.IV = new byte[12].Concat(BitConverter.GetBytes(sequence).Reverse()).ToArray();
                // With the default PKCS7 padding, a 3000-byte plain segment becomes 3008 bytes.
                return aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        /// <summary>不是视频的片段内容, ffmpeg 合并不了</summary>
        public static byte[] Plain(int n, int size = 3000)
        {
            var bytes = new byte[size];
            // Seeding Random with n makes the content repeatable, so a test can rebuild the
            // expected bytes of segment n later. The default 3000 bytes is not a multiple of 16.
            new Random(n).NextBytes(bytes);
            return bytes;
        }

        /// <summary>用 Debian 的 ffmpeg 生成 count 个一秒的 MPEG-TS 视频片段</summary>
        public static byte[][] Video(int count)
        {
            string dir = App.NewDir();
            // The lavfi test source is cut by the segment muxer into one-second files s0.ts, s1.ts
            // and so on, which are read back in order.
            var ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                string.Format("-loglevel error -f lavfi -i testsrc=duration={0}:size=64x48:rate=10 -c:v mpeg2video -f segment -segment_time 1 {1}s%d.ts", count, dir)) { UseShellExecute = false });
            ffmpeg.WaitForExit();
            var segments = Enumerable.Range(0, count).Select(i => File.ReadAllBytes(dir + "s" + i + ".ts")).ToArray();
            Directory.Delete(dir, true);
            return segments;
        }

        /// <summary>Debian 的 ffmpeg 用 concat 不重编码地合并这些片段</summary>
        public static byte[] Concat(byte[][] segments)
        {
            string dir = App.NewDir();
            for (int i = 0; i < segments.Length; i++) File.WriteAllBytes(dir + i + ".ts", segments[i]);
            File.WriteAllLines(dir + "list.txt", segments.Select((s, i) => "file '" + dir + i + ".ts'"));
            var ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                string.Format("-loglevel error -y -f concat -safe 0 -i {0}list.txt -c copy {0}out.ts", dir)) { UseShellExecute = false });
            ffmpeg.WaitForExit();
            byte[] joined = File.ReadAllBytes(dir + "out.ts");
            Directory.Delete(dir, true);
            return joined;
        }

        /// <summary>播放列表, 片段名相对于列表</summary>
        public static string Playlist(IEnumerable<string> segments, string keyLine = null)
        {
            var text = new StringBuilder("#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:10\n");
            // The key line, if any, comes before every segment, so it applies to all of them.
            // Without EXT-X-MEDIA-SEQUENCE, sequences count from 0.
            if (keyLine != null) text.Append(keyLine + "\n");
            foreach (string segment in segments) text.Append("#EXTINF:10.0,\n" + segment + "\n");
            return text.Append("#EXT-X-ENDLIST\n").ToString();
        }
    }
}
