/*
 * Defines the result of a member game gift. GetVipGameResult pairs a ledger id and a member code
 * with one VIPGAME_GIFT, which holds lists of ticket serials and bonuses plus text fields.
 * DataContract with IsReference = true makes the serializer write each object once and refer back
 * to it after that.
 */
using CRM3_0.Model;
using EBLibrary;
using System.Collections.Generic;
using System.Web;
using VIPCoreLibrary.GiftManage;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    ///此为会员游戏赠送返回对象
    /// </summary>
    [System.Runtime.Serialization.DataContract(IsReference = true)] //防止 循环引用
    public class GetVipGameResult
    {
        /// <summary>
        /// 赠送流水编号 此id不用于关联任何东西
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_LEDGERID { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_VIPCODE { get; set; }

        /// <summary>
        /// 赠送内容
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public VIPGAME_GIFT XF_VIPGAME_GIFT { get; set; }
    }


    [System.Runtime.Serialization.DataContract(IsReference = true)] //防止 循环引用
    public class VIPGAME_GIFT
    {
        [System.Runtime.Serialization.DataMember]
        public string XF_GAMEGIFTID { get; set; }

        /// <summary>
        /// Ticket serials in this gift; null until assigned, because no initializer is given.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<TICKETSERIAL> XF_SERIAL_LIST { get; set; }

        /// <summary>
        /// Bonus entries in this gift; null when nothing assigns it, so callers must check before
        /// looping.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<VIPBONUS> XF_BONUS_LIST { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string XF_DESCI { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string XF_REMARK { get; set; }
    }
}
