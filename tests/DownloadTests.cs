using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace M3U8.Tests
{
    public class DownloadTests
    {
        [Fact]
        public void EachSegmentIsDecryptedWithItsOwnSerialNumberIv()
        {
            using (var server = new TestServer())
            using (var app = new App())
            {
                var plain = new[] { Data.Plain(1), Data.Plain(2), Data.Plain(3) };
                var ivs = new[] { "1000000000000000", "2000000000000000", "3000000000000000" };
                server.Add("v/key.key", Data.Key);
                server.Add("v/index.m3u8", Data.Playlist(new[] { "s1.ts", "s2.ts", "s3.ts" }, "#EXT-X-KEY:METHOD=AES-128,URI=\"key.key\""));
                for (int i = 0; i < 3; i++) server.Add("v/s" + (i + 1) + ".ts", Data.Encrypt(plain[i], Data.Key, ivs[i]));

                app.Parse(server.Root + "v/index.m3u8");
                app.Download();

                string joined = app.SaveDir + app.Get<TextBox>("textBox_FileName").Text + ".ts";
                Assert.Equal("下载完成!", app.Status);
                Assert.Equal(plain.SelectMany(p => p), File.ReadAllBytes(joined));
            }
        }
    }
}
