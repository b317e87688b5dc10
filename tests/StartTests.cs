/*
 * Checks what the window shows right after start, and how a missing ffmpeg, ini text and the isMy
 * flag change it. Each test builds an App with optional arguments and disposes it before the next
 * one. The browse test passes the ini text saved by one App to a second App to check that it is
 * read back.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace M3U8.Tests
{
    public class StartTests
    {
        [Fact]
        public void WindowOpensWithBothPagesAndReadyStatus()
        {
            using (var app = new App())
            {
                // Widget's static fields must refer to this App's form and download list.
                Assert.Same(app.Main, Widget.FormMain);
                Assert.Equal("准备就绪", app.Status);
                // 下载页已载入, 合并页在第一次打开时载入
                Assert.Same(app.Get<DoubleBufferListView>("doubleBufferListView1"), Widget.List);
                Assert.Equal(app.SaveDir, app.Get<TextBox>("textBox_saveFile").Text);
                app.ShowMergePage();
                // The merge page folder defaults to StartupDir, not to the download SaveDir.
                Assert.Equal(App.StartupDir, app.GetMerge<TextBox>("textBox1").Text);
                Assert.Equal("ffmpeg", app.GetMerge<ComboBox>("comboBox2").Text);
                Assert.False(Widget.totalProgressBar.Visible);
                // Available reflects the item's own setting while its menu is closed, where
                // Visible would read false.
                Assert.False(app.Get<ToolStripMenuItem>("下载选中项ToolStripMenuItem").Available);
            }
        }

        [Fact]
        public void WithoutFfmpegThePageSaysSoAndCloses()
        {
            using (var app = new App(ffmpeg: "/nonexistent/ffmpeg.exe"))
            {
                // With ffmpeg missing, the page shows this message box and disposes itself.
                Assert.Contains("未能找到ffmpeg.exe,请把ffmpeg.exe程序放在commandLineExe目录下.", app.MessageBoxes);
                Assert.True(app.Page.IsDisposed);
            }
        }

        [Fact]
        public void BrowsedFolderIsStoredAndReadBackAtNextStart()
        {
            string folder = App.NewDir().TrimEnd('/');
            string ini;
            using (var app = new App())
            {
                // The folder is typed without a separator. After the dialog is answered and
                // button1 clicked, it reads back with a trailing backslash.
                app.Get<TextBox>("textBox_saveFile").Text = folder;
                App.Answer(app.Get<FolderBrowserDialog>("folderBrowserDialog1"));
                app.Get<Button>("button1").PerformClick();
                Assert.Equal(folder + "\\", app.Get<TextBox>("textBox_saveFile").Text);
                // The ini text is captured before dispose and handed to the next App.
                ini = File.ReadAllText(App.Ini);
            }
            using (var app = new App(ini: ini))
            {
                Assert.Equal(folder + "\\", app.Get<TextBox>("textBox_saveFile").Text);
            }
            // The folder is removed only after both Apps are disposed.
            Directory.Delete(folder);
        }

        [Fact]
        public void IsMyShowsItsMenuItemsAndMergeMode()
        {
            using (var app = new App(isMy: true))
            {
                Assert.True(app.Get<ToolStripMenuItem>("下载选中项ToolStripMenuItem").Available);
                Assert.True(app.Get<ToolStripMenuItem>("删除选中项ToolStripMenuItem").Available);
                // isMy also shows the merge-way combo box.
                Assert.True(app.Get<ComboBox>("comboBox_mergeWay").Visible);
            }
        }
    }
}
