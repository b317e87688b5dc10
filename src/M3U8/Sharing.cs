/*
 * Static helpers shared by the program: regular-expression extraction, a size-capped text log
 * beside the executable, replacement of characters that Windows forbids in file names with
 * full-width forms, folder deletion, and sending tip text to the window's tips box. The three
 * regex helpers match case-insensitively and swallow exceptions. Callers therefore test for an
 * empty string, an empty array or -1 instead of catching. The other helpers also turn most
 * failures into silence or an unchanged result.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;
//程序辅助共享模块


namespace M3U8
{
    public static class Sharing
    {
        /// <summary>
        /// 当前主程序启动目录
        /// </summary>
        /// <returns></returns>
        public static string StartupPath()
        {
            var s = Application.StartupPath;
            // Only the last character is checked: a path that already ends in a backslash is
            // returned as is, and any other path gains one, so a file name can be appended
            // directly.
            return s.Substring(s.Length - 1, 1) != @"\" ? s + @"\" : s;
        }
        //获取正则表达式匹配的文本字符串
        public static string RegexGetText(string Text, string RegexText, int Index)
        {
            // Group Index 0 is the whole match and 1 the first parenthesised group. No match, an
            // invalid pattern or a null input all return an empty string, and so does an Index
            // beyond the pattern's groups.
            try
            {
                Match match = Regex.Match(Text, RegexText, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Groups[Index].Value;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }
        //获取正则表达式匹配的文本字符串
        public static string[] RegexGetTextLin(string Text, string RegexText, int Index)
        {
            // Group Index is collected from each match in order, so the array length equals the
            // match count. No match or an invalid pattern gives an empty array, never null.
            var RegexList = new List<string>();
            try
            {
                var MatchCollection = Regex.Matches(Text, RegexText, RegexOptions.IgnoreCase);
                if (MatchCollection.Count > 0)
                {
                    GroupCollection Groups;
                    foreach (Match match in MatchCollection)
                    {
                        Groups = match.Groups;
                        RegexList.Add(Groups[Index].Value);
                    }
                }
            }
            catch
            {
            }
            return RegexList.ToArray();
        }
        //获取正则表达式匹配的文本行数
        public static int RegexGetTextLinCount(string Text, string RegexText)
        {
            // -1 is kept only when an exception is thrown, as for an invalid pattern or null text.
            // Callers can tell that apart from 0, which means no match.
            int intCount = -1;
            try
            {
                var MatchCollection = Regex.Matches(Text, RegexText, RegexOptions.IgnoreCase);
                intCount = MatchCollection.Count;
            }
            catch
            {
            }
            return intCount;
        }
        //写入Bug记录
        public static void WriteBug(string Bugstring)
        {
            try
            {
                // Each entry ends in CR LF. The size check runs after the append, so once the file
                // passes 229376 bytes (224 × 1024) it is deleted along with the entry just
                // written, and the next call starts a new file. Any I/O error is ignored.
                System.IO.File.AppendAllText(Application.StartupPath + "\\Bug.txt", Bugstring + "\r\n");
                //超过224kb则重新记录
                if (System.IO.File.ReadAllBytes(Application.StartupPath + "\\Bug.txt").Length > 229376)
                {
                    System.IO.File.Delete(Application.StartupPath + "\\Bug.txt");
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 半角转换为全角
        /// </summary>
        /// <param name="inputString">需要转换的字符串</param>
        /// <returns></returns>
        private static string ToSBC(string inputString)
        {
            // Every code below 127 other than the space is shifted by 65248, control characters
            // included. For example 'A' (65) becomes 65313, the full-width A. Codes from 127 up
            // are left unchanged.
            var chrArray = inputString.ToCharArray();
            for (int i = 0; i < chrArray.Length; i += 1)
            {
                //半角空格
                if ((int)chrArray[i] == 32)
                {
                    //全角空格为12288，半角空格为32
                    chrArray[i] = (char)12288;
                }
                else if ((int)chrArray[i] < 127)
                {
                    //其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
                    chrArray[i] = (char)(chrArray[i] + 65248);
                }
            }
            return new string(chrArray);
        }
        /// <summary>
        /// 将文件名中的非法字符替换为全角字符
        /// </summary>
        /// <param name="txt">需要转换的字符串</param>
        /// <returns></returns>
        public static string removeIllegalChar(string txt)
        {
            // chr1 and chr2 are parallel arrays: the character at index s in chr1 is replaced by
            // the one at the same index in chr2, so both must keep the same length and order.
            char[] chr1 = new char[] {
            '<',
            '>',
            '/',
            '\\',
            '|',
            ':',
            '"',
            '*',
            '?'
        };
            char[] chr2 = new char[] {
            '＜',
            '＞',
            '／',
            '＼',
            '｜',
            '：',
            '＂',
            '＊',
            '？'
        };
            try
            {
                for (int s = 0; s <= chr1.Length - 1; s++)
                {
                    // A null txt throws here and is caught, so null is returned unchanged.
                    if (txt.IndexOf(chr1[s]) > -1)
                    {
                        txt = txt.Replace(chr1[s], chr2[s]);
                    }
                }
            }
            catch
            {
            }

            return txt;
        }

        public static void setTips(string TipsText)
        {
            // Control.Invoke runs Form1.textSetTxt on the thread that owns Widget.TipsBox, passing
            // the box and the text with a newline appended. It blocks until that call returns, so
            // worker threads can use setTips.
            Widget.TipsBox.Invoke(Form1.textSetTxt, Widget.TipsBox, TipsText + "\n");
        }
        //删除文件夹
        public static void DelectDir(string srcPath)
        {
            try
            {
                // Subdirectories are deleted recursively and files one by one before the folder
                // itself, because Directory.Delete without the recursive flag fails on a non-empty
                // folder. Any error, such as a locked file, ends the loop silently and leaves the
                // remaining entries in place.
                var dir = new System.IO.DirectoryInfo(srcPath);
                System.IO.FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                //返回目录中所有文件和子目录
                System.IO.DirectoryInfo subdir;
                foreach (System.IO.FileSystemInfo i in fileinfo)
                {
                    if (i is System.IO.DirectoryInfo)
                    {
                        //判断是否文件夹
                        subdir = new System.IO.DirectoryInfo(i.FullName);
                        subdir.Delete(true);
                        //删除子目录和文件
                    }
                    else
                    {
                        System.IO.File.Delete(i.FullName);
                        //删除指定文件
                    }
                }
                System.IO.Directory.Delete(srcPath);
                //删除已空文件夹

            }
            catch
            {

            }
        }
        /// <summary>
        /// Shared, mutable path that starts empty until some code assigns it.
        /// </summary>
        public static string ffmpegPath = string.Empty;
    }
}
