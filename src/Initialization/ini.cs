/*
 * Reads and writes settings in a Windows INI file: key reads and writes go through the kernel32
 * profile-string functions, while section and key deletion and the listing methods read the whole
 * file as GB2312 text, edit or scan it, and write it back. Instance members use the path held in
 * iniFilePath, so that path must be set (by the constructor or _iniFilePath) before any of them
 * run; the static overloads take the path on each call. Typed getters for int, double, float and
 * bool all read the raw text first and fall back to the caller's initial value when parsing fails.
 * A separate group of static helpers sniffs a file's text encoding from its first bytes.
 */
using System;

using System.IO;

using System.Collections.Generic;

using System.Text;

using System.Runtime.InteropServices;

using System.Text.RegularExpressions;




namespace Initialization

{
    internal class ini

    {

        /// <summary>
        /// Copies the value of key in section into retVal, writing at most size characters
        /// including the terminator; when the key or section is absent it copies def instead.
        /// </summary>
        [DllImport("kernel32")]

        private static extern int GetPrivateProfileString(

           string section,

           string key,

           string def,

           StringBuilder retVal,

           int size,

           string filePath);



        /// <summary>
        /// Writes key=val into section of the file, adding the section and key when they are not
        /// yet present.
        /// </summary>
        [DllImport("kernel32")]

        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);



        public string _iniFilePath { get { return iniFilePath; } set { iniFilePath = value; } }



        /// <summary>
        /// Stays empty until a constructor or _iniFilePath sets it; every instance method reads and
        /// writes this one path.
        /// </summary>
        private string iniFilePath = String.Empty;



        /// <summary>
        /// Creates an empty file at iniPath when none exists, so later reads and writes have a
        /// target.
        /// </summary>
        public ini(string iniPath)

        {

            iniFilePath = iniPath;

            if (!File.Exists(iniFilePath))

            {

                foundIni(false);

            }

        }



        /// <summary>
        /// Leaves the path empty; set _iniFilePath before calling any instance method.
        /// </summary>
        public ini()

        {

        }



        /// <summary>
        /// With false, an existing file is kept and true is returned. With true, the file is
        /// created or cut to empty even when it exists. Returns false when writing throws, for
        /// example on an unwritable path.
        /// </summary>
        public bool foundIni(bool ifIniExist)

        {

            try

            {

                if (!ifIniExist && File.Exists(iniFilePath))

                {

                    return true;

                }



                // A null content writes no text, so the result is an empty file.
                File.WriteAllText(iniFilePath, null, Encoding.GetEncoding("gb2312"));

                return File.Exists(iniFilePath);

            }

            catch

            {

                return false;

            }

        }



        /// <summary>
        /// Sniffs the encoding again from the file on each access.
        /// </summary>
        public Encoding _getEncoded { get { return getEncoding(iniFilePath); } }





        /// <summary>
        /// Wraps the two-argument overload and discards the BOM flag.
        /// </summary>
        public static Encoding getEncoding(string txtFileRoute)

        {

            bool isBeltSign = false;

            Encoding enc = getEncoding(txtFileRoute, out isBeltSign);

            return enc;

        }



        /// <summary>
        /// Returns Encoding.Default for a missing or empty file and when reading throws. Otherwise
        /// it reads at most the first three bytes and lets GetType pick the encoding. isBeltSign
        /// reports whether GetType matched one of its fixed byte patterns.
        /// </summary>
        public static Encoding getEncoding(string txtFileRoute, out bool isBeltSign)

        {

            Encoding enc = Encoding.Default;

            isBeltSign = false;

            FileStream fs = null;

            byte[] beltSigns = null;



            try

            {

                if (!File.Exists(txtFileRoute))

                {

                    return enc;

                }



                fs = new FileStream(txtFileRoute, FileMode.Open, FileAccess.Read);

                if (fs.Length < 1)

                {

                    return enc;

                }



                // Files of one or two bytes get a buffer of that exact length, so GetType sees
                // fewer than three bytes and skips its three-byte checks.
                if (fs.Length > 2)

                {

                    beltSigns = new byte[3];

                }

                else

                {

                    beltSigns = new byte[fs.Length];

                }



                // If the read returns fewer bytes than requested, enc stays Encoding.Default.
                if (fs.Read(beltSigns, 0, beltSigns.Length) >= beltSigns.Length)

                {

                    enc = GetType(beltSigns, ref isBeltSign);

                }

            }

            catch

            {

                isBeltSign = false;

            }

            finally

            {

                if (fs != null)

                {

                    fs.Close();

                    fs.Dispose();

                }

            }



            return enc;

        }



        /// <summary>
        /// Checks run in a fixed order: three fixed three-byte patterns (each giving UTF8 with
        /// isBeltSign true), then two two-byte patterns (BigEndianUnicode, then Unicode, both with
        /// the flag true), then the UTF-8 validity test on the same few bytes (UTF8, flag false).
        /// If none match, Encoding.Default is kept.
        /// </summary>
        private static Encoding GetType(byte[] byteS, ref bool isBeltSign)

        {

            Encoding enc = Encoding.Default;

            // One byte is not enough for any pattern, so the default is returned.
            if (byteS.Length < 2)

            {

                return enc;

            }



            if (byteS.Length > 2 && byteS[0] == 227 && byteS[1] == 128 && byteS[2] == 128)

            {

                enc = Encoding.UTF8;

                isBeltSign = true;

            }

            else if (byteS.Length > 2 && byteS[0] == 13 && byteS[1] == 10 && byteS[2] == 45)

            {

                enc = Encoding.UTF8;

                isBeltSign = true;

            }

            else if (byteS.Length > 2 && byteS[0] == 239 && byteS[1] == 187 && byteS[2] == 191)

            {

                enc = Encoding.UTF8;

                isBeltSign = true;

            }

            else if (byteS[0] == 254 && byteS[1] == 255)

            {

                enc = Encoding.BigEndianUnicode;

                isBeltSign = true;

            }

            else if (byteS[0] == 255 && byteS[1] == 254)

            {

                enc = Encoding.Unicode;

                isBeltSign = true;

            }

            else if (IsUTF8Bytes(byteS))

            {

                enc = Encoding.UTF8;

                isBeltSign = false;

            }



            return enc;

        }



        /// <summary>
        /// Walks the bytes and counts the continuation bytes each lead byte announces. Example
        /// {0xC3, 0xA9, 0x41}: 0xC3 shifts to 0x86 (high bit set, counter 2), then to 0x0C (stop).
        /// 0xA9 &amp; 0xC0 is 0x80, so it is accepted and the counter drops to 1. 0x41 is below
        /// 0x80. The result is true.
        /// </summary>
        public static bool IsUTF8Bytes(byte[] data)      // Predict if the byte[] is Utf8; if error, return false;

        {

            // 1 means the next byte starts a new character; a value above 1 means that many bytes,
            // minus one, must still follow.
            int charByteCounter = 1;      //计算当前正分析的字符应还有的字节数

            byte curByte;               //当前分析的字节.

            int iLast = data.Length;

            for (int i = 0; i < iLast; i++)

            {

                curByte = data[i];

                if (charByteCounter == 1)

                {

                    // Bytes below 0x80 are single-byte characters and leave the counter at 1.
                    if (curByte >= 0x80)

                    {

                        //判断当前

                        while (((curByte <<= 1) & 0x80) != 0)

                        {

                            charByteCounter++;

                        }

                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　

                        if (charByteCounter == 1 || charByteCounter > 6)

                        {

                            return false;

                        }

                    }

                }

                else

                {

                    //若是UTF-8 此时第一位必须为1

                    if ((curByte & 0xC0) != 0x80)

                    {

                        return false;

                    }



                    charByteCounter--;

                }

            }



            // A character cut off at the end of the data, such as a four-byte lead within a
            // three-byte sample, makes the result false.
            if (charByteCounter > 1)

            {

                return false;

            }



            return true;

        }



    

        #region 实例方法



        /// <summary>

        /// 读[实例方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <param name="initial"></param>

        /// <returns></returns>

        public string GetKeyText(string lpApplicationName, string lpKeyName, string initial)

        {

            // Returns initial when the key is missing. The 255-character buffer holds at most 254
            // characters of the value, so a longer value comes back cut short. The native call's
            // return value is not checked.
            try

            {

                StringBuilder strBuilder = new StringBuilder(255);

                GetPrivateProfileString(lpApplicationName, lpKeyName, initial, strBuilder, 255, iniFilePath);



                return strBuilder.ToString();

            }

            catch

            {

                return initial;

            }

        }



        /// <summary>
        /// Same as the overload above with an empty default, so a missing key and an empty value
        /// both give "".
        /// </summary>
        public string GetKeyText(string lpApplicationName, string lpKeyName)

        {

            try

            {

                StringBuilder strBuilder = new StringBuilder(255);

                GetPrivateProfileString(lpApplicationName, lpKeyName, "", strBuilder, 255, iniFilePath);



                return strBuilder.ToString();

            }

            catch

            {

                return "";

            }

        }



        /// <summary>

        /// 写[实例方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <param name="textValue"></param>

        /// <returns></returns>

        public bool SetKeyText(string lpApplicationName, string lpKeyName, string textValue)

        {

            try

            {

                // A missing file is first created empty through foundIni(false); if that fails,
                // nothing is written.
                if (!File.Exists(iniFilePath) && !foundIni(false))

                {

                    return false;

                }



                WritePrivateProfileString(lpApplicationName, lpKeyName, textValue, iniFilePath);

                // Success means the value reads back unchanged. A value longer than the read
                // buffer holds reads back shortened, so the result is false even though it was
                // written.
                return this.GetKeyText(lpApplicationName, lpKeyName) == textValue;

            }

            catch

            {

                return false;

            }

        }



        /// <summary>

        /// 去除节点[实例方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <returns></returns>

        public bool DeleteApplication(string lpApplicationName)

        {

            try

            {

                if (!File.Exists(iniFilePath))

                {

                    return false;

                }



                // The file is read and later rewritten as GB2312 whatever encoding it actually
                // has.
                string strFileText = File.ReadAllText(iniFilePath, Encoding.GetEncoding("gb2312"));

                int len_char = lpApplicationName.Length;



                // Matches the first "[name]" anywhere in the text, ignoring case as the INI API
                // does, not only at a line start.
                int thisStartIndex = strFileText.IndexOf("[" + lpApplicationName + "]", StringComparison.OrdinalIgnoreCase);

                if (thisStartIndex > -1)

                {



                    string strParam = string.Empty;

                    // The search starts at the header's ']' and looks for the next '[' at a line
                    // start, so a '[' inside a value of this section does not end it.
                    int nextStartIndex = strFileText.IndexOf("\n[", thisStartIndex + (len_char + 1));



                    if (nextStartIndex == -1)

                    {

                        // With no later section, strParam stays empty, so everything from the
                        // header to the end of the file is removed.
                        nextStartIndex = strFileText.Length - thisStartIndex;

                    }

                    else

                    {

                        strParam = strFileText.Substring(nextStartIndex);

                    }



                    // Example "[a]\nk=1\n[b]\nx=2", deleting "a": the header is at 0 and "\n[" is
                    // found at 7. Keeping text before 0 plus text from 7 gives "\n[b]\nx=2".
                    string newsStrText = strFileText.Substring(0, thisStartIndex) + strParam;



                    File.WriteAllText(iniFilePath, newsStrText, Encoding.GetEncoding("gb2312"));

                }

                else

                {

                    return false;

                }



                return true;

            }

            catch

            {

                return false;

            }

        }



        public bool DeleteIniItem(string lpApplicationName, string lpKeyName)

        {

            try

            {

                if (!File.Exists(iniFilePath))

                {

                    return false;

                }



                // Writes a marker value into the key, which also creates the key and section if
                // they are absent. The key's line is then located by finding that marker in the
                // raw text.
                this.SetKeyText(lpApplicationName, lpKeyName, "LJT5478538908543521");



                int len_char = lpApplicationName.Length;

                string strFileText = File.ReadAllText(iniFilePath, Encoding.GetEncoding("gb2312"));

                int thisStartIndex = strFileText.IndexOf("[" + lpApplicationName + "]", StringComparison.OrdinalIgnoreCase);



                // The next section starts at a '[' at a line start; a '[' inside a value is not one.
                int nextStartIndex = strFileText.IndexOf("\n[", thisStartIndex + (len_char + 1));
                // Takes the first occurrence of the marker in the text, searching from index 1.
                int ingIndex = strFileText.IndexOf("LJT5478538908543521", 1);

                // The line to remove runs from the newline before the marker to the newline after
                // it.
                int belStartIndex = strFileText.LastIndexOf("\n", ingIndex);

                int secStartIndex = strFileText.IndexOf("\n", ingIndex);



                // Returns false if the marker sits before the section header or its line ends past
                // the next section header.
                if (ingIndex < thisStartIndex || (nextStartIndex != -1 && secStartIndex > nextStartIndex))

                {

                    return false;

                }



                string strParam = string.Empty;



                if (secStartIndex == -1)

                {

                    secStartIndex = strFileText.Length;

                }

                else

                {

                    strParam = strFileText.Substring(secStartIndex);

                }



                // With CRLF endings, "[s]\r\nk=M\r\nz=1" keeps "[s]\r" and restarts at the "\n"
                // before "z=1". The result is "[s]\r\nz=1", so the line pair stays intact.
                string newsStrText = strFileText.Substring(0, belStartIndex) + strParam;

                File.WriteAllText(iniFilePath, newsStrText, Encoding.GetEncoding("gb2312"));

                return true;

            }

            catch

            {

                return false;

            }

        }



        /// <summary>
        /// Scans the file line by line and returns the name between a leading '[' and the first
        /// ']'. A missing file gives an empty list. If a read or substring throws, the names
        /// gathered so far are returned.
        /// </summary>
        public List<string> GetApplicationNameList()

        {

            List<string> applicationNameList = new List<string>();

            if (!File.Exists(iniFilePath))

            {

                return applicationNameList;

            }



            StreamReader sr = null;

            try

            {

                string strReadLine = String.Empty;

                sr = new StreamReader(iniFilePath, Encoding.GetEncoding("gb2312"));

                while (!sr.EndOfStream)

                {

                    strReadLine = sr.ReadLine();

                    // The line must be non-empty and start with '['. The character at the first
                    // ']' is then compared with '['. On a line with no ']', IndexOf gives -1 and
                    // Substring throws, which ends the scan through the catch.
                    if (strReadLine.Length > 0 && strReadLine.Substring(0, 1) == "[" && String.Compare(strReadLine.Substring(strReadLine.IndexOf("]"), 1), strReadLine.Substring(0, 1)) > 0)

                    {

                        // "[abc]x" yields "abc": length is the index of ']' (4) minus 1.
                        applicationNameList.Add(strReadLine.Substring(1, strReadLine.IndexOf("]") - 1));

                    }

                }



                return applicationNameList;

            }

            catch

            {

                return applicationNameList;

            }

            finally

            {

                if (sr != null)

                {

                    sr.Close();

                }

            }

        }



        /// <summary>
        /// Returns the text before each '=' in the named section, in file order. A missing file, a
        /// missing section, or a section with no '=' gives an empty list.
        /// </summary>
        public List<string> GetKeyNameList(string lpApplicationName)

        {

            List<string> keyNameList = new List<string>();

            try

            {

                if (!File.Exists(iniFilePath))

                {

                    return keyNameList;

                }



                string strFileText = File.ReadAllText(iniFilePath, Encoding.GetEncoding("gb2312"));

                // Unlike the delete methods, this header search is case-sensitive.
                int thisStartIndex = strFileText.IndexOf("[" + lpApplicationName + "]");



                if (thisStartIndex == -1) return keyNameList;



                // The section is taken to end at the next '[' anywhere after the header, not only
                // at a line start.
                int nextStartIndex = strFileText.IndexOf("[", thisStartIndex + (lpApplicationName.Length + 1));

                string strParam = string.Empty;

                if (nextStartIndex == -1)

                {

                    strParam = strFileText.Substring(thisStartIndex);

                }

                else

                {

                    int strLength = nextStartIndex - thisStartIndex;

                    strParam = strFileText.Substring(thisStartIndex, strLength);

                }



                if (strParam.IndexOf('=') == -1) return keyNameList;



                // '.' does not match a newline, so each match takes the text from the current scan
                // position up to the first '=' on the same line. The header line has no '=', so it
                // yields no key.
                Regex rgx = new Regex(@"(.+?)=", RegexOptions.IgnoreCase);

                MatchCollection matches = rgx.Matches(strParam);

                if (matches.Count < 1) return keyNameList;



                for (int n = 0; n < matches.Count; n++)

                {

                    keyNameList.Add(matches[n].Groups[1].Value);

                }



                return keyNameList;

            }

            catch

            {

                return keyNameList;

            }

        }

        #endregion



        #region Int类型值

        /// <summary>

        /// 获取Int类型[实例方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public int GetKeyInt(string lpApplicationName, string lpKeyName, int initial)

        {

            //检验文本是够为数值

            string strText = this.GetKeyText(lpApplicationName, lpKeyName);



            // An empty, missing or non-integer value gives initial. For example, "12" gives 12,
            // while "12.5" and "" give initial.
            int result = 0;

            if (int.TryParse(strText, out result))

            {

                return result;

            }

            return initial;

        }

        #endregion



        #region Double类型值

        /// <summary>

        /// 获取Double类型[实例方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public double GetKeyDouble(string lpApplicationName, string lpKeyName, double initial)

        {

            try

            {

                string strText = this.GetKeyText(lpApplicationName, lpKeyName);



                double result = 0;

                // double.TryParse and float.TryParse use the current culture, so the decimal
                // separator they accept follows the machine's settings.
                if (double.TryParse(strText, out result))

                {

                    return result;

                }

                return initial;

            }

            catch

            {

                return initial;

            }

        }

        #endregion



        #region Float类型值

        /// <summary>

        /// 获取Float类型[实例方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public float GetKeyFloat(string lpApplicationName, string lpKeyName, float initial)

        {

            try

            {

                string strText = this.GetKeyText(lpApplicationName, lpKeyName);



                float result = 0;

                if (float.TryParse(strText, out result))

                {

                    return result;

                }

                return initial;

            }

            catch

            {

                return initial;

            }

        }

        #endregion



        #region Bool类型值

        /// <summary>

        /// 获取Bool类型[实例方法] (true,假)

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public bool GetKeyBool(string lpApplicationName, string lpKeyName, bool initial)

        {

            try

            {

                string strText = this.GetKeyText(lpApplicationName, lpKeyName);



                bool result = initial;

                // Case-insensitive for "true" and "false", and also accepts the two listed Chinese
                // words. Any other text, including an empty or missing value, gives initial.
                switch (strText.ToLower())

                {

                    case "true":

                        result = true;

                        break;

                    case "false":

                        result = false;

                        break;

                    case "假":

                        result = false;

                        break;

                    case "真":

                        result = true;

                        break;

                    default: result = initial;

                        break;

                }



                return result;

            }

            catch

            {

                return initial;

            }

        }

        #endregion



        #region 方法



        /// <summary>

        /// 读[方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public static string GetKeyText(string iniPath, string lpApplicationName, string lpKeyName, string initial)

        {

            // Static form of the read that takes the file path on each call; it has the same
            // default and 255-character buffer rules.
            try

            {

                StringBuilder strBuilder = new StringBuilder(255);

                GetPrivateProfileString(lpApplicationName, lpKeyName, initial, strBuilder, 255, iniPath);



                return strBuilder.ToString();

            }

            catch

            {

                return initial;

            }

        }



        /// <summary>

        /// 写[方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public static bool SetKeyText(string iniPath, string lpApplicationName, string lpKeyName, string textValue)

        {

            try

            {

                if (!File.Exists(iniPath))

                {

                    // A missing file is created holding a single space before the native write.
                    File.WriteAllText(iniPath, " ", Encoding.GetEncoding("gb2312"));

                }



                WritePrivateProfileString(lpApplicationName, lpKeyName, textValue, iniPath);

                // Returns true only when the value reads back identical, as in the instance
                // SetKeyText.
                return GetKeyText(iniPath, lpApplicationName, lpKeyName, "") == textValue;

            }

            catch

            {

                return false;

            }

        }





        /// <summary>

        /// 获取Int类型[方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public static int GetKeyInt(string iniPath, string lpApplicationName, string lpKeyName, int initial)

        {

            //检验文本是够为数值

            string strText = GetKeyText(iniPath, lpApplicationName, lpKeyName, "");



            // A missing key reads as "", which fails TryParse and returns initial.
            int result = 0;

            if (int.TryParse(strText, out result))

            {

                return result;

            }

            return initial;

        }





        /// <summary>

        /// 获取Bool类型[方法]

        /// </summary>

        /// <param name="lpApplicationName"></param>

        /// <param name="lpKeyName"></param>

        /// <returns></returns>

        public static bool GetKeyBool(string iniPath, string lpApplicationName, string lpKeyName, bool initial)

        {

            try

            {

                // The default passed in is initial as "True" or "False", which the switch
                // lowercases. A missing key therefore maps back to initial through the matching
                // case.
                string strText = GetKeyText(iniPath, lpApplicationName, lpKeyName, initial.ToString());



                bool result = initial;

                switch (strText.ToLower())

                {

                    case "true":

                        result = true;

                        break;

                    case "false":

                        result = false;

                        break;

                    case "假":

                        result = false;

                        break;

                    case "真":

                        result = true;

                        break;

                    default: result = initial;

                        break;

                }



                return result;

            }

            catch

            {

                return initial;

            }

        }

        #endregion

    }

}
