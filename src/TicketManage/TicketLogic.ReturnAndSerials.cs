/*
 * Builds the database changes and cache entries that move electronic coupons and their redemption
 * codes: packaging a member's cash coupons, refunding a used coupon, sending back the coupons used
 * in an earlier transaction, voiding a code, and changing a code's usage dates. Most database work
 * is split into two parts. A *_ReturnTransParams method reads and validates rows and returns a
 * list of TransParams without writing anything. A thin wrapper then passes that list to
 * dataaccess.TransRunQuery, so all rows of one operation are submitted together. Coupon master
 * data comes from Public.GetTicketCompleteData(), and failed validations stop an operation with a
 * numbered error code.
 */
using CRM3_0.Model;
using EB_CORE;
using EBLibrary;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using VIPCoreLibrary.ComboModel;
using System.Reflection;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.TicketManage
{
    /// <summary>
    /// 券的逻辑类
    /// </summary>
    public static partial class TicketLogic
    {

        /// <summary>
        /// 对兑换码进行打包，有效期默认5分钟(设置可修改)
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="Serial_List"></param>
        /// <returns></returns>
        public static string VipBale_Serial(string VipCode, List<string> Serial_List)
        {
            var dataaccess = DBHelper.dataaccess;

            // Both inputs are checked up front, so an empty code list fails with 1009 instead of
            // producing an empty package.
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(Serial_List == null || Serial_List.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "Serial_List"), "1009");
            //调取 打包凭证单号 用来当缓存的key
            string baleserial = EB_CORE.Helper.GetSingleUniqueKey(true);
            // The package lifetime in minutes is read from system parameter VIP_BaleSerial_Minute.
            // If that row is missing, the default of 5 stays; if it is present, its STR_VALUE must
            // convert to an integer for Convert.ToInt32 to succeed.
            var TransactionIdMinute = Public.Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.AND, Operator = MOperator.Equal, Type = MType.Text, value = "VIP_BaleSerial_Minute" } }).FirstOrDefault();

            int mminute = 5;
            if (TransactionIdMinute != null)
            {
                mminute = Convert.ToInt32(TransactionIdMinute.STR_VALUE);
            }

            var ticketcomplatedata = Public.GetTicketCompleteData();

            Vip_BaleSerialData baleserialdata = new Vip_BaleSerialData() { XF_VIPCODE = VipCode };
            baleserialdata.EB_SERIALID_List = new List<TicketSerialData>();

            // Each code must pass every check in turn: active and inside its use window at this
            // moment (7013), owned by this member (7014), backed by coupon master data (7001), and
            // of cash type "0" (7032). One failing code stops the whole call before anything is
            // cached. A code listed twice is added twice.
            foreach (var EB_SERIALID in Serial_List)
            {
                var ser = Validation.ObjCheckNull<XF_TICKETSERIAL>(XF_TICKETSERIAL.Get("EB_SERIALID=? and XF_ACTIVE='1' and EB_USE_EFFECTDATE<=? and EB_USE_EXPIRATIONDATE>=?",
               NH.getParam(EB_SERIALID, DateTime.Now, DateTime.Now)), string.Format("兑换码 {0} 无效", EB_SERIALID), "7013");
                Validation.CheckExp(ser.XF_VIPCODE != VipCode, string.Format("兑换码 {0} 不属于 {1} 会员号", EB_SERIALID, VipCode), "7014");

                var TicketInfo = Validation.ObjCheckNull(ticketcomplatedata.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == ser.XF_TICKETID).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;
                Validation.CheckExp(TicketInfo.XF_TYPE != "0", string.Format("打包的电子券只能是现金券类型"), "7032");

                // Only the amount is taken from the coupon master; the code and the coupon id come
                // from the code row itself.
                TicketSerialData serialdata = new TicketSerialData()
                {
                    EB_SERIALID = ser.EB_SERIALID,
                    XF_TICKETID = ser.XF_TICKETID,
                    XF_AMOUNT = TicketInfo.XF_AMOUNT
                };

                baleserialdata.EB_SERIALID_List.Add(serialdata);
            }
            // The package is kept only in the cache, keyed by "TransactionId" plus the package
            // number, for mminute minutes. The returned package number is this method's only
            // handle to it.
            EBLibrary.common.GetCache(() => baleserialdata, "TransactionId" + baleserial, mminute);
            return baleserial;
        }

        /// <summary>
        /// 退券逻辑
        /// </summary>
        /// <param name="TicketLedger"></param>
        /// <param name="Vip"></param>
        /// <returns></returns>
        public static List<TransParams> RetuenTicket(XF_TICKETLEDGER TicketLedger, Vip_BaseData Vip = null)
        {
            List<TransParams> list = new List<TransParams>();
            // The refund row must point at the original use through XF_PARENT_DOCNO, because the
            // original row is looked up from that value below.
            Validation.CheckExp(string.IsNullOrEmpty(TicketLedger.XF_PARENT_DOCNO), "退券时原交易流水号不能为空", "7022");

            XF_TICKETLEDGER ledger = new XF_TICKETLEDGER();
            decimal Bonus = 0;
            // With a member, the original row must match both the document number and the refund
            // row's own XF_VIPCODE (not the Vip argument), and its bonus is carried over. Without
            // a member, the document number alone is enough and the bonus stays 0.
            if (Vip != null)
            {
                ledger = Validation.ObjCheckNull(XF_TICKETLEDGER.Get("XF_DOCNO=? and XF_VIPCODE=?", NH.getParam(TicketLedger.XF_PARENT_DOCNO, TicketLedger.XF_VIPCODE)), "无效原交易流水号", "7023");
                Bonus = ledger.XF_BONUS;
            }
            else
            {

                ledger = Validation.ObjCheckNull(XF_TICKETLEDGER.Get("XF_DOCNO=?", NH.getParam(TicketLedger.XF_PARENT_DOCNO)), "无效原交易流水号", "7023");
            }

            // The refund row takes its ticket, code and batch from the original ledger row, not from
            // the caller, so the refund always matches the original use and restocks its batch.
            TicketLedger.XF_TICKETID = ledger.XF_TICKETID;
            TicketLedger.EB_SERIALID = ledger.EB_SERIALID;
            TicketLedger.XF_BATCHID = ledger.XF_BATCHID;

            // The bonus is written negated so the refund reverses the original: an original bonus
            // of 3 becomes -3, while 0 or a negative value becomes 0.
            Bonus = Bonus > 0 ? -Bonus : 0;

            TicketLedger.XF_BONUS = Bonus;

            var TicketInfo = Validation.ObjCheckNull(Public.GetTicketCompleteData().TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == ledger.XF_TICKETID).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;

            // Only member coupons can be refunded. This check runs after the refund row has been
            // filled but before anything is queued.
            Validation.CheckExp(TicketInfo.XF_VIPOWN == "0", "非会员券不能退", "7021");
            // The single refund row is passed to TicketPool with false, along with the member. The
            // returned parameters are not run here; the caller runs them.
            list.AddRange(TicketPool(new List<XF_TICKETLEDGER>() { TicketLedger }, false, Vip));

            return list;
        }

        /// <summary>
        /// 根据 交易号 transactionid 取发回电子券的事务参数
        /// </summary>
        /// <param name="TenderReturn"></param>
        /// <param name="Parent_TransactionId"></param>
        /// <param name="StoreId"></param>
        /// <param name="TillId"></param>
        /// <param name="TransactionId"></param>
        /// <param name="User"></param>
        /// <param name="SourceId"></param>
        /// <returns></returns>
        public static List<TransParams> SendBackTicket_ReturnTransParams(
            ref SendBackCRMTenderReturn TenderReturn,
            string Parent_TransactionId,
            string StoreId,
            string TillId,
            string TransactionId = "",
            string User = "admin",
            string SourceId = "S0"
            )
        {
            var dataaccess = DBHelper.dataaccess;

            List<TransParams> List_TransParams = new List<TransParams>();

            // An empty TransactionId is replaced by a fresh key, so the later non-empty check on
            // it cannot fail. The same id is stamped on every return row and echoed back in
            // TenderReturn.
            TransactionId = string.IsNullOrEmpty(TransactionId) ? Helper.GetSingleUniqueKey(false) : TransactionId;

            // Whatever the caller passed in TenderReturn is replaced; this method fills it as its
            // second output.
            TenderReturn = new SendBackCRMTenderReturn();
            TenderReturn.TransactionId = TransactionId;

            List<CRMTender> List_CRMTender = new List<CRMTender>();

            List<XF_TICKETLEDGER> find = new List<XF_TICKETLEDGER>();

            Validation.CheckExp(string.IsNullOrEmpty(Parent_TransactionId), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "Parent_TransactionId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(TransactionId), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "TransactionId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "StoreId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(TillId), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "TillId"), "1009");

            // Selects the parent transaction's rows with action 'U' whose document number is not
            // already the XF_PARENT_DOCNO of another row in that same transaction. Passing the
            // same id twice is needed because the subquery is bound to it as well.
            var ticketledger = XF_TICKETLEDGER.GetList("XF_TRANSACTIONID=? and xf_action='U' and XF_DOCNO not in (select XF_PARENT_DOCNO from XF_TICKETLEDGER t where t.XF_TRANSACTIONID=? and XF_PARENT_DOCNO is not null)",
                NH.getParam(Parent_TransactionId, Parent_TransactionId));

            // When nothing is found, an empty list is returned and TenderReturn stays the new
            // object, with CRMTender_List never assigned.
            if (ticketledger == null || ticketledger.Count < 1)
            {
                return List_TransParams;
            }

            // The mall is resolved from the store only when there is something to return; an
            // unknown store fails with 9001.
            string Mallid = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            foreach (XF_TICKETLEDGER item in ticketledger)
            {

                // This is a second filter. A probe row with only XF_PARENT_DOCNO set is checked
                // with Exist(), and the used row is kept only when Exist() reports false.
                XF_TICKETLEDGER select = new XF_TICKETLEDGER { XF_PARENT_DOCNO = item.XF_DOCNO };

                if (!select.Exist())
                {
                    find.Add(item);
                }
            }
            if (find.Count > 0)
            {
                foreach (XF_TICKETLEDGER item in find)
                {
                    // Each return row mirrors the used row's member, coupon, code, amount,
                    // discount, dates and batch. It gets a new KI document number, action and
                    // reason R, quantity 1 and bonus 0. It links back to the used row through
                    // XF_PARENT_DOCNO, which is exactly what both filters above look for on a
                    // repeat call.
                    XF_TICKETLEDGER returnLedger = new XF_TICKETLEDGER()
                    {
                        XF_VIPCODE = item.XF_VIPCODE,
                        XF_TICKETID = item.XF_TICKETID,
                        EB_SERIALID = item.EB_SERIALID,
                        EB_CREATEBY = User,
                        EB_LASTMODIFYBY = User,
                        XF_TXDATETIME = DateTime.Now,
                        XF_DOCNO = Public.GetDocno("", "KI", 18),
                        XF_TILLID = TillId,
                        EB_MALLID = Mallid,
                        EB_STOREID = StoreId,
                        XF_BONUS = 0,
                        XF_ACTION = "R",
                        XF_PARENT_DOCNO = item.XF_DOCNO,
                        XF_QTY = 1,
                        XF_VIPCARDNO = item.XF_VIPCARDNO,
                        XF_GRADE = item.XF_GRADE,
                        XF_REASONCODE = "R",
                        EB_CIRCLEID = item.EB_CIRCLEID,
                        XF_REMARK = "退还电子券（兑换码）",
                        XF_SERIAL_TYPE = "0",
                        XF_AMOUNT = item.XF_AMOUNT,
                        XF_DISCOUNT = item.XF_DISCOUNT,
                        XF_SOURCE_ID = SourceId,
                        EB_USE_EFFECTDATE = item.EB_USE_EFFECTDATE,
                        EB_USE_EXPIRATIONDATE = item.EB_USE_EXPIRATIONDATE,
                        XF_BATCHID = item.XF_BATCHID,
                        XF_TRANSACTIONID = TransactionId
                    };

                    var TicketInfo = Validation.ObjCheckNull(Public.GetTicketCompleteData().TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == item.XF_TICKETID).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;


                    #region 回传的CRMTender
                    // The tender echoed to the caller uses the coupon amount as its increase,
                    // minimum and maximum. Its dates are formatted as yyyy-MM-dd.
                    CRMTender crmtender = new CRMTender()
                    {
                        Discount = item.XF_DISCOUNT, //: 折扣
                        EffectDate = item.EB_USE_EFFECTDATE.ToString("yyyy-MM-dd"), //: 起始日期
                        ExpiryDate = item.EB_USE_EXPIRATIONDATE.ToString("yyyy-MM-dd"), ///券结束日期
                        IncreaseAmt = item.XF_AMOUNT, //: 付款实增金额
                        Tender_TicketId = item.XF_TICKETID, //: 券表主键
                        TenderID = item.EB_SERIALID, //: CRM付款码
                        MaxAmt = item.XF_AMOUNT, ///上限金额
                        MinAmt = item.XF_AMOUNT, ///起点金额
                        TenderDesci = TicketInfo.XF_DESCI, ///描述
                        TenderType = TicketInfo.XF_TYPE ///付款码类型
                    };

                    // The tender is collected before the member-coupon check that follows, so a
                    // non-member coupon is rejected only after its tender has been built.
                    List_CRMTender.Add(crmtender);
                    #endregion

                    //退券逻辑
                    Validation.CheckExp(TicketInfo.XF_VIPOWN == "0", "非会员券不能退", "7021");

                    // The insert for the return row is queued before the code update. Both are
                    // only collected here and run by the caller.
                    List_TransParams.AddRange(TransFactory.XF_TICKETLEDGER_Create(returnLedger));

                    //更新兑换券主档的状态
                    XF_TICKETSERIAL ser = Validation.ObjCheckNull(XF_TICKETSERIAL.GetByPK(item.EB_SERIALID), "系统参数异常", "1002");

                    // The code is set back to Active so it can be used again. A used ledger row
                    // whose code row is missing fails with 1002.
                    List_TransParams.AddRange(TransFactory.XF_TICKETSERIAL_Update(ser, TicketSerialActiveEnum.Active));
                }
            }

            #region 回传的CRMTender 填充
            // The list is attached even when the filter left nothing, in which case the caller
            // receives an empty list.
            TenderReturn.CRMTender_List = List_CRMTender;
            #endregion

            return List_TransParams;
        }


        /// <summary>
        /// 发回原交易电子券 -- 根据 交易号 transactionid （事务处理）
        /// </summary>
        /// <param name="Parent_TransactionId"></param>
        /// <param name="StoreId"></param>
        /// <param name="TillId"></param>
        /// <param name="TransactionId"></param>
        /// <param name="User"></param>
        /// <param name="SourceId"></param>
        /// <returns></returns>
        public static SendBackCRMTenderReturn SendBackTicket_ByTransactionId(
            string Parent_TransactionId,
            string StoreId,
            string TillId,
            string TransactionId = "",
            string User = "admin",
            string SourceId = "S0"
            )
        {
            var dataaccess = DBHelper.dataaccess;
            List<TransParams> List_TransParams = new List<TransParams>();
            SendBackCRMTenderReturn TenderReturn = new SendBackCRMTenderReturn();
            // Send-backs for the same parent transaction use the same locker key. The lock is held
            // across both the search for unreturned rows and the commit, so the rows found as
            // unreturned are written before another send-back for that transaction searches again.
            lock (EBLibrary.common.GetLocker("Ticket_SendBack_" + Parent_TransactionId))
            {
                List_TransParams.AddRange(SendBackTicket_ReturnTransParams(ref TenderReturn, Parent_TransactionId, StoreId, TillId, TransactionId, User, SourceId));

                // All inserts and updates from the builder are submitted in a single TransRunQuery
                // call with the text command type.
                dataaccess.TransRunQuery(List_TransParams, System.Data.CommandType.Text);
            }
            return TenderReturn;
        }

        /// <summary>
        /// 发回原交易电子券 -- 根据 SalesData 单号数据
        /// </summary>
        /// <param name="Parent_SalesData"></param>
        /// <param name="StoreId"></param>
        /// <param name="TillId"></param>
        /// <param name="TransactionId"></param>
        /// <param name="User"></param>
        /// <param name="SourceId"></param>
        /// <returns></returns>
        public static SendBackCRMTenderReturn SendBackTicket_BySalesData(
            ParentSalesData Parent_SalesData,
            string StoreId,
            string TillId,
            string TransactionId = "",
            string User = "admin",
            string SourceId = "S0")
        {
            Validation.CheckClassEmpty(Parent_SalesData);
            // The parent sale is found by its date (normalised through Public.CheckTimeFormat),
            // store, till and document number, all taken from Parent_SalesData. The StoreId and
            // TillId parameters belong to the new return rows, not to this lookup.
            XF_TRANSSALESTOTAL ss = Validation.ObjCheckNull(XF_TRANSSALESTOTAL.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?",
                NH.getParam(Public.CheckTimeFormat(Parent_SalesData.Parent_TxDate), Parent_SalesData.Parent_StoreId, Parent_SalesData.Parent_TillId, Parent_SalesData.Parent_DocNo)),
                "找不到对应该单销售的记录", "4002");

            // Coupon uses are found by transaction id, so a sale without one fails with 4015
            // rather than quietly sending back nothing.
            Validation.CheckExp(string.IsNullOrEmpty(ss.XF_TRANSACTIONID), "该销售的交易订单号为空", "4015");
            string Parent_TransactionId = ss.XF_TRANSACTIONID;

            //券的退券逻辑
            return SendBackTicket_ByTransactionId(Parent_TransactionId, StoreId, TillId, TransactionId, User, SourceId);
        }

        public static bool InvalidTicketSerialId(string VipCode, string SerialId, string User, string MallId)
        {
            List<TransParams> List_TransParams = new List<TransParams>();
            DataAccess dataaccess = DBHelper.dataaccess;

            //作废指定的兑换码(v1.2 不需要写入 压力测试和TTF的券红冲数据)
            XF_SALESGIFTLEDGER_GIFT gifi = new XF_SALESGIFTLEDGER_GIFT();

            // A new gift record is passed by ref, the source is fixed to S1, and the returned bool
            // is the result of the commit below.
            List_TransParams = InvalidTicketSerialId_ReturnTransParams(VipCode, SerialId, User, MallId, "S1", ref gifi);
            //执行事物提交
            return dataaccess.TransRunQuery(List_TransParams, System.Data.CommandType.Text);


        }

        public static List<TransParams> InvalidTicketSerialId_ReturnTransParams(string VipCode, string SerialId, string User, string MallId, string SourceId, ref XF_SALESGIFTLEDGER_GIFT gifi, SalesData_PK SalesData = null)
        {

            List<TransParams> List_TransParams = new List<TransParams>();

            Validation.CheckExp(string.IsNullOrEmpty(SerialId), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "SerialId"), "1009");

            // Only a missing code or one already at XF_ACTIVE "0" is rejected; a code in any other
            // status passes and is set to "0".
            XF_TICKETSERIAL ser = XF_TICKETSERIAL.GetByPK(SerialId);
            Validation.CheckExp(ser == null || ser.XF_ACTIVE == "0", string.Format("兑换码 {0} 无效", SerialId), "7013");

            ser.XF_ACTIVE = "0";

            // The code's change is queued through OperationSQLTrans ahead of the void ledger row.
            List_TransParams.AddRange(ser.OperationSQLTrans());

            Vip_BaseData VIPBase = null;

            // Member details are looked up only when a member code is given; otherwise the
            // ledger's member, card and grade fields are empty strings.
            if (!string.IsNullOrEmpty(VipCode))
            {
                VIPBase = VIPLogic.GetVipBaseInfo(VipCode, MallId);
            }

            var TicketInfo = Validation.ObjCheckNull(Public.GetTicketCompleteData().TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == ser.XF_TICKETID).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;

            // The void row gets a new key and a KO document number, action and reason D, quantity
            // 1 and bonus 0. Its amount and discount come from the coupon master, while its dates
            // and batch come from the code. Till, store and transaction id are filled only when
            // SalesData is supplied. An unknown mall fails with 10001.
            XF_TICKETLEDGER ledger = new XF_TICKETLEDGER()
            {
                EB_LEDGERID = Helper.GetSingleUniqueKey(false),
                EB_SERIALID = SerialId,
                EB_MALLID = MallId,
                EB_CREATEBY = User,
                EB_CREATE_DATETIME = DateTime.Now,
                EB_LASTMODIFYBY = User,
                EB_LASTMODIFY_DATETIME = DateTime.Now,
                EB_CIRCLEID = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID,
                XF_ACTION = "D", //: 动作代码  M 作废数据  F 作废
                XF_REASONCODE = "D", //:  原因代码  
                XF_SERIAL_TYPE = "0", //:  兑换码类型 0 兑换码 1 条码
                XF_DOCNO = Public.GetDocno("", "KO", 18),
                XF_TILLID = SalesData == null ? "" : SalesData.TillId, //: 收银机号
                XF_AMOUNT = TicketInfo.XF_AMOUNT,
                XF_DISCOUNT = TicketInfo.XF_DISCOUNT, //:折扣
                XF_BONUS = 0, //: 倍数
                XF_TICKETID = TicketInfo.XF_TICKETID, //: 券表主键
                XF_TXDATETIME = DateTime.Now, //:
                XF_QTY = 1, //: 张数
                XF_REMARK = "无效化电子券",
                XF_VIPCODE = VIPBase == null ? "" : VIPBase.XF_VIP.XF_VIPCODE,
                XF_VIPCARDNO = VIPBase == null ? "" : VIPBase.XF_VIPCARD.XF_VIPCARDNO,
                XF_GRADE = VIPBase == null ? "" : VIPBase.XF_VIPCARD.XF_GRADE,
                EB_STOREID = SalesData == null ? "" : SalesData.StoreId,
                EB_USE_EFFECTDATE = ser.EB_USE_EFFECTDATE,
                EB_USE_EXPIRATIONDATE = ser.EB_USE_EXPIRATIONDATE,
                XF_BATCHID = ser.XF_BATCHID,
                XF_SALESGIFT_LEDGERID = gifi.XF_SALESGIFT_LEDGERID,
                XF_TRANSACTIONID = SalesData == null ? "" : SalesData.TransactionId,
                XF_SOURCE_ID = SourceId
            };

            // The new ledger id is written back into the caller's gift record through the ref
            // parameter, so the gift record and this row refer to each other once both are saved.
            gifi.XF_LEDGERID = ledger.EB_LEDGERID;

            List_TransParams.Add(ledger.GetAddTransParam());

            return List_TransParams;

        }


        /// <summary>
        /// 修改兑换码有效期
        /// </summary>
        /// <param name="SerialId"></param>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <param name="User"></param>
        /// <returns></returns>
        public static bool UpdateTicketSerail_UseDate(string SerialId, DateTime Start, DateTime End, string User)
        {
            List<TransParams> List_TransParams = new List<TransParams>();
            DataAccess dataaccess = DBHelper.dataaccess;

            // Validation and row building happen in the builder; this method only submits the
            // resulting list as one transaction.
            List_TransParams = UpdateSerail_UseDate_ReturnTransParams(SerialId, Start, End, User);

            //执行事物提交
            return dataaccess.TransRunQuery(List_TransParams, System.Data.CommandType.Text);
        }

        public static List<TransParams> UpdateSerail_UseDate_ReturnTransParams(string SerialId, DateTime Start, DateTime End, string User)
        {
            List<TransParams> List_TransParams = new List<TransParams>();
            DataAccess dataaccess = DBHelper.dataaccess;

            Validation.CheckExp(string.IsNullOrEmpty(SerialId), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "SerialId"), "1009");
            // DateTime.MinValue counts as a missing date for both Start and End.
            Validation.CheckExp(Start == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "Start"), "1009");
            Validation.CheckExp(End == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "End"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", MethodInfo.GetCurrentMethod().Name, "User"), "1009");

            XF_TICKETSERIAL ser = Validation.ObjCheckNull(XF_TICKETSERIAL.GetByPK(SerialId), "兑换码无效", "7067");
            // A missing code fails with 7067, and codes in state "0" or "2" are refused. Only
            // codes in any other state have their dates changed.
            Validation.CheckExp(ser.XF_ACTIVE == "0", "该兑换码未生效", "7068");
            Validation.CheckExp(ser.XF_ACTIVE == "2", "该兑换码已被使用", "7069");

            // The log copies the old dates from ser before ser is modified further down. Moving
            // this step after those updates would record the new dates as the old ones.
            XF_TICKETSERIAL_LOG log = new XF_TICKETSERIAL_LOG()
            {
                EB_LOGID = Public.GetDocno("", "TSL", 18),
                EB_SERIALID = SerialId,
                EB_CREATEBY = User,
                EB_CREATE_DATETIME = DateTime.Now,
                EB_USE_EFFECTDATE = Start,
                EB_USE_EXPIRATIONDATE = End,
                EB_USE_EFFECTDATE_OLD = ser.EB_USE_EFFECTDATE,
                EB_USE_EXPIRATIONDATE_OLD = ser.EB_USE_EXPIRATIONDATE,
            };

            List_TransParams.Add(log.GetAddTransParam());

            // Every ledger row for the code gets the new date window. A code with no ledger rows
            // fails with 1002, so the dates cannot be changed on the code row alone.
            var ledger = Validation.ListNullorEmpty(XF_TICKETLEDGER.GetList("EB_SERIALID=?", NH.getParam(SerialId)), "系统参数异常", "1002");
            ledger.ForEach(t =>
            {
                t.EB_USE_EFFECTDATE = Start;
                t.EB_USE_EXPIRATIONDATE = End;
                t.EB_LASTMODIFYBY = User;
                t.EB_LASTMODIFY_DATETIME = DateTime.Now;
            });

            // All ledger updates are queued ahead of the code update, and nothing is written until
            // the caller runs the list.
            List_TransParams.AddRange(ledger.GetUpdateTransParams());

            // The code row gets the same window as its ledger rows, so both agree once the
            // transaction commits.
            ser.EB_LASTMODIFYBY = User;
            ser.EB_USE_EFFECTDATE = Start;
            ser.EB_USE_EXPIRATIONDATE = End;

            List_TransParams.Add(ser.GetUpdateTransParam());

            return List_TransParams;
        }

    }
}
