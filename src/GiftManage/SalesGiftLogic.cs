/*
 * Manages rules of performance type "SG" in XF_RULEMAIN, their XF_RULECOLLECTION rows, and the
 * ledgers written when a sale earns a rule's gift bags. SalesGiftModify saves a rule and rebuilds
 * its Mall, Store and Range rows in one batch. GetSalesGiftList and SelectSalesGift read rules
 * back and mark which malls and stores the operator's data role covers. GetSalesGift only queues
 * statements into the caller's list. CheckHaveSalesGift inspects what a sale earned,
 * ReutnSalesGift_ReturnTransParams turns that result into reversal statements, and ReutnSalesGift
 * runs them and clears the cached check.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary;
using EBLibrary.Business;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.RuleFlowManage;
using VIPCoreLibrary.TicketManage;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 满赠
    /// </summary>
    public static class SalesGiftLogic
    {
        /// <summary>
        /// 满赠主档修改
        /// </summary>
        public static bool SalesGiftModify(XF_SALESGIFT_HASPERMIT SalesGift, OperationEnum Type, List<XF_SALESGIFTMALL_HASPERMIT> SalesGift_MallList, List<XF_SALESGIFTSTORE_HASPERMIT> SalesGift_StoreList, List<XF_SALESGIFTLEVEL_HASPERMIT> SalesGift_LevelList)
        {
            // Every insert, update and delete is collected in Transparam and run together through
            // TransRunQuery at the end, so the main row and its collection rows are written as one
            // batch; the method returns that call's result. A Delete request is stored as an
            // update with the delete flag set, which leaves the existing collection rows in place.
            DataAccess Ds = DBHelper.dataaccess;
            List<TransParams> Transparam = new List<TransParams>();

            #region 参数有效性检查
            // Each CheckExp is given the failure condition, so each check rejects the call with
            // code 1009 when the named field is null or empty. The null test on SalesGift comes
            // first because every later check reads its fields.
            Validation.CheckExp(SalesGift == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "salesofgift"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(SalesGift.XF_ISMULTIPLESHEETS), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGift.XF_ISMULTIPLESHEETS"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(SalesGift.XF_SALESGIFTID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGift.XF_SALESGIFTID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(SalesGift.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGift.XF_DESCI"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(SalesGift.EB_MALLID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGift.EB_MALLID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(SalesGift.EB_SALES_EFFECTDATE), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGift.EB_SALES_EFFECTDATE"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(SalesGift.EB_SALES_EXPIRATIONDATE), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGift.EB_SALES_EXPIRATIONDATE"), "1009");
            // An empty circle id is filled from the mall list using the first entry whose
            // EB_MALLID matches; no match raises 10001 instead of leaving the circle blank. This
            // writes back into the caller's SalesGift object.
            if(string.IsNullOrEmpty(SalesGift.EB_CIRCLEID))
            {
                SalesGift.EB_CIRCLEID = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == SalesGift.EB_MALLID).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
            }
            // The four limits must not decrease from day to month to year to overall. For example,
            // day 5 with month 3 fails with 14001, while 5, 10, 100, 100 passes all three checks.
            // Equal values are accepted because only a strict less-than is rejected.
            Validation.CheckExp(SalesGift.XF_COUNT_MONTH < SalesGift.XF_COUNT_DAY, "每人每天可兑换的数量不能大于每人每月可兑换的数量", "14001");
            Validation.CheckExp(SalesGift.XF_COUNT_YEAR < SalesGift.XF_COUNT_MONTH, "每人每月可兑换的数量不能大于每人每年可兑换的数量", "14002");
            Validation.CheckExp(SalesGift.XF_COUNT_MAX < SalesGift.XF_COUNT_YEAR, "每人年可兑换的数量不能大于每人可兑换的总数量", "14003");
            #endregion

            #region 赋值常量
            // The rule row is never physically removed. Only EB_ISDELETE changes, and the Update
            // branch below writes it. Every reader in this class filters on eb_isdelete='0', so a
            // flagged rule disappears from their results.
            if (Type == OperationEnum.Delete) //删除则标记删除并转为更新操作
            {
                SalesGift.EB_ISDELETE = "1";
                Type = OperationEnum.Update;
            }
            // The incoming object is copied field by field into the XF_RULEMAIN row that all
            // readers in this class query. The rule id is the caller's XF_SALESGIFTID, so both the
            // update and the collection delete below target that key.
            XF_RULEMAIN RuleMain = new XF_RULEMAIN();
            RuleMain.XF_RULEID = SalesGift.XF_SALESGIFTID;
            RuleMain.XF_RULEDESCI = SalesGift.XF_DESCI;
            RuleMain.EB_ISDELETE = SalesGift.EB_ISDELETE;
            RuleMain.EB_LASTMODIFY_DATETIME = SalesGift.EB_LASTMODIFY_DATETIME;
            RuleMain.EB_LASTMODIFYBY = SalesGift.EB_LASTMODIFYBY;
            RuleMain.XF_FROMDATE = SalesGift.XF_FROMDATE;
            RuleMain.XF_TODATE = SalesGift.XF_TODATE;
            RuleMain.EB_LOGIC = SalesGift.EB_LOGIC;
            RuleMain.EB_BIRTHFLAG = SalesGift.EB_BIRTHFLAG;
            RuleMain.EB_WEEK = SalesGift.EB_WEEK;
            RuleMain.EB_DAYNUM = SalesGift.EB_DAYNUM;
            RuleMain.EB_BIRTHMMFLAG = SalesGift.EB_BIRTHMMFLAG;
            RuleMain.XF_SHIPPINGTIME = SalesGift.XF_SHIPPINGTIME;
            RuleMain.XF_VIPCONDITION = SalesGift.XF_VIPCONDITION;
            RuleMain.XF_GRADE = SalesGift.XF_GRADE;
            RuleMain.EB_BIRTHWEEKFLAG = SalesGift.EB_BIRTHWEEKFLAG;
            RuleMain.XF_SEX = SalesGift.XF_SEX;
            RuleMain.EB_CIRCLEID = SalesGift.EB_CIRCLEID;
            RuleMain.EB_MALLID = SalesGift.EB_MALLID;
            RuleMain.EB_SALES_EFFECTDATE = SalesGift.EB_SALES_EFFECTDATE;
            RuleMain.EB_SALES_EXPIRATIONDATE = SalesGift.EB_SALES_EXPIRATIONDATE;
            RuleMain.XF_COUNT_DAY = SalesGift.XF_COUNT_DAY;
            RuleMain.XF_COUNT_MONTH = SalesGift.XF_COUNT_MONTH;
            RuleMain.XF_COUNT_YEAR = SalesGift.XF_COUNT_YEAR;
            RuleMain.XF_COUNT_MAX = SalesGift.XF_COUNT_MAX;
            RuleMain.XF_ISMULTIPLESHEETS = SalesGift.XF_ISMULTIPLESHEETS;
            RuleMain.XF_ISDAILYSALES = SalesGift.XF_ISDAILYSALES;
            RuleMain.XF_ISREVIEW = SalesGift.XF_ISREVIEW;
            RuleMain.XF_REVIEWBY = SalesGift.XF_REVIEWBY;
            RuleMain.XF_REVIEWBY_DATETIME = SalesGift.XF_REVIEWBY_DATETIME;
            RuleMain.XF_ANTIREVIEWBY = SalesGift.XF_ANTIREVIEWBY;
            RuleMain.XF_ANTIREVIEWBY_DATETIME = SalesGift.XF_ANTIREVIEWBY_DATETIME;
            RuleMain.EB_ISDELETE = SalesGift.EB_ISDELETE;

            //活动审核通过
            string SalesGiftReview = "1";
            // The review flag is forced to "1" whatever XF_ISREVIEW the caller sent, so the branch
            // below always runs. The reviewer and review time become the creator and creation time
            // carried in SalesGift. ReviewBySalesGift can change the flag afterwards.
            RuleMain.XF_ISREVIEW = SalesGiftReview;   //是否审核 1:是,0:否
            if (SalesGiftReview == "1")
            {
                RuleMain.XF_REVIEWBY = SalesGift.EB_CREATEBY;           //审核人
                RuleMain.XF_REVIEWBY_DATETIME = SalesGift.EB_CREATE_DATETIME;   //审核时间
            }
            #endregion

            #region 组织主档执行语句
            // On update, EB_QOH and EB_QTY are not assigned and no timestamp is generated here;
            // only the add path copies the stock fields, resets the delete flag to "0" and stamps
            // both times with the current time.
            if (Type == OperationEnum.Update)
            {
                Transparam.Add(RuleMain.GetUpdateTransParam(null, null, true));
            }
            else
            {
                RuleMain.EB_QOH = SalesGift.EB_QOH;
                RuleMain.EB_QTY = SalesGift.EB_QTY;
                RuleMain.EB_ISDELETE = "0";
                RuleMain.EB_CREATE_DATETIME = DateTime.Now;
                RuleMain.EB_LASTMODIFY_DATETIME = DateTime.Now;
                // XF_SEQ is one more than the number of existing "SG" rows, counting deleted ones
                // too because the count has no delete filter. For example, with 7 such rows the
                // new rule gets 8.
                RuleMain.XF_SEQ = XF_RULEMAIN.GetCount("EB_PERFORMTYPE=?", NH.getParam(new object[] { "SG" })) + 1;
                RuleMain.EB_PERFORMTYPE = "SG";
                Transparam.Add(RuleMain.GetAddTransParam());
            }
            #endregion

            #region 组织子类执行语句
            // Collection rows are rewritten only when the rule is not being flagged deleted. For a
            // delete, the existing Mall, Store and Range rows stay as they are.
            if (RuleMain.EB_ISDELETE != "1")
            {
                // All collection rows for this rule are removed before the inserts, which makes
                // the three lists a full replacement: any mall, store or range omitted from the
                // lists disappears. The delete is queued first so it cannot remove the rows
                // inserted after it in the same batch.
                Transparam.Add(new TransParams("delete from XF_RULECOLLECTION where XF_RULEID=?"
                , new List<dsParams> {
                    new dsParams("XF_RULEID", SalesGift.XF_SALESGIFTID)
                }
            , false, "数据已在其它操作员处编辑，请刷新数据后重试"));

                // A null or empty list adds nothing. After the delete above, a rule saved with all
                // three lists empty has no collection rows left.
                if (SalesGift_MallList != null && SalesGift_MallList.Count > 0)
                {
                    // ObjValueClone builds one XF_RULECOLLECTION per mall entry. The lambda sets
                    // the rule id and puts the mall id in XF_NCODE, the column the readers join to
                    // eb_mall.
                    List<XF_RULECOLLECTION> SalesGift_MallTransCs_List = SalesGift_MallList.ObjValueClone<XF_RULECOLLECTION, XF_SALESGIFTMALL_HASPERMIT>((a, b) =>
                    {
                        a.XF_RULEID = b.XF_SALESGIFTID;
                        a.XF_NCODE = b.EB_MALLID;
                    });
                    // The list is serialized to JSON and read back. The keys and type values set
                    // next are applied to the objects from that round trip, and those are the
                    // objects turned into insert statements.
                    SalesGift_MallTransCs_List = Transform.JsonToObject<List<XF_RULECOLLECTION>>(Transform.ObjectToJsonString(SalesGift_MallTransCs_List));
                    SalesGift_MallTransCs_List.ForEach(a =>
                    {
                        // Each row gets its own unique key. XF_COLLECTTYPE "Mall" is what
                        // GetSalesGiftList and SelectSalesGift filter on to tell mall rows from
                        // store rows, since both kinds keep their code in XF_NCODE.
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                        a.XF_COLLECTTYPE = "Mall";
                        a.XF_SEQ = 1;
                    });
                    Transparam.AddRange(SalesGift_MallTransCs_List.GetAddTransParams());
                }

                // Store rows follow the mall pattern, with the store id in XF_NCODE; the readers
                // join this value to eb_store.
                if (SalesGift_StoreList != null && SalesGift_StoreList.Count > 0)
                {
                    List<XF_RULECOLLECTION> SalesGift_StoreTransCs_List = SalesGift_StoreList.ObjValueClone<XF_RULECOLLECTION, XF_SALESGIFTSTORE_HASPERMIT>((a, b) =>
                    {
                        a.XF_RULEID = b.XF_SALESGIFTID;
                        a.XF_NCODE = b.EB_STOREID;
                    });
                    SalesGift_StoreTransCs_List = Transform.JsonToObject<List<XF_RULECOLLECTION>>(Transform.ObjectToJsonString(SalesGift_StoreTransCs_List));
                    SalesGift_StoreTransCs_List.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                        // Type "Store" with XF_SEQ 2 separates these rows from the mall rows,
                        // which carry XF_SEQ 1.
                        a.XF_COLLECTTYPE = "Store";
                        a.XF_SEQ = 2;
                    });
                    Transparam.AddRange(SalesGift_StoreTransCs_List.GetAddTransParams());
                }

                // Range rows carry the gift bag id in EB_SENDCODE and the bag count in EB_SENDNUM.
                // GetSalesGift later reads these two fields to decide which bag to send and how
                // often. XF_FRMVALUE and XF_TOVALUE, which SelectSalesGift reads back, are not set
                // in this lambda.
                if (SalesGift_LevelList != null && SalesGift_LevelList.Count > 0)
                {
                    List<XF_RULECOLLECTION> SalesGift_LevelTransCs_List = SalesGift_LevelList.ObjValueClone<XF_RULECOLLECTION, XF_SALESGIFTLEVEL_HASPERMIT>((a, b) =>
                    {
                        a.XF_RULEID = b.XF_SALESGIFTID;
                        a.EB_SENDCODE = b.XF_GIFTBAGID;
                        a.EB_SENDNUM = b.EB_QTY;
                    });
                    SalesGift_LevelTransCs_List = Transform.JsonToObject<List<XF_RULECOLLECTION>>(Transform.ObjectToJsonString(SalesGift_LevelTransCs_List));
                    SalesGift_LevelTransCs_List.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                        // Type "Range" with EB_SENDTYPE "2" is the combination SelectSalesGift
                        // filters on and GetSalesGift requires before it sends bags.
                        a.XF_COLLECTTYPE = "Range";
                        a.EB_SENDTYPE = "2";
                    });
                    Transparam.AddRange(SalesGift_LevelTransCs_List.GetAddTransParams());
                }
            }
            #endregion

            // The batch runs once. Public.ClearRuleData is then called for the rule id whatever
            // the batch returned.
            var result = Ds.TransRunQuery(Transparam);
            Public.ClearRuleData(RuleMain.XF_RULEID);
            return result;
        }

        /// <summary>
        /// 获取满赠列表
        /// </summary>
        /// <param name="User">操作员</param>
        public static List<XF_SALESGIFT_HASPERMIT> GetSalesGiftList(string User, ref string Int_Level)
        {
            // Rules are returned as XF_SALESGIFT_HASPERMIT rows by aliasing XF_RULEMAIN columns.
            // The operator's int_level is handed back through Int_Level, so SelectSalesGift can
            // take the same branch without a second lookup.
            DataAccess Ds = DBHelper.dataaccess;
            #region 
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "user"), "1009");
            #endregion
            // The level is compared as text, so only the exact string "1.00000" selects the
            // unrestricted branch. Any other value, including whatever is returned for an unknown
            // user, goes through the permission query.
            Int_Level = Ds.GetStringValue("select int_level from eb_userinfo where STR_USER_CODE=?", new List<dsParams> {
                new dsParams("STR_USER_CODE", User)
            });
            #region 组织SQL
            string SQLString = "";
            if (Int_Level == "1.00000")
            {
                // In the unrestricted branch, every non-deleted "SG" rule is returned with
                // XF_HASPERMIT fixed at '1'.
                SQLString = @"SELECT XF_RULEID XF_SALESGIFTID,XF_RULEDESCI XF_DESCI,EB_LASTMODIFY_DATETIME,EB_LASTMODIFYBY,EB_CREATE_DATETIME,EB_CREATEBY,XF_FROMDATE,XF_TODATE,
                        EB_BIRTHFLAG,EB_WEEK,EB_DAYNUM,EB_LOGIC,EB_BIRTHMMFLAG,XF_SHIPPINGTIME,XF_VIPCONDITION,XF_GRADE,XF_FROMVIPCARDNO,XF_TOVIPCARDNO,XF_SEX,EB_ISDELETE,
                        EB_CIRCLEID,EB_MALLID,EB_INVOLVEMALLID,EB_BIRTHWEEKFLAG,XF_ISREVIEW,XF_REVIEWBY,XF_REVIEWBY_DATETIME,XF_ANTIREVIEWBY,XF_ANTIREVIEWBY_DATETIME,EB_SALES_EFFECTDATE,EB_SALES_EXPIRATIONDATE,EB_QTY,EB_QOH,XF_COUNT_DAY,XF_COUNT_MONTH,XF_COUNT_YEAR,XF_COUNT_MAX,XF_ISMULTIPLESHEETS,XF_SEQ,
                        XF_ISDAILYSALES, '1' XF_HASPERMIT FROM XF_RULEMAIN where EB_PERFORMTYPE='SG' and eb_isdelete='0'";
                return Ds.GetTable(SQLString).ToList<XF_SALESGIFT_HASPERMIT>();
            }
            else
            {
                // For each rule, cnt counts its Mall and Store collection rows, and scnt counts
                // those whose XF_NCODE matches no store the user can see. For example, three Store
                // rows with two visible stores give cnt 3 and scnt 1, so XF_HASPERMIT is '0'. A
                // rule without such rows gets a null scnt, the CASE falls to ELSE, and the flag is
                // '1'. Because scnt counts a subset of cnt's rows, the nvl comparison holds for
                // every rule; only XF_HASPERMIT varies.
                SQLString = @"SELECT H.XF_RULEID XF_SALESGIFTID,H.XF_RULEDESCI XF_DESCI,H.EB_LASTMODIFY_DATETIME,H.EB_LASTMODIFYBY,H.EB_CREATE_DATETIME,H.EB_CREATEBY,H.XF_FROMDATE,H.XF_TODATE,
                        H.EB_BIRTHFLAG,H.EB_WEEK,H.EB_DAYNUM,H.EB_LOGIC,H.EB_BIRTHMMFLAG,H.XF_SHIPPINGTIME,H.XF_VIPCONDITION,H.XF_GRADE,H.XF_FROMVIPCARDNO,H.XF_TOVIPCARDNO,H.XF_SEX,EB_ISDELETE,
                        H.EB_CIRCLEID,H.EB_MALLID,H.EB_INVOLVEMALLID,H.EB_BIRTHWEEKFLAG,XF_ISREVIEW,XF_REVIEWBY,XF_REVIEWBY_DATETIME,XF_ANTIREVIEWBY,XF_ANTIREVIEWBY_DATETIME,H.EB_SALES_EFFECTDATE,H.EB_SALES_EXPIRATIONDATE,H.EB_QTY,H.EB_QOH,XF_COUNT_DAY,XF_COUNT_MONTH,XF_COUNT_YEAR,XF_COUNT_MAX,H.XF_ISMULTIPLESHEETS,H.XF_SEQ,
                        H.XF_ISDAILYSALES, CASE WHEN SCNT >= 1 THEN '0' ELSE '1' END XF_HASPERMIT FROM XF_RULEMAIN H
                        left join (SELECT XF_RULEID, count(1) cnt, sum(case when S.EB_STOREID is null then 1 else 0 end) scnt  FROM XF_RULECOLLECTION D
                        LEFT JOIN 
                        (
                          SELECT DISTINCT S.EB_STOREID FROM EB_STORE S, eb_floor f, EB_MALL M, eb_userinfo u
                          WHERE u.str_user_code = ? and s.eb_floorid = f.eb_floorid and s.eb_mallid = m.eb_mallid and (int_level = 1 or exists 
                          (
                            select 1 from EB_DATA_ROLE_DETAIL 
                            where eb_role_code = u.eb_datapermit
                            and (
                              (eb_storeid = '*' or eb_storeid=s.eb_storeid) or 
                              (
                                (eb_floorid = '*' or eb_floorid = f.eb_floorid) and (eb_buildingid = '*' or eb_buildingid = f.eb_buildingid) 
                                and (eb_mallid = '*' or eb_mallid = m.eb_mallid) and (eb_circleid = '*' or eb_circleid = m.eb_circleid)
                              )
                            )
                          ))
                        ) S ON D.XF_NCODE = S.EB_STOREID
                          where D.XF_COLLECTTYPE='Store' or D.XF_COLLECTTYPE='Mall' GROUP BY XF_RULEID) D ON H.XF_RULEID = D.XF_RULEID
                            where nvl(cnt,0) >= nvl(scnt,0) and  H.EB_PERFORMTYPE='SG' and eb_isdelete='0'";
                // The single parameter binds the user code to the one ? in the visible-store
                // subquery. A store is visible when the user's int_level is 1, or when any
                // data-role row matches the store id, or matches floor, building, mall and circle
                // together, with '*' matching anything.
                List<dsParams> dsParameters = new List<dsParams> {
                    new dsParams("str_user_code", User)
                };
                return Ds.GetTable(SQLString, dsParameters).ToList<XF_SALESGIFT_HASPERMIT>();
            }
            #endregion
        }

        /// <summary>
        /// 查询满赠信息
        /// </summary>
        public static SalesGiftInfo_Info SelectSalesGift(string SalesGiftId, string User)
        {
            // The rule is looked up through GetSalesGiftList, so a deleted rule, an unknown id or
            // an empty list fails with 1003. The method then loads the rule's mall, store and
            // range rows into one SalesGiftInfo_Info.
            DataAccess Ds = DBHelper.dataaccess;
            #region 
            Validation.CheckExp(string.IsNullOrEmpty(SalesGiftId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGiftId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "User"), "1009");
            #endregion
            // Int_Level is filled by the GetSalesGiftList call and then decides whether permission
            // flags are computed below.
            string Int_Level = "";
            XF_SALESGIFT_HASPERMIT SalesGift = Validation.ObjCheckNull(GetSalesGiftList(User,ref Int_Level).Where(a => a.XF_SALESGIFTID == SalesGiftId).FirstOrDefault(), "传入参数有误", "1003");
            List<XF_SALESGIFTSTORE_HASPERMIT> SalesGiftStore_List = new List<XF_SALESGIFTSTORE_HASPERMIT>();
            List<XF_SALESGIFTMALL_HASPERMIT> SalesGiftMall_List = new List<XF_SALESGIFTMALL_HASPERMIT>();
            // At level "1.00000", mall and store rows are all flagged '1'. Rows whose XF_NCODE has
            // no match in eb_mall or eb_store are dropped by the inner joins.
            if (Int_Level == "1.00000")
            {
                SalesGiftMall_List = Ds.GetTable(@"select rm.XF_RULEID XF_SALESGIFTID,rm.XF_NCODE EB_MALLID,m.EB_NAME eb_mallname, 
                    '1' XF_HASPERMIT from XF_RULECOLLECTION rm inner join eb_mall m on m.eb_mallid=rm.XF_NCODE where rm.XF_RULEID=? and rm.XF_COLLECTTYPE='Mall'"
                , new List<dsParams> { new dsParams("XF_RULEID", SalesGiftId) }).ToList<XF_SALESGIFTMALL_HASPERMIT>();

                SalesGiftStore_List = Ds.GetTable(@"select rm.XF_RULEID XF_SALESGIFTID,rm.XF_NCODE EB_STOREID,s.EB_NAME eb_storename, 
                    '1' XF_HASPERMIT from XF_RULECOLLECTION rm inner join eb_store s on s.eb_storeid=rm.XF_NCODE where rm.XF_RULEID=? and rm.XF_COLLECTTYPE='Store'",
                 new List<dsParams> { new dsParams("XF_RULEID", SalesGiftId) }).ToList<XF_SALESGIFTSTORE_HASPERMIT>();
            }
            else
            {
                // The two halves of the union test exists and not exists on the same condition.
                // Each Mall row therefore appears once: flagged '1' when the user's data role
                // matches its mall and circle, with '*' as a wildcard, and '0' otherwise. The four
                // parameters are listed in the order of the four ? marks: rule, user, rule, user.
                SalesGiftMall_List = Ds.GetTable(@"select bs.XF_RULEID,bs.XF_NCODE EB_MALLID,m.EB_NAME eb_mallname, '1' XF_HASPERMIT 
                    from XF_RULECOLLECTION bs 
                    inner join eb_mall m on m.eb_mallid = bs.XF_NCODE and  bs.XF_COLLECTTYPE='Mall'
                    where bs.XF_RULEID = ? and
                    exists 
                    (
                        select 1 from EB_DATA_ROLE_DETAIL 
                        where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                        and (((eb_mallid = '*' or eb_mallid = m.eb_mallid) 
                        and (eb_circleid = '*' or eb_circleid = m.eb_circleid)))
                    )
                    union all
                    select bs.XF_RULEID,bs.XF_NCODE EB_MALLID,m.EB_NAME eb_mallname, '0' XF_HASPERMIT from XF_RULECOLLECTION bs 
                    inner join eb_mall m on m.eb_mallid = bs.XF_NCODE and  bs.XF_COLLECTTYPE='Mall'
                    where bs.XF_RULEID = ? and
                    not exists 
                    (
                        select 1 from EB_DATA_ROLE_DETAIL 
                        where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                        and (((eb_mallid = '*' or eb_mallid = m.eb_mallid) 
                        and (eb_circleid = '*' or eb_circleid = m.eb_circleid)))
                    )
                ",
                new List<dsParams> {
                    new dsParams("XF_RULEID1", SalesGiftId),
                    new dsParams("str_user_code1", User),
                    new dsParams("XF_RULEID2", SalesGiftId),
                    new dsParams("str_user_code2", User)
                }
            ).ToList<XF_SALESGIFTMALL_HASPERMIT>();

                // Store rows use the same union split. A store matches a role row either by its
                // own id, or by floor, building, mall and circle all at once, mirroring the
                // visible-store subquery in GetSalesGiftList. A store without a matching eb_floor
                // or eb_mall row is left out of both halves by the inner joins.
                SalesGiftStore_List = Ds.GetTable(@"select bs.XF_RULEID,bs.XF_NCODE EB_STOREID,s.EB_NAME eb_storename, '1' XF_HASPERMIT 
                    from XF_RULECOLLECTION bs inner join eb_store s on s.eb_storeid=bs.XF_NCODE and  bs.XF_COLLECTTYPE='Store'
                    inner join eb_floor f on f.eb_floorid = s.eb_floorid
                    inner join eb_mall m on m.eb_mallid = s.eb_mallid
                    where bs.XF_RULEID = ? and
                    exists 
                    (
                        select 1 from EB_DATA_ROLE_DETAIL 
                        where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                        and ((eb_storeid = '*' or eb_storeid=s.eb_storeid) or ((eb_floorid = '*' or eb_floorid = f.eb_floorid) and 
                        (eb_buildingid = '*' or eb_buildingid = f.eb_buildingid) and (eb_mallid = '*' or eb_mallid = m.eb_mallid) 
                        and (eb_circleid = '*' or eb_circleid = m.eb_circleid)))
                    )
                    union all
                    select bs.XF_RULEID,bs.XF_NCODE EB_STOREID,s.EB_NAME eb_storename, '0' XF_HASPERMIT from XF_RULECOLLECTION bs 
                    inner join eb_store s on s.eb_storeid=bs.XF_NCODE and  bs.XF_COLLECTTYPE='Store'
                    inner join eb_floor f on f.eb_floorid = s.eb_floorid
                    inner join eb_mall m on m.eb_mallid = s.eb_mallid
                    where bs.XF_RULEID = ? and
                    not exists 
                    (
                        select 1 from EB_DATA_ROLE_DETAIL 
                        where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                        and ((eb_storeid = '*' or eb_storeid=s.eb_storeid) or ((eb_floorid = '*' or eb_floorid = f.eb_floorid) and 
                        (eb_buildingid = '*' or eb_buildingid = f.eb_buildingid) and (eb_mallid = '*' or eb_mallid = m.eb_mallid) 
                        and (eb_circleid = '*' or eb_circleid = m.eb_circleid)))
                    )
                ",
                new List<dsParams> {
                    new dsParams("XF_RULEID1", SalesGiftId),
                    new dsParams("str_user_code1", User),
                    new dsParams("XF_RULEID2", SalesGiftId),
                    new dsParams("str_user_code2", User)
                }
            ).ToList<XF_SALESGIFTSTORE_HASPERMIT>();
            }
            // Range rows are read whatever the level. Only rows with EB_SENDTYPE "2" whose gift
            // bag exists with EB_ISDELETE '0' are returned, with EB_SENDCODE and EB_SENDNUM
            // renamed back to the fields SalesGiftModify took them from.
            List<XF_SALESGIFTLEVEL_HASPERMIT> SalesGiftLevel_List = Ds.GetTable(@"select bs.XF_RULEID XF_SALESGIFTID,bs.EB_SENDCODE XF_GIFTBAGID,g.XF_DESCI XF_GIFTBAGNAME,bs.XF_FRMVALUE,bs.XF_TOVALUE,bs.EB_SENDNUM EB_QTY
                from XF_RULECOLLECTION bs inner join XF_GIFTBAG g on g.XF_GIFTBAGID = bs.EB_SENDCODE and g.EB_ISDELETE='0' 
                where bs.XF_COLLECTTYPE='Range' and bs.EB_SENDTYPE='2' and bs.XF_RULEID=?"
                , new List<dsParams> { new dsParams("bs.XF_RULEID", SalesGiftId) }).ToList<XF_SALESGIFTLEVEL_HASPERMIT>();
            return new SalesGiftInfo_Info
            {
                XF_SALESGIFT = SalesGift,
                XF_SALESGIFTMALL_List = SalesGiftMall_List,
                XF_SALESGIFTSTORE_List = SalesGiftStore_List,
                XF_SALESGIFTLEVEL_List = SalesGiftLevel_List
            };
        }

        /// <summary>
        /// 满赠审核or反审核
        /// </summary>
        public static bool ReviewBySalesGift(string SalesGiftId, bool Review, string User)
        {
            // The review flag is set or cleared with one UPDATE limited to "SG" rows, and
            // RunQuery's result is returned. Both paths write the operator into EB_LASTMODIFYBY
            // and into either the reviewer or the reverse-reviewer columns; the other pair keeps
            // its values.
            DataAccess Ds = DBHelper.dataaccess;

            #region 参数有效性检查
            Validation.CheckExp(string.IsNullOrEmpty(SalesGiftId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesGiftId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "User"), "1009");
            #endregion

            // A single timestamp is taken, so the modify time and the review or reverse-review
            // time written by one call are identical.
            DateTime CurrentTime = DateTime.Now;
            if (Review)
            {
                // Parameters follow the order of the ? marks. The second one, named XF_ISREVIEWBY,
                // is the value written to EB_LASTMODIFYBY.
                return Ds.RunQuery(@"Update XF_RULEMAIN set XF_ISREVIEW='1',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,XF_REVIEWBY=?,XF_REVIEWBY_DATETIME=? where EB_PERFORMTYPE='SG' and XF_RULEID=?"
                    , new List<dsParams> {
                    new dsParams("EB_LASTMODIFY_DATETIME", CurrentTime),
                    new dsParams("XF_ISREVIEWBY", User),
                    new dsParams("XF_REVIEWBY", User),
                    new dsParams("XF_REVIEWBY_DATETIME", CurrentTime),
                    new dsParams("XF_RULEID", SalesGiftId)
                    });
            }
            else
            {
                // Reverse review sets the flag to '0' and fills XF_ANTIREVIEWBY and its time,
                // while the earlier reviewer columns keep their values.
                return Ds.RunQuery(@"Update XF_RULEMAIN set XF_ISREVIEW='0',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,XF_ANTIREVIEWBY=?,XF_ANTIREVIEWBY_DATETIME=? where EB_PERFORMTYPE='SG' and XF_RULEID=?"
                    , new List<dsParams> {
                    new dsParams("EB_LASTMODIFY_DATETIME", CurrentTime),
                    new dsParams("XF_ISREVIEWBY", User),
                    new dsParams("XF_ANTIREVIEWBY", User),
                    new dsParams("XF_ANTIREVIEWBY_DATETIME", CurrentTime),
                    new dsParams("XF_RULEID", SalesGiftId)
                    });
            }
        }

        /// <summary>
        /// 满赠获取赠送流水服务
        /// </summary>
        /// <param name="RD">RuleData：活动主档信息</param>
        /// <param name="RL">RuleLevel：活动细则信息</param>
        /// <param name="PD">ParamData：交易参数信息</param>
        /// <param name="_Transparams">执行语句参数列表</param>
        /// <param name="SourceId">来源单号</param>
        /// <param name="SalesData_Old">关联待评价的销售流水</param>
        public static GetSalesGiftData GetSalesGift(RuleData RD, RuleCollection RL, ParamData PD, List<TransParams> _Transparams, string SourceId, List<SalesData_PK> SalesData_Old = null)
        {
            // Builds the statements for one sale earning one range entry: a ledger header, its
            // linked sales rows, gift detail rows, ticket cost rows and a stock decrement. Nothing
            // is executed here. Statements gather in a local list that is appended to _Transparams
            // only at the end, so the caller decides when the batch runs.
            GetSalesGiftData r = new GetSalesGiftData();
            // One ledger id is generated per call. The header, every sales-data row, gift row and
            // ticket cost row share it, and it also goes to SendGiftBag as Action_T_LedgerId.
            string XF_SALESGIFT_LEDGERID = Helper.GetSingleUniqueKey();//销售票子流水
            List<TransParams> Transparams = new List<TransParams>();

            // Nothing is queued, and the caller's list is unchanged, if any of these holds: RD, RL
            // or PD is null; the rule id, send code or send type is empty; the send type is not
            // "2", the value SalesGiftModify gives Range rows; or EB_SENDNUM is zero or less.
            if (RD != null && RL != null && PD != null)
            {
                if (!(string.IsNullOrEmpty(RD.XF_RULEID) || string.IsNullOrEmpty(RL.EB_SENDCODE) || string.IsNullOrEmpty(RL.EB_SENDTYPE)))
                {
                    if (RL.EB_SENDTYPE == "2" && RL.EB_SENDNUM > 0)
                    {
                        // 记录销售获取满赠活动真实场景单号信息
                        XF_SALESGIFTLEDGER SalesGiftLedger = new XF_SALESGIFTLEDGER
                        {
                            XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                            XF_SALESGIFTID = RD.XF_RULEID,
                            EB_CREATE_DATETIME = DateTime.Now,
                            EB_CREATEBY = PD.SalesData.User,
                            EB_LASTMODIFY_DATETIME = DateTime.Now,
                            EB_LASTMODIFYBY = PD.SalesData.User,
                            XF_VIPCODE = PD.Vip.XF_VIP.XF_VIPCODE,
                            XF_GRADE = PD.Vip.XF_VIPCARD.XF_GRADE,
                            XF_VIPCARDNO = PD.Vip.XF_VIPCARD.XF_VIPCARDNO,
                            EB_MALLID = PD.SalesData.MallId,
                            EB_CIRCLEID = PD.Mall.EB_CIRCLEID,
                            XF_EXCHANGEDATE = DateTime.Now.Date,
                            XF_ACTION = "1",
                            XF_REMARK = "销售获取满赠",
                            XF_GIFTBAGID = RL.EB_SENDCODE,
                            XF_SOURCE_ID = SourceId
                        };
                        // XF_ACTION "1" marks this ledger as an earn.
                        // ReutnSalesGift_ReturnTransParams later writes a reversing header with
                        // "-1" and this ledger's id as its parent.
                        Transparams.Add(SalesGiftLedger.GetAddTransParam());

                        // 记录触发满赠的销售流水信息
                        List<string> TransactionId_List = new List<string>() { PD.SalesData.TransactionId };
                        // The current sale becomes the first sales-data row, valued at
                        // PD.RangeAmount. This list is the base over which ticket cost is
                        // apportioned below.
                        List<XF_SALESGIFTLEDGER_SALESDATA> SalesGiftLedger_SalesData_List = new List<XF_SALESGIFTLEDGER_SALESDATA>();
                        XF_SALESGIFTLEDGER_SALESDATA SalesGiftLedger_SalesData = new XF_SALESGIFTLEDGER_SALESDATA
                        {
                            XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                            XF_TXDATE = PD.SalesData.TxDateTime.Date,
                            EB_STOREID = PD.Store.EB_STOREID,
                            XF_TILLID = PD.SalesData.TillId,
                            XF_DOCNO = PD.SalesData.DocNo,
                            XF_AMOUNT = PD.RangeAmount,
                            XF_VIPCODE = PD.Vip.XF_VIP.XF_VIPCODE
                        };
                        Transparams.Add(SalesGiftLedger_SalesData.GetAddTransParam());
                        SalesGiftLedger_SalesData_List.Add(SalesGiftLedger_SalesData);
                        // Each earlier sale in SalesData_Old adds its own sales-data row with its
                        // own amount under the same ledger. A null or empty list leaves only the
                        // current sale.
                        if (SalesData_Old != null && SalesData_Old.Count > 0)
                        {
                            foreach (var SalesData_Old_PArticular in SalesData_Old)
                            {
                                TransactionId_List.Add(SalesData_Old_PArticular.TransactionId);
                                XF_SALESGIFTLEDGER_SALESDATA SalesGiftLedger_SalesData_Old = new XF_SALESGIFTLEDGER_SALESDATA
                                {
                                    XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                    XF_TXDATE = SalesData_Old_PArticular.TxDate.Date,
                                    EB_STOREID = SalesData_Old_PArticular.StoreId,
                                    XF_TILLID = SalesData_Old_PArticular.TillId,
                                    XF_DOCNO = SalesData_Old_PArticular.DocNo,
                                    XF_AMOUNT = SalesData_Old_PArticular.Amount,
                                    XF_VIPCODE = PD.Vip.XF_VIP.XF_VIPCODE
                                };
                                Transparams.Add(SalesGiftLedger_SalesData_Old.GetAddTransParam());
                                SalesGiftLedger_SalesData_List.Add(SalesGiftLedger_SalesData_Old);
                            }
                        }

                        // 发放满赠礼包
                        for (int j = 0; j < RL.EB_SENDNUM; j++)
                        {
                            //调用赠送接口
                            SendGiftBagData GiftBagData = new SendGiftBagData
                            {
                                GiftBagId = RL.EB_SENDCODE,
                                MallId = PD.Mall.EB_MALLID,
                                User = PD.SalesData.User,
                                SourceId = SalesGiftLedger.XF_SOURCE_ID,
                                Action = "B",
                                Action_T_LedgerId = XF_SALESGIFT_LEDGERID,
                                Action_T_Id = RD.XF_RULEID,
                                Vip = PD.Vip,
                                Remark = "销售获取满赠",
                                IsLessBonus = false,
                                Sales_TransactionId = PD.SalesData.TransactionId
                            };
                            // SendGiftBag is called once per bag, EB_SENDNUM times, and writes
                            // into the local Transparams list. Its statements therefore fall
                            // between this method's own rows in the final order. A null result
                            // stops the method with error 1002 before anything reaches the
                            // caller's list.
                            VIPCoreLibrary.ComboModel.GetGiftBagResult SendGiftBag_Reslut = GiftBagLogic.SendGiftBag(GiftBagData, Transparams, PD.SalesData);
                            Validation.CheckExp(SendGiftBag_Reslut == null, "系统参数异常", "1002");

                            // Each returned ticket serial becomes a gift row with XF_TYPE "0": the
                            // ticket id in XF_KEY, the serial id in XF_VALUE and the amount in
                            // XF_QTY. CheckHaveSalesGift reads these rows back by type and finds
                            // the serial through XF_VALUE.
                            if (SendGiftBag_Reslut.XF_SERIAL_LIST != null)
                            {
                                //记录满赠返回券号
                                foreach (TICKETSERIAL Ticketserial in SendGiftBag_Reslut.XF_SERIAL_LIST)
                                {
                                    XF_SALESGIFTLEDGER_GIFT SalesGiftLedger_gift = new XF_SALESGIFTLEDGER_GIFT
                                    {
                                        XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                        XF_TYPE = "0",
                                        XF_KEY = Ticketserial.XF_TICKETID,
                                        XF_VALUE = Ticketserial.EB_SERIALID,
                                        XF_QTY = Ticketserial.XF_AMOUNT,
                                        XF_LEDGERID = Ticketserial.EB_TICKETLEDGERID
                                    };
                                    Transparams.Add(SalesGiftLedger_gift.GetAddTransParam());
                                }

                                //满赠券成本
                                Business.Apportion<XF_SALESGIFTLEDGER_SALESDATA, TICKETSERIAL>(SalesGiftLedger_SalesData_List, "XF_AMOUNT", SendGiftBag_Reslut.XF_SERIAL_LIST, "XF_AMOUNT");
                                // Apportion is given the sales rows and this bag's ticket serials,
                                // both keyed by XF_AMOUNT. GetApportion then yields each sales
                                // row's shares, and one cost row is written per share, holding the
                                // sale's amount, the ticket's amount and the share in
                                // XF_COST_AMOUNT. The apportion runs again for every bag sent,
                                // over the same sales rows.
                                SalesGiftLedger_SalesData_List.ForEach(o =>
                                {
                                    Business.GetApportion<XF_SALESGIFTLEDGER_SALESDATA, TICKETSERIAL>(o).ForEach(a =>
                                    {
                                        XF_SALESGIFTLEDGER_TICKETCOST SalesGiftLedger_TicketCost = new XF_SALESGIFTLEDGER_TICKETCOST
                                        {
                                            XF_SALESGIFT_LEDGERID = o.XF_SALESGIFT_LEDGERID,
                                            XF_TXDATE = o.XF_TXDATE,
                                            EB_STOREID = o.EB_STOREID,
                                            XF_TILLID = o.XF_TILLID,
                                            XF_DOCNO = o.XF_DOCNO,
                                            XF_SALES_AMOUNT = o.XF_AMOUNT,
                                            XF_VIPCODE = o.XF_VIPCODE,
                                            XF_TICKETID = a.obj.XF_TICKETID,
                                            XF_TICKET_AMOUNT = a.obj.XF_AMOUNT,
                                            EB_SERIALID = a.obj.EB_SERIALID,
                                            XF_COST_AMOUNT = a.Value
                                        };
                                        Transparams.Add(SalesGiftLedger_TicketCost.GetAddTransParam());
                                    });
                                });
                            }

                            // Bonus grants become gift rows with XF_TYPE "1", holding the reason
                            // code, expiry date and bonus amount. CheckHaveSalesGift sums XF_QTY
                            // over these rows to get the bonus the sale earned.
                            if (SendGiftBag_Reslut.XF_BONUS_LIST != null)
                            {
                                foreach (VIPBONUS VipBonus in SendGiftBag_Reslut.XF_BONUS_LIST)
                                {
                                    XF_SALESGIFTLEDGER_GIFT SalesGiftLedger_gift = new XF_SALESGIFTLEDGER_GIFT
                                    {
                                        XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                        XF_TYPE = "1",
                                        XF_KEY = VipBonus.XF_REASONCODE,
                                        XF_VALUE = VipBonus.EB_EXPIRYDATE,
                                        XF_QTY = VipBonus.XF_BONUS,
                                        XF_LEDGERID = VipBonus.XF_BONUSLEDGERID
                                    };
                                    Transparams.Add(SalesGiftLedger_gift.GetAddTransParam());
                                }
                            }
                        }

                        // 满赠扣减库存
                        Transparams.Add(new TransParams("update XF_RULEMAIN set EB_QOH = EB_QOH - ?, eb_lastmodify_datetime = ? where XF_RULEID = ?", new List<dsParams> { new dsParams("EB_QOH", 1), new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now), new dsParams("XF_RULEID", RD.XF_RULEID) }, false, "满赠库存扣减失败：库存不足"));
                    }
                }
            }
            // Everything collected is appended in order to the caller's list. This includes the
            // EB_QOH decrement, which is one per qualifying call whatever EB_SENDNUM is.
            _Transparams.AddRange(Transparams);
            return r;
        }

        /// <summary>
        /// 检查是否有满赠
        /// </summary>
        public static CheckHaveSalesGiftResult CheckHaveSalesGift(SalesData_PK SalesData, string CheckHaveSalesGift_Id = "")
        {
            #region
            // A new unique key is built on every call and recorded in the result as
            // CheckHaveSalesGift_Id. ReutnSalesGift clears the cache entry named by the id its own
            // caller passes in.
            string id = "CheckHaveSalesGift_" + Helper.GetSingleUniqueKey(true);
            DataAccess Ds = DBHelper.dataaccess;
            // The check runs inside common.GetCache with the key above and 60 as its last
            // argument; the validation and all queries below happen inside it.
            return common.GetCache(() => {
                Validation.CheckExp(SalesData == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "SalesData"), "1009");
                // When TxDateTime is set, its date replaces TxDate, so the lookups below work
                // whichever of the two fields the caller filled.
                SalesData.TxDate = SalesData.TxDateTime != DateTime.MinValue ? SalesData.TxDateTime.Date : SalesData.TxDate;
                // Status "0" means no earned gift was found for the sale, or it has already been
                // reversed. "1" means everything earned is still held. "2" means the bonus is
                // short or at least one ticket serial is inactive.
                CheckHaveSalesGiftResult result = new CheckHaveSalesGiftResult { CheckHaveSalesGift_Id = id, IsHaveSalesGift_Status = "0" };//默认未获取到满赠
                Validation.CheckClassEmpty(SalesData);
                #region 查询功能

                //根据传过来的销售单号查询是否存在获取的满赠
                XF_SALESGIFTLEDGER_SALESDATA XF_SALESGIFTLEDGER_SALESDATA = XF_SALESGIFTLEDGER_SALESDATA.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?", NH.getParam(new object[] { SalesData.TxDate.Date, SalesData.StoreId, SalesData.TillId, SalesData.DocNo }));
                // The sale is matched by date, store, till and document number against the sales
                // rows GetSalesGift wrote. No match returns the default "0" result.
                if (XF_SALESGIFTLEDGER_SALESDATA != null)
                {
                    // A ledger whose XF_PARENT_ID points to this one is the reversal header
                    // written by ReutnSalesGift_ReturnTransParams. Once a return has been
                    // recorded, the check reports "0", and a second return finds nothing to do.
                    if (!string.IsNullOrEmpty(Ds.GetStringValue("select 1 from XF_SALESGIFTLEDGER where XF_PARENT_ID=?", new List<dsParams> { new dsParams("XF_PARENT_ID", XF_SALESGIFTLEDGER_SALESDATA.XF_SALESGIFT_LEDGERID) })))
                    {
                        return result;
                    }
                    //获取满赠信息
                    List<XF_SALESGIFTLEDGER_GIFT> XF_SALESGIFTLEDGER_GIFT_List = Ds.GetTable(
                    @"select slg.* from XF_SALESGIFTLEDGER_GIFT slg 
                    inner join XF_SALESGIFTLEDGER sl on slg.XF_SALESGIFT_LEDGERID=sl.XF_SALESGIFT_LEDGERID where sl.XF_SALESGIFT_LEDGERID=?",
                    new List<dsParams> { new dsParams("XF_SALESGIFT_LEDGERID", XF_SALESGIFTLEDGER_SALESDATA.XF_SALESGIFT_LEDGERID) })
                    .ToList<XF_SALESGIFTLEDGER_GIFT>();

                    // These flags start true. A bonus shortfall clears the first and an inactive
                    // ticket clears the second; only when both stay true is the final status "1".
                    bool SalesGift_Bool = true;  //有满赠
                    bool Tikcet_Bool = true;    //券可用

                    // LackSalesGift collects what the member can no longer give back, and
                    // HaveSalesGift what is still held. ReutnSalesGift_ReturnTransParams reverses
                    // only what is in HaveSalesGift.
                    SalesGifts LackSalesGift = new SalesGifts();
                    SalesGifts GetSalesGift = new SalesGifts();
                    SalesGifts HaveSalesGift = new SalesGifts();

                    //获取设定满赠信息
                    XF_SALESGIFTLEDGER SalesGiftLedger = XF_SALESGIFTLEDGER.GetByPK(XF_SALESGIFTLEDGER_SALESDATA.XF_SALESGIFT_LEDGERID);
                    // Vip, mall and circle come from the ledger header, not from the sale. The
                    // return service requires all three to be non-empty.
                    result.VipCode = SalesGiftLedger.XF_VIPCODE;
                    result.MallId = SalesGiftLedger.EB_MALLID;
                    result.CircleId = SalesGiftLedger.EB_CIRCLEID;
                    XF_RULEMAIN SalesGifttInfo = XF_RULEMAIN.GetByPK(SalesGiftLedger.XF_SALESGIFTID);
                    result.SalesGiftId = SalesGifttInfo.XF_RULEID;
                    result.SalesGiftName = SalesGifttInfo.XF_RULEDESCI;
                    result.SalesGiftLedgerId = XF_SALESGIFTLEDGER_SALESDATA.XF_SALESGIFT_LEDGERID;
                    //获取会员可用积分
                    Validation.CheckExp(string.IsNullOrEmpty(XF_SALESGIFTLEDGER_SALESDATA.XF_VIPCODE), "会员号不能为空", "2007");
                    // The member's available bonus at the ledger's mall and circle is fetched here
                    // to compare against what this sale brought in.
                    decimal Bonus = VIPLogic.GetVipBonus(SalesGiftLedger.EB_MALLID, XF_SALESGIFTLEDGER_SALESDATA.XF_VIPCODE, SalesGiftLedger.EB_CIRCLEID);

                    //计算满赠明确
                    XF_BONUSLEDGER XF_BONUSLEDGER = XF_BONUSLEDGER.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?", NH.getParam(new object[] { SalesData.TxDate.Date, SalesData.StoreId, SalesData.TillId, SalesData.DocNo }));
                    // The earned total is the sum of type "1" gift rows plus XF_BONUS of the
                    // sale's own bonus ledger, found by the same four keys. Example: 100 from the
                    // gift plus 50 from the sale against 120 available gives 150 > 120, so the
                    // status is "2" and the lack is 30. HaveSalesGift.Bonus holds only the gift
                    // part, 100, which is what a return takes back.
                    decimal SalesBonus = XF_SALESGIFTLEDGER_GIFT_List.Where(a => a.XF_TYPE == "1").Sum(a => a.XF_QTY);
                    decimal HaveSalesBonus = SalesBonus + XF_BONUSLEDGER.XF_BONUS;
                    HaveSalesGift.Bonus = SalesBonus;
                    result.HaveSalesGift = HaveSalesGift;
                    if (HaveSalesBonus > Bonus)
                    {
                        SalesGift_Bool = false;
                        result.IsHaveSalesGift_Status = "2";
                        LackSalesGift.Bonus = HaveSalesBonus - Bonus;
                    }
                    else
                    {
                        GetSalesGift.Bonus = SalesBonus;
                    }

                    // 获取券信息
                    List<SalesGift_Ticket> LackSalesGift_Ticket = new List<SalesGift_Ticket>();//缺少可用券

                    List<SalesGift_Ticket> GetSalesGift_Ticket = new List<SalesGift_Ticket>();//能获取券

                    List<SalesGift_Ticket> HaveSalesGift_Ticket = new List<SalesGift_Ticket>();//已经有券

                    if (result.HaveSalesGift == null)
                    {
                        result.HaveSalesGift = new SalesGifts();
                    }

                    if (result.GetSalesGift == null)
                    {
                        result.GetSalesGift = new SalesGifts();
                    }

                    // Ticket master data is loaded once and searched in memory for each gift row.
                    TicketCompleteData TicketCompleteData = Public.GetTicketCompleteData();

                    // 获取赠送的劵是否有效
                    foreach (XF_SALESGIFTLEDGER_GIFT gift in XF_SALESGIFTLEDGER_GIFT_List.Where(a => a.XF_TYPE == "0"))
                    {
                        // Gift rows with no ticket id, or with a zero or negative quantity, are
                        // skipped. They join none of the three lists and do not affect the status.
                        if (string.IsNullOrEmpty(gift.XF_KEY))
                        {
                            continue;
                        }
                        if (gift.XF_QTY <= 0)
                        {
                            continue;
                        }
                        // The serial must exist, or the check fails with 1002. Its earliest ticket
                        // ledger entry whose XF_QTY is not -1 supplies the document number, and
                        // its ticket id must exist in the master data, or the check fails with
                        // 7001.
                        XF_TICKETSERIAL XF_TICKETSERIAL = Validation.ObjCheckNull(XF_TICKETSERIAL.Get("EB_SERIALID=?", NH.getParam(new object[] { gift.XF_VALUE })), "系统参数异常", "1002");

                        XF_TICKETLEDGER XF_TICKETLEDGER = Validation.ListNullorEmpty(XF_TICKETLEDGER.GetList("EB_SERIALID=? and XF_QTY<>?", NH.getParam(new object[] { gift.XF_VALUE, "-1" })), "系统参数异常", "1002").OrderBy(a => a.EB_CREATE_DATETIME).FirstOrDefault();
                        SalesGift_Ticket SalesGift_Ticket = new SalesGift_Ticket();
                        //判断券包是否已赠送指定的券
                        XF_TICKET XF_TICKET = Validation.ListNullorEmpty(TicketCompleteData.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == gift.XF_KEY).ToList(), "没有有效的券的主档信息", "7001").FirstOrDefault().XF_TICKET;
                        SalesGift_Ticket.TicketId = gift.XF_KEY;
                        SalesGift_Ticket.Qty = gift.XF_QTY;
                        SalesGift_Ticket.TicketName = XF_TICKET.XF_DESCI;
                        SalesGift_Ticket.SerialId = gift.XF_VALUE;
                        SalesGift_Ticket.DocNo = XF_TICKETLEDGER.XF_DOCNO;
                        SalesGift_Ticket.BatchId = XF_TICKETSERIAL.XF_BATCHID;
                        SalesGift_Ticket.EffectDate = XF_TICKETSERIAL.EB_USE_EFFECTDATE;
                        SalesGift_Ticket.ExpiryDate = XF_TICKETSERIAL.EB_USE_EXPIRATIONDATE;

                        SalesGift_Ticket.Type = XF_TICKET.XF_TYPE;
                        SalesGift_Ticket.Amount = XF_TICKET.XF_AMOUNT;
                        SalesGift_Ticket.Discount = XF_TICKET.XF_DISCOUNT;

                        // Every counted ticket goes into the get list with its recorded quantity,
                        // whatever its active state. The have and lack lists below receive a copy
                        // with Qty 1.
                        GetSalesGift_Ticket.Add(SalesGift_Ticket);

                        //判断券的可用状态
                        if (XF_TICKETSERIAL.XF_ACTIVE == "2") //失效
                        {
                            // XF_ACTIVE "2" puts the serial in the lack list and forces status
                            // "2"; "1" puts it in the have list; any other value leaves it only in
                            // the get list. Example: one serial at "1" and one at "2" give one
                            // have entry, one lack entry and a final status of "2".
                            Tikcet_Bool = false;
                            result.IsHaveSalesGift_Status = "2";
                            SalesGift_Ticket SalesGift_Ticket_Temp = new SalesGift_Ticket();
                            SalesGift_Ticket_Temp.Qty = 1;
                            SalesGift_Ticket_Temp.TicketId = gift.XF_KEY;
                            SalesGift_Ticket_Temp.TicketName = XF_TICKET.XF_DESCI;
                            SalesGift_Ticket_Temp.SerialId = gift.XF_VALUE;
                            SalesGift_Ticket_Temp.BatchId = XF_TICKETSERIAL.XF_BATCHID;
                            SalesGift_Ticket_Temp.DocNo = XF_TICKETLEDGER.XF_DOCNO;
                            SalesGift_Ticket_Temp.EffectDate = XF_TICKETSERIAL.EB_USE_EFFECTDATE;
                            SalesGift_Ticket_Temp.ExpiryDate = XF_TICKETSERIAL.EB_USE_EXPIRATIONDATE;

                            SalesGift_Ticket_Temp.Type = XF_TICKET.XF_TYPE;
                            SalesGift_Ticket_Temp.Amount = XF_TICKET.XF_AMOUNT;
                            SalesGift_Ticket_Temp.Discount = XF_TICKET.XF_DISCOUNT;

                            LackSalesGift_Ticket.Add(SalesGift_Ticket_Temp);
                        }
                        else if (XF_TICKETSERIAL.XF_ACTIVE == "1")//生效
                        {
                            SalesGift_Ticket SalesGift_Ticket_Temp = new SalesGift_Ticket();
                            SalesGift_Ticket_Temp.Qty = 1;
                            SalesGift_Ticket_Temp.TicketId = gift.XF_KEY;
                            SalesGift_Ticket_Temp.TicketName = XF_TICKET.XF_DESCI;
                            SalesGift_Ticket_Temp.SerialId = gift.XF_VALUE;
                            SalesGift_Ticket_Temp.BatchId = XF_TICKETSERIAL.XF_BATCHID;
                            SalesGift_Ticket_Temp.DocNo = XF_TICKETLEDGER.XF_DOCNO;
                            SalesGift_Ticket_Temp.EffectDate = XF_TICKETSERIAL.EB_USE_EFFECTDATE;
                            SalesGift_Ticket_Temp.ExpiryDate = XF_TICKETSERIAL.EB_USE_EXPIRATIONDATE;

                            SalesGift_Ticket_Temp.Type = XF_TICKET.XF_TYPE;
                            SalesGift_Ticket_Temp.Amount = XF_TICKET.XF_AMOUNT;
                            SalesGift_Ticket_Temp.Discount = XF_TICKET.XF_DISCOUNT;

                            HaveSalesGift_Ticket.Add(SalesGift_Ticket_Temp);
                        }
                    }

                    // Each list is attached only when it is non-empty; otherwise the container's
                    // SalesGift_Ticket is left as it was.
                    if (LackSalesGift_Ticket != null && LackSalesGift_Ticket.Count > 0)
                    {
                        LackSalesGift.SalesGift_Ticket = LackSalesGift_Ticket;
                    }

                    if (GetSalesGift_Ticket != null && GetSalesGift_Ticket.Count > 0)
                    {
                        result.GetSalesGift.SalesGift_Ticket = GetSalesGift_Ticket;
                    }

                    // With no held tickets, the status becomes "1" unless a shortfall already set
                    // "2". The final check below can still change it.
                    if (HaveSalesGift_Ticket != null && HaveSalesGift_Ticket.Count > 0)
                    {
                        result.HaveSalesGift.SalesGift_Ticket = HaveSalesGift_Ticket;
                    }
                    else if (result.IsHaveSalesGift_Status != "2")
                    {
                        result.IsHaveSalesGift_Status = "1";
                    }

                    // With no bonus shortfall and no inactive ticket, the status is "1" even if
                    // nothing at all is held. Otherwise the lack details are attached and the "2"
                    // set earlier stands.
                    if (SalesGift_Bool == true && Tikcet_Bool == true)//无缺少满赠
                    {
                        result.IsHaveSalesGift_Status = "1";
                    }
                    else
                    {
                        if (LackSalesGift != null)
                        {
                            result.LackSalesGift = LackSalesGift;
                        }
                    }
                }
                #endregion
                // Both the no-match path and the full check end here, and the result is what gets
                // cached under the key.
                return result;
            },id,60);
            #endregion
        }

        /// <summary>
        /// 满赠退回服务
        /// </summary>
        /// <param name="SalesData">销售单流水号</param>
        /// <param name="User">操作员</param>
        /// <param name="Source_Id">来源单号</param>
        /// <param name="CanReutnSalesGift">能够退满赠</param>
        /// <param name="CheckHaveSalesGift_Id">检查是否有满赠的ID</param>
        /// <param name="Remark">备注</param>
        public static List<TransParams> ReutnSalesGift_ReturnTransParams(SalesData_PK SalesData, string User,string Source_Id = "A1", bool CanReutnSalesGift = false, string CheckHaveSalesGift_Id = null,string Remark = "")
        {
            // Works from the check result and returns reversal statements without running them; a
            // status of "0" yields an empty list. The new ledger id generated below is shared by
            // the reversal header, its gift rows, the copied sales rows and the negative bonus
            // ledger.
            CheckHaveSalesGiftResult CheckHaveSalesGiftResult = CheckHaveSalesGift(SalesData, CheckHaveSalesGift_Id);
            DataAccess Ds = DBHelper.dataaccess;
            List<TransParams> _Transparams = new List<TransParams>();
            // "B" is used as the bonus action, as the reason code in the reversing gift row, and
            // inside the document number prefix passed to GetDocno.
            string XF_REASONCODE = "B";//退积分类别
            string XF_SALESGIFT_LEDGERID =  Helper.GetSingleUniqueKey();//退货后获取满赠信息

            // Processing continues only when the check found an unreversed gift. Vip, mall and
            // circle must then all be present, or the call fails with 1002, so the member can be
            // loaded.
            if (CheckHaveSalesGiftResult != null && CheckHaveSalesGiftResult.IsHaveSalesGift_Status != "0")
            {
                Validation.CheckExp(string.IsNullOrEmpty(CheckHaveSalesGiftResult.VipCode) || string.IsNullOrEmpty(CheckHaveSalesGiftResult.MallId) || string.IsNullOrEmpty(CheckHaveSalesGiftResult.CircleId), "系统参数异常", "1002");
                Vip_BaseData Vip = VIPLogic.GetVipBaseInfo(CheckHaveSalesGiftResult.VipCode, CheckHaveSalesGiftResult.MallId, CheckHaveSalesGiftResult.CircleId, true);
                // Status "2" is processed only when CanReutnSalesGift is true. The default is
                // false; ReutnSalesGift always passes true.
                if (CheckHaveSalesGiftResult.IsHaveSalesGift_Status == "1" || CanReutnSalesGift)
                {
                    if (CheckHaveSalesGiftResult.HaveSalesGift != null)
                    {
                        // The bonus reversal is a new bonus ledger whose XF_BONUS is the negative
                        // of the gift bonus, for example -100 for 100 earned. Its statements come
                        // from BonusPool_Manage. The sale's own bonus is not included.
                        if (CheckHaveSalesGiftResult.HaveSalesGift.Bonus > 0)
                        {
                            //退积分
                            XF_BONUSLEDGER ReturnXF_BONUSLEDGER = new XF_BONUSLEDGER
                            {
                                XF_ACTION = XF_REASONCODE,
                                XF_DOCNO = Public.GetDocno("", "B" + XF_REASONCODE, 18, true,false),
                                EB_CREATEBY = User,
                                EB_LASTMODIFYBY = User,
                                EB_MALLID = CheckHaveSalesGiftResult.MallId,
                                XF_AMOUNT = 0,
                                XF_BONUS = -CheckHaveSalesGiftResult.HaveSalesGift.Bonus,
                                XF_TXDATETIME = DateTime.Now,
                                XF_TXDATE = DateTime.Today,
                                XF_VIPCODE = Vip.XF_VIP.XF_VIPCODE,
                                XF_SALESGIFTID = CheckHaveSalesGiftResult.SalesGiftId,
                                XF_REMARK = "退满赠活动扣除的积分",
                                XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                XF_BONUSLEDGERID = Helper.GetSingleUniqueKey(),
                                XF_SOURCE_ID = Source_Id
                            };
                            _Transparams.AddRange(VIPCoreLibrary.IntegralManage.BonusLogic.BonusPool_Manage(ReturnXF_BONUSLEDGER, Vip));
                            // The matching gift row mirrors GetSalesGift's type "1" rows, with a
                            // negative quantity and the new bonus ledger id. XF_VALUE gets
                            // DateTime.MaxValue as text, where the earn row held the expiry date.
                            XF_SALESGIFTLEDGER_GIFT SalesGiftLedger_gift = new XF_SALESGIFTLEDGER_GIFT
                            {
                                XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                XF_TYPE = "1",
                                XF_KEY = XF_REASONCODE,
                                XF_VALUE = DateTime.MaxValue.ToString(),
                                XF_QTY = -CheckHaveSalesGiftResult.HaveSalesGift.Bonus,
                                XF_LEDGERID = ReturnXF_BONUSLEDGER.XF_BONUSLEDGERID
                            };
                            _Transparams.Add(SalesGiftLedger_gift.GetAddTransParam());
                        }
                        //禁用券
                        if (CheckHaveSalesGiftResult.HaveSalesGift.SalesGift_Ticket != null && CheckHaveSalesGiftResult.HaveSalesGift.SalesGift_Ticket.Count > 0)
                        {
                            // Only tickets in HaveSalesGift, those with XF_ACTIVE "1", are
                            // invalidated. The gift row is passed by ref to
                            // InvalidTicketSerialId_ReturnTransParams, so whatever that call sets
                            // on it is included when the row is queued after that call's
                            // statements. XF_QTY takes the ticket's face amount.
                            foreach (SalesGift_Ticket GiftTicket in CheckHaveSalesGiftResult.HaveSalesGift.SalesGift_Ticket)
                            {
                                XF_SALESGIFTLEDGER_GIFT SalesGiftLedger_gift = new XF_SALESGIFTLEDGER_GIFT
                                {
                                    XF_SALESGIFT_LEDGERID= XF_SALESGIFT_LEDGERID,
                                    XF_TYPE = "0",
                                    XF_KEY = GiftTicket.TicketId,
                                    XF_VALUE = GiftTicket.SerialId,
                                    XF_QTY = GiftTicket.Amount
                                };
                                _Transparams.AddRange(VIPCoreLibrary.TicketManage.TicketLogic.InvalidTicketSerialId_ReturnTransParams(Vip.XF_VIP.XF_VIPCODE, GiftTicket.SerialId, User, CheckHaveSalesGiftResult.MallId, Source_Id, ref SalesGiftLedger_gift, SalesData));
                                _Transparams.Add(SalesGiftLedger_gift.GetAddTransParam());
                            }
                        }

                        // The reversal header is written only if a bonus or a ticket was reversed.
                        // It carries XF_ACTION "-1" and XF_PARENT_ID set to the original ledger,
                        // and that parent link is what makes CheckHaveSalesGift report "0"
                        // afterwards.
                        if (CheckHaveSalesGiftResult.HaveSalesGift.Bonus > 0 || ((CheckHaveSalesGiftResult.HaveSalesGift.SalesGift_Ticket !=null) && CheckHaveSalesGiftResult.HaveSalesGift.SalesGift_Ticket.Count >0))
                        {
                            //记录销售获取满赠活动真实场景单号信息
                            XF_SALESGIFTLEDGER SalesGiftLedger = new XF_SALESGIFTLEDGER
                            {
                                XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                XF_SALESGIFTID = CheckHaveSalesGiftResult.SalesGiftId,
                                EB_CREATE_DATETIME = DateTime.Now,
                                EB_CREATEBY = User,
                                EB_LASTMODIFY_DATETIME = DateTime.Now,
                                EB_LASTMODIFYBY = User,
                                XF_VIPCODE = CheckHaveSalesGiftResult.VipCode,
                                XF_GRADE = Vip != null ? Vip.XF_VIPCARD.XF_GRADE : "",
                                XF_VIPCARDNO = Vip != null ? Vip.XF_VIPCARD.XF_VIPCARDNO : "",
                                EB_MALLID = CheckHaveSalesGiftResult.MallId,
                                EB_CIRCLEID = CheckHaveSalesGiftResult.CircleId,
                                XF_EXCHANGEDATE = DateTime.Now.Date,
                                XF_ACTION = "-1",
                                XF_REMARK = "退满赠" + (string.IsNullOrEmpty(Remark) ? "" : "（"+Remark+"）"),
                                XF_PARENT_ID = CheckHaveSalesGiftResult.SalesGiftLedgerId,
                                XF_SOURCE_ID = Source_Id
                            };
                            _Transparams.Add(SalesGiftLedger.GetAddTransParam());

                            // The original ledger's sales rows are copied under the new ledger id
                            // with the same keys and amounts, so the reversal records which sales
                            // it undoes.
                            List<XF_SALESGIFTLEDGER_SALESDATA> SalesGiftLedgerList = XF_SALESGIFTLEDGER_SALESDATA.GetList("XF_SALESGIFT_LEDGERID=?", new List<dsParams> { new dsParams("XF_SALESGIFT_LEDGERID", CheckHaveSalesGiftResult.SalesGiftLedgerId) });
                            if (SalesGiftLedgerList.Count > 0)
                            {
                                foreach (XF_SALESGIFTLEDGER_SALESDATA a in SalesGiftLedgerList)
                                {
                                    XF_SALESGIFTLEDGER_SALESDATA SalesGiftLedger_SalesData = new XF_SALESGIFTLEDGER_SALESDATA
                                    {
                                        XF_SALESGIFT_LEDGERID = XF_SALESGIFT_LEDGERID,
                                        XF_TXDATE = a.XF_TXDATE,
                                        EB_STOREID = a.EB_STOREID,
                                        XF_TILLID = a.XF_TILLID,
                                        XF_DOCNO = a.XF_DOCNO,
                                        XF_AMOUNT = a.XF_AMOUNT,
                                        XF_VIPCODE = CheckHaveSalesGiftResult.VipCode
                                    };
                                    _Transparams.Add(SalesGiftLedger_SalesData.GetAddTransParam());

                                }
                            }
                        }
                    }
                }
            }

            // 方便调用端取值处理
            return _Transparams;
        }

        /// <summary>
        /// 满赠退回服务
        /// </summary>
        /// <param name="SalesData">销售单流水号</param>
        /// <param name="User">操作员</param>
        /// <param name="CheckHaveSalesGift_Id">检查是否有满赠的ID</param>
        /// <param name="Remark">备注</param>
        public static bool ReutnSalesGift(SalesData_PK SalesData, string User, string CheckHaveSalesGift_Id = null,string Remark = "")
        {
            // The reversal statements run in one transaction, with source "S1" and
            // CanReutnSalesGift true, so a partial gift with status "2" is reversed as well.
            DataAccess Ds = DBHelper.dataaccess;
            List<TransParams> _Transparams = new List<TransParams>();

            // 方便调用端取值处理
            _Transparams.AddRange(ReutnSalesGift_ReturnTransParams(SalesData, User, "S1", true, CheckHaveSalesGift_Id, Remark));

            // The cache entry named by CheckHaveSalesGift_Id is cleared only after a successful
            // run; on failure the cached check result stays.
            bool result = Ds.TransRunQuery(_Transparams);
            if (result)
            {
                common.ClearCache(CheckHaveSalesGift_Id);
            }
            return result;
        }
    }
}
