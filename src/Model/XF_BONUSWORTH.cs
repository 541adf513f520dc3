using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 积分抵现规则
    /// </summary>
    [DataContract]
    public class XF_BONUSWORTH : SysbaseModel<XF_BONUSWORTH>
    {
        [PK]
        [DataMember]
        public string XF_BONUSWORTHID { get; set; }
        /// <summary>
        /// 是否删除 1:是,0:否
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
        /// <summary>
        /// 适用等级
        /// </summary>
        [DataMember]
        public string XF_GRADE { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        [DataMember]
        public decimal XF_SEQ { get; set; }
        /// <summary>
        /// 积分数
        /// </summary>
        [DataMember]
        public decimal EB_BASEBONUS { get; set; }
        /// <summary>
        /// 积分可抵金额
        /// </summary>
        [DataMember]
        public decimal EB_BASEBONUS_TO_AMOUNT { get; set; }
        /// <summary>
        /// 积分递增数
        /// </summary>
        [DataMember]
        public decimal EB_BONUS_INCREMENTAL { get; set; }
        /// <summary>
        /// 单笔最多抵扣金额
        /// </summary>
        [DataMember]
        public decimal EB_BASEBONUS_SINGLEMAX_AMOUNT { get; set; }
    }
}
