/*
 * Tests for the download page's menu actions. They cover copying a row's address, a manual merge
 * from the XML index, removing rows served from a second host, downloading and deleting a single
 * row, and loading a local playlist through the parse button's right-click menu. Menu items are
 * found by field name and clicked, and any file dialog is answered with App.Answer before the
 * click that opens it.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace M3U8.Tests
{
    public class MenuTests
    {
        private static void Click(App app, string item)
        {
            app.Get<ToolStripMenuItem>(item).PerformClick();
        }

        [Fact]
        public void CopyAddressPutsFullAddressOnClipboard()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                app.Parse(server.Playlist(new[] { Data.Plain(1), Data.Plain(2) }));
                app.Rows[1].Selected = true;
                Click(app, "toolStripMenuItem2");
                App.Pump(200);
                // The relative name p1.ts in the playlist must be copied as the full address,
                // resolved against the playlist's folder.
                Assert.Equal(server.Root + "v/p1.ts", Clipboard.GetText());
            }
        }

        [Fact]
        public void ManualMergeJoinsSegmentsNamedInXmlIntoChosenFile()
        {
            using (var server = new TestServer())
            using (var app = new App(isMy: true))
            {
                var plain = new[] { Data.Plain(1), Data.Plain(2), Data.Plain(3) };
                app.Parse(server.Playlist(plain));
                app.Get<ComboBox>("comboBox_mergeWay").SelectedIndex = 1;
                // Mode 1 leaves the segments and their XML index in place, which the manual merge
                // then reads.
                app.Download();

                string output = app.SaveDir + "manual.ts";
                // The dialog answer is set up before the click because the menu action opens the
                // dialog modally.
                App.Answer(app.Get<SaveFileDialog>("saveFileDialog1"), output);
                Click(app, "手动合并ToolStripMenuItem");
                App.WaitFor(() => app.Status == "合并文件成功" || app.Status == "合并文件失败!");

                Assert.Equal("合并文件成功", app.Status);
                // The manual merge must equal the plain segments joined byte for byte, in index
                // order.
                Assert.Equal(plain.SelectMany(p => p), File.ReadAllBytes(output));
            }
        }

        [Fact]
        public void DeleteAdvertisementRemovesRowsOfTheRarerHostWithTheirKeyData()
        {
            using (var server = new TestServer())
            using (var app = new App(isMy: true))
            {
                // The same server under the name localhost counts as a second host, which the ad
                // removal must detect.
                string ad = server.Root.Replace("127.0.0.1", "localhost");
                var rows = Enumerable.Range(0, 8).Select(i => server.Root + "v/p" + i + ".ts").ToList();
                // Three ad rows go in at index 4, giving 11 rows: 0–3 and 7–10 are main rows, 4–6
                // are ads.
                rows.InsertRange(4, Enumerable.Range(0, 3).Select(i => ad + "ad/" + i + ".ts"));
                server.Add("v/key.key", Data.Key);
                server.Add("v/index.m3u8", Data.Playlist(rows, "#EXT-X-KEY:METHOD=AES-128,URI=\"key.key\""));
                // 列表没给 IV 时用片段的媒体序列号, 没有 EXT-X-MEDIA-SEQUENCE 时从 0 数起
                for (int i = 0; i < rows.Count; i++)
                    server.Add(rows[i].Replace(server.Root, ""), Data.Encrypt(Data.Plain(i), Data.Key, i));
                app.Parse(server.Root + "v/index.m3u8");
                Assert.Equal(11, app.Rows.Count);

                Click(app, "删除硬性广告ToolStripMenuItem");

                Assert.Equal("共删除:3个片段", app.Status);
                // Column 5 holds each row's full address; after removal it must list exactly the
                // eight main-host addresses, in order.
                Assert.Equal(rows.Where(r => !r.StartsWith(ad)), app.Rows.Cast<ListViewItem>().Select(r => r.SubItems[5].Text));

                // 留下的行用各自的密钥数据下载, XML 索引只列出它们
                app.Get<ComboBox>("comboBox_mergeWay").SelectedIndex = 1;
                string dir = app.SaveDir + app.Get<TextBox>("textBox_FileName").Text + "/";
                app.Download();
                Assert.Equal("下载完成!", app.Status);
                // The kept rows keep their original indices, and each must still decrypt with its
                // own sequence. With 11 rows, the test expects two-digit names such as 第07片段.ts.
                var kept = new[] { 0, 1, 2, 3, 7, 8, 9, 10 };
                var xml = new System.Xml.XmlDocument();
                // The index file is named after the folder, which is the file name from
                // textBox_FileName.
                xml.Load(dir + Path.GetFileName(dir.TrimEnd('/')) + ".xml");
                Assert.Equal(kept.Select(i => "第" + i.ToString("00") + "片段.ts"), xml.DocumentElement.SelectNodes("Ts").Cast<System.Xml.XmlNode>().Select(n => n.InnerText));
                Assert.All(kept, i => Assert.Equal(Data.Plain(i), File.ReadAllBytes(dir + "第" + i.ToString("00") + "片段.ts")));
            }
        }

        [Fact]
        public void SingleDownloadFetchesOneRowIntoSaveFolderAndDeleteRemovesRow()
        {
            using (var server = new TestServer())
            using (var app = new App(isMy: true))
            {
                var plain = new[] { Data.Plain(1), Data.Plain(2), Data.Plain(3) };
                app.Parse(server.Playlist(plain));
                app.Rows[1].Selected = true;
                Click(app, "下载选中项ToolStripMenuItem");
                App.WaitFor(() => app.Status == "下载完成!");

                // A single-row download goes straight into the save folder, not into a per-run
                // folder, and must be the only file there.
                Assert.Equal(plain[1], File.ReadAllBytes(app.SaveDir + "第1片段.ts"));
                Assert.Equal(new[] { "第1片段.ts" }, Directory.GetFiles(app.SaveDir).Select(Path.GetFileName));

                Click(app, "删除选中项ToolStripMenuItem");
                // Deleting a row does not renumber the remaining ones: rows 0 and 2 keep their
                // names.
                Assert.Equal(new[] { "第0片段", "第2片段" }, app.Rows.Cast<ListViewItem>().Select(r => r.SubItems[1].Text));

                // 之后的整体下载放进以文件名命名的目录, 即使这个目录早已存在
                string dir = app.SaveDir + app.Get<TextBox>("textBox_FileName").Text + "/";
                // The folder is created in advance so that the run is checked to write into an
                // existing folder.
                Directory.CreateDirectory(dir);
                app.Get<ComboBox>("comboBox_mergeWay").SelectedIndex = 1;
                app.Download();
                Assert.Equal(new[] { "第0片段.ts", "第2片段.ts" }, Directory.GetFiles(dir, "*.ts").Select(Path.GetFileName).OrderBy(f => f));
            }
        }

        [Fact]
        public void RightClickOnParseLoadsLocalPlaylistFile()
        {
            using (var server = new TestServer())
            using (var app = new App(isMy: true))
            {
                app.Parse(server.Playlist(new[] { Data.Plain(1) }));
                string file = app.SaveDir + "local.m3u8";
                File.WriteAllText(file, Data.Playlist(new[] { server.Root + "v/a.ts", server.Root + "v/b.ts" }));
                Button start = app.Get<Button>("button_Analysis");
                // PerformClick only simulates a left click, so the protected OnMouseUp is invoked
                // by reflection to deliver a right button release.
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(start, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
                Assert.True(app.Get<ContextMenuStrip>("contextMenuStrip2").Visible);

                App.Answer(app.Get<OpenFileDialog>("openFileDialog1"), file);
                Click(app, "载入本地M3u8文件ToolStripMenuItem");

                // The local file lists absolute addresses, so the rows must show them unchanged.
                Assert.Equal(new[] { server.Root + "v/a.ts", server.Root + "v/b.ts" }, app.Rows.Cast<ListViewItem>().Select(r => r.SubItems[5].Text));
                Assert.Equal("开始下载", start.Text);
                // A playlist loaded from a file is given a generated name matching TS_ followed by
                // digits.
                Assert.Matches("^TS_[0-9]+$", app.Get<TextBox>("textBox_FileName").Text);
            }
        }
    }
}
