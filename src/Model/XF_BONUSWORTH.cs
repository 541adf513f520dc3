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
    }
}
