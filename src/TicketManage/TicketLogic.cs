/*
 * Validates a ticket and its two rules (one for handing the ticket out, one for redeeming it),
 * collects every insert, update and delete as statements in one list, and runs them together with
 * TransRunQuery. A delete is turned into an update that sets EB_ISDELETE to "1" on the ticket and
 * both rules, so the rows stay in the database. An add or edit rewrites all XF_RULECOLLECTION rows
 * for both rule IDs: the old rows are deleted, then new catalog, store, member grade and amount
 * range rows are inserted. Database reads happen straight away, but writes only run at the end,
 * after every check has passed. The ticket cache and both rules' cached data are cleared once the
 * statements have run.
 */
using CRM3_0.Model;
using EB_CORE;
using EBLibrary;
using EBLibrary.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace VIPCoreLibrary.TicketManage
{
    public static partial class TicketLogic
    {
        /// <summary>
        /// 券信息的新增 修改 删除
        /// </summary>
        /// <param name="Ticket">票券主档信息</param>
        /// <param name="SendTicketRule">领取规则的主档信息</param>
        /// <param name="UseTicketRule">核销规则的主档信息</param>
        /// <param name="Type">操作类型</param>
        /// <param name="TicketStoreList">使用门店集合，新增和修改的时候必须传入</param>
        /// <param name="TicketCatalogList">使用业态集合，新增和修改的时候必须传入</param>
        /// <param name="TicketGradeList">发行权限会员等级集合，新增和修改的时候必须传入，如果为空那么就不判断会员等级</param>
        /// <param name="TicketAmountList">一次性赠券多金额发券规则集合，新增和修改的时候必须传入，但当该赠券是商城赠券的时候不能传入此参数</param>
        /// <returns></returns>
        public static bool TicketModify(XF_TICKET Ticket, XF_RULEMAIN SendTicketRule, XF_RULEMAIN UseTicketRule, OperationEnum Type, List<XF_TICKETSTORE_HASPERMIT> TicketStoreList, List< XF_TICKETCATALOG_HASPERMIT> TicketCatalogList, List<XF_TICKETVIPGRADE_HASPERMIT> TicketGradeList,List<XF_TICKETAMOUNT_HASPERMIT> TicketAmountList)
        {
            // Used only once, at the end, to run the statements collected in prtran.
            DataAccess da = DBHelper.dataaccess;
            // Collects every write in the order it is added: ticket, link rows, rules, collection
            // delete, then collection inserts. Nothing is written until TransRunQuery, so a check
            // that stops the method earlier leaves the database as it was.
            List<TransParams> prtran = new List<TransParams>();
            // Each CheckExp fails with its message and code when its condition is true. This one
            // must come before the first use of Ticket below.
            Validation.CheckExp(Ticket == null, "没有有效的券的主档信息", "7001");
            // These three values are overwritten on every call, including deletes, whatever the
            // caller sent.
            Ticket.EB_QTY = 1;
            Ticket.EB_QOH = 1;
            Ticket.XF_SINGLEMIN_AMOUNT = 0;
     

            // On delete, only the ticket ID and the review flag are checked; the field, count and
            // type checks in the else branch are skipped.
            if (Type ==OperationEnum.Delete)       //删除
            {
                //查询该券的状态是否已经审核
                Validation.CheckExp(Ticket.XF_ISREVIEW == "1", "该电子券已经审核通过，不能删除或修改", "7079");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_TICKETID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.XF_TICKETID"), "1009");
                // Any record of this ticket in the ledger, game gift, sales gift or largess tables
                // blocks the delete.
                Validation.CheckExp(new XF_TICKETLEDGER { XF_TICKETID = Ticket.XF_TICKETID }.Exist() || new XF_VIPGAMEGIFT_EXT { XF_TICKETID = Ticket.XF_TICKETID }.Exist() || new XF_SALESOFGIFT_GIFTTYPE_EXT { XF_TICKETID = Ticket.XF_TICKETID }.Exist()  || new XF_VIPLARGESS { XF_TICKETID = Ticket.XF_TICKETID }.Exist(), string.Format("该券：{0}已经有操作记录，所以不能删除", Ticket.XF_TICKETID), "7002");
                Ticket.EB_ISDELETE = "1";
                SendTicketRule.EB_ISDELETE = "1";
                UseTicketRule.EB_ISDELETE = "1";
                // From here the delete is handled as an edit. The ticket and both rules are
                // written as updates carrying EB_ISDELETE "1", the add-only block is skipped, and
                // so are the collection writes, which check EB_ISDELETE.
                Type = OperationEnum.Edit;
            }
            else
            {
                // Date fields count as empty when they equal DateTime.MinValue, the default for an
                // unset DateTime.
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_TICKETID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.XF_TICKETID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.EB_MALLID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.EB_MALLID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_VIPOWN), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.XF_VIPOWN"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_TYPE), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.XF_TYPE"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.XF_DESCI"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_ISONSHELVES), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.XF_ISONSHELVES"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.EB_CREATEBY), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.EB_CREATEBY"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.EB_LASTMODIFYBY), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.EB_LASTMODIFYBY"), "1009");
                Validation.CheckExp(Ticket.EB_CREATE_DATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.EB_CREATE_DATETIME"), "1009");
                Validation.CheckExp(Ticket.EB_LASTMODIFY_DATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket.EB_LASTMODIFY_DATETIME"), "1009");

                Validation.CheckExp(TicketCatalogList.Count < 1 && TicketStoreList.Count < 1 && Ticket.EB_ISCOMMON == "0", "该电子券没有可用的店铺或业态", "7086");
                // When EB_ISCOMMON is "0", the ticket needs at least one catalog or at least one
                // store whose XF_ACTIVE is "1". A store list made up only of inactive stores fails
                // here even though it is not empty.
                Validation.CheckExp(TicketCatalogList.Count < 1 && TicketStoreList.Count(a => a.XF_ACTIVE == "1") < 1 && Ticket.EB_ISCOMMON == "0", "该电子券没有可用的店铺或业态", "7086");

                // Year is replaced before month, so the month check below can take the already
                // replaced year. Example: MAX 10, YEAR and MONTH both 999999999999, DAY 2 gives
                // YEAR 10 and MONTH 10, which passes 2 ≤ 10 ≤ 10 ≤ 10.
                if (SendTicketRule.XF_COUNT_YEAR == 999999999999)
                {
                    SendTicketRule.XF_COUNT_YEAR = SendTicketRule.XF_COUNT_MAX;
                }
                if (SendTicketRule.XF_COUNT_MONTH == 999999999999)
                {
                    SendTicketRule.XF_COUNT_MONTH = SendTicketRule.XF_COUNT_YEAR;
                }

                // Together these three checks enforce DAY ≤ MONTH ≤ YEAR ≤ MAX on the hand-out
                // limits. They run after the replacement above.
                Validation.CheckExp(SendTicketRule.XF_COUNT_MONTH < SendTicketRule.XF_COUNT_DAY, "每人每天电子券领取的张数不能大于每人每月电子券领取的张数", "7070");
                Validation.CheckExp(SendTicketRule.XF_COUNT_YEAR < SendTicketRule.XF_COUNT_MONTH, "每人每月电子券领取的张数不能大于每人每年电子券领取的张数", "7071");
                Validation.CheckExp(SendTicketRule.XF_COUNT_MAX < SendTicketRule.XF_COUNT_YEAR, "每人每年电子券领取的张数不能大于每人电子券领取的张数", "7072");




                // The positive checks run after the ordering checks, so a zero or negative DAY is
                // reported by this message and not by one of the ordering messages.
                Validation.CheckExp(SendTicketRule.XF_COUNT_DAY <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", MethodBase.GetCurrentMethod().Name, "SendTicketRule.XF_COUNT_DAY"), "1010");
                Validation.CheckExp(SendTicketRule.XF_COUNT_MONTH <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", MethodBase.GetCurrentMethod().Name, "SendTicketRule.XF_COUNT_MONTH"), "1010");
                Validation.CheckExp(SendTicketRule.XF_COUNT_YEAR <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", MethodBase.GetCurrentMethod().Name, "SendTicketRule.XF_COUNT_YEAR"), "1010");
                Validation.CheckExp(SendTicketRule.XF_COUNT_MAX <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", MethodBase.GetCurrentMethod().Name, "SendTicketRule.XF_COUNT_MAX"), "1010");

                //当为新增时要新建一条相应的券的领取规则和使用规则
                if (Type == OperationEnum.Add)
                {
                    // The flag is set just before it is tested, so a new ticket is always stored
                    // as reviewed, with its creator and creation time as reviewer and review time.
                    Ticket.XF_ISREVIEW = "1";
                    if (Ticket.XF_ISREVIEW == "1")
                    {
                        Ticket.XF_REVIEWBY = Ticket.EB_CREATEBY;
                        Ticket.XF_REVIEWBY_DATETIME = Ticket.EB_CREATE_DATETIME;
                    }



                    Validation.CheckExp(new XF_TICKET { XF_TICKETID = Ticket.XF_TICKETID }.Exist(), "券的ID已存在", "7003");
                    // The VIPOWN and grade-list checks run only on add. An edit does not compare
                    // XF_VIPOWN with TicketGradeList.
                    Validation.CheckExp(Ticket.XF_VIPOWN != "0" && Ticket.XF_VIPOWN != "1", "传入参数有误", "1003");
                    Validation.CheckExp(TicketGradeList.Count < 1 && Ticket.XF_VIPOWN == "1", "会员的必须选择会员等级", "7004");
                    Validation.CheckExp(TicketGradeList.Count > 0 && Ticket.XF_VIPOWN == "0", "非会员的不能选择会员等级", "7005");
                   
                    // A missing circle ID is taken from the mall whose EB_MALLID matches the
                    // ticket's. No match fails with code 10001.
                    if (string.IsNullOrEmpty(Ticket.EB_CIRCLEID))
                    {
                        var MallCompleteData = Public.GetMallCompleteData();

                        EB_MALL model = Validation.ObjCheckNull(MallCompleteData.Where(a => a.EB_MALLID == Ticket.EB_MALLID).FirstOrDefault(), "不是有效的项目号", "10001");
                        Ticket.EB_CIRCLEID = model.EB_CIRCLEID;
                    }

                   

                }

                // XF_TYPE "0" needs a positive XF_AMOUNT, and "1" needs a positive XF_DISCOUNT;
                // other types skip both checks.
                Validation.CheckExp(Ticket.XF_TYPE == "0" && Ticket.XF_AMOUNT <= 0, "现金券的金额有误", "7009");
                Validation.CheckExp(Ticket.XF_TYPE == "1" && Ticket.XF_DISCOUNT <= 0, "折扣券的折扣比例有误", "7010");

                // Types "0" and "1" must bring at least one amount range. Other types may leave
                // TicketAmountList empty or null.
                if (Ticket.XF_TYPE == "0" || Ticket.XF_TYPE == "1")
                {
                    Validation.CheckExp(TicketAmountList == null || TicketAmountList.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketAmountList"), "1009");

                }

                Validation.CheckExp(Ticket.XF_TYPE == "2" && String.IsNullOrEmpty(Ticket.XF_ITEMNO), "礼品券的礼品ID不能为空", "7011");
                if (Ticket.XF_TYPE == "2")
                {
                    // For type "2", XF_ITEMNO must exist in EB_ITEM_LIBRARY; the empty case is
                    // already rejected just above.
                    Validation.CheckExp(!new EB_ITEM_LIBRARY { XF_ITEMNO = Ticket.XF_ITEMNO }.Exist(), string.Format("不存在编号为 {0} 的物品", Ticket.XF_ITEMNO), "11022");
                }


                // A discount cap (XF_DISAMOUNT above zero) is only allowed when XF_TYPE is "1".
                Validation.CheckExp(Ticket.XF_TYPE != "1" && Ticket.XF_DISAMOUNT > 0, "折扣券才能设置折扣金额上限", "7057");

            }

            // The ticket statement goes first in the transaction. On delete, Type is already Edit
            // here.
            prtran.AddRange(CRMCommon.OperationSQLTrans<XF_TICKET>(Ticket, Type));

            // Only a new ticket gets these rule fields. An edit writes both rules with whatever
            // values the caller sent.
            if (Type == OperationEnum.Add)             //新增
            {
               

                // Example: XF_DESCI "A" gives the rule description "A的领取规则". The validity dates
                // below make the rule open-ended.
                SendTicketRule.XF_RULEDESCI = Ticket.XF_DESCI + "的领取规则";
                SendTicketRule.EB_PERFORMTYPE = "TS";
                SendTicketRule.EB_QTY = 1;
                SendTicketRule.EB_QOH = 1;
                SendTicketRule.XF_SEQ = 1;
                SendTicketRule.EB_ISDELETE = "0";
                SendTicketRule.EB_MALLID = Ticket.EB_MALLID;
                SendTicketRule.EB_CIRCLEID = Ticket.EB_CIRCLEID;
                SendTicketRule.XF_FROMDATE = DateTime.MinValue;
                SendTicketRule.XF_TODATE = DateTime.MaxValue;
                SendTicketRule.XF_ISREVIEW = "1";
                SendTicketRule.XF_REVIEWBY = Ticket.EB_CREATEBY;
                SendTicketRule.XF_REVIEWBY_DATETIME = Ticket.EB_CREATE_DATETIME;

                Validation.CheckExp(string.IsNullOrEmpty(SendTicketRule.XF_RULEID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SendTicketRule.XF_RULEID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(SendTicketRule.EB_CREATEBY), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SendTicketRule.EB_CREATEBY"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(SendTicketRule.EB_LASTMODIFYBY), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SendTicketRule.EB_LASTMODIFYBY"), "1009");
                Validation.CheckExp(SendTicketRule.EB_CREATE_DATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SendTicketRule.EB_CREATE_DATETIME"), "1009");
                Validation.CheckExp(SendTicketRule.EB_LASTMODIFY_DATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SendTicketRule.EB_LASTMODIFY_DATETIME"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(SendTicketRule.EB_LOGIC), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SendTicketRule.EB_LOGIC"), "1009");
                // One link row per rule ties each rule ID to the ticket ID. These statements are
                // queued before the use rule is checked below, which is fine because nothing runs
                // until TransRunQuery.
                prtran.AddRange(CRMCommon.OperationSQLTrans<XF_RULEMAIN_TICKET>(new XF_RULEMAIN_TICKET { XF_RULEID = UseTicketRule.XF_RULEID, XF_TICKETID = Ticket.XF_TICKETID }, Type));
                prtran.AddRange(CRMCommon.OperationSQLTrans<XF_RULEMAIN_TICKET>(new XF_RULEMAIN_TICKET { XF_RULEID = SendTicketRule.XF_RULEID, XF_TICKETID = Ticket.XF_TICKETID }, Type));


                UseTicketRule.XF_RULEDESCI = Ticket.XF_DESCI + "的核销规则";
                UseTicketRule.EB_PERFORMTYPE = "TU";
                UseTicketRule.EB_QTY = 1;
                UseTicketRule.EB_QOH = 1;
                UseTicketRule.XF_SEQ = 1;
                UseTicketRule.EB_ISDELETE = "0";
                UseTicketRule.EB_MALLID = Ticket.EB_MALLID;
                UseTicketRule.EB_CIRCLEID = Ticket.EB_CIRCLEID;
                UseTicketRule.XF_FROMDATE = DateTime.MinValue;
                UseTicketRule.XF_TODATE = DateTime.MaxValue;
                UseTicketRule.XF_ISREVIEW = "1";
                UseTicketRule.XF_REVIEWBY = Ticket.EB_CREATEBY;
                UseTicketRule.XF_REVIEWBY_DATETIME = Ticket.EB_CREATE_DATETIME;

                // Same required fields as for the send rule, checked after the add-only fields
                // above have been set.
                Validation.CheckExp(string.IsNullOrEmpty(UseTicketRule.XF_RULEID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UseTicketRule.XF_RULEID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(UseTicketRule.EB_CREATEBY), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UseTicketRule.EB_CREATEBY"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(UseTicketRule.EB_LASTMODIFYBY), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UseTicketRule.EB_LASTMODIFYBY"), "1009");
                Validation.CheckExp(UseTicketRule.EB_CREATE_DATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UseTicketRule.EB_CREATE_DATETIME"), "1009");
                Validation.CheckExp(UseTicketRule.EB_LASTMODIFY_DATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UseTicketRule.EB_LASTMODIFY_DATETIME"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(UseTicketRule.EB_LOGIC),string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UseTicketRule.EB_LOGIC"), "1009");
            }
            // Inserted on add. On edit or delete they are updated, carrying EB_ISDELETE "1" after
            // a delete.
            prtran.AddRange(CRMCommon.OperationSQLTrans<XF_RULEMAIN>(SendTicketRule, Type));
            prtran.AddRange(CRMCommon.OperationSQLTrans<XF_RULEMAIN>(UseTicketRule, Type));
            if (Ticket.EB_ISDELETE != "1")
            {

                var list = XF_RULECOLLECTION.GetList("XF_RULEID in (?,?)", NH.getParam(new object[] { UseTicketRule.XF_RULEID, SendTicketRule.XF_RULEID }));
                // Removes every collection row of both rules, whatever its XF_COLLECTTYPE,
                // including Range rows. An edit with an empty TicketAmountList therefore ends with
                // no amount ranges. Only rows under these two rule IDs are removed, so inserted
                // rows that carry any other XF_RULEID are not cleared by a later edit.
                prtran.Add(new TransParams(
                    "delete from XF_RULECOLLECTION where XF_RULEID in (?,?)",
                    new List<dsParams> {
                        new dsParams("XF_RULEID", UseTicketRule.XF_RULEID),
                        new dsParams("XF_RULEID", SendTicketRule.XF_RULEID)
                    },
                    false,
                    "数据已在其它操作员处编辑，请刷新数据后重试",
                    CommandType.Text));
                // Each list is optional here. A null or empty list just adds no rows of that kind
                // after the delete above.
                if (TicketCatalogList != null && TicketCatalogList.Count > 0)
                {
                    Validation.CheckExp(TicketCatalogList.Count(a => string.IsNullOrEmpty(a.XF_RULEID)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketCatalogList.XF_RULEID"), "1009");
                    Validation.CheckExp(TicketCatalogList.Count(a => string.IsNullOrEmpty(a.XF_CATALOGCODE)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketCatalogList.XF_CATALOGCODE"), "1009");

                    // New keys are written onto the caller's own items before mapping, so the
                    // caller's list holds the generated XF_RULECOLLECTIONID values after the call.
                    TicketCatalogList.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                    });
                    // The lambda fills each collection row a from source item b. Catalog rows are
                    // always stored active, whatever the caller sent.
                    var newtest = common.ObjValueClone<XF_RULECOLLECTION, XF_TICKETCATALOG_HASPERMIT>(TicketCatalogList, (a, b) =>
                    {
                        a.XF_RULEID = b.XF_RULEID;
                        a.XF_NCODE = b.XF_CATALOGCODE;
                        a.XF_RULECOLLECTIONID = b.XF_RULECOLLECTIONID;
                        a.XF_ACTIVE = "1";
                    });
                    newtest.ForEach(a =>
                    {
                        // Catalog rows use XF_SEQ 1; store rows below use 2.
                        a.XF_COLLECTTYPE = "Catalog";
                        a.XF_SEQ = 1;
                    });
                    prtran.AddRange(newtest.GetAddTransParams());

                }
                if (TicketStoreList != null && TicketStoreList.Count > 0)
                {
                    Validation.CheckExp(TicketStoreList.Count(a => string.IsNullOrEmpty(a.XF_RULEID)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketStoreList.XF_RULEID"), "1009");
                    Validation.CheckExp(TicketStoreList.Count(a => string.IsNullOrEmpty(a.EB_STOREID)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketStoreList.EB_STOREID"), "1009");
                    // Unlike catalogs, a store's XF_ACTIVE is required and copied as given, so
                    // inactive stores are stored as inactive rows.
                    Validation.CheckExp(TicketStoreList.Count(a => string.IsNullOrEmpty(a.XF_ACTIVE)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketStoreList.XF_ACTIVE"), "1009");

                    TicketStoreList.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                    });
                    var newtest = common.ObjValueClone<XF_RULECOLLECTION, XF_TICKETSTORE_HASPERMIT>(TicketStoreList, (a, b) =>
                    {
                        a.XF_RULEID = b.XF_RULEID;
                        a.XF_NCODE = b.EB_STOREID;
                        a.XF_RULECOLLECTIONID = b.XF_RULECOLLECTIONID;
                        // The active flag comes from the input item, not a fixed "1".
                        a.XF_ACTIVE = b.XF_ACTIVE;
                    });
                    newtest.ForEach(a =>
                    {
                        a.XF_COLLECTTYPE = "Store";
                        a.XF_SEQ = 2;
                    });
                    prtran.AddRange(newtest.GetAddTransParams());

                }
                if (TicketGradeList != null && TicketGradeList.Count > 0)
                {
                    Validation.CheckExp(TicketGradeList.Count(a => string.IsNullOrEmpty(a.XF_RULEID)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketGradeList.XF_RULEID"), "1009");
                    Validation.CheckExp(TicketGradeList.Count(a => string.IsNullOrEmpty(a.XF_GRADE)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketGradeList.XF_GRADE"), "1009");
                    // A bonus of zero is accepted; only negative values are rejected.
                    Validation.CheckExp(TicketGradeList.Count(a => a.XF_BONUS < 0) > 0, string.Format("【{0}】传入参数：{1} 不能小于零", MethodBase.GetCurrentMethod().Name, "TicketGradeList.XF_BONUS"), "1012");

                    TicketGradeList.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                    });
                    // The grade code goes into XF_NCODE and the bonus into XF_LESSBONUS. XF_ACTIVE
                    // is not set on grade rows.
                    var newtest = common.ObjValueClone<XF_RULECOLLECTION, XF_TICKETVIPGRADE_HASPERMIT>(TicketGradeList, (a, b) =>
                    {
                        a.XF_RULEID = b.XF_RULEID;
                        a.XF_NCODE = b.XF_GRADE;
                        a.XF_LESSBONUS = b.XF_BONUS;
                        a.XF_RULECOLLECTIONID = b.XF_RULECOLLECTIONID;
                    });
                    newtest.ForEach(a =>
                    {
                        a.XF_COLLECTTYPE = "VipGrade";
                        a.XF_SEQ = 1;
                    });
                    prtran.AddRange(newtest.GetAddTransParams());
                }


            }

            // Amount tiers are written like the other collections, for live tickets only: on a
            // delete the old rows stay and none are added.
            if (Ticket.EB_ISDELETE != "1" && TicketAmountList != null && TicketAmountList.Count > 0)   //券的一次性赠券
            {
                // Only the sign of each bound is checked; start and end are not compared with each
                // other. XF_COUNT must be at least 1.
                Validation.CheckExp(TicketAmountList.Count(a => string.IsNullOrEmpty(a.XF_RULEID)) > 0, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TicketAmountList.XF_RULEID"), "1009");
                Validation.CheckExp(TicketAmountList.Count(a => a.XF_START_AMOUNT < 0) > 0, string.Format("【{0}】传入参数：{1} 不能小于零", MethodBase.GetCurrentMethod().Name, "TicketAmountList.XF_START_AMOUNT"), "1012");
                Validation.CheckExp(TicketAmountList.Count(a => a.XF_END_AMOUNT < 0) > 0, string.Format("【{0}】传入参数：{1} 不能小于零", MethodBase.GetCurrentMethod().Name, "TicketAmountList.XF_END_AMOUNT"), "1012");
                Validation.CheckExp(TicketAmountList.Count(a => a.XF_COUNT <= 0) > 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", MethodBase.GetCurrentMethod().Name, "TicketAmountList.XF_COUNT"), "1010");

                TicketAmountList.ForEach(a =>
                {
                    a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                });
                var newtest = common.ObjValueClone<XF_RULECOLLECTION, XF_TICKETAMOUNT_HASPERMIT>(TicketAmountList, (a, b) =>
                {
                    a.XF_RULEID = b.XF_RULEID;
                    // Bounds are stored as text through ToString with the current culture.
                    // Example: start 100, end 500, count 2 gives XF_FRMVALUE "100", XF_TOVALUE
                    // "500" and XF_COUNT 2 on a Range row.
                    a.XF_FRMVALUE = b.XF_START_AMOUNT.ToString();
                    a.XF_TOVALUE = b.XF_END_AMOUNT.ToString();
                    a.XF_RULECOLLECTIONID = b.XF_RULECOLLECTIONID;
                    a.XF_COUNT = b.XF_COUNT;
                });
                newtest.ForEach(a =>
                {
                    a.XF_COLLECTTYPE = "Range";
                    a.XF_SEQ = 1;
                });
                prtran.AddRange(newtest.GetAddTransParams());
            }

            // All collected statements run in one call, and its result becomes the method's return
            // value.
            var bl = da.TransRunQuery(prtran, CommandType.Text);

            // The caches are cleared whatever bl holds, so the next read reloads the ticket and
            // both rules from the database.
            common.ClearCache("TicketCompleteData");
            Public.ClearRuleData(SendTicketRule.XF_RULEID);
            Public.ClearRuleData(UseTicketRule.XF_RULEID);
            return bl;




        }
    }
}
