/*
 * Downloads one URL to a file on a background thread, with pause, resume, stop, resume-from-offset
 * and automatic retry, then renames the finished file and optionally AES-CBC decrypts it. A
 * startDownload overload stores the id, URL, path, headers and optional offset or timeout in
 * fields, then runs Download on a new thread. Download streams the response to disk in 1024-byte
 * chunks and reports through the schedule callback, passing DownloadState as the close code.
 * Pause, Resume and Stop reach the running loop only through the DownloadState and stop fields and
 * the AutoResetEvent. A failed run restarts through startRetry from the current file length, and a
 * successful run goes through WriteFile.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace M3U8
{
    /// <summary>
    /// 进度回调
    /// </summary>
    /// <param name="sender">调用方法的对象</param>
    /// <param name="CloseIndex">结束下载的方式（小于0为异常关闭；

    /// 等于0为强制关闭；大于0为正常关闭）</param>
    /// <param name="prog">下载进度</param>
    public delegate void scheduleCallback(HttpReadFile sender, sbyte CloseIndex, int id, double prog);

    /// <summary>
    /// 开启一个线程进行Http文件下载，支持断点续传功能。
    /// </summary>
    public class HttpReadFile
    {
        /// <summary>
        /// 进度条
        /// </summary>
        public event scheduleCallback schedule;

        private int id;
        private bool stop;
        private string Url;
        private string Path;
        /// <summary>
        /// Resume offset given to startDownload, 0 for a fresh run; Download asks the server for
        /// bytes from this offset on, and its final completeness check subtracts it.
        /// </summary>
        private int numBytesRead;
        private Thread thread;
        /// <summary>
        /// States set in this class: 4 running, 1 pause requested, 5 resume requested, 2 running
        /// after a resume, 3 finished, 0 stopped, -1 failed, 6 retrying; each schedule call passes
        /// the current value as CloseIndex.
        /// </summary>
        private sbyte DownloadState;
        public int _Id { get { return id; } }
        public string _Path { get { return Path; } }
        public sbyte _DownloadState { get { return DownloadState; } }

        /// <summary>
        /// 如果文件下载失败,则进行重新下载的次数
        /// </summary>
        public int _Retry { get { return retry; } set { retry = value; } }
        public long _TotalBytes { get { return totalBytes; } }
        public long _TotalDownloadedByte { get { return totalDownloadedByte; } }

        /// <summary>
        /// 连接超时时间毫秒
        /// </summary>
        public int _Timeout { set { Timeout_ = value; } }
        /// <summary>
        /// 请求方式：GET 
        /// </summary>
        public string _METHOD { get { return METHOD; } set { METHOD = value; } }
        /// <summary>
        /// AES128加密执行需要的Key
        /// </summary>
        public string _Key { get { return key; } set { key = value; } }
        /// <summary>
        /// 是否启用AES加密
        /// </summary>
        public bool _IsEncryption { get { return isEncryption; } set { isEncryption = value; } }
        public string _IvValue { get { return IvValue; } set { IvValue = value; } }
        /// <summary>
        /// 使用此COOKIE进行访问和获取资源
        /// </summary>
        public string _Cookie { set { cookie = value; } }
        /// <summary>
        /// Starts unsignaled, so the download loop blocks on it after a pause until Resume calls
        /// Set, which releases one wait.
        /// </summary>
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Replaced by the argument of every startDownload call, which may be null; Download sets
        /// headers only when it is not.
        /// </summary>
        private readHtml.RequestHeaders_class RequestHeaders = new readHtml.RequestHeaders_class();
        private int alreadyRetry = 0;
        /// <summary>
        /// With the default 2, a download gets the first attempt plus three retries; see the check
        /// at the end of Download.
        /// </summary>
        private int retry = 2;
        /// <summary>
        /// Milliseconds, used for both the connect timeout and the read/write timeout of the
        /// request.
        /// </summary>
        private int Timeout_ = 60000;
        private string METHOD = string.Empty;
        private string key = string.Empty;
        private string IvValue = string.Empty;
        /// <summary>
        /// Taken from ContentLength of the latest response, so it is -1 when the server sends no
        /// length.
        /// </summary>
        private long totalBytes = 0;
        /// <summary>
        /// Counts bytes written over all runs of this instance; no startDownload overload resets
        /// it, nor alreadyRetry.
        /// </summary>
        private long totalDownloadedByte = 0;
        private bool isEncryption = false;
        private string cookie = null;

        /// <summary>
        /// 初始化进度条
        /// </summary>
        /// <param name="prog"></param>
        public HttpReadFile(scheduleCallback prog)
        {
            this.schedule = prog;
        }

        /// <summary>
        /// 开始下载Url
        /// </summary>
        public bool startDownload(int Id, string URL, string filename, readHtml.RequestHeaders_class requestHeaders)
        {
            try
            {
                id = Id;
                Url = URL;
                Path = filename;
                RequestHeaders = requestHeaders;
                numBytesRead = 0;
                stop = false;
                // Each call creates a new thread and overwrites the previous reference, so the
                // fields above must be set before Start, because Download reads them on the new
                // thread.
                thread = new Thread(new ThreadStart(Download));
                // A background thread does not keep the process alive, so an unfinished download
                // ends when the application exits.
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 开始下载Url
        /// </summary>
        public bool startDownload(int Id, string URL, string filename, readHtml.RequestHeaders_class requestHeaders, int timeout)
        {
            try
            {
                id = Id;
                Url = URL;
                Path = filename;
                RequestHeaders = requestHeaders;
                numBytesRead = 0;
                Timeout_ = timeout;
                stop = false;
                thread = new Thread(new ThreadStart(Download));
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 断点续传
        /// </summary>
        public bool startDownload(int Id, string URL, string filename, int numBytes, readHtml.RequestHeaders_class requestHeaders)
        {
            // startRetry restarts through this overload, which keeps whatever Timeout_ is already
            // set.
            try
            {
                id = Id;
                Url = URL;
                Path = filename;
                numBytesRead = numBytes;
                RequestHeaders = requestHeaders;
                stop = false;
                thread = new Thread(new ThreadStart(Download));
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 断点续传
        /// </summary>
        public bool startDownload(int Id, string URL, string filename, int numBytes, int timeout, readHtml.RequestHeaders_class requestHeaders)
        {
            try
            {
                id = Id;
                Url = URL;
                Path = filename;
                numBytesRead = numBytes;
                RequestHeaders = requestHeaders;
                Timeout_ = timeout;
                stop = false;
                thread = new Thread(new ThreadStart(Download));
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        private void Download()
        {
            HttpWebRequest req = null;
            HttpWebResponse res = null;
            Stream reader = null;
            Stream writer = null;
            readHtml.Util.SetCertificatePolicy();//验证证书
            try
            {
                DownloadState = 4;
                req = (HttpWebRequest)WebRequest.Create(Url);
                req.Method = "GET";
                req.Timeout = Timeout_;
                req.ReadWriteTimeout = Timeout_;
                // A null proxy makes the request connect directly instead of using the system
                // proxy.
                req.Proxy = null;
                if (RequestHeaders != null)
                {
                    req.Referer = RequestHeaders._Referer;
                    req.UserAgent = RequestHeaders._UserAgent;
                    req.Host = RequestHeaders._Host;
                    req.Accept = RequestHeaders._Accept;
                }
                if (cookie != null && cookie.Length > 0)
                {
                    req.Headers.Add("Cookie", cookie);
                }
                if (numBytesRead > 0)
                {
                    // Asks for the bytes from this offset to the end. When the server answers
                    // 206, FileMode.Append below continues the partial file on disk; a full
                    // answer replaces it.
                    req.AddRange(numBytesRead);
                }
                res = (HttpWebResponse)req.GetResponse();
                totalBytes = res.ContentLength;
                schedule(this, DownloadState, id, 0);
                reader = res.GetResponseStream();
                writer = new FileStream(Path, res.StatusCode == HttpStatusCode.PartialContent ? FileMode.Append : FileMode.Create);
                byte[] bts = new byte[1024];
                // The first chunk is read before the loop, so a response with no body skips the
                // loop and is later treated as failed, because no bytes were written.
                int bytesRead = reader.Read(bts, 0, bts.Length);
                while (bytesRead > 0)
                {
                    // Checked once per 1024-byte chunk, so a pause takes effect between chunks;
                    // the callback is invoked with state 1 before blocking and with state 5 after
                    // Resume.
                    if (DownloadState == 1)
                    {
                        schedule(this, DownloadState, id, 0);
                        // Blocks until Resume signals; Stop only sets the flag, so a paused
                        // download reaches the stop check below only after a Resume.
                        autoEvent.WaitOne();
                        schedule(this, DownloadState, id, 0);
                        DownloadState = 2;
                    }
                    if (stop)
                    {
                        break;
                    }
                    // Counted before the write, so the total includes the chunk now being written.
                    totalDownloadedByte = bytesRead + totalDownloadedByte;
                    writer.Write(bts, 0, bytesRead);
                    bytesRead = reader.Read(bts, 0, bts.Length);
                }
                if (stop)
                {
                    DownloadState = 0;
                }
                // totalBytes is this run's length, so only this run's bytes are compared; the
                // bytes of earlier runs are the resume offset numBytesRead.
                else if (totalDownloadedByte - numBytesRead < totalBytes)
                {
                    // Example: resume at 1000, response length 5000, connection drops after 4000
                    // new bytes: 5000 - 1000 = 4000 < 5000, so the run fails and is retried.
                    DownloadState = -1;//文件下载失败
                }
                else
                {
                    DownloadState = 3;
                }
            }
            catch (ThreadAbortException)
            {
                DownloadState = 0;
            }
            catch (Exception e)
            {
                DownloadState = -1;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (req != null)
                {
                    // Aborting the request after the streams are closed releases the connection
                    // even when the body was not read to its end.
                    req.Abort();
                }
                if (res != null)
                {
                    res.Close();
                }
                // A run that has written no bytes at all counts as failed, so it goes through the
                // retry path. After Stop it counts as stopped.
                DownloadState = stop ? (sbyte)0 : totalDownloadedByte > 0 ? DownloadState : (sbyte)-1;
                // Trace with retry = 2: failures at alreadyRetry 0, 1 and 2 each call startRetry,
                // which raises the count; at the fourth failure 3 > 2, so the count is reset and
                // -1 is reported with progress 100.
                if (DownloadState > -1 || alreadyRetry > retry)
                {
                    alreadyRetry = 0;
                    if (!stop && DownloadState != -1)
                    {
                        // WriteFile can itself set DownloadState to -1, and that value is what the
                        // callback below reports; it does not lead to a retry.
                        WriteFile();
                    }
                    schedule(this, DownloadState, id, 100);
                }
                else
                {
                    // startRetry starts a new thread, and this thread ends after the finally
                    // block.
                    startRetry();
                }
            }
        }

        /// <summary>
        /// 启动重试连接
        /// </summary>
        private void startRetry()
        {
            // The same limit as in Download; when it is exceeded the counter is reset and the
            // current state is reported as final.
            if (this.alreadyRetry > retry)
            {
                alreadyRetry = 0;
                schedule(this, DownloadState, id, 100);
                return;
            }
            int icount = 0;
            if (File.Exists(Path))
            {
                // Resumes from whatever is on disk, including bytes written by the failed run; the
                // length is cast to int.
                icount = (int)new FileInfo(Path).Length;
            }
            DownloadState = 6;
            // State 6 is reported with progress 100 before the new attempt starts.
            schedule(this, DownloadState, id, 100);
            alreadyRetry++;
            this.startDownload(id, Url, Path, icount, RequestHeaders);
        }

        /// <summary>
        /// 暂停下载
        /// </summary>
        public void Pause()
        {
            // A running download can be paused: 4 before any resume, 2 after one.
            if (DownloadState == 2 || DownloadState == 4)
            {
                DownloadState = 1;
            }
        }

        /// <summary>
        /// 继续下载
        /// </summary>
        public void Resume()
        {
            // Only a pending pause can be resumed; state 5 is what the loop reports once it wakes,
            // after which it sets 2.
            if (DownloadState == 1)
            {
                DownloadState = 5;
                autoEvent.Set();
            }
        }

        /// <summary>
        /// 结束强制关闭下载
        /// </summary>
        public void Stop()
        {
            // The loop checks the flag before each write, and the end of Download turns any
            // stopped run into state 0, skipping WriteFile and retries.
            stop = true;
        }

        /// <summary>
        /// 修改文件扩展名并且解密文件
        /// </summary>
        private void WriteFile()
        {
            try
            {
                // Example: Path "0001.dts" has extension ".dts", so the length is 3, and Remove
                // drops the char at index 8 - 3 = 5, giving "0001.ts"; a path with no extension
                // makes Remove throw, which the catch reports as state -1.
                int M3U8_EXTLength = System.IO.Path.GetExtension(Path).Length - 1;
                string newPath = Path.Remove(Path.Length - M3U8_EXTLength, 1);
                //判断文件下载失败
                if (!File.Exists(Path))
                {
                    return;
                }
                // If the target already exists, a numbered name is chosen instead of overwriting
                // it.
                newPath = reName(newPath);//重命名文件
                if (!isEncryption)
                {
                    File.Move(Path, newPath);
                }
                else
                {
                    byte[] buffer = File.ReadAllBytes(Path);
                    // An empty file is moved without decryption, because there is nothing to
                    // decrypt.
                    if (buffer.Length < 1)
                    {
                        File.Move(Path, newPath);
                        Path = newPath;
                        return;
                    }
                    // Any decryption error comes back as an empty array, and then the download
                    // counts as failed and stays under its download name.
                    buffer = AESDecryptByte(buffer, key, IvValue);
                    if (buffer.Length < 1)
                    {
                        DownloadState = -1;
                        return;
                    }
                    else
                    {
                        // The decrypted bytes go to the new name and the encrypted download file
                        // is deleted only after the write succeeds.
                        File.WriteAllBytes(newPath, buffer);
                        File.Delete(Path);
                    }
                }
                Path = newPath;
            }
            catch (Exception ex)
            {
                // A failed move, write or delete is logged and the download is reported as failed.
                Sharing.WriteBug(string.Format("发生位置:修改文件名,原因:{0}", ex.Message));
                DownloadState = -1;
            }
        }

        /// <summary>
        /// AES解密文件
        /// </summary>
        public byte[] AESDecryptByte(byte[] DataByteS, string secretKey, string IvString)
        {
            MemoryStream mStream = null;
            CryptoStream cStream = null;
            RijndaelManaged aes = null;
            List<byte> TByteS = new List<byte>();
            try
            {
                // The key is the UTF-8 bytes of its string. The IV is the bytes of its hex digits
                // when written as "0x..." (as in a playlist's IV attribute), else the UTF-8 bytes
                // of its string. The key must come to 16, 24 or 32 bytes and the IV to 16;
                // otherwise the setter throws and an empty array is returned.
                byte[] secretKeys = System.Text.Encoding.UTF8.GetBytes(secretKey);
                byte[] Iv = IvString.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(IvString.Substring(2)).Value : System.Text.Encoding.UTF8.GetBytes(IvString);
                mStream = new MemoryStream(DataByteS);
                aes = new RijndaelManaged();
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                aes.KeySize = 128;
                aes.Key = secretKeys;
                aes.IV = Iv;
                cStream = new CryptoStream(mStream, aes.CreateDecryptor(), CryptoStreamMode.Read);
                // PKCS7 decryption returns no more bytes than the ciphertext; the 32 extra bytes
                // leave room in the single Read.
                byte[] SourceByteS = new byte[DataByteS.Length + 32];
                int readCount = cStream.Read(SourceByteS, 0, DataByteS.Length + 32);
                // Trims the array to the bytes actually returned; for example, 32 bytes of
                // ciphertext whose last block is all padding yield 16.
                Array.Resize(ref SourceByteS, readCount);
                TByteS.AddRange(SourceByteS);
                if (cStream != null)
                {
                    cStream.Close();
                    cStream.Dispose();
                }
            }
            catch
            {

            }
            finally
            {
                if (mStream != null)
                {
                    mStream.Close();
                    mStream.Dispose();
                }
                if (aes != null)
                {
                    aes.Clear();
                    aes.Dispose();
                }
            }
            return TByteS.ToArray();
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="PathText">完整路径</param>
        private string reName(string PathText)
        {
            // Only an existing target is renamed; otherwise the path is returned unchanged.
            if (File.Exists(PathText))
            {
                string Parent = System.IO.Path.GetDirectoryName(PathText);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(PathText);
                string Ext = System.IO.Path.GetExtension(PathText);
                PathText = Parent + "\\"
                    + setreName(Parent + "\\" + fileName, Ext);
            }
            return PathText;
        }

        /// <summary>
        /// 生成新的文件名
        /// </summary>
        /// <param name="fileName">文件名路径</param>
        /// <param name="Ext">扩展名</param>
        private string setreName(string fileName, string Ext)
        {

            int i = 1;
            string fullPath = fileName + Ext;//原下载时用户使用的文件名完整路径
            // Example: "a.ts" exists, so "a(1).ts" is tried, then "a(2).ts", until a free name is
            // found; only the file name is returned, and reName adds the directory back.
            while (File.Exists(fullPath))
            {
                fullPath = fileName + "(" + i.ToString() + ")" + Ext;
                i++;
            }
            return System.IO.Path.GetFileName(fullPath);
        }
    }
}
