/*
 * Turns an HLS playlist into a list of segment entries, each with a complete download address and
 * its AES key state. getCatalog fetches the playlist or takes its text, follows one nested
 * playlist reference, and finds the base for relative segment lines with getHeaderHead. It then
 * reads keys through getKeyString and walks the text block by block to build Catalog_Struct
 * entries, which ResetTsName renames. getHeaderHead finds a base by probing full candidate
 * addresses with ifIsUrlExistence until one answers 200, so it makes network requests. The
 * instance keeps headers, cookie, timeout and the httpError flag across calls, and getKeyString
 * sets httpError, which getCatalog then checks.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using readHtml;
namespace M3U8
{
    public class analysis
    {

        #region 请求协议头
        /// <summary>
        /// 请求协议头
        /// </summary>
        public readHtml.RequestHeaders_class _RequestHeaders
        {
            set { RequestHeaders = value; }
        } 
        /// <summary>
        /// Null until assigned or until the first getCatalog call creates it. Every request in this
        /// class passes it, including the key download and the existence probes.
        /// </summary>
        private readHtml.RequestHeaders_class RequestHeaders;
        #endregion

        #region cookie
        /// <summary>
        /// Cookie
        /// </summary>
        public string _Cookie
        {
            set { cookie = value; }
        }
        /// <summary>
        /// Sent along with every request made here.
        /// </summary>
        private string cookie;
        #endregion

        #region 网络错误
        /// <summary>
        /// 网络请求是否出错
        /// </summary>
        private bool httpError;
        #endregion

        #region 超时时间
        /// <summary>
        /// 超时时间
        /// </summary>
        public int _Timeout
        {
            set { Timeout = value; }
        }
        /// <summary>
        /// Passed as the timeout argument of every fetch and probe in this class, and 60000 unless
        /// set.
        /// </summary>
        private int Timeout = 60000;
        #endregion

        #region 取M3u8文本内的视频明细地址 第一条记录
        /// <summary>
        /// 取M3u8文本内的视频明细地址
        /// </summary>
        /// <param name="m3u8Txt">m3u8地址文本</param>
        /// <returns>返回M3u8文本内的视频明细地址
        /// 第一条记录,正常情况它是省略部分
        /// </returns>
        private List<String> getFirst(String m3u8Txt)
        {
            #region 变量集
            List<String> Catalog = new List<string>();
            #endregion

            try
            {
                #region 数据处理
                // Splitting on both CR and LF with empty entries removed treats CRLF, LF and CR
                // line endings alike. The count of 20 stops at 20 pieces, so the last piece holds
                // the rest of the text, newlines included.
                string[] Buts = m3u8Txt.Split(new string[] { "\r", "\n" }, 20, StringSplitOptions.RemoveEmptyEntries);
                foreach (string but in Buts)
                {
                    // A URI line is the first line without '#' that is longer than two characters.
                    // For the lines #EXTM3U, #EXTINF:10, and seg0.ts the result is [seg0.ts].
                    if (but.IndexOf("#") < 0 && but.Length > 2)
                    {
                        Catalog.Add(but);
                        break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(String.Format("发生位置:取第一条,原因:{0}", ex.Message));
            }
            // Holds at most one address. An empty list means no URI line was found, which
            // getCatalog reports as a data error.
            return Catalog;
        }
        #endregion

        #region 解析相对路径的省略部分 从一地址中找另一个地址的头
        /// <summary>
        /// 解析相对路径的省略部分 从一地址中找另一个地址的头
        /// </summary>
        /// <param name="url">主地址信息</param>
        /// <returns>返回解析的明细</returns>
        public List<Catalog_Struct> getCatalog(ref m3u8_Url url)
        {
            // Results come back through the returned list and through fields of url: Header,
            // Duration, urlTxt, Extension, isEjectWindow, errorTXT and analysisIsSuccess. Every
            // failure path also writes a tip to the status text.
            List<Catalog_Struct> Catalog = new List<Catalog_Struct>();
            string M3U8Txt = String.Empty, Title = String.Empty;
            string url_2;
            bool isSuccess;
            // Set true here. The early returns below leave it true, and only the end of the method
            // or the catch sets it false, so an empty list is the signal to check.
            url.analysisIsSuccess = true;
            bool isAES = false;
            try
            {
                // Default headers are made once per instance, with the first playlist address as
                // Referer. Later calls on the same instance keep that Referer.
                if (RequestHeaders == null)
                {
                    RequestHeaders = new readHtml.RequestHeaders_class();
                    RequestHeaders._Referer = url.urlTxt;
                }
                Sharing.setTips("已发出请求");
                //从网络地址取m3u8文本
                M3U8Txt = readHtml.HTTP.GetUrlHtml(url.urlTxt, RequestHeaders, Timeout, cookie);
                //判断m3u8文本是否合法
                if (M3U8Txt.IndexOf("#EXTM3U") < 0)
                {
                    // Text without the #EXTM3U tag anywhere is rejected, and the tip shows the
                    // last HTTP error text.
                    Sharing.setTips("返回的数据错误\r\n原因:" + readHtml.HTTP._LastError);
                    return Catalog;
                }

                //判断此M3u8文本的下一个地址是否存在M3U8(重定向)
                if (Sharing.RegexGetText(M3U8Txt, @"(\.m3u8)", 1) != String.Empty)
                {
                    // Any .m3u8 in the text is taken as a reference to another playlist. The first
                    // line ending in .m3u8 is resolved against the current address. On success its
                    // full address replaces both the text and url.urlTxt, so segments resolve
                    // against the nested playlist. Only one level is followed here.
                    Sharing.setTips("返回数据指向另一个M3U8\r\n正在取跳转地址的相对路径的省略部分");
                    url.Header = getHeaderHead(url, Sharing.RegexGetText(M3U8Txt, @"\n(.+\.m3u8)", 1), out url_2, out isSuccess);

                    if (isSuccess)
                    {
                        M3U8Txt = readHtml.HTTP.GetUrlHtml(url_2, RequestHeaders, Timeout, cookie);
                        url.urlTxt = url_2;
                    }
                    else
                    {
                        Sharing.setTips("相对路径的省略部分失败!");
                        return Catalog;
                    }
                }

                    Sharing.setTips("正在取相关信息");
                    // The sum of the EXTINF values; see getDuration.
                    url.Duration = getDuration(M3U8Txt);

                    //取Catalog集合的正确一条
                    List<string> getTop_1 = getFirst(M3U8Txt);

                    //解析相对路径的省略部分
                    if (getTop_1.Count > 0)
                    {
                        Sharing.setTips("正在取视频分片的相对路径的省略部分");
                        // The first segment line decides url.Header, the base that is later put in
                        // front of every relative segment line of this playlist.
                        url.Header = getHeaderHead(url, getTop_1[0], out url_2, out isSuccess);
                    }
                    else
                    {
                        Sharing.setTips("返回的数据错误\r\n原因:" + readHtml.HTTP._LastError);
                        return Catalog;
                    }

                    // False when getHeaderHead found no candidate base that answered.
                    if (!isSuccess)//获取失败
                    {
                        Sharing.setTips("解析失败");
                        return Catalog;
                    }
                    if (!url.analysisIsSuccess)
                    {
                        Sharing.setTips("解析失败");
                        return Catalog;
                    }

                    // 没有IV时向量取片段的媒体序列号,第一个片段的序号是EXT-X-MEDIA-SEQUENCE(缺省为0)
                    string mediaSequence = Sharing.RegexGetText(M3U8Txt, @"EXT-X-MEDIA-SEQUENCE:(\d+)", 1);
                    // EXT-X-MEDIA-SEQUENCE:5 starts the counter at 4, and the increment before
                    // each accepted segment gives the first segment 5; without the tag the first
                    // segment gets 0. A value too large for Int32 throws and ends in the outer
                    // catch.
                    int serialNumbers = (mediaSequence == String.Empty ? 0 : Convert.ToInt32(mediaSequence)) - 1;
                    struct_KEY newKEY = new struct_KEY();
                    newKEY.m3u8Url = url.urlTxt;
                    // keyUrl must not be null, because getKeyString calls EndsWith on it and an
                    // exception there makes it return false.
                    newKEY.keyUrl = String.Empty;

                    // More than one URI= or IV=, counted without regard to case anywhere in the
                    // text, switches to per-block reading. In that mode each block carrying URI=
                    // or IV= updates newKEY before later segments take a copy. Otherwise the whole
                    // text is read once for a single key.
                    isAES = OccurrenceRate(M3U8Txt, "(URI=)") > 1;
                    if (OccurrenceRate(M3U8Txt, "(IV=)") > 1)
                    {
                        isAES = true;
                    }
                    if (!isAES)
                    {
                        //获取密钥和向量
                        getKeyString(M3U8Txt, ref newKEY, ref url.errorTXT);
                    }

                    // getKeyString sets httpError when the key address cannot be resolved, or when
                    // the key download is empty or has the wrong length. The result is then empty,
                    // and isEjectWindow asks the caller to show the error.
                    if (httpError)//IO错误弹窗
                    {
                        url.isEjectWindow = true;
                        Catalog.Clear();
                    }
                    else
                    {
                        // Splitting on '#' gives one block per tag, holding the tag text and the
                        // lines after it up to the next '#'. deleteM3uLabel puts the '#' back and
                        // returns the first line outside tags. A block made of EXTINF:10, and a
                        // line seg0.ts yields seg0.ts, and a tag-only block yields an empty title.
                        string[] Buts = M3U8Txt.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                        Sharing.setTips("开始提取视频分片");
                        foreach (string but in Buts)
                        {
                            // 开始处理键→值
                            Title = deleteM3uLabel("#" + but);
                            // A key block updates newKEY before any later segment block is
                            // handled, so each segment takes the key state declared above it.
                            if (isAES && OccurrenceRate(but, "(IV=|URI=)") > 0)
                            {
                                isSuccess = getKeyString(but, ref newKEY, ref url.errorTXT);
                            }
                            // 会把首尾的文本过滤掉
                            if (Title.Length >= 1)
                            {
                                // Counts accepted segments only, starting at the media sequence
                                // number; the count is the IV fallback below.
                                serialNumbers++;
                                Catalog_Struct TS = new Catalog_Struct();
                                TS.title = serialNumbers.ToString();
                                TS.urlTxt = Title;
                                TS.completeUrlTxt = Sharing.RegexGetText(Title, @"(https{0,1}://)", 1) == String.Empty ? url.Header + Title : Title;
                                TS.Key = newKEY.Copy();
                                // A segment counts as encrypted whenever a key method was read,
                                // whether or not key text was stored.
                                TS.Key.isEncryption = newKEY.keyWay != String.Empty;
                                if (TS.Key.isEncryption && TS.Key.IvValue == String.Empty)
                                {
                                    // When the playlist gives no IV, the segment's media sequence
                                    // number is turned into the IV by SerialNumberToIv.
                                    TS.Key.IvValue = SerialNumberToIv(serialNumbers);
                                }
                                if (httpError)//IO错误弹窗
                                {
                                    url.isEjectWindow = true;
                                    Catalog.Clear();
                                    break;
                                }
                                Catalog.Add(TS);
                            }
                        }
                    }
                    //仿STREAM流畅播放
                    try
                    {
                        // A single entry may itself be a playlist. Its address is fetched, and if
                        // the text holds #EXTM3U the text overload parses it. That overload
                        // refuses nested references, so this goes one level deep, and a failure
                        // here is logged while the single entry is kept.
                        if (Catalog.Count == 1)
                        {
                            M3U8Txt = readHtml.HTTP.GetUrlHtml(Catalog[0].completeUrlTxt, RequestHeaders, Timeout, cookie);
                            if (M3U8Txt.IndexOf("#EXTM3U") > -1)
                            {
                                Sharing.setTips("此地址为特殊类型");
                                Catalog = getCatalog(ref url, M3U8Txt);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Sharing.WriteBug(String.Format("发生位置:地址为特殊类型,原因:{0}", ex.Message));
                    }

                // The extension is set to .ts whatever the segment names are.
                url.Extension = ".ts";
                if (Catalog.Count > 0)
                {
                    Sharing.setTips("分片提取成功");
                    // ResetTsName replaces the serial-number titles with zero-padded positions.
                    Catalog = ResetTsName(Catalog);
                    // Success requires the first complete address to be absolute. A base that was
                    // never found leaves relative addresses, which count as failure here.
                    url.analysisIsSuccess = Sharing.RegexGetText(Catalog[0].completeUrlTxt, @"(https{0,1}://)", 1) != String.Empty;
                }
                else
                {
                    Sharing.setTips("分片提取失败!");
                    url.analysisIsSuccess = false;
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(String.Format("发生位置:解析目录,原因:{0}", ex.Message));
                url.analysisIsSuccess = false;
            }
            return Catalog;
        }
        #endregion

        #region 删除M3U8文本的标签 打包方法 取第一条 
        /// <summary>
        /// 删除M3U8文本的标签 取第一条 
        /// </summary>
        /// <param name="m3u8Txt">m3u8地址文本</param>
        /// <returns>返回其第一条记录</returns>
        private string deleteM3uLabel(String m3u8Txt)
        {
            #region 变量集
            // Uses the same line rule as getFirst but without the 20-piece limit. It returns the
            // line itself, or an empty string when the block has no line outside tags longer than
            // two characters.
            string but_temp = String.Empty;
            #endregion

            try
            {
                #region 数据处理
                string[] Buts = m3u8Txt.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string but in Buts)
                {
                    if ((but.IndexOf("#") < 0 && but.Length > 2))
                    {
                        but_temp = but;
                        break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(String.Format("发生位置:删除m3u标签,原因:{0}", ex.Message));
            }
            return but_temp;
        }
        #endregion

        #region 将片段命名规整
        /// <summary>
        /// 重置片段名
        /// </summary>
        /// <param name="Catalog">片段信息</param>
        /// <returns>返回重置好的集合</returns>
        private List<Catalog_Struct> ResetTsName(List<Catalog_Struct> Catalog)
        {
            
            #region 片段重命名
            try
            {
                for (int i = 0; i < Catalog.Count; i++)
                {
                    // The padding width is the digit count of the total minus the digit count of
                    // the index, and positions start at 0. With Count 120, i = 7 gives 第007片段, i =
                    // 45 gives 第045片段 and i = 119 gives 第119片段.
                    Catalog[i].title = "第" + new string('0', (Catalog.Count.ToString().Length - i.ToString().Length)) + i.ToString() + "片段";
                    Catalog[i].Key.keyUrl = null;
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(String.Format("发生位置:重置片段名,原因:{0}", ex.Message));
            }
            #endregion
            return Catalog;
        }
        #endregion

        #region 判断密钥有效性
        /// <summary>
        /// 判断密钥有效性
        /// </summary>
        /// <param name="key">密钥信息</param>
        /// <returns>密钥是否有效</returns>
        public bool ifKey(struct_KEY key)
        {
            #region 变量集
            bool isSuccess = true;
            #endregion 
            try
            {
                // A key without a method is valid, and a method with empty key text or an empty IV
                // is not. Any other combination is valid.
                if (key.keyWay == String.Empty)
                {
                    isSuccess = true;
                }
                else if (key.key == String.Empty || key.IvValue == String.Empty)
                {
                    isSuccess = false;
                }
            }
            catch
            {
            }
            return isSuccess;
        }
        #endregion

        #region 取密钥和向量
        /// <summary>
        /// 取密钥和向量
        /// </summary>
        /// <param name="m3u8Txt">片段区内容</param>
        /// <param name="AES">AES键值内容</param>
        /// <param name="errorTXT">错误消息</param>
        /// <returns>返回AES键值内容和错误消息信息</returns>
        private bool getKeyString(string m3u8Txt, ref struct_KEY AES, ref string errorTXT)
        {
            #region 变量集
            // Reads the key method, key address and IV from m3u8Txt into AES, and downloads the
            // key text when its address is new. Failures are reported through the return value and
            // through httpError and errorTXT, and getCatalog acts on httpError rather than on the
            // return value.
            bool isSuccess = true;      //操作是否成功
            #endregion
            try
            {
                //拿到存储的地址
                string url_2 = AES.defectUrl;
                //取出密钥的地址
                string keyUrl = Sharing.RegexGetText(m3u8Txt, "URI=\"(.+?(.key){0,1})\"", 1);
                //取向量
                string KeyIV = Sharing.RegexGetText(m3u8Txt, @"IV=(\w+?)(,|\s|#|\n)", 1);
                // The IV pattern takes word characters up to a comma, whitespace, '#' or newline,
                // so IV=0x0F, stores 0x0F. Text without IV= keeps the IV already in AES.
                if (KeyIV != String.Empty)
                {
                    AES.IvValue = KeyIV;
                }
                // The key address is the text between URI=" and the next quote.
                if (keyUrl != String.Empty)
                {
                    // For a tag such as EXT-X-KEY:METHOD=AES-128,URI=... this yields AES-128. A
                    // method without a hyphen and digits, such as NONE, gives an empty method, and
                    // segments are then not marked encrypted.
                    AES.keyWay = Sharing.RegexGetText(m3u8Txt, @"KEY:\w+?=([A-Z]+?-[0-9]+?)(,|\s|#|\n)", 1);

                    string temp = String.Empty;
                    bool isSameKey = false;     //是否为已存的密钥地址
                    //判断是否存在相同地址 密钥
                    if (AES.keyUrl != String.Empty && AES.keyUrl.Length >= keyUrl.Length)
                    {
                        temp = AES.keyUrl.Substring(AES.keyUrl.Length - keyUrl.Length);
                        if (temp.IndexOf(keyUrl) > -1)
                        {
                            keyUrl = AES.keyUrl;
                            isSameKey = true;
                        }
                    }
                    bool needRead = true;       //是否需要读取密钥
                    if (!isSameKey)
                    {
                        //判断 相对路径的值
                        if (url_2 == String.Empty && Sharing.RegexGetText(keyUrl, @"(https{0,1}://.*?)", 1) == String.Empty)
                        {
                            // Probing uses the struct_KEY overload, whose base is defectUrl and
                            // whose playlist address is m3u8Url.
                            // url_2 keeps the base, not the key's full address, so that later
                            // relative key addresses are joined to it.
                            url_2 = getHeaderHead(AES, keyUrl, out temp, out isSuccess);
                            keyUrl = url_2 + keyUrl;
                        }
                        //判断密钥是否是缺少头地址
                        if (Sharing.RegexGetText(keyUrl, @"(https{0,1}://.*?)", 1) == String.Empty)
                        {
                            // Joins a relative address to a base kept from an earlier call; with a
                            // stored defectUrl the probe above was skipped.
                            keyUrl = url_2 + keyUrl;
                        }
                        // isSuccess turns false only through the probe above, when no candidate
                        // base answered.
                        if (!isSuccess)
                        {
                            httpError = true;
                            errorTXT = "获得密钥地址省略部分失败!";
                            needRead = false;
                        }
                        else
                        {
                            // Stored so that later relative key addresses in per-block mode join
                            // this base without probing.
                            AES.defectUrl = url_2;

                            //判断是否已存了密钥地址
                            if (AES.keyUrl.EndsWith(keyUrl))
                            {
                                // The full address equals the stored one, so the key text already
                                // in AES is kept and no download is made.
                                needRead = false;
                            }
                            else
                            {
                                AES.keyUrl = keyUrl;
                            }
                        }
                    }
                    if (needRead)
                    {
                        // The response body, read as a string, is taken as the key.
                        keyUrl = readHtml.HTTP.GetUrlHtml(keyUrl, RequestHeaders, Timeout, cookie, out httpError);

                        if (keyUrl == String.Empty)
                        {
                            httpError = true;
                            isSuccess = false;
                            errorTXT = "密钥提取失败!";
                        }
                        else if (keyUrl.Length != 16)
                        {
                            // An AES-128 key is 16 bytes, so any body that is not 16 characters
                            // long is refused.
                            isSuccess = false;
                            httpError = true;
                            errorTXT = "获得的密钥不符合要求,原因可能是密钥经过加密处理!";
                        }
                        else
                        {
                            AES.key = keyUrl;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null AES.keyUrl or any other exception ends here with false and without
                // setting httpError.
                Sharing.WriteBug(String.Format("发生位置:取密钥和向量,原因:{0}", ex.Message));
                isSuccess = false;
            }
            return isSuccess;
        }
        #endregion

        #region 解析相对路径的省略部分 从一地址中找另一个地址的头
        /// <summary>
        /// 解析相对路径的省略部分
        /// </summary>
        /// <param name="motherUrl">主地址信息</param>
        /// <param name="headerUrl">副地址信息(相对地址)</param>
        /// <param name="twoUrl">副地址信息(头地址)</param>
        /// <param name="isSuccess">获取是否成功</param>
        /// <returns>返回省略部分,副地址信息(头地址),获取是否成功,</returns>
        private string getHeaderHead(struct_KEY motherUrl, string headerUrl, out string twoUrl, out bool isSuccess)
        {
            // Finds the base to join with a relative address by probing candidates in order: the
            // stored defectUrl, the host root when the address has more than one '/', the
            // playlist's directory, then each parent directory. It returns the base, twoUrl is the
            // full address that answered, and isSuccess is false only when none answered.
            twoUrl = "";
            isSuccess = true;

            // Keeps the address from the scheme through the last m3u8 and drops what follows, such
            // as a query string.
            motherUrl.m3u8Url = Sharing.RegexGetText(motherUrl.m3u8Url, @"(https{0,1}://.+(m3u8|\\n))", 1);

            // An absolute address needs no base, so an empty base is returned and twoUrl is the
            // address itself.
            if (Sharing.RegexGetText(headerUrl, @"(https{0,1}://)", 1) != String.Empty)
            {
                twoUrl = headerUrl;
                return "";
            }
            // An empty relative address also gives an empty base without probing, and this check
            // keeps handleUrlSlash from indexing an empty string.
            if (headerUrl == String.Empty)
            {
                return "";
            }
            bool isSure = false;
            string motherUrl_1 = Sharing.RegexGetText(motherUrl.m3u8Url, @"(https{0,1}://.*?)/.+?m3u8", 1);
            string motherUrl_2 = motherUrl.defectUrl;

            string headerUrl_3 = handleUrlSlash(headerUrl);

            if (motherUrl_2 != String.Empty)
            {
                // A trailing '/' on the stored base is dropped because headerUrl_3 always starts
                // with '/'.
                twoUrl = (motherUrl_2.Substring(motherUrl_2.Length - 1, 1).EndsWith("/") ? motherUrl_2.Substring(0, motherUrl_2.Length - 1) : motherUrl_2) + headerUrl_3;
            }
            // With no stored base twoUrl is empty, and the probe returns false without making a
            // request.
            isSure = ifIsUrlExistence(twoUrl);
            if (isSure)
            {
                return motherUrl.defectUrl;
            }
            int Num = OccurrenceRate(headerUrl, "/");
            if (Num > 1)//doc,html 以2个"/"分割
            {
                twoUrl = motherUrl_1 + headerUrl_3;
                motherUrl_2 = motherUrl_1;
            }
            isSure = ifIsUrlExistence(twoUrl);
            if (!isSure)
            {
                //获取m3u8文件名doc,html
                motherUrl_2 = GetFileName(motherUrl.m3u8Url);
                //m3u8地址-文件名 
                motherUrl_2 = motherUrl.m3u8Url.Replace("/" + motherUrl_2, "");
                //头-相对地址
                twoUrl = motherUrl_2 + headerUrl_3;
            }
            if (!isSure)
            {
                isSure = ifIsUrlExistence(twoUrl);
            }
            if (!isSure)
            {
                motherUrl_2 = GetFileName(motherUrl.m3u8Url);
                string m3u8Url_3 = motherUrl.m3u8Url.Replace(motherUrl_2, "Saf");
                do
                {
                    motherUrl_2 = getHeaderHead(ref m3u8Url_3);
                    if (m3u8Url_3 == String.Empty) { break; }
                    twoUrl = motherUrl_2 + headerUrl_3;
                    isSure = ifIsUrlExistence(twoUrl);
                }
                while (!isSure && m3u8Url_3 != String.Empty);

                if (!isSure)
                {
                    twoUrl = String.Empty;
                    isSuccess = false;
                    Sharing.setTips("获取失败!");
                }
                else
                {
                    isSuccess = true;
                    Sharing.setTips("获取成功!");
                }
            }
            if (!headerUrl.Substring(0, 1).Equals("/"))
            {
                return motherUrl_2 + "/";
            }
            return motherUrl_2;
        }
       
        #endregion
       
        #region 解析相对路径的省略部分 从一文本中找另一个文本的头
        /// <summary>
        /// 解析相对路径的省略部分
        /// </summary>
        /// <param name="url">主地址信息</param>
        /// <param name="m3u8Txt">m3u8文本</param>
        /// <returns>返回解析的明细</returns>
        public List<Catalog_Struct> getCatalog(ref m3u8_Url url,string m3u8Txt)
        {
            // Parses text that was already fetched, the same way as the fetching overload. Nested
            // playlist references are refused instead of followed, and a single entry is not tried
            // as another playlist.
            List<Catalog_Struct> Catalog = new List<Catalog_Struct>();
            string M3U8Txt = String.Empty, Title = String.Empty;
            string url_2;
            bool isSuccess;
            bool isAES = false;
            url.analysisIsSuccess = true;
            try
            {
                if (RequestHeaders == null)
                {
                    RequestHeaders = new readHtml.RequestHeaders_class();
                    RequestHeaders._Referer = url.urlTxt;
                }
                Sharing.setTips("已发出请求");
                M3U8Txt = m3u8Txt;
                //判断m3u8文本是否合法
                if (M3U8Txt.IndexOf("#EXTM3U") < 0)
                {
                    Sharing.setTips("返回的数据错误\r\n原因:" + readHtml.HTTP._LastError);
                    return Catalog;
                }

                //判断此M3u8文本的下一个地址是否存在M3U8(重定向)
                if (Sharing.RegexGetText(M3U8Txt, @"(\.m3u8)", 1) != String.Empty)
                {
                    // Any .m3u8 in the text ends parsing here with an empty list. This keeps the
                    // call from the fetching overload to one level.
                    Sharing.setTips("数据无效!");
                }
                else
                {

                    Sharing.setTips("正在取相关信息");
                    url.Duration = getDuration(M3U8Txt);

                    //取Catalog集合的正确一条
                    List<string> getTop_1 = getFirst(M3U8Txt);
                    
                    //解析相对路径的省略部分
                    if (getTop_1.Count > 0)
                    {
                        Sharing.setTips("正在取视频分片的相对路径的省略部分");
                        url.Header = getHeaderHead(url, getTop_1[0], out url_2, out isSuccess);
                    }
                    else
                    {
                        Sharing.setTips("返回的数据错误\r\n原因:" + readHtml.HTTP._LastError);
                        return Catalog;
                    }
                    
                    if (!isSuccess)//获取失败
                    {
                        Sharing.setTips("解析失败");
                        return Catalog;
                    }
                    if (!url.analysisIsSuccess)
                    {
                        Sharing.setTips("解析失败");
                        return Catalog;
                    }

                    // 没有IV时向量取片段的媒体序列号,第一个片段的序号是EXT-X-MEDIA-SEQUENCE(缺省为0)
                    string mediaSequence = Sharing.RegexGetText(M3U8Txt, @"EXT-X-MEDIA-SEQUENCE:(\d+)", 1);
                    int serialNumbers = (mediaSequence == String.Empty ? 0 : Convert.ToInt32(mediaSequence)) - 1;
                    struct_KEY newKEY = new struct_KEY();
                    newKEY.m3u8Url = url.urlTxt;
                    newKEY.keyUrl = String.Empty;

                    isAES = OccurrenceRate(M3U8Txt, "(URI=)") > 1;
                    if (OccurrenceRate(M3U8Txt, "(IV=)") > 1)
                    {
                        isAES = true;
                    }
                    if (!isAES)
                    {
                        //获取密钥和向量
                        getKeyString(M3U8Txt, ref newKEY, ref url.errorTXT);
                    }

                    if (httpError)//IO错误弹窗
                    {
                        url.isEjectWindow = true;
                        Catalog.Clear();
                    }
                    else
                    {
                        string[] Buts = M3U8Txt.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                        Sharing.setTips("开始提取视频分片");
                        foreach (string but in Buts)
                        {
                            // 开始处理键→值
                            Title = deleteM3uLabel("#" + but);
                            if (isAES && OccurrenceRate(but, "(IV=|URI=)") > 0)
                            {
                                isSuccess = getKeyString(but, ref newKEY, ref url.errorTXT);
                            }
                            // 会把首尾的文本过滤掉
                            if (Title.Length >= 1)
                            {
                                serialNumbers++;
                                Catalog_Struct TS = new Catalog_Struct();
                                TS.title = serialNumbers.ToString();
                                TS.urlTxt = Title;
                                TS.completeUrlTxt = Sharing.RegexGetText(Title, @"(https{0,1}://)", 1) == String.Empty ? url.Header + Title : Title;
                                TS.Key = newKEY.Copy();
                                TS.Key.isEncryption = newKEY.keyWay != String.Empty;
                                if (TS.Key.isEncryption && TS.Key.IvValue == String.Empty)
                                {
                                    TS.Key.IvValue = SerialNumberToIv(serialNumbers);
                                }
                                if (httpError)//IO错误弹窗
                                {
                                    url.isEjectWindow = true;
                                    Catalog.Clear();
                                    break;
                                }
                                Catalog.Add(TS);
                            }
                        }
                    }
                }

                url.Extension = ".ts";
                if (Catalog.Count > 0)
                {
                    Sharing.setTips("分片提取成功");
                    Catalog = ResetTsName(Catalog);
                    url.analysisIsSuccess = Sharing.RegexGetText(Catalog[0].completeUrlTxt, @"(https{0,1}://)", 1) != String.Empty;
                }
                else
                {
                    Sharing.setTips("分片提取失败!");
                    url.analysisIsSuccess = false;
                }
            }
            catch (Exception ex)
            {
                Sharing.WriteBug(String.Format("发生位置:解析目录,原因:{0}", ex.Message));
                url.analysisIsSuccess = false;
            }
            return Catalog;
        }
        #endregion

        #region 转换片序号到向量
        /// <summary>
        /// 合并片序号到向量
        /// </summary>
        /// <param name="SerialNumber">序号</param>
        private string SerialNumberToIv(int SerialNumber)
        {
            //取AES不足16位
            StringBuilder IV = new StringBuilder();
            //序号 转为字节集 合并到向量集上
            byte[] bytes = BitConverter.GetBytes(SerialNumber);
            // The IV is the number as a 128-bit big-endian value, written like the playlist's
            // IV=0x... attribute. The 4 bytes go from the most significant one as two hex digits
            // each, then "0" pads on the left to 32 digits. Example: 300 gives "0x" plus
            // "0000000000000000000000000000012C".
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                // BitConverter gives the bytes in machine order. Walking from the last index puts
                // the most significant byte first on little-endian machines.
                IV.Append(bytes[i].ToString("X2"));
            }
            //剩余长度补0
            int sCount = 32 - IV.Length;
            // The loop always produces 8 hex digits, so 24 zeros are inserted.
            for (int i = 0; i < sCount; i++)
            {
                IV.Insert(0, "0");
            }
            return "0x" + IV.ToString();
        }
        #endregion 转换片序号到向量

        #region 解析相对路径的省略部分

        /// <summary>
        /// 解析相对路径的省略部分
        /// </summary>
        /// <param name="motherUrl">主地址信息</param>
        /// <param name="headerUrl">副地址信息(相对地址)</param>
        /// <param name="twoUrl">副地址信息(头地址)</param>
        /// <param name="isSuccess">获取是否成功</param>
        /// <returns>返回省略部分,副地址信息(头地址),获取是否成功,</returns>
        private string getHeaderHead(m3u8_Url motherUrl, string headerUrl, out string twoUrl, out bool isSuccess)
        {
            // Probes in the same order as the struct_KEY overload, but reads the base from Header
            // and the playlist address from urlTxt.
            twoUrl = "";
            isSuccess = true;

            motherUrl.urlTxt = Sharing.RegexGetText(motherUrl.urlTxt, @"(https{0,1}://.+(m3u8|\\n))", 1);

            if (Sharing.RegexGetText(headerUrl, @"(https{0,1}://)", 1) != String.Empty)
            {
                twoUrl = headerUrl;
                return "";
            }
            if (headerUrl == String.Empty)
            {
                return "";
            }
            bool isSure = false;
            string motherUrl_1 = Sharing.RegexGetText(motherUrl.urlTxt, @"(https{0,1}://.*?)/.+?m3u8", 1);
            // A Header kept from an earlier resolution is tried first. After a nested playlist was
            // followed, that is the nested playlist's base.
            string motherUrl_2 = motherUrl.Header;

            string headerUrl_3 = handleUrlSlash(headerUrl);

            if (motherUrl_2 != String.Empty)
            {
                twoUrl = (motherUrl_2.Substring(motherUrl_2.Length - 1, 1).EndsWith("/") ? motherUrl_2.Substring(0, motherUrl_2.Length - 1) : motherUrl_2) + headerUrl_3;
            }
            isSure = ifIsUrlExistence(twoUrl);
            if (isSure)
            {
                // Returned as stored, without the trailing '/' adjustment made at the end.
                return motherUrl.Header;
            }
            int Num = OccurrenceRate(headerUrl, "/");
            if (Num > 1)//doc,html 以2个"/"分割
            {
                twoUrl = motherUrl_1 + headerUrl_3;
                motherUrl_2 = motherUrl_1;
            }        
            isSure = ifIsUrlExistence(twoUrl);
            if (!isSure)
            {
                //获取m3u8文件名doc,html
                motherUrl_2 = GetFileName(motherUrl.urlTxt);
                //m3u8地址-文件名 
                motherUrl_2 = motherUrl.urlTxt.Replace("/" + motherUrl_2, "");
                //头-相对地址
                twoUrl = motherUrl_2 + headerUrl_3;
            }
            if (!isSure)
            {
                isSure = ifIsUrlExistence(twoUrl);
            }
            if (!isSure)
            {
                motherUrl_2 = GetFileName(motherUrl.urlTxt);
                string motherUrl_3 = motherUrl.urlTxt.Replace(motherUrl_2, "Saf");
                do
                {
                    motherUrl_2 = getHeaderHead(ref motherUrl_3);
                    if (motherUrl_3 == String.Empty) { break; }
                    twoUrl = motherUrl_2 + headerUrl_3;
                    isSure = ifIsUrlExistence(twoUrl);
                }
                while (!isSure && motherUrl_3 != String.Empty);

                if (!isSure)
                {
                    twoUrl = String.Empty;
                    isSuccess = false;
                    Sharing.setTips("获取失败!");
                }
                else
                {
                    Sharing.setTips("获取成功!");
                }
            }
            if (!headerUrl.Substring(0, 1).Equals("/"))
            {
                return motherUrl_2 + "/";
            }
            return motherUrl_2;
        }

        /// <summary>
        /// 将地址相对路径处理正常
        /// </summary>
        /// <param name="headerUrl">相对地址</param>
        /// <returns>以"/"开头的相对地址</returns>
        private string handleUrlSlash(string headerUrl)
        {
            // Needs a non-empty string; both callers return early on an empty headerUrl before
            // reaching this.
            if (!headerUrl[0].Equals('/'))
            {
                headerUrl = "/" + headerUrl;
            }
            return headerUrl;
        }

        /// <summary>
        /// 将max3u8地址重组 减一层地址
        /// </summary>
        /// <param name="motherUrl">地址</param>
        /// <returns>新的url</returns>
        private string getHeaderHead(ref string motherUrl)
        {
            try
            {
                int Index = motherUrl.LastIndexOf("/");
                // Four '/' are the two of the scheme, one after the host and at least one more, so
                // the walk never reaches the bare host.
                if (OccurrenceRate(motherUrl, "/") < 4 || Index < 0)//此处要根据url的总长以排除影响程序
                {
                    motherUrl = String.Empty;
                }
                else
                {
                    motherUrl = motherUrl.Substring(0, Index);
                }
            }
            catch
            {
                motherUrl = String.Empty;
            }

            return motherUrl;
        }
        #endregion

        #region 取一文本在指定文本中的出现次数
        /// <summary>
        /// 取文本中的出现次数
        /// </summary>
        /// <param name="Text">文本</param>
        /// <param name="RegexText">需要匹配的文本</param>
        /// <returns>匹配次数</returns>
        public static int OccurrenceRate(string Text, string RegexText)
        {
            // Counts regex matches without regard to case. An invalid pattern or null text gives 0
            // through the catch. Callers pass groups such as (URI=) and also plain '/', which
            // matches literally.
            try
            {
                Regex r = new Regex(RegexText, RegexOptions.IgnoreCase);
                MatchCollection m = r.Matches(Text);
                return m.Count;
            }
            catch
            {
                return 0;
            }
        }
        #endregion
       
        #region 取视频持续时间
        /// <summary>
        /// 取视频持续时间
        /// </summary>
        /// <param name="EXTM3U">m3u8文本</param>
        /// <returns>返回持续时间</returns>
        private double getDuration(string EXTM3U)
        {
            // Sums the numbers after each EXTINF: up to a comma or '#', so EXTINF:10.0, and
            // EXTINF:5.5, give 15.5. Each match needs a newline after it. Values are parsed with
            // the current culture, and a value that fails to parse ends the loop, keeping the sum
            // reached so far.
            double Duration = 0;
            try
            {
                #region "#EXTINF:10,"取值
                Regex r = new Regex("EXTINF:(.+?)(,|#).*?\\n", RegexOptions.IgnoreCase);
                MatchCollection m = r.Matches(EXTM3U);
                if (m.Count > 0)
                {
                    for (int i = 0; i < m.Count; i++)
                    {
                        Duration = Duration + Convert.ToDouble(m[i].Groups[1].Value);
                    }
                }
                #endregion
            }
            catch
            {
            }
            return Duration;
        }
        #endregion


        #region 判断地址是否存在
        /// <summary>
        /// 判断网站是否存在
        /// </summary>
        /// <param name="UrlT">网站地址</param>
        /// <returns>网站是否存在</returns>
        private bool ifIsUrlExistence(string UrlT)
        {
            #region 变量集
            // Only status 200 counts as existing. An empty address, any other status, or an
            // exception (recorded as -1) gives false. A 400 on HEAD is retried once with GET.
            int Stat_CodeInt = 0;     //状态码
            #endregion
            try
            {
                if (UrlT == String.Empty)
                {
                    return false;
                }
                Stat_CodeInt = readHtml.HTTP.TestWebPage(UrlT, "HEAD", RequestHeaders, cookie, Timeout);
                //部分cdn组织用的 nginx 很多用head无法访问,要先用get看看
                if (Stat_CodeInt == 400)
                {
                    Stat_CodeInt = readHtml.HTTP.TestWebPage(UrlT, "GET", RequestHeaders, cookie, Timeout);
                }
            }
            catch
            {
                Stat_CodeInt = -1;
            }

            if (Stat_CodeInt != 200)
            {
                return false;
            }
            return true;
        }
        #endregion


        #region 取文件名
        /// <summary>
        /// 取文件名
        /// </summary>
        /// <param name="UrlT">文件地址</param>
        /// <returns>取文件名</returns>
        private String GetFileName(String UrlT)
        {
            #region 变量集
            String FileName = "";   //文件名
            #endregion
            try
            {
                int webLength = UrlT.LastIndexOf('/');
                FileName = webLength > 1 ? UrlT.Substring(webLength + 1) : String.Empty;
                if (Sharing.RegexGetText(FileName, @"(.+?\.(m3u8|ts))", 1) == String.Empty)
                {
                    FileName = "";
                }
            }
            catch
            {
                FileName = "";
            }
            return FileName;
        }
        #endregion
    }
}
