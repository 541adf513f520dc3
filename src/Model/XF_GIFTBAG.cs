using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 礼包 (XF_GIFTBAG). 键 XF_GIFTBAGID; EB_ISDELETE 为软删除标志.
    /// </summary>
    [DataContract]
    public class XF_GIFTBAG : SysbaseModel<XF_GIFTBAG>
    {
        [DataMember]
        [PK]
        public string XF_GIFTBAGID { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
    }

    /// <summary>
    /// 礼包内容 (XF_GIFTBAG_EXT), 按 XF_GIFTBAGID 归属礼包.
    /// </summary>
    [DataContract]
    public class XF_GIFTBAG_EXT : SysbaseModel<XF_GIFTBAG_EXT>
    {
        [DataMember]
        public string XF_GIFTBAGID { get; set; }
        /// <summary>
        /// 类型 0:券 1:积分
        /// </summary>
        [DataMember]
        public string XF_TYPE { get; set; }
        /// <summary>
        /// 数量（券张数或积分）
        /// </summary>
        [DataMember]
        public decimal XF_VALUE { get; set; }
        [DataMember]
        public string XF_TICKETID { get; set; }
    }
}
