/*
 * Maintains gift bags and issues their contents to a member. GiftBagModify checks each bag, builds
 * one list of statements that writes the bag row and replaces its content rows, clears the
 * gift-bag cache, and then runs the whole list as one transaction. GetGiftBagData and SendGiftBag
 * both read the complete gift-bag data from Public.GetGiftBagCompleteData. SendGiftBag walks one
 * bag's content rows and appends ticket-issue and bonus statements to a list the caller supplies,
 * without running them. It returns the ticket serials and bonus entries it produced.
 */
using CRM3_0.Model;
using EBLibrary;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.TicketManage;
using EB_CORE;

namespace VIPCoreLibrary.GiftManage
{
    public static class GiftBagLogic
    {
        /// <summary>
        /// 禮包修改
        /// </summary>
        /// <param name="GiftBag_List"></param>
        public static bool GiftBagModify(List<XF_GIFTBAG> GiftBag_List, OperationEnum Type, List<XF_GIFTBAG_EXT> VipGameGift_Ext_List)
        {
            var d = DBHelper.dataaccess;
            // Collects the statements for every bag so they all run together in the single
            // TransRunQuery call at the end.
            var _tp = new List<TransParams>();

            //参数合法性检查
            Validation.CheckExp(GiftBag_List == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "GiftBag_List"), "1009", null);
            foreach (var GiftBag in GiftBag_List)
            {
                Validation.CheckExp(GiftBag == null, "传入参数有误", "1003", null);
                //基本ID不能为null
                Validation.CheckExp(string.IsNullOrEmpty(GiftBag.XF_GIFTBAGID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "GiftBag.XF_GIFTBAGID"), "1009", null);
                // Each bag needs both an ID and a description, whatever the operation is.
                Validation.CheckExp(string.IsNullOrEmpty(GiftBag.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "GiftBag.XF_DESCI"), "1009", null);

                //sql事务生成处理
                //禮包修改，不進行delete操作
                if (Type == OperationEnum.Create)
                {
                    // Create forces the bag to active, so the caller's value for EB_ISDELETE is
                    // ignored.
                    GiftBag.EB_ISDELETE = "0";
                }
                else if (Type == OperationEnum.Delete)
                {
                    // Delete is a soft delete: only the flag is set here, and the row is kept.
                    GiftBag.EB_ISDELETE = "1";
                }

                // Delete is sent as an Update so the row stays with EB_ISDELETE "1". Every other
                // operation type is passed through unchanged.
                _tp.AddRange(CRMCommon.OperationSQLTrans<XF_GIFTBAG>(GiftBag, Type == OperationEnum.Delete ? OperationEnum.Update : Type));

                if (VipGameGift_Ext_List != null)
                {
                    // Each bag's existing contents are deleted and its own rows of
                    // VipGameGift_Ext_List are inserted again. A null list leaves the contents
                    // untouched, while an empty list clears them.
                    _tp.Add(new TransParams("delete from XF_GIFTBAG_EXT where XF_GIFTBAGID = ? ", new List<dsParams> { new dsParams("XF_GIFTBAGID", GiftBag.XF_GIFTBAGID) }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));//修改的时候先删除详情然后重新新增
                    // The rows are filtered by bag ID. For example, with bags A and B and a list
                    // holding only A's rows, B's contents are deleted and nothing is inserted for
                    // B.
                    if (VipGameGift_Ext_List.Count > 0)
                    {
                        // Rows whose XF_GIFTBAGID matches no bag in GiftBag_List are never
                        // written.
                        _tp.AddRange(CRMCommon.OperationSQLTrans<XF_GIFTBAG_EXT>(VipGameGift_Ext_List.Where(a => a.XF_GIFTBAGID == GiftBag.XF_GIFTBAGID).ToList(), OperationEnum.Create));//确定传进来的值是新数据
                    }
                }
            }
            // The cache is cleared before the transaction runs, so it is cleared even when the
            // transaction then fails.
            common.ClearCache("GetGiftBagCompleteData");
            // The method's result is the outcome of running all collected statements together.
            return d.TransRunQuery(_tp, CommandType.Text);
        }

        /// <summary>
        /// 获取礼包信息
        /// </summary>
        /// <param name="GiftBagId"></param>
        /// <returns></returns>
        public static GiftBagInfo GetGiftBagData(string GiftBagId)
        {
            // An empty or null ID is rejected before the lookup.
            Validation.CheckExp(string.IsNullOrEmpty(GiftBagId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "GiftBagId"), "1009", null);


            // Returns null when no cached bag has this ID.
            return Public.GetGiftBagCompleteData().GiftBag_Info.Where(a => a.XF_GIFTBAG.XF_GIFTBAGID == GiftBagId).FirstOrDefault();
        }


        /// <summary>
        /// 派发礼包
        /// </summary>
        /// <param name="S_GiftBagData"></param>
        /// <param name="_Transparams"></param>
        /// <param name="SalesData"></param>
        /// <returns></returns>
        public static GetGiftBagResult SendGiftBag(SendGiftBagData S_GiftBagData, List<TransParams> _Transparams, Vip_SalesData SalesData = null)
        {
            var d = DBHelper.dataaccess;
            // The member code in the result is empty when no member is supplied.
            var R_GetGiftBagResult = new GetGiftBagResult()
            {
                XF_VIPCODE = S_GiftBagData.Vip == null ? "" : S_GiftBagData.Vip.XF_VIP.XF_VIPCODE
            };

            List<TICKETSERIAL> R_TicketList = new List<TICKETSERIAL>();

            List<VIPBONUS> R_BonusList = new List<VIPBONUS>();


            // A missing SourceId defaults to "A1". This value is copied into every ticket and
            // bonus ledger built below.
            S_GiftBagData.SourceId = string.IsNullOrEmpty(S_GiftBagData.SourceId) ? "A1" : S_GiftBagData.SourceId;
            Validation.CheckClassEmpty(S_GiftBagData);

            // Both data sets are read once here and reused for every content row.
            var GetGiftBagCompleteData = Public.GetGiftBagCompleteData();
            var GetTicketCompleteData = Public.GetTicketCompleteData();



            // Only the first bag with a matching ID is used, and its content list drives the loop.
            var GiftBagExtList = Validation.ObjCheckNull(GetGiftBagCompleteData.GiftBag_Info.Where(a => a.XF_GIFTBAG.XF_GIFTBAGID == S_GiftBagData.GiftBagId), "没有有效的礼包的主档信息", "21001", null).FirstOrDefault().XF_GIFTBAG_EXT_List;


            #region 交易信息填充
            // One transaction ID is shared by every ticket and bonus entry from this call. A new
            // one is generated only when the caller supplies none.
            var _Sales_TransactionId = string.IsNullOrEmpty(S_GiftBagData.Sales_TransactionId) ? Helper.GetSingleUniqueKey(true) : S_GiftBagData.Sales_TransactionId;
            #endregion
            foreach (var item in GiftBagExtList)
            {
                // XF_TYPE "0" marks a ticket row and "1" marks a bonus row. Rows of any other type
                // are skipped.
                if (item.XF_TYPE == "0")//券
                {
                    // Ticket rows are issued only with a positive value and a ticket ID.
                    if (item.XF_VALUE > 0 && !string.IsNullOrEmpty(item.XF_TICKETID))
                    {
                        XF_TICKETLEDGER S_Ticket = new XF_TICKETLEDGER();
                        S_Ticket.EB_CREATEBY = S_GiftBagData.User;
                        S_Ticket.EB_LASTMODIFYBY = S_GiftBagData.User;
                        S_Ticket.EB_MALLID = S_GiftBagData.MallId;
                        S_Ticket.XF_TICKETID = item.XF_TICKETID;
                        S_Ticket.XF_TXDATETIME = DateTime.Now;
                        S_Ticket.XF_VIPCODE = S_GiftBagData.Vip == null ? "" : S_GiftBagData.Vip.XF_VIP.XF_VIPCODE;
                        S_Ticket.XF_ACTION = S_GiftBagData.Action;
                        // Action "K" fills the game fields and "B" fills the sales-gift fields.
                        // Any other action leaves both pairs empty.
                        S_Ticket.XF_GAMEID = S_GiftBagData.Action == "K" ? S_GiftBagData.Action_T_Id : "";
                        S_Ticket.XF_GAME_LEDGERID = S_GiftBagData.Action == "K" ? S_GiftBagData.Action_T_LedgerId : "";
                        S_Ticket.XF_REMARK = S_GiftBagData.Remark;
                        S_Ticket.XF_SOURCE_ID = S_GiftBagData.SourceId;
                        S_Ticket.XF_SALESGIFTID = S_GiftBagData.Action == "B" ? S_GiftBagData.Action_T_Id : "";
                        S_Ticket.XF_SALESGIFT_LEDGERID = S_GiftBagData.Action == "B" ? S_GiftBagData.Action_T_LedgerId : "";
                        S_Ticket.XF_TRANSACTIONID = _Sales_TransactionId;
                        // Till and store stay empty when no sales data is passed.
                        S_Ticket.XF_TILLID = SalesData == null ? "" : SalesData.TillId;
                        S_Ticket.EB_STOREID = SalesData == null ? "" : SalesData.StoreId;

                        // SendTicket_ReturnTransParams fills this list by reference with the
                        // serial and ledger ID of each issued ticket.
                        List<TicketSerialResult> R_TicketSerialResult = new List<TicketSerialResult>();
                        S_Ticket.EB_LEDGERID = "";
                        // The ticket statements are only appended to the caller's list. Nothing is
                        // written until the caller runs that list.
                        _Transparams.AddRange(TicketLogic.SendTicket_ReturnTransParams(S_Ticket, ref R_TicketSerialResult, S_GiftBagData.Vip, true, S_GiftBagData.IsLessBonus, Convert.ToInt32(item.XF_VALUE), false));

                        foreach (var trs in R_TicketSerialResult)
                        {
                            // The ticket master record is looked up again for each serial. Every
                            // serial of one row therefore gets the same description and amount.
                            var S_TicketInfo = Validation.ObjCheckNull(GetTicketCompleteData.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == item.XF_TICKETID), "系统参数异常", "1002", null).FirstOrDefault().XF_TICKET;
                            TICKETSERIAL R_Add_TicketSerial = new TICKETSERIAL();
                            R_Add_TicketSerial.EB_SERIALID = trs.SerialId;
                            R_Add_TicketSerial.EB_TICKETLEDGERID = trs.LedgerId;
                            R_Add_TicketSerial.XF_TICKETID = item.XF_TICKETID;
                            R_Add_TicketSerial.XF_DESCI = S_TicketInfo.XF_DESCI;
                            R_Add_TicketSerial.XF_AMOUNT = S_TicketInfo.XF_AMOUNT;
                            R_TicketList.Add(R_Add_TicketSerial);
                        }
                    }
                }
                else if (item.XF_TYPE == "1")//积分
                {
                    // Bonus rows with a zero or negative value add nothing.
                    if (item.XF_VALUE > 0)
                    {
                        // The bonus path reads the member code directly from S_GiftBagData.Vip, so
                        // a bonus row needs a member. The ticket path falls back to an empty code
                        // instead.
                        XF_BONUSLEDGER S_Bonus = new XF_BONUSLEDGER()
                        {
                            XF_ACTION = S_GiftBagData.Action,
                            XF_DOCNO = Public.GetDocno("", "B" + S_GiftBagData.Action, 18),
                            EB_CREATEBY = S_GiftBagData.User,
                            EB_LASTMODIFYBY = S_GiftBagData.User,
                            EB_MALLID = S_GiftBagData.MallId,
                            XF_AMOUNT = 0,
                            XF_BONUS = item.XF_VALUE,
                            XF_TXDATETIME = DateTime.Now,
                            XF_TXDATE = DateTime.Today,
                            XF_VIPCODE = S_GiftBagData.Vip.XF_VIP.XF_VIPCODE,
                            XF_GAMEID = S_GiftBagData.Action == "K" ? S_GiftBagData.Action_T_Id : "",
                            XF_GAME_LEDGERID = S_GiftBagData.Action == "K" ? S_GiftBagData.Action_T_LedgerId : "",
                            XF_REMARK = S_GiftBagData.Remark,
                            XF_SOURCE_ID = S_GiftBagData.SourceId,
                            XF_SALESGIFTID = S_GiftBagData.Action == "B" ? S_GiftBagData.Action_T_Id : "",
                            XF_SALESGIFT_LEDGERID = S_GiftBagData.Action == "B" ? S_GiftBagData.Action_T_LedgerId : "",
                            XF_BONUSLEDGERID = Helper.GetSingleUniqueKey(false),
                            XF_TRANSACTIONID = _Sales_TransactionId,
                        };

                        // BonusLogic.BonusPool_Manage returns the statements for the bonus ledger,
                        // and they join the same caller-run list.
                        _Transparams.AddRange(BonusLogic.BonusPool_Manage(S_Bonus, S_GiftBagData.Vip));
                        // The reported entry carries the same ledger ID as the statements. Its
                        // expiry is DateTime.MaxValue written as a string.
                        R_BonusList.Add(new VIPBONUS
                        {
                            XF_BONUS = item.XF_VALUE,
                            XF_BONUSLEDGERID = S_Bonus.XF_BONUSLEDGERID,
                            XF_REASONCODE = S_GiftBagData.Action,
                            EB_EXPIRYDATE = DateTime.MaxValue.ToString()
                        });
                    }
                }
            }



            // The lists stay empty when the bag has no qualifying rows.
            R_GetGiftBagResult.XF_SERIAL_LIST = R_TicketList;
            R_GetGiftBagResult.XF_BONUS_LIST = R_BonusList;
            return R_GetGiftBagResult;
        }


    }
}
