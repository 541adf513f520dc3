/*
 * Redeems coupon codes (电子券兑换码) against a sale and builds the database statements for it, without
 * running them. CRMTicketPay adds up the amounts of earlier ledgers in the same transaction, asks
 * CRMTicketPay_ReturnTransParams for the statement list, and runs that list in one TransRunQuery
 * call. CRMTicketPay_ReturnTransParams checks the store, the member and the codes, and works out
 * how much each code offsets. It then calls TicketByUse_ReturnTransParams once per code. That
 * method checks ownership, the usage rule and the validity window, handles gift coupons through
 * the gift module, and adds the ledger statements from TicketPool. Results reach the caller
 * through the shared ref TicketValueData.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Reflection;
using EBLibrary.Validation;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.TicketManage
{
    /// <summary>
    /// 电子券业务逻辑
    /// </summary>
    public static partial class TicketLogic
    {

        /// <summary>
        /// 电子券使用流水
        /// </summary>
        /// <param name="TicketLedger">电子券流水</param>
        /// <param name="MCS">MCS视图</param>
        /// <param name="Qty">数量，目前仅支持抵金额消费单笔可核销一次电子券</param>
        /// <param name="IsSameTicket">是否同一张券</param>
        public static List<TransParams> TicketByUse_ReturnTransParams(XF_TICKETLEDGER TicketLedger, ComboModel.Rule_MCS MCS, int Qty = 1, bool IsSameTicket = false, decimal TotalAmount = 0)
        {
            // Collects every statement for this use. Gift_Operate appends to it through its ref
            // parameter, and the TicketPool statements are added last.
            List<TransParams> transParams = new List<TransParams>();
            DataAccess da = DBHelper.dataaccess;
            //交易日期和时间
            Validation.ObjCheckNull(TicketLedger, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketLedger"), "1009");
            // Only a quantity of exactly -1 (one use) is accepted; any other value stops with code
            // 1003. Afterwards XF_TXDATETIME is overwritten with the current time, so any time the
            // caller set, such as TXDateTime from CRMTicketPay_ReturnTransParams, is not the one
            // stored.
            Validation.CheckExp(TicketLedger.XF_QTY != -1, "传入参数有误", "1003");
            //传入交易日期和时间，退货交易，需要 xf_parent_docno 
            TicketLedger.XF_TXDATETIME = DateTime.Now;
            //根据项目号获取区域编号，如果传入了区域号，就不操作
            if (!string.IsNullOrEmpty(TicketLedger.EB_MALLID))
                TicketLedger.EB_CIRCLEID = !string.IsNullOrEmpty(TicketLedger.EB_CIRCLEID) ? TicketLedger.EB_CIRCLEID : Validation.ObjCheckNull(Public.GetMallCompleteData().Where(v => v.EB_MALLID == TicketLedger.EB_MALLID).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
            //获取电子券完整信息
            ComboModel.TicketCompleteData ticketcomplete = Validation.ObjCheckNull(Public.GetTicketCompleteData(), "没有有效的券的主档信息", "7001");
            //会员信息
            ComboModel.Vip_BaseData Vip = null;
            //卡密流水
            XF_TICKETSERIAL ticketserial = Validation.ObjCheckNull(da.GetTable("select * from XF_TICKETSERIAL where EB_SERIALID=? and XF_ACTIVE = '1'",
                new List<dsParams>() { new dsParams("EB_SERIALID", TicketLedger.EB_SERIALID) })
            .ToList<XF_TICKETSERIAL>().FirstOrDefault(), string.Format("兑换码 {0} 无效", TicketLedger.EB_SERIALID), "7013");
            //电子券编号
            TicketLedger.XF_TICKETID = ticketserial.XF_TICKETID;
            //电子券主档
            XF_TICKET ticket = Validation.ObjCheckNull(ticketcomplete.TicketInfo.Where(s => s.XF_TICKET.XF_TICKETID == TicketLedger.XF_TICKETID).FirstOrDefault(), "传入参数有误", "1003").XF_TICKET;
            // This method writes into the caller's ledger object: the time, the circle, the ticket
            // id taken from the code, and the discount from the ticket master.
            TicketLedger.XF_DISCOUNT = ticket.XF_DISCOUNT;
            //会员卡号
            if (!string.IsNullOrEmpty(TicketLedger.XF_VIPCODE))
            {
                Vip = MemberManage.VIPLogic.GetVipBaseInfo(TicketLedger.XF_VIPCODE, TicketLedger.EB_MALLID, "", true);
                // The ownership check runs only when a member code is given and the ticket master
                // has XF_VIPOWN "1". A code whose serial carries no member code counts as owned by
                // any member.
                if (ticket.XF_VIPOWN == "1")
                {
                    bool IsOwner = false;
                    if (!string.IsNullOrEmpty(ticketserial.XF_VIPCODE))
                    {
                        if (Vip.XF_VIP.XF_VIPCODE == ticketserial.XF_VIPCODE)
                        {
                            IsOwner = true;
                        }
                    }
                    else
                    {
                        IsOwner = true;
                    }
                    //被合并的会员
                    if (Vip.XF_VIPMERGE_LIST.Count > 0)
                    {
                        // Merged-away member codes are tried only when the direct match failed. A
                        // member who absorbed another member can therefore use that member's
                        // codes.
                        if (!IsOwner)
                        {
                            foreach (XF_VIPMERGELIST merge in Vip.XF_VIPMERGE_LIST)
                            {
                                if (merge.XF_BEMERGEVIPCODE == ticketserial.XF_VIPCODE)
                                {
                                    IsOwner = true;
                                }
                            }
                        }
                    }
                    // If neither the direct code nor any merged code matched, the use stops with
                    // code 7014.
                    Validation.CheckExp(!IsOwner, string.Format("兑换码 {0} 不属于 {1} 会员号", TicketLedger.EB_SERIALID, TicketLedger.XF_VIPCODE), "7014");
                }
            }
            if (TicketLedger.XF_QTY == -1)
            {
                // The usage-rule and per-sale quantity checks run only when the caller flags this
                // ledger as the same ticket. The validity-window check below runs either way.
                if (IsSameTicket)
                {
                    decimal TicketValueQty = 0;
                    // The rule is evaluated against the transaction time, the member, the store's
                    // catalog, mall and store, and the sale total. TicketValueQty is filled by ref
                    // with the number of uses the rule allows. A false result stops with code
                    // 7064.
                    Validation.CheckExp(!FactoryManage.SceneFactory.GetUseTicketRuleTrans(new RuleFlowManage.ParamData()
                    {
                        RangeDate = TicketLedger.XF_TXDATETIME,
                        Vip = Vip,
                        Catalog = MCS.Catalog,
                        Mall = MCS.Mall,
                        Store = MCS.Store,
                        RangeAmount = TotalAmount
                    }, ticket, ref TicketValueQty, true), "不能满足该电子券的核销规则", "7064");
                    if (ticket.XF_TYPE == "0" || ticket.XF_TYPE == "1")
                    {
                        // Counts ledgers already recorded for this ticket in the same transaction.
                        // Example: the rule allows 3 and 1 is used, so Qty 2 gives 3-1-2=0 and
                        // passes, while Qty 3 gives -1 and stops with 7020.
                        decimal UsedQty = XF_TICKETLEDGER.GetCount("XF_TRANSACTIONID=? and XF_TICKETID=?", NH.getParam(TicketLedger.XF_TRANSACTIONID, TicketLedger.XF_TICKETID));
                        Validation.CheckExp(TicketValueQty - UsedQty - Qty < 0, "超出本次销售可核销电子券数量", "7020");
                    }
                }
                // Both ends of the window are inclusive. Time equal to the effective or expiration
                // date passes; anything outside stops with 7025.
                Validation.CheckExp(ticketserial.EB_USE_EFFECTDATE > TicketLedger.XF_TXDATETIME || ticketserial.EB_USE_EXPIRATIONDATE < TicketLedger.XF_TXDATETIME, string.Format("兑换码：{0} 不在使用期内", TicketLedger.EB_SERIALID), "7025");
            }
            //插入流水
            XF_TICKETLEDGER Ledger = new XF_TICKETLEDGER()
            {
                XF_TICKETID = TicketLedger.XF_TICKETID,
                EB_CREATEBY = TicketLedger.EB_CREATEBY,
                EB_LASTMODIFYBY = TicketLedger.EB_LASTMODIFYBY,
                XF_QTY = TicketLedger.XF_QTY,
                EB_SERIALID = TicketLedger.EB_SERIALID,
                EB_MALLID = TicketLedger.EB_MALLID,
                EB_STOREID = TicketLedger.EB_STOREID,
                XF_TILLID = TicketLedger.XF_TILLID,
                XF_TXDATETIME = TicketLedger.XF_TXDATETIME,
                XF_VIPCODE = TicketLedger.XF_VIPCODE,
                XF_ACTION = "U",
                EB_LEDGERID = string.IsNullOrEmpty(TicketLedger.EB_LEDGERID) ? Helper.GetSingleUniqueKey() : TicketLedger.EB_LEDGERID,
                XF_BONUS = 0,
                XF_VIPCARDNO = string.IsNullOrEmpty(TicketLedger.XF_VIPCODE) ? "" : Vip.XF_VIPCARD.XF_VIPCARDNO,
                XF_GRADE = string.IsNullOrEmpty(TicketLedger.XF_VIPCODE) ? "" : Vip.XF_VIPCARD.XF_GRADE,
                XF_PARENT_DOCNO = TicketLedger.XF_PARENT_DOCNO,
                XF_REASONCODE = TicketLedger.XF_REASONCODE,
                EB_CIRCLEID = TicketLedger.EB_CIRCLEID,
                XF_REMARK = !string.IsNullOrEmpty(TicketLedger.XF_REMARK) ? TicketLedger.XF_REMARK : "使用电子券",
                XF_AMOUNT = TicketLedger.XF_AMOUNT,
                XF_DISCOUNT = TicketLedger.XF_DISCOUNT,
                XF_TRANSACTIONID = TicketLedger.XF_TRANSACTIONID,
                XF_SERIAL_TYPE = "0",
                XF_SOURCE_ID = TicketLedger.XF_SOURCE_ID,
                EB_USE_EFFECTDATE=ticketserial.EB_USE_EFFECTDATE,
                EB_USE_EXPIRATIONDATE=ticketserial.EB_USE_EXPIRATIONDATE,
                XF_BATCHID=ticketserial.XF_BATCHID
            };
            //如果是礼品券型
            if (ticket.XF_TYPE == "2")
            {
                //判断仓库信息
                Validation.CheckExp(!new EB_STORE() { EB_STOREID = TicketLedger.EB_STOREID, IS_WAREHOUSE = "1", EB_MALLID = TicketLedger.EB_MALLID }.Exist(), "礼品仓库信息有误", "9002");
                //礼品订单信息
                EB_ITEM_GIFTUSEH Gift_USEH = new EB_ITEM_GIFTUSEH();
                // The gift order header is filled from the ledger. Its EB_TICKETLEDGERID needs the
                // ledger id, which is why the ledger object is built before this block.
                Gift_USEH.XF_MALLID = TicketLedger.EB_MALLID;
                Gift_USEH.XF_REMARKS = "电子券兑换礼品";
                Gift_USEH.XF_STORECODE = TicketLedger.EB_STOREID;
                Gift_USEH.XF_TXDATE = DateTime.Now;
                Gift_USEH.XF_VIPCODE = TicketLedger.XF_VIPCODE;
                Gift_USEH.EB_CREATEBY = TicketLedger.EB_CREATEBY;
                Gift_USEH.EB_LASTMODIFYBY = TicketLedger.EB_LASTMODIFYBY;
                Gift_USEH.EB_TICKETLEDGERID = Ledger.EB_LEDGERID;
                //礼品订单物品信息
                List<EB_ITEM_GIFTUSEITEM> Gift_I = new List<EB_ITEM_GIFTUSEITEM>();
                // A gift coupon always redeems exactly one unit of the ticket's item, with no
                // bonus and no amount.
                EB_ITEM_GIFTUSEITEM GiftResource = new EB_ITEM_GIFTUSEITEM()
                {
                    XF_TYPE = "0",
                    XF_BONUS = 0,
                    XF_QTY = 1,
                    XF_AMOUNT = 0,
                    XF_ITEMNO = ticket.XF_ITEMNO
                };               
                Gift_I.Add(GiftResource);
                // Gift_Operate fills DocNo, Message and transParams by ref. An empty DocNo
                // afterwards stops with 1001, and the document number is stored on the ledger as
                // XF_ITEMDOCNO.
                string DocNo = "", Message = "";
                //调用礼品兑换
                GiftManage.GiftLogic.Gift_Operate(Gift_USEH, Gift_I, ref DocNo, ref Message, ref transParams, "*", true, "S1");
                // 没有抛出异常且 单据号是空->判断大意错误单号是空的
                Validation.CheckExp(string.IsNullOrEmpty(DocNo), string.Format("系统异常：{0}", "没有礼品兑换流水号"), "1001");
                //传入单头单据号(调用礼品方法的单据号)
                Ledger.XF_ITEMDOCNO = DocNo;
                //礼品信息
                EB_ITEM_LIBRARY GiftInfo = EB_ITEM_LIBRARY.GetByPK(ticket.XF_ITEMNO);
                //礼品信息 and 备注信息
                Ledger.XF_REMARK =  "兑换礼品：" + GiftInfo.XF_ITEMDESCI;
            }
            //组装流水事物param
            transParams.AddRange(TicketPool(new List<XF_TICKETLEDGER>() { Ledger }, ticket.XF_TYPE == "4", Vip));
            // Nothing has been written yet. The caller must run this list, as
            // CRMTicketPay_ReturnTransParams' caller does, or the use is never recorded.
            return transParams;
        }

        /// <summary>
        /// CRM接口销售
        /// </summary>
        /// <param name="VipCode">会员卡号</param>
        /// <param name="StoreId">门店号</param>
        /// <param name="TenderId">兑换码 时间先后</param>
        /// <param name="TotalAmount">总金额</param>
        /// <param name="TillId">POS机</param>
        /// <param name="TXDateTime">交易日期和时间</param>
        /// <param name="TransactionId">交易序列号</param>
        /// <param name="RedemptionAmount">最大可抵扣金额</param>
        /// <param name="IsWriteOff">销售是否核销</param>
        /// <returns></returns>
        public static ComboModel.TicketValueData CRMTicketPay(string VipCode, string StoreId, List<string> TenderId, decimal TotalAmount, string TillId, DateTime TXDateTime, string TransactionId = "", string S_PWD = "", bool IsWriteOff = true, decimal RedemptionAmount = 0, string User = "admin", string SourceId = "A1")
        {
            // An empty TransactionId gets a fresh unique key. CRMTicketPay_ReturnTransParams keeps
            // it because it only generates one when empty.
            ComboModel.TicketValueData Data = new ComboModel.TicketValueData() { TransactionId = string.IsNullOrEmpty(TransactionId) ? Helper.GetSingleUniqueKey() : TransactionId };
            DataAccess da = DBHelper.dataaccess;
            // When continuing an existing transaction, the discount comes from the first earlier
            // ledger and TransactionId_Amount starts as the sum of all earlier amounts. Example:
            // earlier ledgers of 30 and 20 start it at 50.
            if (!string.IsNullOrEmpty(TransactionId))
            {
                List<XF_TICKETLEDGER> Ledgers = XF_TICKETLEDGER.GetList("XF_TRANSACTIONID=?", NH.getParam(TransactionId));
                if (Ledgers != null && Ledgers.Count > 0)
                {
                    Data.CanUseDiscount = Ledgers.FirstOrDefault().XF_DISCOUNT;
                    foreach (XF_TICKETLEDGER ledger in Ledgers)
                    {
                        Data.TransactionId_Amount += ledger.XF_AMOUNT;
                    }
                }
            }
            // Builds every statement first and then runs the whole list in a single TransRunQuery
            // call. Data is filled in through the ref parameter during building.
            da.TransRunQuery(CRMTicketPay_ReturnTransParams(ref Data, VipCode, StoreId, TenderId, TotalAmount, TillId, TXDateTime, S_PWD, IsWriteOff, RedemptionAmount, User, SourceId));
            // Data now holds the amounts from this call plus the earlier total for the
            // transaction.
            return Data;
        }

        /// <summary>
        /// 兑换码核销 ，注意调取该方法返回参数后，判断返回的事物队列没有小数点抵现的话 核销的4位小数的数据 和 套券里的 4位小数相加 不等于 抵现金额 会报错
        /// </summary>
        /// <param name="VipCode">会员卡号,没有传入null</param>
        /// <param name="StoreId">门店号</param>
        /// <param name="SerialId">兑换码 时间先后</param>
        /// <param name="TotalAmount">总金额</param>
        /// <param name="TillId">POS机</param>
        /// <param name="TXDateTime">交易日期和时间</param>
        /// <param name="IsWriteOff">销售是否核销:抵现时为flase</param>
        /// <param name="RedemptionAmount">最大可抵扣金额:抵现时为正数</param>
        /// <returns></returns>
        public static List<TransParams> CRMTicketPay_ReturnTransParams(ref ComboModel.TicketValueData Data, string VipCode, string StoreId, List<string> SerialId, decimal TotalAmount, string TillId, DateTime TXDateTime, string S_PWD = "", bool IsWriteOff = true, decimal RedemptionAmount = 0, string User = "admin", string SourceId = "A1")
        {
            DataAccess da = DBHelper.dataaccess;
            // Data is shared by ref. This method sets its TransactionId if empty, replaces
            // CanUseAmount and CanUseDiscount, and adds this call's CanUseAmount to
            // TransactionId_Amount.
            List<TransParams> transParams = new List<TransParams>();
            //交易序列号
            Data.TransactionId = string.IsNullOrEmpty(Data.TransactionId) ? Helper.GetSingleUniqueKey() : Data.TransactionId;
            //验证
            Validation.CheckExp(SerialId == null || SerialId.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SerialId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(TillId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TillId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "StoreId"), "1009");
            //根据门店获取门店项目编号和区域编号
            string MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(v => v.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            //根据项目号获取区域编号
            string CirlceId = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(v => v.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
            //访问VIP条件
            string AccessVIPCondition = "";
            //获取规则视图
            Rule_MCS mcs = Public.GetRule_MCS(StoreId);
            //抵扣金额
            decimal CanUseAmount = 0;
            // When several discount coupons are redeemed, this ends as the discount of the last
            // one processed in ticket-id order.
            decimal CanUseDiscount = 0;
            //获取电子券完整信息
            ComboModel.TicketCompleteData ticketcomplete = Public.GetTicketCompleteData();
            //获取批次信息
            if (SerialId.Count == 1 && HttpRuntime.Cache["TransactionId" + SerialId.FirstOrDefault()] != null)
            {
                // This cached path is taken only for a single code that has a cache entry under
                // "TransactionId" plus the code. Statements are added only when RedemptionAmount
                // is not negative and IsWriteOff is true; otherwise CanUseAmount stays 0.
                ComboModel.Vip_BaleSerialData BaleSerailDataPool = HttpRuntime.Cache["TransactionId" + SerialId.FirstOrDefault()] as ComboModel.Vip_BaleSerialData;
                //电子券自动抵现
                if (RedemptionAmount >= 0 && IsWriteOff)
                {
                    transParams.AddRange(GetVipBaleSerialData_ReturnTransParams(ticketcomplete, mcs, BaleSerailDataPool.XF_VIPCODE, StoreId, TillId, BaleSerailDataPool, RedemptionAmount, ref CanUseAmount, Data.TransactionId, TotalAmount, User, SourceId));

                }
            }
            else
            {
                //查询批次赋值参数
                List<XF_TICKETSERIAL> TicketSerialList = Validation.ListNullorEmpty(XF_TICKETSERIAL.GetList(string.Format("EB_SERIALID in ({0}) and XF_ACTIVE = '1'", string.Join(",", SerialId.Select(s => "?"))), NH.getParam(SerialId.ToArray())), "兑换码无效", "7067").OrderBy(a => a.XF_TICKETID).ToList<XF_TICKETSERIAL>();
                //查询会员 抵用 赠品
                if (!string.IsNullOrEmpty(VipCode))
                {
                    // The member is accepted only if active, with an unfrozen card whose expiry is
                    // not before now, in the store's circle. The returned code becomes the ledger
                    // member code; an empty result stops with 2001.
                    AccessVIPCondition = da.GetStringValue(@"select distinct v.xf_vipcode from xf_vip v inner join xf_vipcardlist c on v.xf_vipcode=c.xf_vipcode inner join XF_VIPMOBILELIST m on c.xf_vipcode=m.xf_vipcode
                                                where v.xf_active='1' and c.eb_isfreeze='0' and c.XF_EXPIRYDATE>=? and v.xf_vipcode=? and c.eb_circleid=?", new List<dsParams>() { new dsParams("XF_EXPIRYDATE", DateTime.Now)
                        , new dsParams("xf_vipcode", VipCode),new dsParams("eb_circleid",CirlceId)});
                    Validation.CheckExp(string.IsNullOrEmpty(AccessVIPCondition), "不是有效会员", "2001");
                }
                else
                {
                    // Without a member code, every code must share one owner. If they all have
                    // none, they form a single group and pass, and the first code's owner becomes
                    // the ledger member.
                    Validation.CheckExp(TicketSerialList.GroupBy(a => new { XF_VIPCODE = a.XF_VIPCODE }).Count() > 1, "不能一次核销多个会员的电子券", "7062");
                    AccessVIPCondition = TicketSerialList.FirstOrDefault().XF_VIPCODE;
                }
                // Ticketid ends up holding the ticket id of the last group processed.
                string Ticketid = "";
                List<XF_TICKETLEDGER> ticketledger = new List<XF_TICKETLEDGER>();

                // TicketSerialList comes from one parameterized IN query with one placeholder per
                // requested code. It keeps only active rows and stops with 7067 when none is
                // found. Groups are walked in ascending ticket-id order.
                foreach (var ticketG in TicketSerialList.GroupBy(s => s.XF_TICKETID).OrderBy(a => a.Key))
                {
                    // The ticket master is looked up once per group and shared by all its codes.
                    var TicketInfo = Validation.ObjCheckNull(ticketcomplete.TicketInfo.Where(s => s.XF_TICKET.XF_TICKETID == ticketG.FirstOrDefault().XF_TICKETID), "没有有效的券的主档信息", "7001").FirstOrDefault();
                    foreach (XF_TICKETSERIAL serial in ticketG)
                    {
                        XF_TICKET ticket = TicketInfo.XF_TICKET;
                        decimal ActualUseAmount = 0;
                        //抵现计算
                        if (ticket.XF_TYPE == "0" || ticket.XF_TYPE == "1")
                        {
                            //等值券
                            if (ticket.XF_TYPE == "0")
                            {
                                // A face-value coupon covers at most what is still left to redeem.
                                if (ticket.XF_AMOUNT <= RedemptionAmount)
                                    ActualUseAmount = ticket.XF_AMOUNT;
                                else
                                    ActualUseAmount = RedemptionAmount;
                                // Example: redeeming 150 with two 100 coupons gives 100 and then
                                // 50, leaving 0. With one 100 coupon, 50 is left, and after the
                                // loop that stops with 7030.
                                RedemptionAmount = RedemptionAmount - ActualUseAmount;
                            }
                            // Discount coupons take no part in RedemptionAmount. Their value comes
                            // from TotalAmount alone.
                            if (ticket.XF_TYPE == "1")
                            {
                                //折扣券
                                CanUseDiscount = ticket.XF_DISCOUNT;
                                if (TotalAmount > 0)
                                {
                                    // Example: a total of 200 at discount 5 gives 200*5/100 = 10.
                                    var DiscountAmount = TotalAmount * (CanUseDiscount / 100);
                                    // The amount never drops below 0.01. For example, 2 at 0.3
                                    // gives 0.006, which becomes 0.01. With a zero total, the
                                    // amount stays 0.
                                    ActualUseAmount = DiscountAmount <= 0.01M ? 0.01M : DiscountAmount;
                                }
                            }
                        }
                       
                        // Other coupon types, including gift coupons, add 0 here.
                        CanUseAmount += ActualUseAmount;
                        //密码
                        string Serialpassword = ticket.XF_SERIALPASSWORD;
                        // The password belongs to the ticket master, so the single S_PWD must
                        // match every protected ticket in the request.
                        if (!string.IsNullOrEmpty(Serialpassword))
                        {
                            Validation.CheckExp((S_PWD != Serialpassword), string.Format("兑换码: {0} 的兑换密码错误", serial.EB_SERIALID), "7044");
                        }
                        //插入流水
                        XF_TICKETLEDGER Ledger = new XF_TICKETLEDGER()
                        {
                            EB_CREATEBY = User,
                            EB_LASTMODIFYBY = User,
                            EB_MALLID = MallId,
                            XF_TXDATETIME = TXDateTime,
                            XF_VIPCODE = AccessVIPCondition,
                            XF_QTY = -1,
                            EB_SERIALID = serial.EB_SERIALID,
                            XF_TICKETID = serial.XF_TICKETID,
                            EB_STOREID = StoreId,
                            XF_TILLID = TillId,
                            XF_TRANSACTIONID = Data.TransactionId,
                            XF_SOURCE_ID = SourceId,
                            XF_AMOUNT = ActualUseAmount
                        };
                        Ticketid = serial.XF_TICKETID;
                        // Each ledger has quantity -1, which is the only value
                        // TicketByUse_ReturnTransParams accepts. The amount worked out above is
                        // stored with it.
                        ticketledger.Add(Ledger);
                    }
                }
                //抵现溢出
                Validation.CheckExp(RedemptionAmount > 0, "抵现金额大于电子券可抵现金额", "7030");
                //执行核销
                if (IsWriteOff)
                {
                    // Write-off happens only after every code passed the checks above. With
                    // IsWriteOff false, only the amounts are returned.
                    foreach (var ledger in ticketledger)
                    {
                        // Qty is the number of requested codes with this ledger's ticket id. The
                        // same-ticket flag is true only for ledgers of the last group, so only
                        // those go through the rule and quantity checks.
                        transParams.AddRange(TicketLogic.TicketByUse_ReturnTransParams(ledger, mcs, TicketSerialList.Count(s => s.XF_TICKETID == ledger.XF_TICKETID), Ticketid == ledger.XF_TICKETID, TotalAmount));
                    }
                }
            }
            // These overwrite any discount that CRMTicketPay read from earlier ledgers. On the
            // cached path, CanUseDiscount is always 0 here.
            Data.CanUseAmount = CanUseAmount;
            Data.CanUseDiscount = CanUseDiscount;
            //累加
            Data.TransactionId_Amount = Data.TransactionId_Amount + CanUseAmount;
            //返回结果集
            return transParams;
        }
    }
}
