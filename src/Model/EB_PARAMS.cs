/*
 * Data contracts for system settings and reference tables: a key-value parameter table, custom
 * dates, a date-to-zodiac table and exception records, each derived from SysbaseModel<T>.
 * Parameter values are strings whatever they hold, so readers must convert them.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 系统参数
    /// </summary>
    [DataContract]
    public class EB_PARAMS : SysbaseModel<EB_PARAMS>
    {
        /// <summary>
        /// STR_KEY is the only [PK], so there is one value per key.
        /// </summary>
        [PK]
        [DataMember]
        public string STR_KEY { get; set; }
        [DataMember]
        public string STR_VALUE { get; set; }
    }

    /// <summary>
    /// 自定义日期
    /// </summary>
    [DataContract]
    public class EB_CUSTOMDATE : SysbaseModel<EB_CUSTOMDATE>
    {
        /// <summary>
        /// EB_DATE is a string and forms a composite key with EB_CALENDARTYPE, so the same date can
        /// appear once per calendar type.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_DATE { get; set; }
        [PK]
        [DataMember]
        public string EB_CALENDARTYPE { get; set; }
    }

    /// <summary>
    /// 日期对照表（生肖）
    /// </summary>
    [DataContract]
    public class EB_DMTABLE_DATE : SysbaseModel<EB_DMTABLE_DATE>
    {
        /// <summary>
        /// Rows are keyed by their start date EB_FROM only; no end date is stored.
        /// </summary>
        [PK]
        [DataMember]
        public DateTime EB_FROM { get; set; }
        [DataMember]
        public string EB_ZODIAC { get; set; }
    }

    /// <summary>
    /// 异常记录
    /// </summary>
    [DataContract]
    public class EB_EXCEPTION : SysbaseModel<EB_EXCEPTION>
    {
        /// <summary>
        /// Exception rows key on EB_ID; every other field, including EB_LINE, is a string.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_ID { get; set; }
        [DataMember]
        public string EB_API_NAME { get; set; }
        [DataMember]
        public string EB_CODE { get; set; }
        [DataMember]
        public string EB_CONTENT { get; set; }
        [DataMember]
        public string EB_ENTRANCE { get; set; }
        [DataMember]
        public string EB_EXNAME { get; set; }
        [DataMember]
        public string EB_FUNC { get; set; }
        [DataMember]
        public string EB_FUNCCLASS { get; set; }
        [DataMember]
        public string EB_GROUP { get; set; }
        [DataMember]
        public string EB_GUESS { get; set; }
        [DataMember]
        public string EB_LINE { get; set; }
        [DataMember]
        public string EB_NICKNAME { get; set; }
        [DataMember]
        public string EB_PATH { get; set; }
        [DataMember]
        public string EB_SOLUTION { get; set; }
        [DataMember]
        public string EB_USER { get; set; }
    }
}
