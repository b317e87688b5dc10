/*
 * End-to-end download tests. Each test fills a TestServer with playlists, keys and segments, then
 * drives the real main window through App.Parse and App.Download. It then checks the status text,
 * the row states, the requests the server recorded and the files left in the save folder. Together
 * they cover per-segment AES decryption, failure and retry, request headers, the three merge
 * modes, shutdown and stop/clear.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Xunit;

namespace M3U8.Tests
{
    public class DownloadTests
    {
        [Fact]
        public void EachSegmentIsDecryptedWithItsMediaSequenceIvAndItsRelativeRotatingKey()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // Segments 0 and 1 are encrypted with k1 and segment 2 with k2, using sequences 9,
                // 10 and 11. These match the IVs a player derives from MEDIA-SEQUENCE 9 plus each
                // segment's position, so any off-by-one or a key that is not switched shows up as
                // different bytes.
                var plain = new[] { Data.Plain(1), Data.Plain(2), Data.Plain(3) };
                const string key2 = "fedcba9876543210";
                server.Add("v/k1.key", Data.Key);
                server.Add("v/k2.key", key2);
                // 列表没给 IV, 片段的序列号从 9 起; 第三片换成相对地址的第二个密钥
                server.Add("v/index.m3u8", "#EXTM3U\n#EXT-X-TARGETDURATION:10\n#EXT-X-MEDIA-SEQUENCE:9\n#EXT-X-KEY:METHOD=AES-128,URI=\"k1.key\"\n"
                    + "#EXTINF:10.0,\ns1.ts\n#EXTINF:10.0,\ns2.ts\n#EXT-X-KEY:METHOD=AES-128,URI=\"k2.key\"\n#EXTINF:10.0,\ns3.ts\n#EXT-X-ENDLIST\n");
                for (int i = 0; i < 3; i++) server.Add("v/s" + (i + 1) + ".ts", Data.Encrypt(plain[i], i < 2 ? Data.Key : key2, 9 + i));

                app.Parse(server.Root + "v/index.m3u8");
                app.Download();

                // The joined file sits directly in the save folder under the name the parse step
                // put in textBox_FileName, and must equal the three plain segments laid end to
                // end.
                string joined = app.SaveDir + app.Get<TextBox>("textBox_FileName").Text + ".ts";
                Assert.Equal("下载完成!", app.Status);
                Assert.Equal(plain.SelectMany(p => p), File.ReadAllBytes(joined));
            }
        }

        [Fact]
        public void SegmentThatFailsToDecryptCountsAsFailed()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                server.Add("v/key.key", Data.Key);
                server.Add("v/index.m3u8", Data.Playlist(new[] { "s0.ts", "s1.ts" }, "#EXT-X-KEY:METHOD=AES-128,URI=\"key.key\""));
                // Only the first segment is really encrypted; it is given sequence 0 because this
                // playlist has no MEDIA-SEQUENCE.
                server.Add("v/s0.ts", Data.Encrypt(Data.Plain(1), Data.Key, 0));
                // 3000 字节不是 AES 块长的整数倍, 解不开
                server.Add("v/s1.ts", Data.Plain(2));
                app.Parse(server.Root + "v/index.m3u8");
                string name = app.Get<TextBox>("textBox_FileName").Text;
                app.Download();

                // The message box text is captured by App's closer timer, which also dismisses the
                // box so the run can end.
                App.WaitFor(() => app.MessageBoxes.Contains("合并视频无法进行!原因:1个片段下载失败."));
                Assert.Equal("完成", app.Rows[0].SubItems[4].Text);
                Assert.Equal("下载失败", app.Rows[1].SubItems[4].Text);
                // A run with a failed segment must not leave a joined file behind.
                Assert.False(File.Exists(app.SaveDir + name + ".ts"));
            }
        }
        [Fact]
        public void CustomUserAgentAndDefaultRefererAreSentWithSegmentRequests()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // The Referer box is left empty so that the page's default Referer is used; only
                // the User-Agent is set here.
                app.Get<TextBox>("textBox_UserAgent").Text = "TestAgent/1.0";
                app.Parse(server.Playlist(new[] { Data.Plain(1), Data.Plain(2) }));
                app.Download();

                Assert.Equal("下载完成!", app.Status);
                // Referer 栏为空时默认用片段所在目录
                Assert.Contains("GET v/p0.ts TestAgent/1.0 " + server.Root + "v/", server.Requests);
                Assert.Contains("GET v/p1.ts TestAgent/1.0 " + server.Root + "v/", server.Requests);
            }
        }

        [Fact]
        public void MergeModeZeroJoinsWithFfmpegAndRemovesSegments()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // Real MPEG-TS pieces are needed here, because the default merge mode hands the
                // segments to ffmpeg and random bytes would not join.
                app.Parse(server.Playlist(Data.Video(2)));
                string name = app.Get<TextBox>("textBox_FileName").Text;
                app.Download();

                Assert.Equal("下载完成!", app.Status);
                Assert.Contains("合并文件成功", app.Tips);
                Assert.DoesNotContain("ffmpeg合并文件失败", app.Tips);
                Assert.True(new FileInfo(app.SaveDir + name + ".ts").Length > 0);
                // After a successful ffmpeg merge, the per-run segment folder named after the file
                // must be gone.
                Assert.False(Directory.Exists(app.SaveDir + name));
            }
        }

        [Fact]
        public void ShutdownAfterRunStillEndsTheRun()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // checkBox1 turns on shutdown after the run; the test only checks that the run
                // still reports completion.
                app.Get<CheckBox>("checkBox1").Checked = true;
                app.Parse(server.Playlist(new[] { Data.Plain(1), Data.Plain(2) }));
                app.Download();

                Assert.Equal("下载完成!", app.Status);
                // 关机请求发出后由 timer1 重复
                App.WaitFor(() => app.Get<Timer>("timer1").Enabled, 10);
                // Disabling timer1 stops the repeated shutdown requests before Dispose closes the
                // window.
                app.Get<Timer>("timer1").Enabled = false;
            }
        }

        [Fact]
        public void MergeModeOneKeepsSegmentsAndWritesXmlIndex()
        {
            // The App is created with IsMy set to true in the ini, which this test needs before it
            // switches the merge mode.
            using (var server = new TestServer())
            using (var app = new App(isMy: true))
            {
                string url = server.Playlist(new[] { Data.Plain(1), Data.Plain(2), Data.Plain(3) });
                app.Parse(url);
                // Merge mode 1 keeps the segments in a folder and writes an XML index there
                // instead of joining them.
                app.Get<ComboBox>("comboBox_mergeWay").SelectedIndex = 1;
                string name = app.Get<TextBox>("textBox_FileName").Text;
                app.Download();

                var xml = new System.Xml.XmlDocument();
                // The index is stored as name/name.xml; its root element carries the playlist URL
                // and one Ts element per kept segment, in playlist order.
                xml.Load(app.SaveDir + name + "/" + name + ".xml");
                Assert.Equal(url, xml.DocumentElement.GetAttribute("URL"));
                var files = xml.DocumentElement.SelectNodes("Ts").Cast<System.Xml.XmlNode>().Select(n => n.InnerText).ToArray();
                Assert.Equal(new[] { "第0片段.ts", "第1片段.ts", "第2片段.ts" }, files);
                Assert.All(files, f => Assert.True(File.Exists(app.SaveDir + name + "/" + f)));
                Assert.False(File.Exists(app.SaveDir + name + ".ts"));
            }
        }
        [Fact]
        public void MergeModeTwoJoinsBytesWhenFfmpegFailsAndKeepsSegments()
        {
            using (var server = new TestServer())
            using (var app = new App(isMy: true))
            {
                var plain = new[] { Data.Plain(1), Data.Plain(2) };
                // Random bytes make ffmpeg fail, so this test reaches the fallback path that
                // concatenates the bytes directly.
                app.Parse(server.Playlist(plain));
                app.Get<ComboBox>("comboBox_mergeWay").SelectedIndex = 2;
                string name = app.Get<TextBox>("textBox_FileName").Text;
                app.Download();

                Assert.Contains("ffmpeg合并文件失败", app.Tips);
                Assert.Equal(plain.SelectMany(p => p), File.ReadAllBytes(app.SaveDir + name + ".ts"));
                // Mode 2 keeps each segment file next to the joined result, for example 第1片段.ts
                // for row 1.
                Assert.Equal(plain[1], File.ReadAllBytes(app.SaveDir + name + "/第1片段.ts"));
            }
        }

        [Fact]
        public void MissingSegmentIsRetriedReportedAndFinishedByRepairDownload()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                var plain = new[] { Data.Plain(1), Data.Plain(2), Data.Plain(3) };
                app.Parse(server.Playlist(plain));
                // The playlist is parsed first and p1.ts is removed afterwards, so parsing
                // succeeds and only the download gets a 404.
                server.Remove("v/p1.ts");
                string name = app.Get<TextBox>("textBox_FileName").Text;
                app.Download();

                // 自动重试一遍后仍失败
                Assert.Equal(2, server.Requests.Count(r => r.StartsWith("GET v/p1.ts")));
                App.WaitFor(() => app.MessageBoxes.Contains("合并视频无法进行!原因:1个片段下载失败."));
                Assert.Equal("下载失败", app.Rows[1].SubItems[4].Text);
                // After a failed segment the start button offers a repair download that fetches
                // only what is missing.
                Assert.Equal("补刀下载", app.Get<Button>("button_Analysis").Text);
                Assert.False(File.Exists(app.SaveDir + name + ".ts"));

                server.Add("v/p1.ts", plain[1]);
                // The same button now fetches only what is missing, and on success it returns to
                // its normal start label.
                app.Download();

                Assert.Equal("下载完成!", app.Status);
                Assert.Equal("开始下载", app.Get<Button>("button_Analysis").Text);
                Assert.Equal(plain.SelectMany(p => p), File.ReadAllBytes(app.SaveDir + name + ".ts"));
            }
        }

        [Fact]
        public void StopEndsRunningDownloadAndClearResetsThePage()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // Six segments of 40000 bytes, with a 1-second pause before every 1 KB chunk, take
                // about 40 seconds each. Because even the first chunk waits a second, the stop
                // click always lands before any segment completes.
                app.Parse(server.Playlist(Enumerable.Range(1, 6).Select(i => Data.Plain(i, 40000)).ToArray()));
                server.ChunkDelay = 1000;
                Button start = app.Get<Button>("button_Analysis"), stop = app.Get<Button>("button_Stop");
                start.PerformClick();
                // 片段的第一块要等一秒, 停止时还没有收到字节
                App.WaitFor(() => server.Requests.Any(r => r.StartsWith("GET v/p")), 10);
                Assert.True(Widget.totalProgressBar.Visible);
                Assert.Equal("停止", stop.Text);

                stop.PerformClick();
                App.WaitFor(() => app.Status == "已停止");
                Assert.True(start.Enabled);
                // Stopped rows must be marked as ended and never as failed, because a stop is not
                // a download failure.
                Assert.Contains(app.Rows.Cast<ListViewItem>(), r => r.SubItems[4].Text == "终止");
                Assert.DoesNotContain(app.Rows.Cast<ListViewItem>(), r => r.SubItems[4].Text == "下载失败");
                Assert.False(Widget.totalProgressBar.Visible);

                // After a stop, the stop button becomes a clear button; clicking it empties the
                // list and resets the start button and the status text.
                Assert.Equal("清空", stop.Text);
                stop.PerformClick();
                Assert.Empty(app.Rows);
                Assert.Equal("开始解析", start.Text);
                Assert.Equal("准备就绪", app.Status);
            }
        }
    }
}
