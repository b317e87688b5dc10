/*
 * HTTP helpers built on HttpWebRequest. The GetUrlHtml overloads fetch a page using headers from
 * RequestHeaders_class, raw header lines and cookies, then pick the text encoding from the page's
 * meta charset. Most of them delegate to the three fullest versions. Other methods post form data,
 * read a content size, test a status code and extract a redirect target. Most requests first call
 * Util.SetCertificatePolicy. Failures mostly return an empty string, 0 or -1 and leave the
 * exception message in the static lastError, which every caller and thread shares.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System;

namespace readHtml
{

    public class HTTP
    {
        /// <summary>
        /// 读取Html源代码
        /// </summary>
        /// <param name="URL">网页地址</param>
        /// <returns>Html代码</returns>
        public static string GetHtml_utf_8(string URL)
        {
            // Called before every request. Each call sets the process-wide validation callback
            // again.
            Util.SetCertificatePolicy();
            // Always decodes as UTF-8, and there is no try: a bad URL, a timeout after 9 seconds
            // or an HTTP error status throws to the caller.
            string strResult;
            var webRequest = (HttpWebRequest)WebRequest.Create(URL);
            webRequest.Timeout = 9000;
            webRequest.Method = "GET";
            var webResponse = webRequest.GetResponse() as HttpWebResponse;
            var myStream = webResponse.GetResponseStream();
            StreamReader sr = new StreamReader(myStream, Encoding.GetEncoding("utf-8"));
            strResult = sr.ReadToEnd();
            //关闭连接
            webResponse.Close();
            myStream.Close();
            webRequest.Abort();
            return strResult;
        }
        //UTF-8转换为=GB2312
        public static string UTF_8_GB2312(string text)
        {
            // Round-trips through bytes: encode as UTF-8, convert the bytes to GB2312, decode them
            // again. Characters that GB2312 cannot represent are replaced by the encoder's
            // fallback, normally '?', so only GB2312 characters survive.
            Encoding utf8 = Encoding.GetEncoding("utf-8");
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            byte[] temp = utf8.GetBytes(text);
            temp = Encoding.Convert(utf8, gb2312, temp);
            return gb2312.GetString(temp);
        }

        public static string FromUnicodeString(string str, string SplitString = "u")
        {
            string outStr = "";
            //匹配\U后面4个十六进制数，如:\u9F99
            string strReg = SplitString == "u" ? @"\\u(\w{1,4})" : SplitString + "(\\w{1,4})";
            outStr = str;
            var regex = new Regex(strReg);

            var Matches = regex.Matches(outStr);

            for (int i = 0; i < Matches.Count; i++)
            {
                try
                {
                    //先把后面的数字转换为十进制，再顺序转换为unicode
                    var unicode = (char)int.Parse(Matches[i].Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
                    //替换
                    str = str.Replace(Matches[i].Groups[0].Value, unicode.ToString());
                }
                catch
                {
                }
            }
            return str;
        }
        public static string GetUrlHtml(string strUrl, RequestHeaders_class RequestHeaders, string Headers, int nTimeOut = 9000)
        {
            // Only the empty string returns early. A null or malformed URL fails in
            // WebRequest.Create and ends in the catch with an empty result.
            if (strUrl == string.Empty) return "";
            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            Util.SetCertificatePolicy();
            string result = string.Empty;

            try
            {
                webRequest = WebRequest.Create(strUrl) as HttpWebRequest;
                webRequest.Timeout = nTimeOut;
                // Timeout covers getting the response. ReadWriteTimeout, fixed at 60 seconds,
                // limits each read of the body.
                webRequest.ReadWriteTimeout = 60000;
                if (Headers != null)
                {
                    string[] myArray;
                    // Headers holds raw "Name: value" lines separated by CR and/or LF, and blank
                    // lines are dropped. A line not in that form, or one naming a header that
                    // HttpWebRequest sets itself, makes Add throw, and the whole request fails.
                    myArray = Headers.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string header in myArray)
                    {
                        webRequest.Headers.Add(header);
                    }
                }
                webRequest.AllowAutoRedirect = true;
                // With a null RequestHeaders, the request keeps HttpWebRequest's own defaults for
                // these headers.
                if (RequestHeaders != null)
                {
                    webRequest.ContentType = RequestHeaders._ContentType;
                    webRequest.UserAgent = RequestHeaders._UserAgent;
                    webRequest.Referer = RequestHeaders._Referer;
                    webRequest.Host = RequestHeaders._Host;
                    webRequest.Accept = RequestHeaders._Accept;
                }
                webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();

                using (var responseStream = webResponse.GetResponseStream())
                {
                    List<byte> lstByte = new List<byte>();
                    int _byte = 0;
                    // The body is read byte by byte into a list so the raw bytes are still there
                    // for a second decoding.
                    while ((_byte = responseStream.ReadByte()) != -1)
                        lstByte.Add((byte)_byte);
                    var rBytes = lstByte.ToArray();
                    result = Encoding.UTF8.GetString(rBytes, 0, rBytes.Length);
                    // The UTF-8 text is used first only to find a meta charset. If one is named
                    // and does not contain "utf", the same raw bytes are decoded again with it;
                    // for example charset="gbk" re-decodes as GBK. An unknown charset name throws
                    // in GetEncoding, is caught, and the UTF-8 text stays.
                    string charset = Regex.Match(result, "<meta.*?charset=\"?([a-z0-9-]+)\\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
                    if (charset != "" && charset.ToLower().IndexOf("utf") == -1)
                    {
                        try
                        {
                            result = Encoding.GetEncoding(charset).GetString(rBytes, 0, rBytes.Length);
                        }
                        catch
                        {
                        }
                    }
                    responseStream.Close();
                }
            }
            catch (Exception ex)
            {
                // result is assigned only after the whole body has been read, so a failure before
                // that point returns an empty string.
                lastError = ex.Message;
            }
            finally
            {
                if (webRequest != null)
                {
                    // Abort and Close run on both success and failure, releasing the connection.
                    webRequest.Abort();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            return result;
        }
        public static string GetUrlHtml(string strUrl, RequestHeaders_class RequestHeaders, string Headers, string cookie, int nTimeOut = 9000)
        {
            if (strUrl == string.Empty) return "";

            Util.SetCertificatePolicy();

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;

            string result = string.Empty;

            try
            {
                webRequest = WebRequest.Create(strUrl) as HttpWebRequest;
                webRequest.Timeout = nTimeOut;
                webRequest.ReadWriteTimeout = 60000;
                if (Headers != null)
                {
                    string[] myArray;
                    myArray = Headers.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string header in myArray)
                    {
                        webRequest.Headers.Add(header);
                    }
                }
                webRequest.AllowAutoRedirect = true;
                if (RequestHeaders != null)
                {
                    webRequest.ContentType = RequestHeaders._ContentType;
                    webRequest.UserAgent = RequestHeaders._UserAgent;
                    webRequest.Referer = RequestHeaders._Referer;
                    webRequest.Host = RequestHeaders._Host;
                    webRequest.Accept = RequestHeaders._Accept;
                }
                // The cookie is sent as a raw Cookie header, and only when it is non-empty.
                if (cookie != null && cookie != string.Empty)
                {
                    webRequest.Headers.Add("Cookie", cookie);
                }
                webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();

                using (var responseStream = webResponse.GetResponseStream())
                {
                    List<byte> lstByte = new List<byte>();
                    int _byte = 0;
                    while ((_byte = responseStream.ReadByte()) != -1)
                        lstByte.Add((byte)_byte);

                    var rBytes = lstByte.ToArray();
                    result = Encoding.UTF8.GetString(rBytes, 0, rBytes.Length);
                    string charset = Regex.Match(result, "<meta.*?charset=\"?([a-z0-9-]+)\\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
                    if (charset != "" && charset.ToLower().IndexOf("utf") == -1)
                    {
                        try
                        {
                            result = Encoding.GetEncoding(charset).GetString(rBytes, 0, rBytes.Length);
                        }
                        catch
                        {
                        }
                    }
                    responseStream.Close();
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
            }
            finally
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            return result;
        }
        public static string GetUrlHtml(string strUrl, RequestHeaders_class RequestHeaders, string Headers, string cookie, int nTimeOut, out bool error)
        {
            // error is reset first, so it is true only when an exception was caught. Callers can
            // then tell a failed request from an empty page.
            error = false;
            if (strUrl == string.Empty) return "";

            Util.SetCertificatePolicy();

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;

            string result = string.Empty;

            try
            {
                webRequest = WebRequest.Create(strUrl) as HttpWebRequest;
                webRequest.Timeout = nTimeOut;
                webRequest.ReadWriteTimeout = 60000;
                if (Headers != null)
                {
                    string[] myArray;
                    myArray = Headers.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string header in myArray)
                    {
                        webRequest.Headers.Add(header);
                    }
                }
                webRequest.AllowAutoRedirect = true;
                if (RequestHeaders != null)
                {
                    webRequest.ContentType = RequestHeaders._ContentType;
                    webRequest.UserAgent = RequestHeaders._UserAgent;
                    webRequest.Referer = RequestHeaders._Referer;
                    webRequest.Host = RequestHeaders._Host;
                    webRequest.Accept = RequestHeaders._Accept;
                }
                if (cookie != null && cookie != string.Empty)
                {
                    webRequest.Headers.Add("Cookie", cookie);
                }
                webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();

                using (var responseStream = webResponse.GetResponseStream())
                {
                    List<byte> lstByte = new List<byte>();
                    int _byte = 0;
                    while ((_byte = responseStream.ReadByte()) != -1)
                        lstByte.Add((byte)_byte);

                    var rBytes = lstByte.ToArray();
                    result = Encoding.UTF8.GetString(rBytes, 0, rBytes.Length);
                    string charset = Regex.Match(result, "<meta.*?charset=\"?([a-z0-9-]+)\\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
                    if (charset != "" && charset.ToLower().IndexOf("utf") == -1)
                    {
                        try
                        {
                            result = Encoding.GetEncoding(charset).GetString(rBytes, 0, rBytes.Length);
                        }
                        catch
                        {
                        }
                    }
                    responseStream.Close();
                }
            }
            catch (Exception ex)
            {
                error = true;
                lastError = ex.Message;
            }
            finally
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            return result;
        }
        public static string GetUrlHtml(string strUrl, RequestHeaders_class RequestHeaders, int nTimeOut, string cookie, out bool error)
        {
            error = false;
            string result = string.Empty;
            try
            {
                // This overwrites the caller's _Referer and, through its setter, _Host. A null
                // RequestHeaders is caught here, returning "" with error set.
                RequestHeaders._Referer = strUrl;
                result = GetUrlHtml(strUrl, RequestHeaders, null, cookie, nTimeOut, out error);
            }
            catch (Exception ex)
            {
                error = true;
                lastError = ex.Message;
            }
            return result;
        }
        public static string GetUrlHtml(string strUrl, RequestHeaders_class RequestHeaders, int nTimeOut, string cookie)
        {
            string result = string.Empty;
            try
            {
                // As in the overload above, this overwrites the caller's _Referer and with it
                // _Host. A null RequestHeaders is swallowed and an empty string returned.
                RequestHeaders._Referer = strUrl;
                result = GetUrlHtml(strUrl, RequestHeaders, null, cookie, nTimeOut);
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Shared by every method and thread. It is overwritten only on failure, so after a later
        /// success it can still hold an earlier call's message.
        /// </summary>
        private static string lastError = "";
        //上一次错误
        public static string _LastError
        {
            get { return lastError; }
        }
        public static string GetUrlHtml(string strUrl, int nTimeOut = 9000)
        {
            string result = string.Empty;
            try
            {
                // A fresh default header set whose Referer is the URL itself. Through the _Referer
                // setter, Host also becomes the URL's host part.
                RequestHeaders_class rh = new RequestHeaders_class();
                rh._Referer = strUrl;
                result = GetUrlHtml(strUrl, rh, null, null, nTimeOut);
            }
            catch
            {
            }
            return result;
        }
        public static string GetUrlHtml(string strUrl, RequestHeaders_class RequestHeaders, int nTimeOut = 9000)
        {
            string result = string.Empty;
            try
            {
                // RequestHeaders is passed on as given, so a null keeps HttpWebRequest's own
                // defaults.
                result = GetUrlHtml(strUrl, RequestHeaders, null, null, nTimeOut);
            }
            catch
            {
            }
            return result;
        }
        public static string GetUrlHtml(string strUrl, string Headers, int nTimeOut = 9000)
        {
            string result = string.Empty;
            try
            {
                RequestHeaders_class rh = new RequestHeaders_class();
                rh._Referer = strUrl;
                // Resolves to the GetUrlHtml overload that takes raw header lines and a timeout,
                // without a cookie.
                result = GetUrlHtml(strUrl, rh, Headers, nTimeOut);
            }
            catch
            {
            }
            return result;
        }
        public static long GetSize(string strUrl, RequestHeaders_class RequestHeaders, int nTimeOut = 9000)
        {
            // Returns the response's ContentLength. That is -1 when the server sends no
            // Content-Length, and 0 when the request fails, a null RequestHeaders included.
            // Setting Proxy to null bypasses any proxy. The body is never read, and Abort drops
            // the connection.
            long result = 0;
            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            try
            {
                Util.SetCertificatePolicy();
                webRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                webRequest.Timeout = nTimeOut;
                webRequest.Proxy = null;
                webRequest.Method = "GET";
                webRequest.ContentType = RequestHeaders._ContentType;
                webRequest.AllowAutoRedirect = true;
                webRequest.UserAgent = RequestHeaders._UserAgent;
                webRequest.Referer = RequestHeaders._Referer;
                webRequest.Host = RequestHeaders._Host;
                webResponse = (System.Net.HttpWebResponse)(webRequest.GetResponse());
                result = webResponse.ContentLength;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
            }
            finally
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            return result;
        }
        /// <summary>
        /// A null PostData or Headers throws inside the try and returns "". The failure's message
        /// goes to lastError.
        /// </summary>
        public static string GetUrlHtml(string strUrl, string PostData, RequestHeaders_class RequestHeaders, string[] Headers, int nTimeOut = 9000)
        {
            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sr = null;

            Util.SetCertificatePolicy();
            string result = string.Empty;
            try
            {
                byte[] postdatabytes = Encoding.UTF8.GetBytes(PostData);
                webRequest = (HttpWebRequest)WebRequest.Create(new Uri(strUrl));
                webRequest.Method = "POST";
                webRequest.Timeout = nTimeOut;
                foreach (string header in Headers)
                {
                    webRequest.Headers.Add(header);
                }
                webRequest.ContentType = RequestHeaders._ContentType;
                webRequest.AllowAutoRedirect = true;
                webRequest.UserAgent = RequestHeaders._UserAgent;
                webRequest.Referer = RequestHeaders._Referer;
                webRequest.Host = RequestHeaders._Host;
                // ContentLength must be set before GetRequestStream. The body is the UTF-8 bytes
                // of PostData, so a form string like a=1&b=2 is sent as 7 bytes.
                webRequest.ContentLength = postdatabytes.Length;
                var stream = webRequest.GetRequestStream();
                stream.Write(postdatabytes, 0, postdatabytes.Length);
                stream.Close();
                webResponse = (System.Net.HttpWebResponse)(webRequest.GetResponse());
                // The reply is decoded as UTF-8 whatever charset it declares.
                sr = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                result = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
            }
            finally
            {
                if (webResponse != null)
                {
                    webResponse.Close();
                }
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
            }
            return result;
        }
        public static int TestWebPage(string URL, string Method, RequestHeaders_class RequestHeaders, string cookie, int nTimeOut = 9000)
        {
            // Returns the HTTP status code, -1 when no response came back (name lookup failure,
            // timeout or malformed URL), or 0 for any other failure. GetResponse throws for 4xx
            // and 5xx statuses, so those codes are read from the WebException's response; a 404
            // returns 404.
            int result = 200;
            HttpWebResponse webResponse = null;
            HttpWebRequest Webrequest = null;
            Util.SetCertificatePolicy();
            try
            {
                Webrequest = (HttpWebRequest)WebRequest.Create(URL);
                Webrequest.Method = Method;
                Webrequest.Timeout = nTimeOut;
                if (RequestHeaders != null)
                {
                    Webrequest.ContentType = RequestHeaders._ContentType;
                    Webrequest.UserAgent = RequestHeaders._UserAgent;
                    Webrequest.Referer = RequestHeaders._Referer;
                    Webrequest.Host = RequestHeaders._Host;
                    Webrequest.Accept = RequestHeaders._Accept;
                }
                if (cookie != null && cookie != string.Empty)
                {
                    Webrequest.Headers.Add("Cookie", cookie);
                }
                webResponse = Webrequest.GetResponse() as HttpWebResponse;
                result = (int)webResponse.StatusCode;
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    result = -1;
                }
                else
                {
                    HttpWebResponse _webResponse = (HttpWebResponse)ex.Response;
                    result = (int)_webResponse.StatusCode;
                }
            }
            catch (UriFormatException)
            {
                result = -1;
            }
            catch (Exception)
            {
                result = 0;
            }
            finally
            {
                if (Webrequest != null)
                {
                    Webrequest.Abort();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            return result;
        }


        public static string GetRealUrl(string url)
        {
            HttpWebRequest hwreq = null;
            HttpWebResponse hwresp = null;
            string plurl = string.Empty;
            try
            {
                hwreq = (HttpWebRequest)WebRequest.Create(url);
                // Redirects are not followed, so the Location header of the first response can be
                // read. A 4xx or 5xx reply throws and ends in the catch with an empty result.
                hwreq.AllowAutoRedirect = false;
                hwresp = (HttpWebResponse)hwreq.GetResponse();
                // A missing Location header gives null, not an empty string, so this check passes
                // it by. RegexGetText then catches the null and returns empty, so the method still
                // returns an empty string.
                plurl = hwresp.Headers["Location"];
                if (plurl == string.Empty)
                {
                    //还是自身地址
                    return string.Empty;
                }
                else
                {
                    plurl = M3U8.Sharing.RegexGetText(plurl, "jt=(.+?)%3F", 1);
                    if (plurl == string.Empty) return string.Empty;
                    plurl = plurl.Replace("%3A%2F%2F", "://");
                    plurl = plurl.Replace("%2F", "/");
                }

            }
            catch (Exception ex)
            {
                plurl = string.Empty;
                lastError = ex.Message;
            }
            finally
            {
                if (hwreq != null)
                {
                    hwreq.Abort();
                }
                if (hwresp != null)
                {
                    hwresp.Close();
                }
            }
            return plurl;
        }
    }
    public static class Util
    {
        public static void SetCertificatePolicy()
        {
            // The callback is process-wide and affects every HTTPS request. It is set, not
            // added, so repeated calls keep a single handler.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(RemoteCertificateValidate);
        }

        private static bool RemoteCertificateValidate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error)
        {
            // Accepts a server certificate only when the platform reported no SSL policy errors.
            return error == System.Net.Security.SslPolicyErrors.None;
        }
    }

    public class RequestHeaders_class
    {
        private string Referer = "http://tool.example/yy/index.php";
        public string _Referer
        {
            get { return Referer; }
            set
            {
                try
                {
                    Referer = value;
                    // The host ends at the first '/' after "://", or at the end of an address
                    // with no path.
                    Host = Regex.Match(Referer, "https*://([^/]*)").Groups[1].Value;
                }
                catch
                {
                }
            }
        }
        private string UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; Trident/4.0; QQDownload 718; .NET CLR 2.0.50727)";
        public string _UserAgent
        {
            get { return UserAgent; }
            set { UserAgent = value; }
        }
        /// <summary>
        /// Kept in step with Referer by the _Referer setter. A value set through _Host holds only
        /// until _Referer is set again.
        /// </summary>
        private string Host = "tool.example";
        public string _Host
        {
            get { return Host; }
            set { Host = value; }
        }
        private string ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
        public string _ContentType
        {
            get { return ContentType; }
            set { ContentType = value; }
        }
        private string Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";

        public string _Accept
        {
            get { return Accept; }
            set { Accept = value; }
        }
        private string Connection = "close";
        public string _Connection
        {
            get { return Connection; }
            set { Connection = value; }
        }
        private string Cache_Control = "no-cache";

        public string _Cache_Control
        {
            get { return Cache_Control; }
            set { Cache_Control = value; }
        }
    }
}
