/*
 * Drives the merge page of a running App through its controls and checks list order, output bytes,
 * status text and refusals. AddFiles writes files into SaveDir plus "src/" and adds them by
 * answering the open-file dialog. Select and ClickHeader act on the list. StartMerge fills in the
 * folder, name and mode, clicks start and waits for the worker thread to end. Each test builds its
 * own App in a using block and calls ShowMergePage before reading any merge control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace M3U8.Tests
{
    public class MergeTests
    {
        /// <summary>把文件写进一个新目录, 用“添加文件”加到合并页</summary>
        private static string AddFiles(App app, IDictionary<string, byte[]> files)
        {
            // Every call writes into the same src folder, and each test calls it only once.
            string dir = app.SaveDir + "src/";
            Directory.CreateDirectory(dir);
            foreach (var file in files) File.WriteAllBytes(dir + file.Key, file.Value);
            // All names go into one answer as a space-separated list of quoted full paths, so a
            // single click on button8 adds every file.
            App.Answer(app.GetMerge<OpenFileDialog>("openFileDialog1"), string.Join(" ", files.Keys.Select(name => "\"" + dir + name + "\"")));
            app.GetMerge<Button>("button8").PerformClick();
            // Adding counts as finished only when the list holds one row per file. The tests
            // expect the rows in the order the files are listed in the dictionary.
            App.WaitFor(() => app.GetMerge<DoubleBufferListView>("doubleBufferListView1").Items.Count == files.Count, 10);
            return dir;
        }

        private static string[] Names(App app)
        {
            // A row's text is the file name without its .ts extension, as the assertions show:
            // b.ts is listed as b.
            return app.GetMerge<DoubleBufferListView>("doubleBufferListView1").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private static void ClickHeader(App app, int column)
        {
            var list = app.GetMerge<DoubleBufferListView>("doubleBufferListView1");
            // OnColumnClick is protected on ListView, so it is called by reflection. This raises
            // the ColumnClick event just as a real click on that header would.
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new ColumnClickEventArgs(column) });
        }

        [Fact]
        public void HeaderClickSortsAscendingThenDescending()
        {
            using (var app = new App())
            {
                app.ShowMergePage();
                AddFiles(app, new Dictionary<string, byte[]> { { "b.ts", new byte[1] }, { "C.ts", new byte[1] }, { "a.ts", new byte[1] } });
                // Before any click, the rows keep the order in which they were added.
                Assert.Equal(new[] { "b", "C", "a" }, Names(app));

                // The first click sorts ascending and ignores case, giving a, b, C; an ordinal
                // comparison would put C first. A second click on the same column reverses this to
                // C, b, a.
                ClickHeader(app, 0);
                Assert.Equal(new[] { "a", "b", "C" }, Names(app));
                ClickHeader(app, 0);
                Assert.Equal(new[] { "C", "b", "a" }, Names(app));
            }
        }
        private static void Select(App app, int row)
        {
            // The buttons act on the selected row, so each test selects a row just before
            // clicking.
            app.GetMerge<DoubleBufferListView>("doubleBufferListView1").Items[row].Selected = true;
        }

        /// <summary>填好保存目录和文件名, 开始合并并等它结束</summary>
        private static string StartMerge(App app, int mode, Action whileRunning = null, string name = "out.ts", string folder = null)
        {
            // A null folder means SaveDir. The returned path is always SaveDir plus name, so a
            // caller passing a folder must still point at SaveDir; the second merge in the
            // direct-write test does this with the separator trimmed.
            app.GetMerge<TextBox>("textBox1").Text = folder ?? app.SaveDir;
            app.GetMerge<TextBox>("textBox2").Text = name;
            // The mode index goes straight into comboBox2. The merging tests use 1, the
            // direct-write mode their names describe.
            app.GetMerge<ComboBox>("comboBox2").SelectedIndex = mode;
            app.GetMerge<Button>("button9").PerformClick();
            if (whileRunning != null)
            {
                // The start button is disabled while merging. whileRunning runs only after that
                // has been seen, so a stop click lands on a merge that is running.
                App.WaitFor(() => !app.GetMerge<Button>("button9").Enabled, 10);
                whileRunning();
            }
            // 合并线程结束前已把按钮恢复, 短的合并可能在两次查看之间就做完了
            Thread worker = app.GetMerge<Thread>("threadTarget");
            App.WaitFor(() => !worker.IsAlive);
            return app.SaveDir + name;
        }

        [Fact]
        public void UpDownAndDeleteChangeTheList()
        {
            using (var app = new App())
            {
                app.ShowMergePage();
                AddFiles(app, new Dictionary<string, byte[]> { { "a.ts", new byte[1] }, { "b.ts", new byte[1] }, { "c.ts", new byte[1] }, { "d.ts", new byte[1] } });

                // Row 2 (c) moves up with button5, giving a, c, b, d. Then row 0 (c) moves down
                // with button6, giving c, a, b, d.
                Select(app, 2);
                app.GetMerge<Button>("button5").PerformClick();
                Assert.Equal(new[] { "a", "c", "b", "d" }, Names(app));
                Select(app, 0);
                app.GetMerge<Button>("button6").PerformClick();
                Assert.Equal(new[] { "c", "a", "b", "d" }, Names(app));
                // 第一行不能再上移, 最后一行不能再下移
                Select(app, 0);
                app.GetMerge<Button>("button5").PerformClick();
                Select(app, 3);
                app.GetMerge<Button>("button6").PerformClick();
                Assert.Equal(new[] { "c", "a", "b", "d" }, Names(app));
                Select(app, 1);
                // button3 removes only the selected row 1 (a). button4 then empties the list with
                // no selection needed.
                app.GetMerge<Button>("button3").PerformClick();
                Assert.Equal(new[] { "c", "b", "d" }, Names(app));
                app.GetMerge<Button>("button4").PerformClick();
                Assert.Empty(Names(app));
            }
        }

        [Fact]
        public void DirectWriteJoinsFilesInListOrderTwiceInOneWindow()
        {
            using (var app = new App())
            {
                app.ShowMergePage();
                AddFiles(app, new Dictionary<string, byte[]> { { "a.ts", Data.Plain(1) }, { "b.ts", Data.Plain(2) }, { "c.ts", Data.Plain(3) } });
                // Moving c above b makes the expected output follow list order 1, 3, 2 rather than
                // the order in which the files were added.
                Select(app, 2);
                app.GetMerge<Button>("button5").PerformClick();

                // joined is a lazy sequence; each Assert.Equal enumerates it again and compares it
                // element by element with the file bytes.
                var joined = new[] { Data.Plain(1), Data.Plain(3), Data.Plain(2) }.SelectMany(b => b);
                string output = StartMerge(app, 1);

                Assert.Equal("合并成功!", app.Status);
                Assert.Equal(joined, File.ReadAllBytes(output));

                // 同一窗口里再合并到同名文件, 保存目录手输时不带结尾的分隔符: 旧文件被替换
                output = StartMerge(app, 1, folder: app.SaveDir.TrimEnd('/'));
                Assert.Equal("合并成功!", app.Status);
                Assert.Equal(joined, File.ReadAllBytes(output));
                // This path is the folder name joined straight to out.ts. It must not exist, which
                // shows that a separator is added between a typed folder and the file name.
                Assert.False(File.Exists(app.SaveDir.TrimEnd('/') + "out.ts"));
            }
        }

        [Fact]
        public void DecryptBeforeMergeUsesSerialNumberIvsAndRemovesDecryptedCopies()
        {
            using (var app = new App())
            {
                var plain = Data.Video(2);
                app.ShowMergePage();
                // Each segment is encrypted with the same key but with its own index, 0 or 1. The
                // output matches plain only if each file is decrypted using its position.
                string dir = AddFiles(app, new Dictionary<string, byte[]> {
                    { "a.ts", Data.Encrypt(plain[0], Data.Key, 0) },
                    { "b.ts", Data.Encrypt(plain[1], Data.Key, 1) } });
                app.GetMerge<CheckBox>("checkBox2").Checked = true;
                app.GetMerge<TextBox>("textBox_key").Text = Data.Key;

                string output = StartMerge(app, 1);

                Assert.Equal("合并成功!", app.Status);
                Assert.Equal(Data.Concat(plain), File.ReadAllBytes(output));
                // The sibling folder named with the [解密] prefix before src must be gone after a
                // successful merge.
                Assert.False(Directory.Exists(Path.GetDirectoryName(dir.TrimEnd('/')) + "/[解密]src"));
            }
        }
        [Fact]
        public void MergeRefusesMissingFolderAndShortKey()
        {
            using (var app = new App())
            {
                app.ShowMergePage();
                AddFiles(app, new Dictionary<string, byte[]> { { "a.ts", Data.Plain(1) }, { "b.ts", Data.Plain(2) } });
                // The folder does not exist, so the start button must refuse with a message box.
                app.GetMerge<TextBox>("textBox1").Text = app.SaveDir + "missing/";
                app.GetMerge<Button>("button9").PerformClick();
                App.WaitFor(() => app.MessageBoxes.Contains("保存目录不存在!"));

                app.GetMerge<CheckBox>("checkBox2").Checked = true;
                // With decryption on, a ten-character key is refused with its own message box.
                app.GetMerge<TextBox>("textBox_key").Text = "0123456789";
                app.GetMerge<TextBox>("textBox1").Text = app.SaveDir;
                app.GetMerge<Button>("button9").PerformClick();
                App.WaitFor(() => app.MessageBoxes.Contains("密钥不能为空!"));
                // Neither refusal may leave anything behind: SaveDir holds only the src folder and
                // no output file.
                Assert.Equal(new[] { "src" }, Directory.GetDirectories(app.SaveDir).Select(Path.GetFileName));
                Assert.Empty(Directory.GetFiles(app.SaveDir));
            }
        }
        [Fact]
        public void StopMergeEndsDirectWriteAfterTheCurrentFile()
        {
            using (var app = new App())
            {
                app.ShowMergePage();
                string dir = AddFiles(app, Enumerable.Range(1, 5).ToDictionary(i => i + ".ts", i => Data.Plain(i)));
                // 第一个文件换成命名管道, 测试打开它之前合并停在这里
                File.Delete(dir + "1.ts");
                // mkfifo needs a Unix-like host. Opening a pipe for reading blocks until a writer
                // opens it, so the merge waits on file 1 while stop is clicked.
                System.Diagnostics.Process.Start("mkfifo", dir + "1.ts").WaitForExit();
                Button stop = app.GetMerge<Button>("button1");

                string output = StartMerge(app, 1, () =>
                {
                    stop.PerformClick();
                    // The writer opens and closes at once, so the reader sees end of file and file
                    // 1 adds no bytes. It runs on its own thread because opening for write also
                    // blocks until the merge side opens the pipe.
                    new Thread(() => File.OpenWrite(dir + "1.ts").Close()).Start();
                });

                // 停在第一个文件之后, 其余文件都没有写入
                Assert.Equal("合并已停止.", app.Status);
                // Empty output shows that none of files 2 to 5 were written after the stop.
                Assert.Empty(File.ReadAllBytes(output));
                Assert.False(stop.Enabled);
            }
        }
    }
}
