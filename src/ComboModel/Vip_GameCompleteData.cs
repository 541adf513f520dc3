/*
 * Defines the nested data contracts that carry members' game eligibility. Vip_GameCompleteData
 * holds a list of VipGameInfo, and each entry pairs an XF_VIPGAME record and its XF_VIPGAMEGRADE
 * rule, both from CRM3_0.Model, with a list of VIPGameType_Info. Each of those gives a value and
 * one VIPGameGift_Info, which in turn lists XF_VIPGAMEGIFT_EXT_Info detail rows. None of these
 * types has methods; they only carry the tree.
 */
using System;
using System.Collections.Generic;

namespace VIPCoreLibrary.ComboModel
{
    #region 会员游戏资格业务合一体完整数据
    /// <summary>
    /// Root of the tree. The list has no initializer, so it stays null until it is assigned or
    /// deserialized, and readers must handle both null and an empty list.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class Vip_GameCompleteData
    {
        #region 属性
        /// <summary>
        /// 会员游戏信息
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<VipGameInfo> VipGameInfo { get; set; }
        #endregion
    }
    #endregion

    #region 会员游戏信息
    /// <summary>
    /// With IsReference = true, a VIPGameType_Info or gift object shared by several entries is
    /// serialized once and restored as the same instance. Changing it through one entry therefore
    /// changes it for all of them.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class VipGameInfo
    {
        #region 属性
        /// <summary>
        /// 会员游戏资格
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CRM3_0.Model.XF_VIPGAME XF_VIPGAME { get; set; }

        /// <summary>
        /// 会员游戏资格执行规则
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CRM3_0.Model.XF_VIPGAMEGRADE XF_VIPGAMEGRADE { get; set; }

        /// <summary>
        /// 会员游戏资格对应礼品类型结果集
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<VIPGameType_Info> XF_VIPGAMETYPE_List { get; set; }
        #endregion
    }
    #endregion

    #region 会员游戏资格礼品类型信息
    /// <summary>
    /// XF_VALUE here is a coupon value, while the XF_VALUE in XF_VIPGAMEGIFT_EXT_Info is a quantity
    /// according to its own comment. The two share a name but not a meaning.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class VIPGameType_Info
    {
        #region 属性
        /// <summary>
        /// 适用赠送券的价值
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal XF_VALUE { get; set; }

        /// <summary>
        /// 会员游戏赠送礼品信息
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public VIPGameGift_Info VIPGameGift { get; set; }
        #endregion
    }
    #endregion

    #region 会员游戏赠送礼品信息
    /// <summary>
    /// XF_GAMEGIFTID is repeated on every detail row in XF_VIPGAMEGIFT_EXT. The copies are separate
    /// strings and nothing keeps them equal to this one.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class VIPGameGift_Info
    {
        #region 属性
        /// <summary>
        /// 礼品ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_GAMEGIFTID { get; set; }

        /// <summary>
        /// 礼品描述
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_DESCI { get; set; }

        /// <summary>
        /// 赠送详情
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<XF_VIPGAMEGIFT_EXT_Info> XF_VIPGAMEGIFT_EXT { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_REMARK { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        #endregion
    }
    #endregion

    #region 会员游戏赠送礼品详情信息
    /// <summary>
    /// One coupon line of a gift. XF_VALUE is a decimal, so fractional quantities are accepted, and
    /// XF_TYPE is free text with no listed values.
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public class XF_VIPGAMEGIFT_EXT_Info
    {
        #region 属性
        /// <summary>
        /// 礼品ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_GAMEGIFTID { get; set; }

        /// <summary>
        /// 赠送券ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_TICKETID { get; set; }

        /// <summary>
        /// 赠送券名字
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_TICKETNAME { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal XF_VALUE { get; set; }

        /// <summary>
        /// 赠送券类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_TYPE { get; set; }
        #endregion
    }
    #endregion
}
