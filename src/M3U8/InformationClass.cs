using System.Collections.Generic;

namespace M3U8
{
    /// <summary>
    /// 此软件的一些基本参数
    /// </summary>
    public struct parameter
    {
        /// <summary>
        /// parameter is a value type, so changing a copy does not change the settings it came from.
        /// </summary>
        public int mergeMode;
        /// <summary>
        /// 开启多少线程
        /// </summary>
        public int NumberOfTasks;
        /// <summary>
        /// 连接服务器超时时间
        /// </summary>
        public int Timeout;
    }

    /// <summary>
    /// 合并文件的参数
    /// </summary>
    public struct struct_mergeParameter
    {
        /// <summary>
        /// 合并方式
        /// </summary>
        public byte mergeWay;
        /// <summary>
        /// 保存位置
        /// </summary>
        public string savePath;
        /// <summary>
        /// 保存文件名
        /// </summary>
        public string saveFileName;
        /// <summary>
        /// 是否真实资源加密
        /// </summary>
        public bool isKey;
        /// <summary>
        /// 真实资源的Key
        /// </summary>
        public string key;
        /// <summary>
        /// 资源的偏移量
        /// </summary>
        public byte IvClass;
        /// <summary>
        /// struct_mergeParameter is a struct, but tsPath is a reference, so copies share one list.
        /// For decryption in HttpReadFile an IV string must come to 16 UTF-8 bytes.
        /// </summary>
        public string IvValue;
        /// <summary>
        /// ts资源位置合集
        /// </summary>
        public List<string> tsPath;
    }

    /// <summary>
    /// m3u8文档
    /// </summary>
    public class m3u8_Url
    {
        /// <summary>
        /// 是否需要打开自动弹出窗口
        /// </summary>
        public bool isEjectWindow = false;
        /// <summary>
        /// 分析任务是否成功
        /// </summary>
        public bool analysisIsSuccess = false;
        /// <summary>
        /// 任务链接
        /// </summary>
        public string urlTxt = string.Empty;
        /// <summary>
        /// 文件下载使用的Header头
        /// </summary>
        public string Header = string.Empty;
        /// <summary>
        /// 文件下载时保存合并保存的路径
        /// </summary>
        public string savePath = string.Empty;
        /// <summary>
        /// 保存的文件名
        /// </summary>
        public string fileName = string.Empty;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string errorTXT = string.Empty;
        public double Duration;
        public string Extension;
    }

    /// <summary>
    /// Despite its name this is a class. Key starts as null and must be checked before use.
    /// </summary>
    public class Catalog_Struct
    {
        public string title;
        public string urlTxt;
        public string completeUrlTxt;
        public struct_KEY Key;
    }
    /// <summary>
    /// 关键类
    /// </summary>
    public class struct_KEY
    {
        /// <summary>
        /// The string fields start empty rather than null.
        /// </summary>
        public bool isEncryption = false;
        /// <summary>
        /// 真实资源:K是Key,I是IV
        /// </summary>
        public string keyWay = string.Empty;
        /// <summary>
        /// 真实资源的Key
        /// </summary>
        public string key = string.Empty;
        public string IvValue = string.Empty;
        /// <summary>
        /// ts地址也有残缺
        /// </summary>
        public string defectUrl = string.Empty;
        public string m3u8Url = string.Empty;
        public string keyUrl = string.Empty;

        /// <summary>
        /// 复制一份,每个片段持有自己的密钥和向量
        /// </summary>
        public struct_KEY Copy()
        {
            return (struct_KEY)MemberwiseClone();
        }
    }

    /// <summary>
    /// 广告通知
    /// </summary>
    public class struct_Advertisement
    {
        /// <summary>
        /// 广告域名
        /// </summary>
        public string domainName;
        /// <summary>
        /// 用户拒绝此次广告,以免下次继续提示
        /// </summary>
        public int entryNumber;
    }
}
