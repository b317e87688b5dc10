namespace M3U8
{
    /// <summary>
    /// 程序资源
    /// </summary>
    internal static class Resource1
    {
        /// <summary>
        /// 片段索引xml的模板,根节点带URL,isEncryption,Key属性
        /// </summary>
        internal static string XmlTxt = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<M3U8 URL=\"\" isEncryption=\"\" Key=\"\" />";
    }
}
