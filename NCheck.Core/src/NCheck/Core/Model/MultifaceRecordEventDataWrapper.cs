using System;

namespace NCheck.Core.Model
{
    /// <summary>
    /// 多体征记录结构体
    /// </summary>
    public class MultifaceRecordEventDataWrapper
    {
        /// <summary>
        /// 时间,必填
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 时区, 1-东八区，2-东九区
        /// </summary>
        public int TimeZone { get; set; }

        /// <summary>
        /// 纬度，5位小数
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// 经度， 5位小数
        /// </summary>
        public double Lon { get; set; }

        /// <summary>
        /// 地址信息
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 旁路记录。 也就是是不是紧急通行
        /// </summary>
        public string Bypass { get; set; }

        /// <summary>
        /// 人员身份， 人员的唯一标识
        /// </summary>
        public long PersonID { get; set; }

        /// <summary>
        /// 身份数据类型，
        /// </summary>
        public PeripheralType IdDataType { get; set; }

        /// <summary>
        /// 身份数据， 与 IdDataType 共同确定身份数据
        /// </summary>
        public string PeripheralCode { get; set; }

        /// <summary>
        /// 现场图片路径
        /// </summary>
        public string ImagePath { get; set; }
    }
}
