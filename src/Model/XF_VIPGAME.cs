/*
 * Data contracts for member games. The game header is keyed by XF_GAMEID, grade rows are keyed by
 * game and grade, and further classes cover game-to-gift rows, gifts keyed by XF_GAMEGIFTID with
 * their content rows, and a play ledger with its gift detail rows. XF_GAMEID ties grade and
 * gift-choice rows to a game, and XF_GAMEGIFTID ties content and ledger rows to a gift. Each class
 * derives from SysbaseModel of its own type, and every property is a [DataMember].
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 会员游戏 (XF_VIPGAME). 键 XF_GAMEID; 有效期 EB_EFFECT_DATETIME 至 EB_EXPIRY_DATETIME.
    /// </summary>
    [DataContract]
    public class XF_VIPGAME : SysbaseModel<XF_VIPGAME>
    {
        /// <summary>
        /// Placing [PK] after [DataMember] works the same as placing it before, because attribute
        /// order on a property has no effect.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_GAMEID { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public DateTime EB_EXPIRY_DATETIME { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// The four XF_COUNT_* values are decimals that default to 0 when unassigned.
        /// </summary>
        [DataMember]
        public decimal XF_COUNT_DAY { get; set; }
        [DataMember]
        public decimal XF_COUNT_MAX { get; set; }
        [DataMember]
        public decimal XF_COUNT_MONTH { get; set; }
        [DataMember]
        public decimal XF_COUNT_YEAR { get; set; }
        [DataMember]
        public string XF_GAMENAME { get; set; }
        [DataMember]
        public string XF_TYPE { get; set; }
        /// <summary>
        /// EB_EFFECT_DATETIME is declared last, but DataContractSerializer still writes members
        /// alphabetically, so its position does not affect output.
        /// </summary>
        [DataMember]
        public DateTime EB_EFFECT_DATETIME { get; set; }
    }

    /// <summary>
    /// 会员游戏按等级的每次消耗积分 (XF_VIPGAMEGRADE). 键 XF_GAMEID + XF_GRADE.
    /// </summary>
    [DataContract]
    public class XF_VIPGAMEGRADE : SysbaseModel<XF_VIPGAMEGRADE>
    {
        [DataMember]
        [PK]
        public string XF_GAMEID { get; set; }
        /// <summary>
        /// This second [PK] means a game carries at most one XF_BONUS row per XF_GRADE.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_GRADE { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
    }

    /// <summary>
    /// 会员游戏奖项 (XF_VIPGAMETYPE): XF_VALUE 为中奖机率或积分门槛, XF_GAMEGIFTID 为奖品;
    /// 空奖品的行表示未中奖.
    /// </summary>
    [DataContract]
    public class XF_VIPGAMETYPE : SysbaseModel<XF_VIPGAMETYPE>
    {
        /// <summary>
        /// This class marks no [PK], so the model does not prevent several rows for one XF_GAMEID
        /// or a repeated XF_GAMEID and XF_GAMEGIFTID pair.
        /// </summary>
        [DataMember]
        public string XF_GAMEGIFTID { get; set; }
        [DataMember]
        public string XF_GAMEID { get; set; }
        [DataMember]
        public decimal XF_VALUE { get; set; }
    }

    /// <summary>
    /// 会员游戏奖品 (XF_VIPGAMEGIFT). 键 XF_GAMEGIFTID.
    /// </summary>
    [DataContract]
    public class XF_VIPGAMEGIFT : SysbaseModel<XF_VIPGAMEGIFT>
    {
        [DataMember]
        [PK]
        public string XF_GAMEGIFTID { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_ISDELETE { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
    }

    /// <summary>
    /// 会员游戏奖品内容 (XF_VIPGAMEGIFT_EXT), 按 XF_GAMEGIFTID 归属奖品.
    /// </summary>
    [DataContract]
    public class XF_VIPGAMEGIFT_EXT : SysbaseModel<XF_VIPGAMEGIFT_EXT>
    {
        /// <summary>
        /// There is no [PK] here, so one gift can own several content rows that all share
        /// XF_GAMEGIFTID, each a ticket or a bonus line according to XF_TYPE.
        /// </summary>
        [DataMember]
        public string XF_TICKETID { get; set; }
        [DataMember]
        public string XF_GAMEGIFTID { get; set; }
        /// <summary>类型：0 券（XF_VALUE 为张数），1 积分（XF_VALUE 为积分）</summary>
        [DataMember]
        public string XF_TYPE { get; set; }
        [DataMember]
        public decimal XF_VALUE { get; set; }
    }

    /// <summary>
    /// 会员游戏记录 (XF_VIPGAMELEDGER). 键 EB_LEDGERID.
    /// </summary>
    [DataContract]
    public class XF_VIPGAMELEDGER : SysbaseModel<XF_VIPGAMELEDGER>
    {
        [DataMember]
        [PK]
        public string EB_LEDGERID { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_GAMEGIFTID { get; set; }
        [DataMember]
        public string XF_GAMEID { get; set; }
        [DataMember]
        public decimal XF_PLAYGAME_BONUS { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        /// <summary>
        /// XF_TXDATE and XF_TXDATETIME are separate DateTime members. The model does not strip the
        /// time from XF_TXDATE, so whatever is assigned is sent unchanged.
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public DateTime XF_TXDATETIME { get; set; }
        [DataMember]
        public string XF_VIPCODE { get; set; }
    }

    /// <summary>
    /// 会员游戏记录所得奖品明细 (XF_VIPGAMELEDGER_GIFT).
    /// </summary>
    [DataContract]
    public class XF_VIPGAMELEDGER_GIFT : SysbaseModel<XF_VIPGAMELEDGER_GIFT>
    {
        /// <summary>
        /// There is no [PK] here. XF_LEDGERID is a plain string, named differently from the
        /// EB_LEDGERID key of XF_VIPGAMELEDGER.
        /// </summary>
        [DataMember]
        public string XF_KEY { get; set; }
        [DataMember]
        public string XF_LEDGERID { get; set; }
        [DataMember]
        public decimal XF_QTY { get; set; }
        [DataMember]
        public string XF_REMARK { get; set; }
        [DataMember]
        public string XF_TYPE { get; set; }
        /// <summary>
        /// XF_VALUE is a string here, while XF_VIPGAMEGIFT_EXT types its XF_VALUE as decimal, so
        /// moving a value between them needs explicit conversion.
        /// </summary>
        [DataMember]
        public string XF_VALUE { get; set; }
    }
}
