/*
 * Builds the database statements for two electronic coupon flows: using every code in a package
 * for a member, and issuing new codes from stocked batches. The use path checks that the package
 * belongs to the member, applies each ticket's use rules and limits once per ticket id, and checks
 * each code's use window. It then sends one use ledger per code through TicketPool and compares
 * the summed face value with the amount to redeem. The issue path reads the ticket master, applies
 * issue-count rules to the member's earlier ledger rows, then takes codes one at a time from
 * batches with XF_ISREVIEW '1' that still have stock. Neither path runs its statements;
 * System_GiveTicket fills a template ledger, calls the issue path under a lock keyed by member and
 * ticket, and runs the returned statements in a single TransRunQuery call.
 */
using CRM3_0.Model;
using EBLibrary;
using EBLibrary.Validation;
using EB_CORE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.RuleFlowManage;

namespace VIPCoreLibrary.TicketManage
{
    public static partial class TicketLogic
    {
        #region 获取打包的电子券数据

        /// <summary>
        /// VIP使用电子券时获取打包记录数据
        /// </summary>
        /// <param name="TicketCompleteData">券的完整数据--包括主档，规则,优先级，适用范围等信息</param>
        /// <param name="MCS">调用电子券的场景相关信息</param>
        /// <param name="VipCode">兑换券的会员号</param>
        /// <param name="StoreId">PC端发生调用的店铺Id</param>
        /// <param name="Data">打包记录数据</param>
        /// <param name="RedemptionAmount">需抵扣的总金额</param>
        /// <param name="Amount">可抵扣的金额</param>
        /// <returns></returns>
        static List<TransParams> GetVipBaleSerialData_ReturnTransParams(TicketCompleteData TicketCompleteData, Rule_MCS MCS, string VipCode, string StoreId,string TillId, Vip_BaleSerialData Data, decimal RedemptionAmount, ref decimal Amount, string TransactionId = "", decimal TotalAmount = 0, string User = "admin", string SourceId = "S0")
        {
            //虽然有些比对可以放在外面比对，但是最往上放的话，无法取得电子券的主档里面的信息，所以只能放在用主档做数据源的地方
            DataAccess Ds = DBHelper.dataaccess;
            // Collects the statements produced for every code; the caller runs them, because
            // nothing is written to the database in this method.
            List<TransParams> TransParamsList = new List<TransParams>();
            // The mall is found from the store id in the cached store data; an unknown store stops
            // the whole package with error 9001 before any code is checked.
            String Mallid = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            // The package record carries its own member code, and it must equal the member
            // redeeming it, otherwise error 7014.
            Validation.CheckExp(Data.XF_VIPCODE != VipCode, string.Format("该打包兑换码不属于 {0} 会员号", VipCode), "7014"); //兑换时比对外面输入的VIPCODE是否与条码的VIPCODE一致
            // Member data is loaded once and reused for the rule checks and for the card number
            // and grade stamped on every ledger.
            Vip_BaseData VipInfo = VIPLogic.GetVipBaseInfo(VipCode, Mallid);//查询券所有者会员的卡号信息，在后面记录券流水有用到
            // The same value fills both XF_ACTION and XF_REASONCODE in the ledger below.
            string Action = "U"; //券的操作代码，分别为使用 U，发放 I，退款 R，在后面记录券交易流水的时候需要使用到

            // One ledger object serves as the template for every code in the loop; the per-code
            // fields are overwritten on each pass before it goes to TicketPool. XF_QTY is -1
            // because a use removes a coupon, and an unknown mall fails here with 10001.
            XF_TICKETLEDGER TicketLedger = new XF_TICKETLEDGER()
            {
                XF_VIPCODE = VipCode,
                EB_CREATE_DATETIME = DateTime.Now,
                EB_CREATEBY = User,
                EB_LASTMODIFY_DATETIME = DateTime.Now,
                EB_LASTMODIFYBY = User,
                XF_TXDATETIME = DateTime.Now,
                EB_STOREID = StoreId,
                XF_TILLID = TillId,
                EB_MALLID = Mallid,
                XF_BONUS = 0,
                XF_ACTION = Action,
                XF_QTY = -1,
                XF_REASONCODE = Action,
                XF_SERIAL_TYPE = "0",  //枚举型 ：0:散码；1：打包
                XF_DISCOUNT = 0,  //以后有总金额的时候填充这个字段
                XF_TRANSACTIONID = TransactionId,
                XF_SOURCE_ID = SourceId,
                EB_CIRCLEID = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == Mallid).FirstOrDefault(),"不是有效的项目号",ErrCode:"10001").EB_CIRCLEID,
                XF_VIPCARDNO = VipInfo.XF_VIPCARD.XF_VIPCARDNO,
                XF_GRADE = VipInfo.XF_VIPCARD.XF_GRADE
            };

            // Starts empty, so the rule block always runs for the first code.
            String OldTicketId = "";  //存储上一笔流水的TicketId,做同一券规则判断使用

            // Sorting by ticket id places codes of the same ticket next to each other, so the
            // OldTicketId comparison runs the rule and count checks only once per ticket id rather
            // than once per code.
            foreach (var item in Data.EB_SERIALID_List.OrderBy(a => a.XF_TICKETID))
            {
                //电子券情况明细信息验证(主档,规则，使用时间，适用范围)====START
                XF_TICKETSERIAL ticketserial = Validation.ObjCheckNull(Ds.GetTable("select * from XF_TICKETSERIAL where EB_SERIALID=? and XF_ACTIVE = '1'", new List<dsParams>() { new dsParams("EB_SERIALID", item.EB_SERIALID) }).ToList<XF_TICKETSERIAL>().FirstOrDefault(), "兑换码 " + item.EB_SERIALID + " 无效", ErrCode: "7013");
                
                // The ticket master comes from the TicketCompleteData passed in, not from a new
                // read; a code whose ticket is missing there fails with 7001.
                XF_TICKET Ticket = Validation.ObjCheckNull(TicketCompleteData.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == item.XF_TICKETID).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;

                // Runs only when the ticket id changes from the previous code, which relies on the
                // ordering above.
                if (OldTicketId != item.XF_TICKETID)  //对相同券进行规则判断
                {
                    //电子券使用规则验证
                    decimal Limit_Qty = 0; //最大张数
                    // The rule check also fills Limit_Qty by reference with the maximum number of
                    // coupons allowed; TotalAmount is passed as the amount that range rules
                    // compare against.
                    Validation.CheckExp(!SceneFactory.GetUseTicketRuleTrans(new ParamData() { RangeDate = TicketLedger.XF_TXDATETIME, Vip = VipInfo, Catalog = MCS.Catalog, Mall = MCS.Mall, Store = MCS.Store,RangeAmount = TotalAmount }, Ticket, ref Limit_Qty,true), "不能满足该电子券的核销规则", "7064");

                    //核销张数的判断
                    //一个打包校验券的张数的匹配了
                    int CurrentCount = XF_TICKETLEDGER.GetCount("XF_TRANSACTIONID=? and XF_TICKETID=?", NH.getParam(new object[] { TicketLedger.XF_TRANSACTIONID, item.XF_TICKETID })); //SysbaseModel方法没找到更细粒度的东西
                    // Remaining allowance for this transaction: the rule's limit minus the ledger
                    // rows already recorded under the same transaction id and ticket id.
                    decimal differencevalue = Limit_Qty - CurrentCount;
                    // Every code of this ticket in the package must fit the allowance. Example:
                    // Limit_Qty 3 with 1 already used leaves 2; a package holding 3 codes of that
                    // ticket gives 2 - 3 = -1 and fails with 7020, while 2 codes gives 0 and
                    // passes.
                    Validation.CheckExp(differencevalue - Data.EB_SERIALID_List.Count(a => a.XF_TICKETID == item.XF_TICKETID) < 0, string.Format("超出本次销售可核销电子券数量", TicketLedger.XF_TICKETID, Limit_Qty - CurrentCount <= 0 ? "0" : (Limit_Qty - CurrentCount).ToString()), "7020");

                }

                //是否在电子券使用时间内的判断
                Validation.CheckExp(ticketserial.EB_USE_EFFECTDATE > TicketLedger.XF_TXDATETIME || ticketserial.EB_USE_EXPIRATIONDATE < TicketLedger.XF_TXDATETIME, string.Format("兑换码：{0} 不在使用期内", item.EB_SERIALID), "7025");

                //电子券情况明细信息验证(主档,规则，使用时间，适用范围)====END

                Amount += Ticket.XF_AMOUNT;

                // Each code gets its own new ledger id, so one package yields one ledger row per
                // code.
                TicketLedger.EB_LEDGERID = Helper.GetSingleUniqueKey(false);  //每个兑换码一条流水
                // These fields are rewritten on every pass, so a value never carries over from the
                // previous code.
                TicketLedger.EB_SERIALID = item.EB_SERIALID;  //流水表中兑换码
                // The use window is copied from the serial record, which is the same window
                // checked against the transaction time above.
                TicketLedger.EB_USE_EFFECTDATE = ticketserial.EB_USE_EFFECTDATE;  //流水表中效期开始时间
                // Expiry is copied in the same way as the start date on the line above.
                TicketLedger.EB_USE_EXPIRATIONDATE = ticketserial.EB_USE_EXPIRATIONDATE;
                // The ledger amount comes from the package item, while the running Amount total
                // adds the ticket master's XF_AMOUNT; the two can differ.
                TicketLedger.XF_AMOUNT = item.XF_AMOUNT;
                // Ties the ledger row to the batch that the serial was issued from.
                TicketLedger.XF_BATCHID = ticketserial.XF_BATCHID;  //流水表中对应的批次
                // A new document number is generated for each code, with prefix "KB" and length
                // 18.
                TicketLedger.XF_DOCNO = Public.GetDocno("", "KB", SerLength: 18);
                // Fixed remark marking the row as the use of a package code.
                TicketLedger.XF_REMARK = "核销电子券打包码";
                // Ticket id is set per code because a package can mix tickets.
                TicketLedger.XF_TICKETID = item.XF_TICKETID;  //流水表中对应的券ticketid
                //流水入池表
                TransParamsList.AddRange(TicketPool(new List<XF_TICKETLEDGER> { TicketLedger }, false, VipInfo));


                // Remembered so that the next code of the same ticket skips the rule and count
                // checks.
                OldTicketId = item.XF_TICKETID;

            }

            // Amount is passed by reference, so the caller's starting value is included. Example:
            // start 0, two codes with face value 50 each gives 100; a RedemptionAmount of 120
            // fails with 7030, and 100 passes.
            Validation.CheckExp(Amount < RedemptionAmount, "抵现金额大于电子券可抵现金额", "7030");

            // Returns the statements from every code in the package; an error on any code throws
            // before anything is returned.
            return TransParamsList;

        }

        #endregion

        /// <summary>
        /// 发券接口，根据发券数量Qty，增加该电子券批次的库存，生成电子券的兑换码，发放流水入池，返回生成的电子券完整信息
        /// </summary>
        /// <param name="TicketLedger">券赠送记录</param>
        /// <param name="IsNoCheckReceiveDate">是否不验证领取日期</param>
        /// <param name="IsLessBonus">是否减去积分</param>
        /// <param name="Qty">发券数量</param>
        /// <returns>List<TransParams></returns>
        public static List<TransParams> SendTicket_ReturnTransParams(XF_TICKETLEDGER TicketLedger, ref List<TicketSerialResult> SerialId, Vip_BaseData Vip = null, bool IsNoCheckReceiveDate = false, bool IsLessBonus = true, int Qty = 1, bool IsCheckTicketRule = true)
        {
            //基本销检查
            DataAccess Ds = DBHelper.dataaccess;
            // A null ledger is rejected first, because every later step reads from it.
            Validation.CheckExp(TicketLedger == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketLedger"), "1009");
            // Collects the statements from TicketPool; the caller is responsible for running them.
            List<TransParams> TransParamsList = new List<TransParams>();

            XF_TICKET Ticket = null;

            //子方法调用Public方法取得XF_TICKET实体
            if (!String.IsNullOrEmpty(TicketLedger.EB_MALLID))
            {
                // The circle id is filled only when a mall is given and the caller left it empty;
                // an unknown mall fails here.
                TicketLedger.EB_CIRCLEID = !String.IsNullOrEmpty(TicketLedger.EB_CIRCLEID) ? TicketLedger.EB_CIRCLEID : Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == TicketLedger.EB_MALLID).FirstOrDefault(), "不是有效的项目号").EB_CIRCLEID;
            }

            // The ticket master must exist in the cached ticket data; otherwise error 7001.
            TicketCompleteData TicketInfoData = Validation.ObjCheckNull(Public.GetTicketCompleteData(), "没有有效的券的主档信息", "7001");
            // A ticket id that is not in the cached data also fails with 7001.
            TicketInfo TicketData = Validation.ObjCheckNull(TicketInfoData.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == TicketLedger.XF_TICKETID).FirstOrDefault(), "没有有效的券的主档信息", "7001");

            Ticket = TicketData.XF_TICKET;

            // Amount and discount always come from the ticket master and overwrite whatever the
            // caller set. Use, refund, D and T actions are rejected with 7051, and a member-only
            // ticket with no member code is rejected with 7006.
            TicketLedger.XF_AMOUNT = Ticket.XF_AMOUNT;
            TicketLedger.XF_DISCOUNT = Ticket.XF_DISCOUNT;

            //发券的相关验证
            Validation.CheckExp(TicketLedger.XF_ACTION == "U" || TicketLedger.XF_ACTION == "R" || TicketLedger.XF_ACTION == "D" || TicketLedger.XF_ACTION == "T", "该电子券的操作类型有误", "7051");
            //对发券的有效性验证由其它Public方法实现
            Validation.CheckExp(Ticket.XF_VIPOWN == "1" && string.IsNullOrEmpty(TicketLedger.XF_VIPCODE), string.Format("派发的券：{0} 是对应会员的，非会员不可兑换", TicketLedger.XF_TICKETID), "7006");

            //对电子券发放张数的规则判断
            if (!string.IsNullOrEmpty(TicketLedger.XF_VIPCODE) && Ticket.XF_VIPOWN == "1" && IsCheckTicketRule)
            {
                // The member is loaded only when the caller did not supply one, which is why
                // System_GiveTicket passes it in.
                Vip = Vip == null ? VIPLogic.GetVipBaseInfo(TicketLedger.XF_VIPCODE, TicketLedger.EB_MALLID) : Vip; // 初始化Vip的值，避免每次都得去重新获取
                //原始的获取电子券领用的规则
                string XcondStr = "XF_VIPCODE=? and XF_TICKETID=? and XF_ACTION not in('D','R','U','A','T','L') ";
                // The NOT IN filter drops use, refund and the other listed actions, so only
                // issue-type rows for this member and ticket count toward the limits.
                List<XF_TICKETLEDGER> result = XF_TICKETLEDGER.GetList(XcondStr, new object[] { Vip.XF_VIP.XF_VIPCODE, TicketLedger.XF_TICKETID });

                // The rule engine reads issue counts from these dictionaries, each keyed by ticket
                // id.
                ParamData data = new ParamData() { RangeDate = TicketLedger.XF_TXDATETIME, Vip = Vip };
                data.Count_Day = new Dictionary<string, decimal>();
                data.Count_Month = new Dictionary<string, decimal>();
                data.Count_Year = new Dictionary<string, decimal>();
                data.Count_Max = new Dictionary<string, decimal>();
                //获得流水信息的判断
                if (result != null && result.Count > 0)
                {
                    //获得当日的流水信息判断
                    data.Count_Day.Add(TicketLedger.XF_TICKETID, result.Count(a => a.XF_TXDATETIME.ToString("yyyyMMdd") == TicketLedger.XF_TXDATETIME.ToString("yyyyMMdd")));
                    // The year count compares only the year, while the month count on the next
                    // line compares the yyyyMM string. For example, a row from the same month of
                    // an earlier year adds to Count_Max only.
                    data.Count_Year.Add(TicketLedger.XF_TICKETID, result.Count(a => a.XF_TXDATETIME.Year == TicketLedger.XF_TXDATETIME.Year));
                    // The month count, compared as a yyyyMM string.
                    data.Count_Month.Add(TicketLedger.XF_TICKETID, result.Count(a => a.XF_TXDATETIME.ToString("yyyyMM") == TicketLedger.XF_TXDATETIME.ToString("yyyyMM")));
                    // Count_Max holds every earlier issue-type row for this member and ticket,
                    // with no date limit.
                    data.Count_Max.Add(TicketLedger.XF_TICKETID, result.Count());
                }
                else
                {
                    // With no history, each dictionary still receives the ticket id key, with a
                    // count of 0.
                    data.Count_Day.Add(TicketLedger.XF_TICKETID, 0);
                    data.Count_Year.Add(TicketLedger.XF_TICKETID, 0);
                    data.Count_Month.Add(TicketLedger.XF_TICKETID, 0);
                    data.Count_Max.Add(TicketLedger.XF_TICKETID, 0);

                }

                //电子券的发放数量判断
                decimal BonusAmount = SceneFactory.GetSendTicketRuleTrans(data, TicketData.XF_TICKET, Qty);
                // The bonus returned by the rule is stored only when IsLessBonus is true;
                // otherwise the ledger records 0.
                TicketLedger.XF_BONUS = IsLessBonus ? BonusAmount : 0;
                // Card number and grade are stamped from the member loaded or supplied above.
                TicketLedger.XF_VIPCARDNO = Vip.XF_VIPCARD.XF_VIPCARDNO;
                TicketLedger.XF_GRADE = Vip.XF_VIPCARD.XF_GRADE;
            }
            else
            {
                // When the rule block is skipped, there is no bonus charge.
                TicketLedger.XF_BONUS = 0;
                // With no member, card number and grade become null through the null-conditional
                // access.
                TicketLedger.XF_VIPCARDNO = Vip?.XF_VIPCARD.XF_VIPCARDNO;
                TicketLedger.XF_GRADE = Vip?.XF_VIPCARD.XF_GRADE;
            }


            // Set on the template, so every copy made in the loop inherits it.
            TicketLedger.XF_QTY = 1;  //默认是正数，金额券也是正的，用负的场景对应为修正或者退款
            //赠供券到多个流水池里面
            List<XF_TICKETLEDGER> HavePoolTicketLedger = new List<XF_TICKETLEDGER>();
            //同批次的电子券，同交易单据生成

            string TransactionId = Helper.GetSingleUniqueKey(true);

            // Only batches with XF_ISREVIEW '1' for this ticket are eligible.
            string condStr = "XF_ISREVIEW='1' and XF_TICKETID=?";
            // Batches created after the current time are excluded; an empty list fails with 7058.
            List<XF_TICKET_BATCH> xF_TICKET_BATCHs = Validation.ListNullorEmpty(CRM3_0.Model.SysbaseModel<XF_TICKET_BATCH>.GetList(condStr, new[] { TicketData.XF_TICKET.XF_TICKETID }).Where(a => a.EB_CREATE_DATETIME <= XFTimeHelp.NowTime).OrderByDescending(a => a.EB_CREATE_DATETIME).ToList(), "券批次库存不足或不在发放时间段内", "7058");
            // The total stock across all eligible batches must cover Qty up front. Because of
            // this, the per-iteration pick below always finds a batch with stock left.
            Validation.CheckExp(xF_TICKET_BATCHs.Sum(a => a.EB_QOH) < Qty, "券批次库存不足或不在发放时间段内", "7058");

            // One pass per code; with Qty of zero the body never runs and TicketPool receives an
            // empty list.
            for (int i = 0; i < Qty; i++)
            {

                // The ledger id is also returned to the caller in the TicketSerialResult.
                string LedgerId = Helper.GetSingleUniqueKey(false);

                // Each code gets its own ledger copied from the template. The transaction time is
                // read again on each pass, and every code from one call shares either the caller's
                // transaction id or the one generated above.
                XF_TICKETLEDGER ticketledger = new XF_TICKETLEDGER()
                {
                    EB_CIRCLEID = TicketLedger.EB_CIRCLEID,
                    EB_CREATE_DATETIME = TicketLedger.EB_CREATE_DATETIME,
                    EB_LASTMODIFY_DATETIME = TicketLedger.EB_LASTMODIFY_DATETIME,
                    EB_LASTMODIFYBY = TicketLedger.EB_LASTMODIFYBY,
                    EB_LEDGERID = LedgerId,
                    EB_MALLID = TicketLedger.EB_MALLID,
                    EB_CREATEBY = TicketLedger.EB_CREATEBY,
                    EB_STOREID = TicketLedger.EB_STOREID,
                    XF_ACTION = TicketLedger.XF_ACTION,
                    XF_AMOUNT = TicketLedger.XF_AMOUNT,
                    XF_DISCOUNT = TicketLedger.XF_DISCOUNT,
                    XF_BONUS = TicketLedger.XF_BONUS,
                    XF_DOCNO = TicketLedger.XF_DOCNO,
                    XF_GAMEID = TicketLedger.XF_GAMEID,
                    XF_GRADE = TicketLedger.XF_GRADE,
                    XF_ITEMDOCNO = TicketLedger.XF_ITEMDOCNO,
                    XF_LARGESSID = TicketLedger.XF_LARGESSID,
                    XF_PARENT_DOCNO = TicketLedger.XF_PARENT_DOCNO,
                    XF_QTY = TicketLedger.XF_QTY,
                    XF_REASONCODE = TicketLedger.XF_REASONCODE,
                    XF_REMARK = TicketLedger.XF_REMARK,
                    XF_SALESGIFT_LEDGERID = TicketLedger.XF_SALESGIFT_LEDGERID,
                    XF_SALESGIFTID = TicketLedger.XF_SALESGIFTID,
                    XF_SERIAL_TYPE = TicketLedger.XF_SERIAL_TYPE,
                    XF_TICKETID = TicketLedger.XF_TICKETID,
                    XF_TILLID = TicketLedger.XF_TILLID,
                    XF_TXDATETIME = XFTimeHelp.NowTime,  //最精确的交易时间
                    XF_VIPCARDNO = TicketLedger.XF_VIPCARDNO,
                    XF_VIPCODE = TicketLedger.XF_VIPCODE,
                    XF_TRANSACTIONID = string.IsNullOrEmpty(TicketLedger.XF_TRANSACTIONID) ? TransactionId : TicketLedger.XF_TRANSACTIONID,
                    XF_MEDIABUSINESSID = TicketLedger.XF_MEDIABUSINESSID,
                    XF_GAME_LEDGERID = TicketLedger.XF_GAME_LEDGERID,
                    XF_BATCHID = TicketLedger.XF_BATCHID,
                    XF_SOURCE_ID= TicketLedger.XF_SOURCE_ID
                };


                // Despite the descending sort above, this picks the oldest batch that still has
                // stock. Example: batch A (older, stock 1) and batch B (stock 5) with Qty 3 gives
                // the first code from A, then two from B.
                var tickerbatch = xF_TICKET_BATCHs.Where(s => s.EB_QOH > 0).OrderBy(a=>a.EB_CREATE_DATETIME).FirstOrDefault();
                // The use window comes from the chosen batch and the template's transaction time,
                // not from the per-code time set above.
                var timeperiod = GetTicketSerialTimePeriod(tickerbatch, TicketLedger.XF_TXDATETIME);
                // Decrements the in-memory batch object, so the next pass sees the reduced stock
                // and moves on once a batch reaches 0.
                tickerbatch.EB_QOH--;

                // The serial code length is taken from the batch's EB_LENGTH.
                ticketledger.EB_SERIALID = Helper.GetUniqueKey((int)tickerbatch.EB_LENGTH, 1).First();
                // Overrides the template's batch id with the batch actually used.
                ticketledger.XF_BATCHID = tickerbatch.XF_BATCHID;

                // Effective date from the computed window; the same value is returned to the
                // caller.
                ticketledger.EB_USE_EFFECTDATE = timeperiod.EB_USE_EFFECTDATE;
                // Expiry date from the computed window, also returned to the caller.
                ticketledger.EB_USE_EXPIRATIONDATE = timeperiod.EB_USE_EXPIRATIONDATE;
                // Collected so that all codes go to TicketPool in a single call after the loop.
                HavePoolTicketLedger.Add(ticketledger);
                // Gives the caller the code, ledger id and use window for each issued coupon.
                TicketSerialResult tr = new TicketSerialResult()
                {
                    SerialId = ticketledger.EB_SERIALID,
                    LedgerId = LedgerId,
                    EffectDate = timeperiod.EB_USE_EFFECTDATE,
                    ExpiryDate = timeperiod.EB_USE_EXPIRATIONDATE
                };
                // SerialId must be a list that already exists, because results are appended to it
                // rather than replacing it.
                SerialId.Add(tr);
            }

            //只有审核通过的才会发放流水到流水表中   XF_ISREVIEW 为true说明可能需要审核 否则可以直接使用
            TransParamsList.AddRange(TicketPool(HavePoolTicketLedger,false,Vip));
            // The returned statements still need to be run by the caller, as System_GiveTicket
            // does.
            return TransParamsList;
        }

        /// <summary>
        /// 系统派发数据，能够反向的项目每次赠送数据不同或不用考虑金额的影响
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="MallId"></param>
        /// <param name="TicketId"></param>
        /// <param name="User"></param>
        /// <param name="Action"></param>
        /// <param name="ReasonCode"></param>
        /// <param name="Ds"></param>
        /// <param name="IsLessBonus"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        public static bool System_GiveTicket(string VipCode, string MallId, string TicketId, string User = "admin", string Action = "", string ReasonCode = "", DataAccess Ds = null, bool IsNoCheckReceiveDate = false
            , bool IsLessBonus = true, int Qty = 1,string SourceId = "A1", bool IsCheckTicketRule = true)
        {

            // Falls back to the shared data access when none is given.
            if (Ds == null) { Ds = DBHelper.dataaccess; }
            // Member, mall and ticket id are all required; each is checked with error 1009.
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MallId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(TicketId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketId"), "1009");
            // The ticket master must exist in the cached data; otherwise error 7001.
            XF_TICKET Ticket = Validation.ObjCheckNull(Public.GetTicketCompleteData().TicketInfo.Where(x => x.XF_TICKET.XF_TICKETID == TicketId).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;
            // Tickets with XF_VIPOWN "0" cannot be given by the system.
            Validation.CheckExp(Ticket.XF_VIPOWN == "0", "系统不能赠送非会员券", "7028");
            // Template ledger for the issue path; the action defaults to "I" when none is given.
            XF_TICKETLEDGER TicketLedger = new XF_TICKETLEDGER()
            {
                EB_CREATE_DATETIME = DateTime.Now,
                XF_ACTION = string.IsNullOrEmpty(Action) ? "I" : Action,
                EB_LASTMODIFY_DATETIME = DateTime.Now,
                EB_CREATEBY = User,
                EB_LASTMODIFYBY = User,
                EB_MALLID = MallId,
                XF_QTY = 1,
                XF_TICKETID = TicketId,
                XF_VIPCODE = VipCode,
                XF_REASONCODE = ReasonCode,
                XF_SOURCE_ID = SourceId,
                XF_TXDATETIME = DateTime.Now

            };
            // Filled by the issue path but not returned by this method.
            List<TicketSerialResult> SerialId = new List<TicketSerialResult>();
            List<TransParams> TransParamsList = new List<TransParams>();

            // The lock key combines member code and ticket id, so only gives of the same ticket to
            // the same member wait for each other.
            var Locker = EBLibrary.common.GetLocker("Ticket_System_GiveTicket_" + (string.IsNullOrEmpty(TicketLedger.XF_VIPCODE) ? "" : TicketLedger.XF_VIPCODE) + "_" + TicketLedger.XF_TICKETID);
            // Entered before the try block, so the finally block runs only after the lock is
            // actually held.
            Monitor.Enter(Locker);
            try
            {
                // Member data is loaded here and passed in, so the issue path does not load it
                // again.
                TransParamsList.AddRange(SendTicket_ReturnTransParams(TicketLedger, ref SerialId, VIPLogic.GetVipBaseInfo(VipCode, MallId), IsNoCheckReceiveDate, IsLessBonus, Qty, IsCheckTicketRule));
                // Builds and runs every statement for the give while the lock is held, and returns
                // the result of TransRunQuery.
                return Ds.TransRunQuery(TransParamsList, System.Data.CommandType.Text);

            }
            finally
            {
                // Releases the lock even when a check or the query throws.
                Monitor.Exit(Locker);
            }
        }
    }
}
