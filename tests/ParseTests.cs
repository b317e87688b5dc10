/*
 * Serves playlists, keys and segments from a TestServer, parses an address through the App, and
 * checks the segment rows, the information labels, the caption of button_Analysis and the status.
 * Each test owns one server and one App in using blocks. Later Parse calls within a test reuse the
 * same page, so the results of an earlier parse must be cleared or replaced.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace M3U8.Tests
{
    public class ParseTests
    {
        [Fact]
        public void RelativeSegmentsAndKeyFillListAndInformation()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // The key URI is relative, so it resolves against the playlist's folder v/. label9
                // shows the key in upper case.
                server.Add("v/key.key", Data.Key);
                server.Add("v/index.m3u8", Data.Playlist(new[] { "a.ts", "b.ts", "c.ts" }, "#EXT-X-KEY:METHOD=AES-128,URI=\"key.key\""));
                foreach (string name in new[] { "a.ts", "b.ts", "c.ts" }) server.Add("v/" + name, Data.Plain(1));

                app.Parse(server.Root + "v/index.m3u8");

                // Column 1 numbers segments from 0. Column 5 holds the full address, with relative
                // b.ts resolved to Root plus v/b.ts.
                Assert.Equal(new[] { "第0片段", "第1片段", "第2片段" }, app.Rows.Cast<ListViewItem>().Select(r => r.SubItems[1].Text));
                Assert.Equal(server.Root + "v/b.ts", app.Rows[1].SubItems[5].Text);
                Assert.Equal("片段总数:3", app.Get<Label>("label8").Text);
                Assert.Equal("解密密钥:" + Data.Key.ToUpper(), app.Get<Label>("label9").Text);
                Assert.Equal("加密类型:AES-128", app.Get<Label>("label10").Text);
                Assert.Equal("预估时长:0.5分钟", app.Get<Label>("label7").Text);
                // After a successful parse, the button caption changes from 开始解析 to 开始下载.
                Assert.Equal("开始下载", app.Get<Button>("button_Analysis").Text);
            }
        }
        [Fact]
        public void PlaylistAtAddressWithoutPathIsRead()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // The playlist is served at the root under an empty path, and the address is given
                // with no trailing slash. The segment addresses are absolute. Only a.ts is served,
                // yet both rows are listed.
                server.Add("", Data.Playlist(new[] { server.Root + "v/a.ts", server.Root + "v/b.ts" }));
                server.Add("v/a.ts", Data.Plain(1));

                app.Parse(server.Root.TrimEnd('/'));

                Assert.Equal(2, app.Rows.Count);
                Assert.Equal("开始下载", app.Get<Button>("button_Analysis").Text);
            }
        }
        [Fact]
        public void NestedPlaylistIsFollowed()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // The master lists one variant by a relative path. Its rows point into v/low/, the
                // variant's folder, not the master's.
                server.Add("v/master.m3u8", "#EXTM3U\n#EXT-X-STREAM-INF:BANDWIDTH=1280000\nlow/index.m3u8\n");
                server.Add("v/low/index.m3u8", Data.Playlist(new[] { "a.ts", "b.ts" }));
                server.Add("v/low/a.ts", Data.Plain(1));
                server.Add("v/low/b.ts", Data.Plain(2));

                app.Parse(server.Root + "v/master.m3u8");

                Assert.Equal(2, app.Rows.Count);
                Assert.Equal(server.Root + "v/low/a.ts", app.Rows[0].SubItems[5].Text);
                // The variant has no key line, which gives the no-encryption text.
                Assert.Equal("加密类型:无加密", app.Get<Label>("label10").Text);
            }
        }

        [Fact]
        public void AddressUnderThreeCharactersDoesNothing()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // The address is five characters with its spaces but only two letters. It must
                // start no parse: no rows, unchanged caption and status, and no start tip.
                app.Parse(" a b ");

                Assert.Empty(app.Rows);
                Assert.Equal("开始解析", app.Get<Button>("button_Analysis").Text);
                Assert.Equal("准备就绪", app.Status);
                Assert.DoesNotContain("开始解析M3U8", app.Tips);
            }
        }
        [Fact]
        public void BadPlaylistOrKeyLeavesListEmpty()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                // An HTML body is not a playlist, so the status reports failure and no rows
                // appear.
                server.Add("v/page.m3u8", "<html></html>");
                app.Parse(server.Root + "v/page.m3u8");
                Assert.Equal("解析失败!", app.Status);
                Assert.Empty(app.Rows);

                // 密钥不是 16 个字符时弹窗报错
                server.Add("v/key.key", "short");
                server.Add("v/index.m3u8", Data.Playlist(new[] { "a.ts" }, "#EXT-X-KEY:METHOD=AES-128,URI=\"key.key\""));
                server.Add("v/a.ts", Data.Plain(1));
                app.Parse(server.Root + "v/index.m3u8");
                // A key of the wrong length is reported in a message box. The list stays empty and
                // the button keeps its parse caption.
                App.WaitFor(() => app.MessageBoxes.Contains("获得的密钥不符合要求,原因可能是密钥经过加密处理!"));
                Assert.Empty(app.Rows);
                Assert.Equal("开始解析", app.Get<Button>("button_Analysis").Text);
            }
        }
        [Fact]
        public void EditingTheAddressResetsTheParsedPage()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                app.Parse(server.Playlist(new[] { Data.Plain(1) }));
                Assert.Single(app.Rows);

                // Any change to the address text clears the rows, the file name and the status,
                // and restores the parse caption.
                app.Get<TextBox>("textBox_M3U8Url").Text += "?x";

                Assert.Empty(app.Rows);
                Assert.Equal("开始解析", app.Get<Button>("button_Analysis").Text);
                Assert.Equal("", app.Get<TextBox>("textBox_FileName").Text);
                Assert.Equal("准备就绪", app.Status);
            }
        }
        [Fact]
        public void ClearThenParseShowsOnlyTheNewHeaderAndName()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                server.Add("a/index.m3u8", Data.Playlist(new[] { "x.ts" }));
                server.Add("a/x.ts", Data.Plain(1));
                app.Parse(server.Root + "a/index.m3u8");
                Assert.Single(app.Rows);
                // button_Stop clears the parsed list.
                app.Get<Button>("button_Stop").PerformClick();
                Assert.Empty(app.Rows);

                app.Parse(server.Playlist(new[] { Data.Plain(1) }));

                // The header becomes the new playlist's folder, not a/ from the first parse. The
                // file name is TS_ followed by digits.
                Assert.Equal(server.Root + "v/", app.Get<TextBox>("textBox_Header").Text);
                Assert.Matches("^TS_[0-9]+$", app.Get<TextBox>("textBox_FileName").Text);
            }
        }
    }
}
