using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 付款方式 (XF_TENDER). 键 XF_TENDERID; EB_ISBONUS / XF_ISSALESGIFT_TICKET 为 "1"/"0" 标志.
    /// </summary>
    [DataContract]
    public class XF_TENDER : SysbaseModel<XF_TENDER>
    {
        [DataMember]
        [PK]
        public string XF_TENDERID { get; set; }
        [DataMember]
        public string EB_ISBONUS { get; set; }
        [DataMember]
        public string XF_ISSALESGIFT_TICKET { get; set; }
    }

    /// <summary>
    /// 原因码 (XF_REASON). 键 XF_REASONCODE.
    /// </summary>
    [DataContract]
    public class XF_REASON : SysbaseModel<XF_REASON>
    {
        [DataMember]
        [PK]
        public string XF_REASONCODE { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
    }
}
