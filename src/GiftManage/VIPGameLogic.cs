/*
 * Maintains member games, their prize definitions and their per-grade and odds settings, and runs
 * a single play of a game for a member. The maintenance methods validate their input, queue
 * insert, update and delete statements as TransParams, and submit them together through
 * TransRunQuery; a delete is a soft delete that sets EB_ISDELETE to "1" through an update. The
 * query path loads the games that are active now, keeps those that have a grade row for the
 * member's card grade, and resolves each odds row to its undeleted prize and that prize's detail
 * rows. VIPGame_Play uses that query result to check play-count limits against the game ledger and
 * charge the entry points. It then picks a prize, by weighted random draw for type "0" using
 * GetBaseNumber and GetRandomNumber or by threshold for type "1", and writes the ticket, points
 * and ledger rows in one TransRunQuery call.
 */
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary;
using CRM3_0.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.TicketManage;
using VIPCoreLibrary.IntegralManage;
using EBLibrary.Validation;
using System.Reflection;
using System.Data;

namespace VIPCoreLibrary.GiftManage
{
    public static class VIPGameLogic
    {
        #region 会员游戏维护
        /// <summary>
        /// Saves a game header and, optionally, replaces its grade rows and odds rows. Passing null
        /// for a list leaves that table untouched. Passing an empty list deletes all existing rows
        /// for the game without inserting new ones. The result is the boolean from TransRunQuery.
        /// </summary>
        public static bool VIPGameModify(XF_VIPGAME VipGame, OperationEnum Type, List<XF_VIPGAMEGRADE> VipGameGrade_List, List<XF_VIPGAMETYPE> VipGameType_List)
        {
            DataAccess dataaccess = DBHelper.dataaccess;
            List<TransParams> ListTP = new List<TransParams>();
            // Each check passes a message built from the running method's name, so a failure names
            // the method and the missing field.
            Validation.CheckExp(VipGame==null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgame"));
            //02-验证关键传参
            Validation.CheckExp(string.IsNullOrEmpty(VipGame.XF_GAMEID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgame.XF_GAMEID"));
            Validation.CheckExp(string.IsNullOrEmpty(VipGame.XF_GAMENAME), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgame.XF_GAMENAME"));
            Validation.CheckExp(string.IsNullOrEmpty(VipGame.EB_MALLID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgame.EB_MALLID"));
            Validation.CheckExp(string.IsNullOrEmpty(VipGame.XF_TYPE), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgame.XF_TYPE"));
            //04-获取其他数据
            VipGame.EB_EXPIRY_DATETIME = VipGame.EB_EXPIRY_DATETIME == DateTime.MaxValue.Date ? DateTime.MaxValue.Date : VipGame.EB_EXPIRY_DATETIME.AddDays(1).AddSeconds(-1);
            if (string.IsNullOrEmpty(VipGame.EB_CIRCLEID))
            {
                // When no circle is supplied, it is copied from the mall record whose EB_MALLID
                // matches. An unknown mall id is rejected with code 10001.
                VipGame.EB_CIRCLEID = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == VipGame.EB_MALLID).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
            }
            // Limits must nest: day ≤ month ≤ year ≤ total. For example, a day limit of 3 with a
            // month limit of 2 fails with 16003.
            Validation.CheckExp(VipGame.XF_COUNT_MONTH < VipGame.XF_COUNT_DAY, "每人每天可进行游戏的次数不能大于每人每月可进行游戏的次数", "16003");
            Validation.CheckExp(VipGame.XF_COUNT_YEAR < VipGame.XF_COUNT_MONTH, "每人每月可进行游戏的次数不能大于每人每年可进行游戏的次数", "16004");
            Validation.CheckExp(VipGame.XF_COUNT_MAX < VipGame.XF_COUNT_YEAR, "每人每年可进行游戏的次数不能大于每人可进行游戏的总次数", "16005");
            // Update passes through unchanged. Only Add and Delete touch EB_ISDELETE here.
            if (Type == OperationEnum.Add)
            {
                VipGame.EB_ISDELETE = "0";
            }
            else if (Type == OperationEnum.Delete)//删除会员游戏
            {
                // Delete is turned into an update of the delete flag, so the row stays in
                // XF_VIPGAME. The child-list branches below then run as for an update.
                VipGame.EB_ISDELETE = "1";
                Type = OperationEnum.Update;
            }
            // The header statement is queued first, ahead of the child deletes and inserts.
            ListTP.AddRange(CRMCommon.OperationSQLTrans<XF_VIPGAME>(VipGame, Type));
            // Grades are replaced wholesale: every existing row for XF_GAMEID is deleted, then the
            // supplied list is inserted. Because Delete was rewritten to Update above, a soft
            // delete with a non-null list also rewrites the grades.
            if (VipGameGrade_List != null && (Type == OperationEnum.Add || Type == OperationEnum.Update))
            {
                ListTP.Add(new TransParams("delete from XF_VIPGAMEGRADE where XF_GAMEID=?", new List<dsParams>() 
                        { 
                            new dsParams("XF_GAMEID", VipGame.XF_GAMEID)
                        }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                // An empty list stops after the delete, which clears all grade rows for the game.
                if (VipGameGrade_List.Count > 0)
                {
                    ListTP.AddRange(CRMCommon.OperationSQLTrans<XF_VIPGAMEGRADE>(VipGameGrade_List, OperationEnum.Add));
                }
            }
            if (VipGameType_List != null && (Type == OperationEnum.Add || Type == OperationEnum.Update))
            {
                ListTP.Add(new TransParams("delete from XF_VIPGAMETYPE where XF_GAMEID=?", new List<dsParams>() 
                        { 
                            new dsParams("XF_GAMEID", VipGame.XF_GAMEID)
                        }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                if (VipGameType_List.Count > 0)
                {
                    //如果是转盘游戏需要检查下传的中奖概率是否合规，即所有游戏几率之和不能大于1，如果总和小于1，那么要将其差值自动加入到最后一个游戏奖励
                    if (VipGame.XF_TYPE == "0")
                    {
                        // XF_VALUE is a fraction of 1 per row. A total above 1 is rejected with
                        // code 16002.
                        Validation.CheckExp(VipGameType_List.Sum(a => a.XF_VALUE) > 1, "该转盘游戏的中奖机率总和不能大于100%", "16002");
                        // The difference from 1 is appended as an extra row with no XF_GAMEGIFTID.
                        // For example, 0.2 and 0.3 add a 0.5 row. When a draw lands in that row,
                        // VIPGame_Query gives it no prize, so the play wins nothing.
                        if (1 - VipGameType_List.Sum(a => a.XF_VALUE) > 0)
                        {
                            VipGameType_List.Add(new CRM3_0.Model.XF_VIPGAMETYPE() { XF_GAMEID = VipGame.XF_GAMEID, XF_VALUE = 1 - VipGameType_List.Sum(a => a.XF_VALUE) });
                        }
                    }
                    // Type rows are inserted after the remainder row is appended, so the stored
                    // odds sum to 1 for type "0".
                    ListTP.AddRange(CRMCommon.OperationSQLTrans(VipGameType_List, OperationEnum.Add));
                }
            }
            // All queued statements go to TransRunQuery in a single call, and its boolean is
            // returned.
            return dataaccess.TransRunQuery(ListTP);
        }
        #endregion

        #region 会员游戏奖品维护
        /// <summary>
        /// Saves each gift header and, when an extension list is given, replaces each gift's detail
        /// rows with the entries whose XF_GAMEGIFTID matches that gift. Delete is soft and is
        /// refused while any undeleted game still references the gift (code 16001).
        /// </summary>
        public static bool VIPGameGiftModify(List<XF_VIPGAMEGIFT> VipGameGift_List, OperationEnum Type, List<XF_VIPGAMEGIFT_EXT> VipGameGift_Ext_List)
        {
            DataAccess dataaccess = DBHelper.dataaccess;
            List<TransParams> ListTP = new List<TransParams>();
            //01-验证传入参数
            Validation.CheckExp(VipGameGift_List == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "VipGameGift_Ext_List"));
            // Statements are queued per gift in list order. Each gift's header statement comes
            // before its own detail delete and inserts.
            foreach (XF_VIPGAMEGIFT item in VipGameGift_List)
            {
                Validation.CheckExp(item == null, "传入参数有误", "1003");
                Validation.CheckExp(string.IsNullOrEmpty(item.XF_GAMEGIFTID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgamegift.XF_GAMEGIFTID"));
                Validation.CheckExp(string.IsNullOrEmpty(item.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipgamegift.XF_DESCI"));
                if (Type == OperationEnum.Add)
                {
                    item.EB_ISDELETE = "0";
                }
                else if (Type == OperationEnum.Delete)
                {
                    //判读该奖项是否被游戏使用，如果有那么报错返回不可删除，如果没有使用才能进行相关的删除动作
                    Validation.CheckExp(!string.IsNullOrEmpty(dataaccess.GetStringValue("select 1 from XF_VIPGAMETYPE gt,XF_VIPGAMEGIFT gg,XF_VIPGAME g where gt.XF_GAMEGIFTID=gg.XF_GAMEGIFTID and gt.XF_GAMEID=g.XF_GAMEID and gt.XF_GAMEGIFTID=? and g.eb_isdelete='0'", new List<dsParams>() { new dsParams("XF_GAMEGIFTID", item.XF_GAMEGIFTID) })), string.Format("该会员游戏奖品：{0} 已经有会员游戏正在使用，所以不能删除", item.XF_GAMEGIFTID), "16001");
                    // The flag is set only after the usage check has passed, and the header is
                    // then written as an update.
                    item.EB_ISDELETE = "1";
                }
                // Delete maps to Update so the row survives with EB_ISDELETE "1". Add and Update
                // are passed through.
                ListTP.AddRange(CRMCommon.OperationSQLTrans(item, Type == OperationEnum.Delete ? OperationEnum.Update : Type));
                if (VipGameGift_Ext_List != null)
                {
                    // A non-null extension list clears this gift's detail rows even if none of its
                    // entries belong to the gift.
                    ListTP.Add(new TransParams("delete from XF_VIPGAMEGIFT_EXT where XF_GAMEGIFTID = ? ", new List<dsParams>() 
                        { 
                            new dsParams("XF_GAMEGIFTID", item.XF_GAMEGIFTID)
                        }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                    if (VipGameGift_Ext_List.Count > 0)
                    {
                        // Only entries keyed to the current gift are inserted, so one combined
                        // list can carry details for several gifts.
                        ListTP.AddRange(CRMCommon.OperationSQLTrans<XF_VIPGAMEGIFT_EXT>(VipGameGift_Ext_List.Where(a => a.XF_GAMEGIFTID == item.XF_GAMEGIFTID).ToList(), OperationEnum.Add));
                    }
                }
            }
            return dataaccess.TransRunQuery(ListTP);
        }
        #endregion
        #region 会员游戏查询
        /// <summary>
        /// Returns the raw game header with all of its grade and type rows, without filtering by
        /// delete flag, dates or member grade. A missing GameId is rejected with "传入参数有误".
        /// </summary>
        public static Vip_GameIndividualData GetVIPGame(string GameId)
        {
            XF_VIPGAME VipGame = Validation.ObjCheckNull(SysbaseModel<XF_VIPGAME>.GetByPK(GameId), "传入参数有误");
            List<XF_VIPGAMEGRADE> VipGameGrade_List = SysbaseModel<XF_VIPGAMEGRADE>.GetList("XF_GAMEID=?", NH.getParam(VipGame.XF_GAMEID));
            List<XF_VIPGAMETYPE> VipGameType_List = SysbaseModel<XF_VIPGAMETYPE>.GetList("XF_GAMEID=?", NH.getParam(VipGame.XF_GAMEID));
            return new Vip_GameIndividualData { XF_VIPGAME = VipGame, XF_VIPGAMEGRADE_List = VipGameGrade_List, XF_VIPGAMETYPE_List = VipGameType_List };
        }
        /// <summary>
        /// Builds the playable game view for a member. The result's VipGameInfo stays null when no
        /// active game matches. It is an empty list when games match but none qualify under the
        /// grade and type rules below.
        /// </summary>
        private static Vip_GameCompleteData VIPGame_Query(this Vip_BaseData Vip, string MallId, string GameId, DataAccess Ds = null)
        {
            // Ds is used only for the gift-detail join. The SysbaseModel lookups use their own
            // access path.
            Ds = Ds == null ? DBHelper.dataaccess : Ds;
            Vip_GameCompleteData CompleteData = new Vip_GameCompleteData();
            List<XF_VIPGAME> VIPGame_List = new List<XF_VIPGAME>();
            // "Active" means not deleted and the current time falls between the effect and expiry
            // datetimes. With no GameId, the filter is all active games of the mall.
            if (string.IsNullOrEmpty(GameId))
            {
                VIPGame_List = SysbaseModel<XF_VIPGAME>.GetList("EB_MALLID=? and EB_ISDELETE=? and EB_EFFECT_DATETIME<=? and EB_EXPIRY_DATETIME>=?", NH.getParam(MallId, "0", DateTime.Now, DateTime.Now));
            }
            else
            {
                // With a GameId, the mall filter is dropped and the game is matched by id alone.
                VIPGame_List = SysbaseModel<XF_VIPGAME>.GetList("EB_ISDELETE=? and EB_EFFECT_DATETIME<=? and EB_EXPIRY_DATETIME>=? and XF_GAMEID=?", NH.getParam("0", DateTime.Now, DateTime.Now, GameId));
            }
            List<VipGameInfo> VipGameInfo = new List<VipGameInfo>();
            if (VIPGame_List != null && VIPGame_List.Count > 0)
            {
                foreach (XF_VIPGAME item in VIPGame_List)
                {
                    VipGameInfo info = new VipGameInfo();
                    info.XF_VIPGAME = item;
                    // The grade row for the member's card grade carries the entry cost read later
                    // by VIPGame_Play. A game with no row for that grade is skipped entirely.
                    XF_VIPGAMEGRADE GameGrade = SysbaseModel<XF_VIPGAMEGRADE>.Get("XF_GAMEID=? and XF_GRADE=?", NH.getParam(item.XF_GAMEID, Vip.XF_VIPCARD.XF_GRADE));
                    if (GameGrade != null)
                    {
                        info.XF_VIPGAMEGRADE = GameGrade;
                        List<VIPGameType_Info> TypeInfo_List = new List<VIPGameType_Info>();
                        // A game that qualifies by grade but has no type rows is also left out of
                        // the result.
                        List<XF_VIPGAMETYPE> XF_VIPGAMETYPE_List = SysbaseModel<XF_VIPGAMETYPE>.GetList("XF_GAMEID=?", NH.getParam(item.XF_GAMEID));
                        if (XF_VIPGAMETYPE_List != null && XF_VIPGAMETYPE_List.Count > 0)
                        {
                            foreach (XF_VIPGAMETYPE game in XF_VIPGAMETYPE_List)
                            {
                                VIPGameType_Info typeInfo = new VIPGameType_Info();
                                typeInfo.XF_VALUE = game.XF_VALUE;
                                // Rows without a gift id, such as the remainder row added in
                                // VIPGameModify, keep a null VIPGameGift.
                                if (!string.IsNullOrEmpty(game.XF_GAMEGIFTID))
                                {
                                    // A deleted gift is treated like a missing one, so its odds
                                    // row stays in the list with no prize attached.
                                    XF_VIPGAMEGIFT game_gift = SysbaseModel<XF_VIPGAMEGIFT>.Get("XF_GAMEGIFTID=? and EB_ISDELETE=?", NH.getParam(game.XF_GAMEGIFTID, "0"));
                                    if (game_gift != null)
                                    {
                                        VIPGameGift_Info giftInfo = new VIPGameGift_Info();
                                        // The detail rows are joined to xf_ticket so each entry
                                        // carries its ticket name as XF_TICKETNAME, which is later
                                        // copied into the issued serial.
                                        List<XF_VIPGAMEGIFT_EXT_Info> XF_VIPGAMEGIFT_EXT_List = Ds.GetTable("select vge.*,t.xf_desci XF_TICKETNAME from XF_VIPGAMEGIFT_EXT vge left join xf_ticket t on t.xf_ticketid=vge.xf_ticketid where vge.XF_GAMEGIFTID=?", NH.getParam(game.XF_GAMEGIFTID)).ToList<XF_VIPGAMEGIFT_EXT_Info>();
                                        // A live gift must have at least one detail row, otherwise
                                        // the query fails with code 1002.
                                        Validation.CheckExp(XF_VIPGAMEGIFT_EXT_List == null || XF_VIPGAMEGIFT_EXT_List.Count < 1, "系统参数异常", "1002");
                                        giftInfo.XF_GAMEGIFTID = game_gift.XF_GAMEGIFTID;
                                        giftInfo.XF_DESCI = game_gift.XF_DESCI;
                                        giftInfo.XF_REMARK = game_gift.XF_REMARK;
                                        giftInfo.EB_CREATE_DATETIME = game_gift.EB_CREATE_DATETIME;
                                        giftInfo.EB_LASTMODIFY_DATETIME = game_gift.EB_LASTMODIFY_DATETIME;
                                        giftInfo.XF_VIPGAMEGIFT_EXT = XF_VIPGAMEGIFT_EXT_List;
                                        typeInfo.VIPGameGift = giftInfo;
                                    }
                                }
                                TypeInfo_List.Add(typeInfo);
                            }
                            // Type rows keep their stored order. The cumulative draw in
                            // VIPGame_Play walks them in this order.
                            info.XF_VIPGAMETYPE_List = TypeInfo_List;
                            VipGameInfo.Add(info);
                        }
                    }
                }
                // Assigned only when the game query returned rows.
                CompleteData.VipGameInfo = VipGameInfo;
            }

            return CompleteData;
        }
        /// <summary>
        /// Entry point for callers that have a member code. It loads the member's base data for the
        /// mall and delegates to the extension overload on the default data access.
        /// </summary>
        public static Vip_GameCompleteData VIPGame_Query(string VipCode, string MallId, string GameId)
        {
            DataAccess dataaccess = DBHelper.dataaccess;
            Vip_BaseData Vip = VIPLogic.GetVipBaseInfo(VipCode, MallId, "",true);
            return Vip.VIPGame_Query(MallId, GameId, dataaccess);
        }
        #endregion
        #region 执行会员游戏抽奖
        /// <summary>
        /// 取得数组中最大的小数位数，返回10的该位数次方作为机率基数
        /// 如果数组为空或长度为0，或者全是没有小数点的数值，那么返回0，没有有效的数据
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static long GetBaseNumber(decimal[] array)
        {
            // Returns 10 raised to the largest number of decimal places among the values. A worked
            // example: {0.25m, 0.1m} gives "25" and "1" after the point, so the longest has 2
            // digits and the result is 100.
            long baseNumber = 0;
            try
            {
                if (array == null || array.Length == 0)
                {
                    return baseNumber;
                }
                string longestDecimals = string.Empty;

                // decimal.ToString keeps trailing zeros, so 0.50m counts as two decimal places.
                foreach (decimal value in array)
                {
                    string decimals = value.ToString();
                    if (!decimals.Contains('.'))
                    {
                        continue;
                    }
                    // Everything after the first '.' is kept. For example, "0.125" becomes "125".
                    decimals = decimals.Substring(decimals.IndexOf('.')).Replace(".", "");
                    if (longestDecimals.Length < decimals.Length)
                    {
                        longestDecimals = decimals;
                    }
                }
                // If no value had a '.', longestDecimals stays empty and 0 is returned.
                if (!string.IsNullOrEmpty(longestDecimals))
                {
                    var i = longestDecimals.Length;
                    // The exponent is the digit count. Three digits give 1000.
                    baseNumber = (long)(Math.Pow(10, i));
                }
            }
            catch
            {

            }
            // Any exception is swallowed, and the method returns baseNumber as it stood, which is
            // 0 unless the power was already assigned.
            return baseNumber;
        }
        /// <summary>
        /// 在min与max之间取得一个64位的随机数，高32位与低32位分别取随机值后组合
        /// </summary>
        /// <param name="random"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static long GetRandomNumber(this Random random, long min, long max)
        {
            // Each bound is split into its upper four bytes (minH) and lower four bytes (minL) via
            // BitConverter, which uses the platform byte order for both the split and the later
            // rejoin.
            byte[] minb = BitConverter.GetBytes(min);
            int minH = BitConverter.ToInt32(minb, 4);
            byte[] mintemp = new byte[4];
            mintemp[0] = minb[0];
            mintemp[1] = minb[1];
            mintemp[2] = minb[2];
            mintemp[3] = minb[3];
            int minL = BitConverter.ToInt32(mintemp, 0);
            byte[] maxb = BitConverter.GetBytes(max);
            int maxH = BitConverter.ToInt32(maxb, 4);
            byte[] maxtemp = new byte[4];
            maxtemp[0] = maxb[0];
            maxtemp[1] = maxb[1];
            maxtemp[2] = maxb[2];
            maxtemp[3] = maxb[3];
            int maxL = BitConverter.ToInt32(maxtemp, 0);
            // A null Random is replaced so the extension can be called on a null receiver.
            if (random == null)
            {
                random = new Random();
            }
            // Random.Next excludes its upper bound, and returns minH when minH equals maxH. For
            // bounds that fit in 32 bits, such as 1 and 100, both high parts are 0, so RandomH is
            // 0.
            int RandomH = random.Next(minH,maxH);
            int RandomL = 0;
            if (RandomH == minH)
            {
                // When the high part equals the minimum's, the low part is drawn between the two
                // low halves. For 1 and 100 this is Next(1, 100), a value from 1 to 99.
                RandomL = random.Next(Math.Min(minL, maxL), Math.Max(minL, maxL));
            }
            else
            {
                // Otherwise any non-negative 32-bit low part is allowed.
                RandomL = random.Next(0, Int32.MaxValue);
            }
            byte[] RandomLB=BitConverter.GetBytes(RandomL);
            byte[] RandomHB=BitConverter.GetBytes(RandomH);
            byte[] BaseRandomB = new byte[8];
            // The bytes are reassembled with the low half first, mirroring the split above. For 1
            // and 100 the result is the drawn low value itself.
            for (int i = 0; i < RandomLB.Length; i++)
            {
                BaseRandomB[i] = RandomLB[i];
                BaseRandomB[i + 4] = RandomHB[i];
            }
            return BitConverter.ToInt64(BaseRandomB, 0);
        }
        /// <summary>
        /// Runs one play for a member and returns the ledger id and any prize. It returns null when
        /// TransRunQuery reports failure. Validation failures raise through CheckExp before
        /// anything is written. Every rule below reads the first game in the query result.
        /// </summary>
        public static GetVipGameResult VIPGame_Play(string VipCode, string MallId, string GameId, decimal GameBonus = 0, string User = "admin", string Remark = "",string SourceId="A1")
        {
            GetVipGameResult GameResult = new GetVipGameResult();
            VIPGameGift_Info GiftInfo = new VIPGameGift_Info();
            VIPGAME_GIFT VIPGiftResult = new VIPGAME_GIFT();
            List<TICKETSERIAL> ListSerial = new List<TICKETSERIAL>();
            List<VIPBONUS> ListBonus = new List<VIPBONUS>();

            DataAccess dataaccess = DBHelper.dataaccess;
            List<TransParams> ListTP = new List<TransParams>();
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipcode"));
            Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "mallid"));
            Validation.CheckExp(string.IsNullOrEmpty(GameId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "gameid"));
            // Member data is loaded before the game query because grade matching and the points
            // ledgers need it.
            Vip_BaseData Vip = VIPLogic.GetVipBaseInfo(VipCode, MallId, "",true);
            Vip_GameCompleteData VIPGame_Detail = Vip.VIPGame_Query(MallId, GameId, dataaccess);
            // Rejects a game that is inactive, deleted, unknown, or not configured for the
            // member's grade.
            Validation.CheckExp(VIPGame_Detail==null || VIPGame_Detail.VipGameInfo == null || VIPGame_Detail.VipGameInfo.Count<1,"传入参数有误", "1003");
            decimal BonusPurchase = 0;
            string txkey = "K";//活动汇总
            // The locker is keyed on the member code, so two plays for the same member serialize
            // here. The count checks below then see the ledger as it stands before this play is
            // written.
            lock (EBLibrary.common.GetLocker("VipGame_" + VipCode))
            {
                if (VIPGame_Detail != null)
                {
                    #region 游戏次数的验证
                    // Only dates are read, because the limits are counted from past game-ledger
                    // rows for this member and game.
                    List<XF_VIPGAMELEDGER> ListGameLedger = dataaccess.GetTable("select EB_LEDGERID,XF_TXDATE from xf_vipgameledger where xf_vipcode=? and XF_GAMEID=?", new List<dsParams>()
                        {
                            new dsParams("XF_VIPCODE", VipCode),
                            new dsParams("XF_GAMEID", GameId)
                        }).ToList<XF_VIPGAMELEDGER>();
                    // Each limit is checked only when the wider window already has plays: total,
                    // then year, then month, then day. A first-ever play skips all of them.
                    if (ListGameLedger != null && ListGameLedger.Count > 0)
                    {
                        int count = ListGameLedger.Count();
                        if (count > 0)
                        {
                            // The new play is included via count + 1. For example, with
                            // XF_COUNT_MAX 5 and 5 past plays, 6 > 5 fails with code 16006.
                            Validation.CheckExp((count + 1) > VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAME.XF_COUNT_MAX, "会员您所选择的游戏已超过该游戏规定的每人可玩的总次数", "16006");
                            // The year window runs from 1 January of this year to today,
                            // inclusive. Ledger rows store XF_TXDATE as a date, so comparing
                            // against Date matches them.
                            int YearCount = ListGameLedger.Count(a => a.XF_TXDATE >= Convert.ToDateTime(DateTime.Now.Date.ToString("yyyy")+"-01-01") && a.XF_TXDATE<=DateTime.Now.Date);
                            if (YearCount > 0)
                            {
                                Validation.CheckExp((YearCount + 1) > VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAME.XF_COUNT_YEAR, "会员您所选择的游戏已超过该游戏规定的每人每年可玩的次数", "16007");
                                int MonthCount = ListGameLedger.Count(a => a.XF_TXDATE >= Convert.ToDateTime(DateTime.Now.Date.ToString("yyyy-MM") + "-01") && a.XF_TXDATE<=DateTime.Now.Date);
                                if (MonthCount > 0)
                                {
                                    Validation.CheckExp((MonthCount + 1) > VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAME.XF_COUNT_MONTH, "会员您所选择的游戏已超过该游戏规定的每人每月可玩的次数", "16008");
                                    // Today's plays are counted by exact date equality. With
                                    // XF_COUNT_DAY 1 and one play today, the check fails with
                                    // 16009.
                                    int DayCount = ListGameLedger.Count(a => a.XF_TXDATE==DateTime.Now.Date);
                                    if (DayCount > 0)
                                    {
                                        Validation.CheckExp((DayCount + 1) > VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAME.XF_COUNT_DAY, "会员您所选择的游戏已超过该游戏规定的每人每日可玩的次数", "16009");
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    // The entry cost comes from the member-grade row selected during the query.
                    BonusPurchase = VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMEGRADE.XF_BONUS;
                    decimal VipBonus = VIPLogic.GetVipBonus(MallId, VipCode);
                    // Balance is checked even when the cost is 0. In that case any non-negative
                    // balance passes.
                    Validation.CheckExp(BonusPurchase > VipBonus, "积分不足", "3007");
                    // A paid play posts a negative points ledger tagged with action "K" and the
                    // game id. Its statements are queued ahead of any prize statements.
                    if (BonusPurchase > 0)
                    {
                        XF_BONUSLEDGER XF_BONUSLEDGER = new XF_BONUSLEDGER()
                        {
                            XF_ACTION = txkey,
                            XF_DOCNO = Public.GetDocno("", "B" + txkey),
                            EB_CREATEBY = User,
                            EB_LASTMODIFYBY = User,
                            EB_MALLID = MallId,
                            XF_AMOUNT = 0,//交易的金额
                            XF_BONUS = -BonusPurchase, //交易的积分
                            XF_TXDATETIME = DateTime.Now,
                            XF_TXDATE = DateTime.Today,
                            XF_VIPCODE = Vip.XF_VIP.XF_VIPCODE,
                            EB_EXPIRYDATE = DateTime.MaxValue,
                            XF_GAMEID = GameId,
                            XF_REMARK = "玩游戏所花费的积分",
                            XF_SOURCE_ID=SourceId
                        };
                        //生成积分池消费
                        ListTP.AddRange(BonusLogic.BonusPool_Manage(XF_BONUSLEDGER, Vip,null));
                    }
                    #region 活动判定
                    if (VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAME.XF_TYPE == "0")//刮奖游戏
                    {

                        //在系统会自动构建一个随机数值区间 获得了之后循环这些区间，看落在那个区间
                        long yubase = 0;
                        // BoundArray is filled in ascending order only to find the decimal
                        // precision. The order has no effect on the base number.
                        decimal[] BoundArray = new decimal[VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMETYPE_List.Count];//构建一个小数的基数
                        int j = 0;
                        foreach (VIPGameType_Info XF_VIPGAMETYPE in VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMETYPE_List.OrderBy(a => a.XF_VALUE))
                        {
                            BoundArray[j] = XF_VIPGAMETYPE.XF_VALUE;
                            j++;
                        }
                        // The base turns fractions into integer ranges. For example, odds 0.2, 0.3
                        // and 0.5 give a base of 10.
                        yubase = GetBaseNumber(BoundArray); //获取它的位数基数
                        Random rd = new Random();
                        for (int n = 0; n < 1000; n++)
                        {
                            //产生随机数
                            long RealResult = GetRandomNumber(rd, 1, yubase);
                            // Bounds accumulate in list order. With odds 0.2, 0.3 and 0.5 and a
                            // base of 100, the bounds are 20, 50 and 100, so a draw of 35 passes
                            // 20 and stops at the second row.
                            long ComputeQuantity = 0;
                            for (int i = 0; i < VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMETYPE_List.Count; i++)
                            {
                                ComputeQuantity = ComputeQuantity + (long)(VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMETYPE_List[i].XF_VALUE * yubase);//计算范围
                                if (!(RealResult > ComputeQuantity))
                                {
                                    // A row with no live prize sets GiftInfo to null, which the
                                    // later null check turns into a play with no prize.
                                    GiftInfo = VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMETYPE_List[i].VIPGameGift;//取得中奖ID
                                    break;
                                }                            
                            }
                        }
                    }
                    else if (VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAME.XF_TYPE == "1")//猜数字小游戏
                    {
                        // A score of 0 or less never wins. GiftInfo then keeps its empty default,
                        // whose null detail list records no prize.
                        if (GameBonus > 0)
                        {
                            // Thresholds are tried from highest to lowest, and the first one not
                            // above the score wins. With thresholds 100, 50 and 10, a score of 60
                            // picks the 50 row.
                            foreach (VIPGameType_Info XF_VIPGAMETYPE in VIPGame_Detail.VipGameInfo.FirstOrDefault().XF_VIPGAMETYPE_List.OrderByDescending(a => a.XF_VALUE))
                            {
                                if (GameBonus >= XF_VIPGAMETYPE.XF_VALUE)
                                {
                                    GiftInfo = XF_VIPGAMETYPE.VIPGameGift;//添加中了什么奖
                                    break;
                                }
                            }
                        }                    
                    }
                    #endregion
                }
                #region 处理流水记录
                //此处是重点
                //处理流水记录:玩游戏消费的积分[日志]方式，中奖奖品[奖品]方式
                string SerialId = Helper.GetSingleUniqueKey();
                // The game ledger row is built in every case, won or not, and records the entry
                // cost. It is queued last, after any prize statements.
                XF_VIPGAMELEDGER vipgameledger = new XF_VIPGAMELEDGER()//处理会员游戏流水
                {
                    EB_LEDGERID=SerialId,
                    XF_VIPCODE = VipCode,
                    XF_TXDATE = DateTime.Now.Date,
                    XF_TXDATETIME = DateTime.Now,
                    EB_CREATE_DATETIME = DateTime.Now,
                    EB_CREATEBY = User,
                    EB_LASTMODIFY_DATETIME = DateTime.Now,
                    EB_LASTMODIFYBY = User,
                    XF_REMARK = Remark,
                    XF_GAMEID=GameId,
                    XF_PLAYGAME_BONUS=BonusPurchase
                };
                if (GiftInfo != null)
                {
                    // A prize without detail rows, including the empty default GiftInfo, leaves
                    // XF_GAMEGIFTID unset and returns no XF_VIPGAME_GIFT.
                    if (GiftInfo.XF_VIPGAMEGIFT_EXT != null && GiftInfo.XF_VIPGAMEGIFT_EXT.Count > 0)
                    {
                        vipgameledger.XF_GAMEGIFTID = GiftInfo.XF_GAMEGIFTID;
                        foreach (XF_VIPGAMEGIFT_EXT_Info item in GiftInfo.XF_VIPGAMEGIFT_EXT)
                        {
                            // Detail type "0" issues tickets and type "1" credits points. A detail
                            // row may match neither.
                            if (item.XF_TYPE == "0")
                            {
                                // A ticket detail needs a positive quantity and a ticket id.
                                // Otherwise it is skipped silently.
                                if (item.XF_VALUE > 0 && !string.IsNullOrEmpty(item.XF_TICKETID))
                                {
                                    XF_TICKETLEDGER XF_TICKETLEDGER = new XF_TICKETLEDGER()
                                    {                                        
                                        EB_CREATEBY = User,
                                        EB_LASTMODIFYBY = User,
                                        EB_MALLID = MallId,                                       
                                        XF_TICKETID = item.XF_TICKETID,
                                        XF_TXDATETIME = DateTime.Now,
                                        XF_VIPCODE = Vip.XF_VIP.XF_VIPCODE,
                                        XF_ACTION=txkey,
                                        XF_GAMEID=GameId,
                                        XF_GAME_LEDGERID=SerialId,
                                        XF_REMARK="游戏赠送的电子券",
                                         XF_SOURCE_ID=SourceId
                                    };
                                    // XF_VALUE is the ticket count. Convert.ToInt32 rounds a
                                    // decimal to the nearest even integer on ties, so 2.5 gives 2.
                                    for (int i = 0; i < Convert.ToInt32(item.XF_VALUE); i++)
                                    {
                                        TICKETSERIAL TICKETSERIAL = new TICKETSERIAL();
                                        List<TicketSerialResult> ticketserialresult = new List<TicketSerialResult>();
                                        // The same ledger object is reused for every ticket, so
                                        // its EB_LEDGERID is cleared before each call.
                                        XF_TICKETLEDGER.EB_LEDGERID = "";
                                        // Tickets are issued one per call (count 1). The serial
                                        // returned in ticketserialresult is read straight after
                                        // each call and stored.
                                        ListTP.AddRange(TicketLogic.SendTicket_ReturnTransParams(XF_TICKETLEDGER, ref ticketserialresult, Vip, true, false, 1));
                                        TICKETSERIAL.EB_SERIALID = ticketserialresult.FirstOrDefault().SerialId;
                                        TICKETSERIAL.XF_TICKETID = item.XF_TICKETID;
                                        TICKETSERIAL.XF_DESCI = item.XF_TICKETNAME;
                                        ListSerial.Add(TICKETSERIAL);
                                        // Each issued ticket gets its own gift-ledger row linking
                                        // the game ledger id to the ticket id and serial.
                                        ListTP.Add(new XF_VIPGAMELEDGER_GIFT()
                                        {
                                            XF_LEDGERID =SerialId ,
                                            XF_KEY = item.XF_TICKETID,
                                            XF_QTY = 1,
                                            XF_TYPE = "0",
                                            XF_VALUE = ticketserialresult.FirstOrDefault().SerialId,
                                            XF_REMARK="送券"
                                        }.GetAddTransParam());
                                    }
                                }
                            }
                            if (item.XF_TYPE == "1")
                            {
                                if (item.XF_VALUE > 0)
                                {
                                    XF_BONUSLEDGER XF_BONUSLEDGER = new XF_BONUSLEDGER()
                                    {
                                        XF_ACTION = txkey,
                                        XF_DOCNO = Public.GetDocno("", "B" + txkey),
                                        EB_CREATEBY = User,
                                        EB_LASTMODIFYBY = User,
                                        EB_MALLID = MallId,
                                        XF_AMOUNT = 0,//交易的金额
                                        XF_BONUS = item.XF_VALUE, //交易的积分
                                        XF_TXDATETIME = DateTime.Now,
                                        XF_TXDATE = DateTime.Today,
                                        XF_VIPCODE = Vip.XF_VIP.XF_VIPCODE,
                                        EB_EXPIRYDATE = DateTime.MaxValue,
                                        XF_GAMEID=GameId,
                                        XF_GAME_LEDGERID=SerialId,
                                        XF_REMARK="游戏赠送的积分",
                                         XF_SOURCE_ID=SourceId
                                    };
                                    // Prize points reuse the same points-pool path as the entry
                                    // charge, with a positive XF_BONUS and the game ledger id
                                    // attached.
                                    ListTP.AddRange(BonusLogic.BonusPool_Manage(XF_BONUSLEDGER, Vip,null));
                                    ListBonus.Add(
                                        new VIPBONUS()
                                        {
                                            XF_BONUS = item.XF_VALUE,
                                            XF_REASONCODE = txkey,
                                            EB_EXPIRYDATE = DateTime.MaxValue.ToString()
                                        }
                                    );
                                    // Each points credit is recorded as a gift-ledger row with its
                                    // quantity, action key "K" and the maximum expiry as text.
                                    ListTP.Add(new XF_VIPGAMELEDGER_GIFT()
                                    {
                                        XF_LEDGERID = SerialId,                                        
                                        XF_QTY = item.XF_VALUE,
                                        XF_TYPE = "1",
                                        XF_VALUE = DateTime.MaxValue.ToString(),
                                        XF_KEY = txkey,
                                         XF_REMARK="送积分"
                                    }.GetAddTransParam());
                                }
                            }
                        }
                        // The returned prize lists reflect what was queued, before TransRunQuery
                        // has run.
                        VIPGiftResult.XF_BONUS_LIST = ListBonus;
                        VIPGiftResult.XF_SERIAL_LIST = ListSerial;                        
                        VIPGiftResult.XF_GAMEGIFTID = GiftInfo.XF_GAMEGIFTID;
                        VIPGiftResult.XF_DESCI = GiftInfo.XF_DESCI;
                        VIPGiftResult.XF_REMARK = GiftInfo.XF_REMARK;
                        GameResult.XF_VIPGAME_GIFT = VIPGiftResult;
                    }
                }
                // The ledger id is returned with or without a prize, so a caller can look up the
                // play.
                GameResult.XF_VIPCODE = VipCode;
                GameResult.EB_LEDGERID = SerialId;
                ListTP.Add(vipgameledger.GetAddTransParam());
                // A false result discards GameResult and returns null. Exceptions from the
                // transaction are not caught here.
                if (dataaccess.TransRunQuery(ListTP))
                {
                    return GameResult;
                }
                return null; 
                #endregion
            }
        }
        #endregion
    }
}
