namespace M3U8
{
    /// <summary>
    /// 解析出此视频的信息
    /// </summary>
    public struct mediaInformation
    {
        /// <summary>
        /// 分辨率
        /// </summary>
        public string resolvingPower;
        /// <summary>
        /// 视频长度
        /// </summary>
        public string duration;
    }
}
