/*
 * Stores promotional points ("bonus") rules and points-purchase modes in the database, and picks
 * which rule applies to a sale. BonusRuleModify writes a rule header into XF_RULEMAIN and its
 * store, catalog and category rows into XF_RULECOLLECTION in one transaction, then calls
 * Public.ClearRuleData. GetBonusRuleList and GetBonusRuleInfo read those rows back, with a
 * permission flag for users below the top level. GetGradeBonusConfig takes the rule set from
 * Public.GetBonusRuleCompleteData and resolves the sale's store. It then lets
 * CheckMatchingBonusRule find the first matching rule, and copies that store's or catalog's
 * numbers into a config. The second class edits, reviews and queries points-purchase modes, and
 * books a points purchase to a member's ledger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Data;
using System.Dynamic;
using System.Data.SqlClient;
using EBLibrary;
using EBLibrary.Validation;
using EB_CORE;
using Newtonsoft.Json;
using CRM3_0.Model;

using EB_CORE.Transform;
namespace VIPCoreLibrary.IntegralManage
{
    #region 促销积分规则
    public static partial class BonusRuleLogic
    {
        /// <summary>
        /// 促销积分规则的新增、修改、删除
        /// </summary>
        public static bool BonusRuleModify(XF_VIPBONUSRULE_HASPERMIT BonusRule, OperationEnum Type, List<XF_VIPBONUSRULESTORE_HASPERMIT> BonusRule_StoreList, List<XF_VIPBONUSRULECATEGORY_HASPERMIT> BonusRule_CategoryList, List<XF_VIPBONUSRULECATALOG_HASPERMIT> BonusRule_CatalogList)
        {
            // Collects every statement so the rule header and all collection rows commit together
            // in the single TransRunQuery call near the end; nothing reaches the database before
            // that call.
            List<TransParams> transParams = new List<TransParams>();
            DataAccess dataAccess = DBHelper.dataaccess;

            // Each CheckExp pairs a condition that is true on bad input with its message. This
            // null check comes first because every following check dereferences BonusRule.
            Validation.CheckExp(BonusRule == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "bonusrule"));

            #region 参数校验
            Validation.CheckExp(string.IsNullOrEmpty(BonusRule.XF_RULEID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusRule.XF_RULEID"));
            Validation.CheckExp(string.IsNullOrEmpty(BonusRule.XF_RULEDESCI), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusRule.XF_RULEDESCI"));
            Validation.CheckExp(string.IsNullOrEmpty(BonusRule.EB_TYPE), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusRule.EB_TYPE"));
            Validation.CheckExp(string.IsNullOrEmpty(BonusRule.EB_MALLID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusRule.EB_MALLID"));
            // EB_EXPIRYDATE is a DateTime, so an unset value shows up as DateTime.MinValue rather
            // than null.
            Validation.CheckExp(BonusRule.EB_EXPIRYDATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusRule.EB_EXPIRYDATE"));
            Validation.CheckExp(string.IsNullOrEmpty(BonusRule.EB_LOGIC), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BonusRule.EB_LOGIC"));
            #endregion

            #region 数据处理
            // Add and Modify share the mall and sequence checks below. Delete is turned into a
            // soft delete further down.
            if (Type == OperationEnum.Add || Type == OperationEnum.Modify)
            {
                // Saving an active rule always sets the delete flag back to "0", so modifying a
                // rule that was earlier soft-deleted makes it active again.
                BonusRule.EB_ISDELETE = "0";
                List<EB_MALL> MallList = Public.GetMallCompleteData();
                // The mall id must exist in the mall list. The rule's circle id is then taken from
                // that mall, replacing whatever the caller passed, so the sequence check below
                // runs in the right circle.
                EB_MALL Mall = Validation.ObjCheckNull(MallList.Where(a => a.EB_MALLID == BonusRule.EB_MALLID).FirstOrDefault(), "不是有效的项目号", "10001");
                BonusRule.EB_CIRCLEID = Mall.EB_CIRCLEID;
                // XF_SEQ must be unique among 'BR' rules of the same circle, excluding this rule's
                // own id. Modifying rule R1 while keeping its sequence 5 finds no other row and
                // passes. Adding R2 with sequence 5 in the same circle finds R1 and fails with
                // "6001". The ? placeholders are filled from the list in order: sequence, circle,
                // rule id.
                Validation.CheckExp(!string.IsNullOrEmpty(dataAccess.GetStringValue(@"select 1 from XF_RULEMAIN where XF_SEQ=? and EB_CIRCLEID=? and XF_RULEID<>? and EB_PERFORMTYPE='BR'", new List<dsParams>() { new dsParams("XF_SEQ", BonusRule.XF_SEQ), new dsParams("EB_CIRCLEID", BonusRule.EB_CIRCLEID), new dsParams("XF_BONUSWORTHID", BonusRule.XF_RULEID) }, CommandType.Text)), "该促销积分规则顺序已存在", "6001");
                if (Type == OperationEnum.Add)
                {
                    // Creation and modification times are stamped only on Add. On Modify, whatever
                    // the caller put in those fields is carried into the clone below.
                    BonusRule.EB_CREATE_DATETIME = DateTime.Now;
                    BonusRule.EB_LASTMODIFY_DATETIME = DateTime.Now;

                    // On Add, the rule id must not already be a primary key in XF_RULEMAIN. This
                    // is checked after the sequence test, so a clash on both reports the sequence
                    // error.
                    Validation.CheckExp(XF_RULEMAIN.ExistByPK(BonusRule.XF_RULEID), "该促销积分规则ID已存在", "6002");
                }
            }
            else if (Type == OperationEnum.Delete)
            {
                // Deletion is soft: the flag becomes "1" and, because Type is switched to Modify
                // two lines down, the header row is updated in place rather than removed.
                BonusRule.EB_ISDELETE = "1";
                
                // A rule that any bonus ledger entry references through EB_RULECODE cannot be
                // deleted. This runs before any statement is built, so nothing is written when it
                // fails.
                Validation.CheckExp(new XF_BONUSLEDGER() { EB_RULECODE = BonusRule.XF_RULEID }.Exist(), "积分流水数据已有该促销积分规则的数据，所以不能删除", "6012");
                Type = OperationEnum.Modify;
            }

            // Stretches the end date to the last second of its day, so a sale at any time on the
            // final day still satisfies XF_TODATE >= TxDateTime in CheckMatchingBonusRule. For
            // example, midnight of day D becomes 23:59:59 of D. DateTime.MaxValue.Date is kept as
            // is because adding a day to it would overflow.
            BonusRule.XF_TODATE = BonusRule.XF_TODATE == DateTime.MaxValue.Date ? DateTime.MaxValue.Date : BonusRule.XF_TODATE.AddDays(1).AddSeconds(-1);

            // Copies matching properties from the permission-bearing input model into the table
            // entity. The fixed values that follow mark it as a 'BR' rule that is already
            // reviewed, with the creator and creation time recorded as reviewer and review time.
            XF_RULEMAIN RuleMain = common.ObjValueClone<XF_RULEMAIN, XF_VIPBONUSRULE_HASPERMIT>(BonusRule);
            RuleMain.EB_QOH = 1;
            RuleMain.EB_QTY = 1;
            RuleMain.EB_PERFORMTYPE = "BR";
            RuleMain.XF_ISREVIEW = "1";
            RuleMain.XF_REVIEWBY = BonusRule.EB_CREATEBY;
            RuleMain.XF_REVIEWBY_DATETIME = BonusRule.EB_CREATE_DATETIME;
            // OperationSQLTrans builds the insert or update statements for the header according to
            // Type. For a delete this is now Modify.
            transParams.AddRange(CRMCommon.OperationSQLTrans(RuleMain, Type));

            // Collection rows are rebuilt only for an active rule. A soft-deleted rule keeps its
            // existing store, catalog and category rows untouched.
            if (RuleMain.EB_ISDELETE != "1")
            {
                // Delete-then-insert: every existing collection row of the rule is removed first,
                // so the lists passed in replace the old rows completely. A null or empty list
                // leaves that kind with no rows at all.
                transParams.Add(new TransParams("delete from XF_RULECOLLECTION where XF_RULEID=?", new List<dsParams>() { new dsParams("XF_RULEID", BonusRule.XF_RULEID) }));

                #region 品目规则
                if (BonusRule_CatalogList != null && BonusRule_CatalogList.Count > 0)
                {
                    // The lambda copies the kind-specific code into XF_NCODE, the shared column
                    // that the detail queries join on and that the matching code compares against
                    // (catalog code here, category id and store id below).
                    List<XF_RULECOLLECTION> XF_RULECOLLECTIONList_Catalog = common.ObjValueClone<XF_RULECOLLECTION, XF_VIPBONUSRULECATALOG_HASPERMIT>(BonusRule_CatalogList, (a, b) =>
                    {
                        a.XF_NCODE = b.XF_CATALOGCODE;
                    });
                    XF_RULECOLLECTIONList_Catalog = XF_RULECOLLECTIONList_Catalog.ObjectToJsonString().JsonToObject<List<XF_RULECOLLECTION>>();
                    XF_RULECOLLECTIONList_Catalog.ForEach(a =>
                    {
                        // Each row gets its own key. XF_COLLECTTYPE is the text the read queries
                        // filter on ('Catalog', 'Category', 'Store'), and XF_SEQ records the kind
                        // as 1, 2 or 3.
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                        a.XF_COLLECTTYPE = "Catalog";
                        a.XF_SEQ = 1;
                    });
                    transParams.AddRange(XF_RULECOLLECTIONList_Catalog.GetAddTransParams());
                }
                #endregion

                #region 品牌规则
                // The category rows follow the same pattern as the catalog rows, with
                // EB_CATEGORYID as the shared code.
                if (BonusRule_CategoryList != null && BonusRule_CategoryList.Count > 0)
                {
                    List<XF_RULECOLLECTION> XF_RULECOLLECTIONList_Category = common.ObjValueClone<XF_RULECOLLECTION, XF_VIPBONUSRULECATEGORY_HASPERMIT>(BonusRule_CategoryList, (a, b) =>
                    {
                        a.XF_NCODE = b.EB_CATEGORYID;
                    });
                    XF_RULECOLLECTIONList_Category = XF_RULECOLLECTIONList_Category.ObjectToJsonString().JsonToObject<List<XF_RULECOLLECTION>>();
                    XF_RULECOLLECTIONList_Category.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                        a.XF_COLLECTTYPE = "Category";
                        a.XF_SEQ = 2;
                    });
                    transParams.AddRange(XF_RULECOLLECTIONList_Category.GetAddTransParams());
                }
                #endregion

                #region 门店规则
                // The store rows go through CRMCommon.OperationSQLTrans with OperationEnum.Add
                // instead of GetAddTransParams. The added statements end up in the same
                // transaction either way.
                if (BonusRule_StoreList != null && BonusRule_StoreList.Count > 0)
                {
                    List<XF_RULECOLLECTION> XF_RULECOLLECTIONList_Store = common.ObjValueClone<XF_RULECOLLECTION, XF_VIPBONUSRULESTORE_HASPERMIT>(BonusRule_StoreList, (a, b) =>
                    {
                        a.XF_NCODE = b.EB_STOREID;
                    });
                    XF_RULECOLLECTIONList_Store = XF_RULECOLLECTIONList_Store.ObjectToJsonString().JsonToObject<List<XF_RULECOLLECTION>>();
                    XF_RULECOLLECTIONList_Store.ForEach(a =>
                    {
                        a.XF_RULECOLLECTIONID = Helper.GetSingleUniqueKey();
                        a.XF_COLLECTTYPE = "Store";
                        a.XF_SEQ = 3;
                    });
                    transParams.AddRange(CRMCommon.OperationSQLTrans(XF_RULECOLLECTIONList_Store, OperationEnum.Add));
                }
                #endregion
            }
            #endregion

            // Runs every collected statement as one transaction; its success flag becomes the
            // method's result.
            bool Result = dataAccess.TransRunQuery(transParams);

            // Called with the rule id whether Result is true or false.
            Public.ClearRuleData(RuleMain.XF_RULEID);

            return Result;
        }

        /// <summary>
        /// 获取促销积分规则集合
        /// </summary>
        public static List<XF_VIPBONUSRULE_HASPERMIT> GetBonusRuleList(string User, ref string Int_Level)
        {
            DataAccess dataAccess = DBHelper.dataaccess;

            #region 参数校验
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "user"));
            #endregion
            // The user's level is passed back through the ref parameter, so GetBonusRuleInfo can
            // choose its store query without a second lookup. It is compared as the exact string
            // "1.00000", so a level stored in any other text form takes the permission-checked
            // branch.
            Int_Level = dataAccess.GetStringValue("select int_level from eb_userinfo where STR_USER_CODE=?", new List<dsParams>() { new dsParams("STR_USER_CODE", User) });
            string Sql = "";
            if (Int_Level == "1.00000")
            {
                // Top-level users get every 'BR' rule, each with XF_HASPERMIT '1'.
                Sql = @"SELECT XF_RULEID,XF_SEQ,XF_RULEDESCI,EB_TYPE,EB_LASTMODIFY_DATETIME,EB_LASTMODIFYBY,EB_CREATE_DATETIME,EB_CREATEBY,XF_FROMDATE,XF_TODATE,
                        EB_BIRTHFLAG,EB_WEEK,EB_DAYNUM,EB_LOGIC,EB_BIRTHMMFLAG,XF_SHIPPINGTIME,XF_VIPCONDITION,XF_GRADE,XF_FROMVIPCARDNO,XF_TOVIPCARDNO,XF_SEX,
                        EB_CIRCLEID,EB_MALLID,EB_INVOLVEMALLID,EB_BIRTHWEEKFLAG,EB_EXPIRYDATE, '1' XF_HASPERMIT FROM XF_RULEMAIN where EB_PERFORMTYPE='BR'";

                return dataAccess.GetTable(Sql).ToList<XF_VIPBONUSRULE_HASPERMIT>();
            }
            else
            {
                // For other users, the inner query gathers the distinct stores the user may see.
                // That means a level-1 account, or a data-role row whose store, or whose floor,
                // building, mall and circle, match either exactly or through '*'. Per rule, cnt
                // counts its store rows and scnt counts those whose store is outside that set,
                // because the left join leaves EB_STOREID null for them. Example: a rule with
                // three store rows, one not permitted, gives cnt 3 and scnt 1, so XF_HASPERMIT is
                // '0'. A rule with no store rows gets null counts and XF_HASPERMIT '1'.
                Sql = @"SELECT H.XF_RULEID,H.XF_SEQ,H.XF_RULEDESCI,H.EB_TYPE,H.EB_LASTMODIFY_DATETIME,H.EB_LASTMODIFYBY,H.EB_CREATE_DATETIME,H.EB_CREATEBY,H.XF_FROMDATE,H.XF_TODATE,
                        H.EB_BIRTHFLAG,H.EB_WEEK,H.EB_DAYNUM,H.EB_LOGIC,H.EB_BIRTHMMFLAG,H.XF_SHIPPINGTIME,H.XF_VIPCONDITION,H.XF_GRADE,H.XF_FROMVIPCARDNO,H.XF_TOVIPCARDNO,H.XF_SEX,
                        H.EB_CIRCLEID,H.EB_MALLID,H.EB_INVOLVEMALLID,H.EB_BIRTHWEEKFLAG,H.EB_EXPIRYDATE, CASE WHEN SCNT >= 1 THEN '0' ELSE '1' END XF_HASPERMIT FROM XF_RULEMAIN H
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
                          where D.XF_COLLECTTYPE='Store' GROUP BY XF_RULEID) D ON H.XF_RULEID = D.XF_RULEID
                            where nvl(cnt,0) >= nvl(scnt,0) and  H.EB_PERFORMTYPE='BR'";

                // The single ? in the permission subquery is bound to the user code.
                List<dsParams> Params = new List<dsParams>() { new dsParams("str_user_code", User) };
                return dataAccess.GetTable(Sql, Params,null,System.Data.CommandType.Text).ToList<XF_VIPBONUSRULE_HASPERMIT>();
            }
        }

        /// <summary>
        /// 获取促销积分规则的详情页
        /// </summary>
        public static ComboModel.BonusRuleInfo_Info GetBonusRuleInfo(string BonusRuleId, string User)
        {
            #region 参数校验
            Validation.CheckExp(string.IsNullOrEmpty(BonusRuleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "bonusruleid"));
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "user"));
            #endregion
            DataAccess dataAccess = DBHelper.dataaccess;
            string Int_Level = "";
            // Going through GetBonusRuleList means only 'BR' rules are found, and the permission
            // flag is computed the same way as in the list. The whole list is fetched and filtered
            // in memory, and an unknown id fails with "1003".
            XF_VIPBONUSRULE_HASPERMIT BonusRule = Validation.ObjCheckNull(GetBonusRuleList(User, ref Int_Level).Where(a => a.XF_RULEID == BonusRuleId).FirstOrDefault(), "传入参数有误","1003");
            List<XF_VIPBONUSRULESTORE_HASPERMIT> BonusRuleStoreList = new List<XF_VIPBONUSRULESTORE_HASPERMIT>();
            List<XF_VIPBONUSRULECATALOG_HASPERMIT> BonusRuleCatalogList = new List<XF_VIPBONUSRULECATALOG_HASPERMIT>();
            List<XF_VIPBONUSRULECATEGORY_HASPERMIT> BonusRuleCategoryList = new List<XF_VIPBONUSRULECATEGORY_HASPERMIT>();
            // Store rows use an inner join on eb_store, so a collection row whose store code has
            // no eb_store row is left out of the detail.
            if (Int_Level == "1.00000")
            {
                BonusRuleStoreList = dataAccess.GetTable(@"select bs.XF_RULEID,bs.XF_NCODE EB_STOREID,bs.XF_AMOUNT,bs.XF_BONUS,bs.EB_BONUSRATE,
                    bs.EB_ADDBONUS,s.EB_NAME xf_storename, '1' XF_HASPERMIT from XF_RULECOLLECTION bs inner join eb_store s on s.eb_storeid=bs.XF_NCODE where bs.XF_RULEID=? and  bs.XF_COLLECTTYPE='Store'", new List<dsParams>() { new dsParams("XF_RULEID", BonusRuleId) }).ToList<XF_VIPBONUSRULESTORE_HASPERMIT>();
            }
            else
            {
                BonusRuleStoreList = dataAccess.GetTable(@"select bs.XF_RULEID,bs.XF_NCODE EB_STOREID,bs.XF_AMOUNT,bs.XF_BONUS,bs.EB_BONUSRATE,bs.EB_ADDBONUS,s.EB_NAME xf_storename, '1' XF_HASPERMIT from XF_RULECOLLECTION bs 
                    inner join eb_store s on s.eb_storeid=bs.XF_NCODE and  bs.XF_COLLECTTYPE='Store'
                    where bs.XF_RULEID = ?
                ", new List<dsParams>() { new dsParams("XF_RULEID", BonusRuleId) }).ToList<XF_VIPBONUSRULESTORE_HASPERMIT>();
            }
                // Catalog and category rows use a left join, so a code with no matching
                // description row still appears, with a null description.
                BonusRuleCatalogList = dataAccess.GetTable("select bc.XF_RULEID,bc.XF_NCODE XF_CATALOGCODE,bc.XF_AMOUNT,bc.EB_BONUSRATE,bc.XF_BONUS,bc.EB_ADDBONUS,c.eb_desc EB_CATALOGDESCI from XF_RULECOLLECTION bc left join EB_CATALOG c on c.eb_catalogid=bc.XF_NCODE where bc.xf_ruleid=? and bc.XF_COLLECTTYPE='Catalog'", new List<dsParams>() { new dsParams("XF_RULEID", BonusRuleId) }).ToList<XF_VIPBONUSRULECATALOG_HASPERMIT>();
            BonusRuleCategoryList = dataAccess.GetTable("select bc.XF_RULEID,bc.XF_NCODE EB_CATEGORYID,bc.XF_AMOUNT,bc.EB_BONUSRATE,bc.XF_BONUS,bc.EB_ADDBONUS,c.eb_desc EB_CATEGORYDESCI from XF_RULECOLLECTION bc left join EB_CATEGORY c on c.EB_CATEGORYID=bc.XF_NCODE where bc.xf_ruleid=? and bc.XF_COLLECTTYPE='Category'", new List<dsParams>() { new dsParams("XF_RULEID", BonusRuleId) }).ToList<XF_VIPBONUSRULECATEGORY_HASPERMIT>();
            ComboModel.BonusRuleInfo_Info bri_info = new ComboModel.BonusRuleInfo_Info()
            {
                XF_VIPBONUSRULE = BonusRule,
                XF_VIPBONUSRULESTORE_List = BonusRuleStoreList,
                XF_VIPBONUSRULECATALOG_List = BonusRuleCatalogList,
                XF_VIPBONUSRULECATEGORY_List = BonusRuleCategoryList
            };
            return bri_info;
        }

        /// <summary>
        /// 获取匹配的促销积分规则信息
        /// </summary>
        public static ComboModel.Vip_BonusRuleConfig GetGradeBonusConfig(ComboModel.Vip_BaseData BaseData, ComboModel.Vip_SalesData SalesData)
        {
            // Starts as an empty config, which is returned unchanged whenever no rule, list entry
            // or store matches. The method therefore never returns null.
            ComboModel.Vip_BonusRuleConfig BonusRuleConfig = new ComboModel.Vip_BonusRuleConfig();

            // With no rule data at all, the method returns at once, without looking up the store.
            ComboModel.Vip_BonusRuleCompleteData CompleteData = Public.GetBonusRuleCompleteData();

            if (CompleteData != null && CompleteData.BonusRuleInfo != null && CompleteData.BonusRuleInfo.Count > 0)
            {
                string S_C = "";
                // A sale under a contract store code is matched by that code; otherwise by
                // StoreId. Both need the sale's mall id. A missing store fails with "9001" instead
                // of returning an empty config.
                var Store = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == (string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode) && a.EB_MALLID == SalesData.MallId).ToList().FirstOrDefault(), "没有有效的店铺信息", "9001");
                // S_C comes back as "Store" or "Catalog" to say which of the matched rule's lists
                // accepted the sale. It is read only when a rule with a header was returned.
                ComboModel.BonusRuleInfo BonusRuleInfo = BaseData.CheckMatchingBonusRule(SalesData, CompleteData, Store, ref S_C);
                if (BonusRuleInfo != null && BonusRuleInfo.XF_VIPBONUSRULE != null)
                {
                    if (S_C == "Store")
                    {
                        if (BonusRuleInfo.XF_VIPBONUSRULESTORE_List != null && BonusRuleInfo.XF_VIPBONUSRULESTORE_List.Count > 0)
                        {
                            // Takes the first store entry of the matched rule for this store. The
                            // checks then reject values that make the rule type meaningless: B0
                            // needs a multiplier above zero, B1 an amount above zero and a bonus
                            // of at least zero, B2 an added bonus of at least zero. Any other type
                            // passes unchecked.
                            XF_VIPBONUSRULESTORE BonusRuleStore = BonusRuleInfo.XF_VIPBONUSRULESTORE_List.Where(a => a.EB_STOREID == Store.EB_STOREID).ToList().FirstOrDefault();
                            if (BonusRuleStore != null)
                            {
                                switch (BonusRuleInfo.XF_VIPBONUSRULE.EB_TYPE)
                                {
                                    case "B0":
                                        Validation.CheckExp(BonusRuleStore.EB_BONUSRATE <= 0, "促销积分规则的多倍积分的倍数不能小于等于零", "6008");
                                        break;
                                    case "B1":
                                        Validation.CheckExp(BonusRuleStore.XF_AMOUNT <= 0, "促销积分规则的全新比例的金额不能小于等于零", "6010");
                                        Validation.CheckExp(BonusRuleStore.XF_BONUS < 0, "促销积分规则的全新比例的金额不能小于零", "6011");
                                        break;
                                    case "B2":
                                        Validation.CheckExp(BonusRuleStore.EB_ADDBONUS < 0, "促销积分规则的固定加分的分数不能小于零", "6009");
                                        break;
                                }
                                // All four numeric fields are copied whatever the type, so the
                                // consumer must use BonusRuleType to decide which of them to
                                // apply.
                                BonusRuleConfig.BonusRuleID = BonusRuleStore.XF_RULEID;
                                BonusRuleConfig.BonusRuleType = BonusRuleInfo.XF_VIPBONUSRULE.EB_TYPE;
                                BonusRuleConfig.BonusRuleStyle = "Store";
                                BonusRuleConfig.BonusRuleStyleID = BonusRuleStore.EB_STOREID;
                                BonusRuleConfig.BonusRuleAmount = BonusRuleStore.XF_AMOUNT;
                                BonusRuleConfig.BonusRuleBonus = BonusRuleStore.XF_BONUS;
                                BonusRuleConfig.BonusRuleBonusRate = BonusRuleStore.EB_BONUSRATE;
                                BonusRuleConfig.BonusRuleAddBonus = BonusRuleStore.EB_ADDBONUS;

                                return BonusRuleConfig;
                            }
                        }
                    }
                    else if (S_C == "Catalog")
                    {
                        if (BonusRuleInfo.XF_VIPBONUSRULECATALOG_List != null && BonusRuleInfo.XF_VIPBONUSRULECATALOG_List.Count > 0)
                        {
                            // The catalog entry is found through the store's own catalog id. The
                            // same per-type checks run, but with no error code.
                            XF_VIPBONUSRULECATALOG BonusRuleCatalog = BonusRuleInfo.XF_VIPBONUSRULECATALOG_List.Where(a => a.XF_CATALOGCODE == Store.EB_CATALOGID).ToList().FirstOrDefault();
                            if (BonusRuleCatalog != null)
                            {
                                switch (BonusRuleInfo.XF_VIPBONUSRULE.EB_TYPE)
                                {
                                    case "B0":
                                        Validation.CheckExp(BonusRuleCatalog.EB_BONUSRATE <= 0, "促销积分规则的多倍积分的倍数不能小于等于零", null);
                                        break;
                                    case "B1":
                                        Validation.CheckExp(BonusRuleCatalog.XF_AMOUNT <= 0, "促销积分规则的全新比例的金额不能小于等于零", null);
                                        Validation.CheckExp(BonusRuleCatalog.XF_BONUS < 0, "促销积分规则的全新比例的金额不能小于零", null);
                                        break;
                                    case "B2":
                                        Validation.CheckExp(BonusRuleCatalog.EB_ADDBONUS < 0, "促销积分规则的固定加分的分数不能小于零", null);
                                        break;
                                }
                                BonusRuleConfig.BonusRuleID = BonusRuleCatalog.XF_RULEID;
                                BonusRuleConfig.BonusRuleType = BonusRuleInfo.XF_VIPBONUSRULE.EB_TYPE;
                                BonusRuleConfig.BonusRuleStyle = "Catalog";
                                BonusRuleConfig.BonusRuleStyleID = BonusRuleCatalog.XF_CATALOGCODE;
                                BonusRuleConfig.BonusRuleAmount = BonusRuleCatalog.XF_AMOUNT;
                                BonusRuleConfig.BonusRuleBonus = BonusRuleCatalog.XF_BONUS;
                                BonusRuleConfig.BonusRuleBonusRate = BonusRuleCatalog.EB_BONUSRATE;
                                BonusRuleConfig.BonusRuleAddBonus = BonusRuleCatalog.EB_ADDBONUS;

                                return BonusRuleConfig;
                            }
                        }
                    }
                }
            }
            // Reached when the matched rule has no usable entry for the store or catalog, or when
            // nothing matched at all.
            return BonusRuleConfig;
        }

        /// <summary>
        /// 检验匹配的促销积分规则
        /// </summary>
        private static ComboModel.BonusRuleInfo CheckMatchingBonusRule(this ComboModel.Vip_BaseData BaseData, ComboModel.Vip_SalesData SalesData, ComboModel.Vip_BonusRuleCompleteData Data, EB_STORE Store, ref string S_C)
        {
            // Initialised to an empty object, so when no rule matches, the caller receives one
            // whose XF_VIPBONUSRULE is null. GetGradeBonusConfig tests exactly that.
            ComboModel.BonusRuleInfo BonusRuleInfo = new ComboModel.BonusRuleInfo();

            // Rules are tried in list order and the first one that passes wins, so the order
            // produced by GetBonusRuleCompleteData decides between overlapping rules.
            List<ComboModel.BonusRuleInfo> BonusRuleInfoList = Data.BonusRuleInfo.ToList();

            foreach (ComboModel.BonusRuleInfo BonusRule in BonusRuleInfoList)
            {
                // Reset for every rule. If the last rule tried sets it and then fails a later
                // test, the value stays set on return together with the empty result.
                S_C = "";
                XF_VIPBONUSRULE Rule = BonusRule.XF_VIPBONUSRULE;

                #region 公共条件匹配
                // Both bounds are inclusive. XF_TODATE was stretched to 23:59:59 when the rule was
                // saved, so the whole final day counts.
                if (!Validation.BoolCombo(Rule, new bool[] { Rule.XF_FROMDATE <= SalesData.TxDateTime, Rule.XF_TODATE >= SalesData.TxDateTime }))
                {
                    continue;
                }

                bool IsContains = false;
                // Store membership is tested first and takes precedence over catalog membership. A
                // rule that lists neither this store nor the store's catalog is skipped. Category
                // rows play no part in matching here.
                if (BonusRule.XF_VIPBONUSRULESTORE_List != null && BonusRule.XF_VIPBONUSRULESTORE_List.Count > 0)
                {
                    if (BonusRule.XF_VIPBONUSRULESTORE_List.Count(a => a.EB_STOREID == Store.EB_STOREID) > 0)
                    {
                        S_C = "Store";
                        IsContains = true;
                    }
                }

                if (!IsContains)
                {
                    if (BonusRule.XF_VIPBONUSRULECATALOG_List != null && BonusRule.XF_VIPBONUSRULECATALOG_List.Count > 0)
                    {
                        if (BonusRule.XF_VIPBONUSRULECATALOG_List.Count(a => a.XF_CATALOGCODE == Store.EB_CATALOGID) > 0)
                        {
                            S_C = "Catalog";
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                #endregion

                #region 个别条件匹配
                // Any EB_LOGIC containing "No" accepts the rule on the date and store/catalog
                // tests alone.
                if (Rule.EB_LOGIC.Contains("No"))
                {
                    return BonusRule;
                }

                // Otherwise the value must contain "And" or "Or", or the whole call fails with
                // "6005". The branch below needs exactly "And"; any other such value is handled by
                // the "Or" tests.
                Validation.CheckExp(!Rule.EB_LOGIC.Contains("And") && !Rule.EB_LOGIC.Contains("Or"), "促销积分规则的条件类型有误，只能是And或者Or", "6005");

                #region 并且条件
                // "And" rules: every condition that is filled in must hold, empty ones are
                // ignored, and the first failure moves on to the next rule.
                if (Rule.EB_LOGIC == "And")
                {
                    #region 会员条件
                    // Grade matching is substring containment. A rule grade of "A,B" accepts a
                    // card with grade "B".
                    if (!string.IsNullOrEmpty(Rule.XF_GRADE) && !Rule.XF_GRADE.Contains(BaseData.XF_VIPCARD.XF_GRADE))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(Rule.XF_FROMVIPCARDNO) && !string.IsNullOrEmpty(Rule.XF_TOVIPCARDNO))
                    {
                        // The range applies only when both bounds are set and uses string.Compare,
                        // not numeric order. Card numbers therefore need equal length; with "0100"
                        // to "0200", the card "0150" is inside.
                        if (string.Compare(Rule.XF_FROMVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) > 0 || string.Compare(Rule.XF_TOVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) < 0)
                        {
                            continue;
                        }
                    }

                    if (!string.IsNullOrEmpty(Rule.XF_SEX))
                    {
                        // A sex value other than M, F or U makes the whole call fail with "6006",
                        // rather than just skipping this rule.
                        Validation.CheckExp(Rule.XF_SEX != "M" && Rule.XF_SEX != "F" && Rule.XF_SEX != "U", "促销积分规则的会员条件的会员性别有误，只能是F或者M或者U", "6006");
                        if (Rule.XF_SEX != BaseData.XF_VIP.XF_SEX)
                        {
                            continue;
                        }
                    }

                    if (!string.IsNullOrEmpty(Rule.EB_BIRTHFLAG))
                    {
                        if (Rule.EB_BIRTHFLAG == "1")
                        {
                            // The member's stored EB_BIRTHMMDD must be in the same month-then-day
                            // "MMdd" form as the sale date for this to match.
                            if (BaseData.XF_VIP.EB_BIRTHMMDD != SalesData.TxDateTime.ToString("MMdd"))
                            {
                                continue;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(Rule.EB_BIRTHWEEKFLAG))
                    {
                        // The window runs from three days before to three days after the birthday,
                        // compared on dates only. It is placed in the current year from
                        // DateTime.Now, not in the year of the sale.
                        if (Rule.EB_BIRTHWEEKFLAG == "1")//生日前后3天
                        {
                            // A window across the new year (birthday near 1 January) starts after it ends in the same year.
                            DateTime BirthFrom = Convert.ToDateTime(DateTime.Now.Year + "-" + BaseData.XF_VIP.EB_BIRTHDAY.AddDays(-3).ToString("MM-dd")), BirthTo = Convert.ToDateTime(DateTime.Now.Year + "-" + BaseData.XF_VIP.EB_BIRTHDAY.AddDays(3).ToString("MM-dd"));
                            if (!(SalesData.TxDateTime.Date >= BirthFrom && SalesData.TxDateTime.Date <= BirthTo || BirthFrom > BirthTo && (SalesData.TxDateTime.Date >= BirthFrom || SalesData.TxDateTime.Date <= BirthTo)))
                            {
                                continue;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(Rule.EB_BIRTHMMFLAG))
                    {
                        if (Rule.EB_BIRTHMMFLAG == "1")
                        {
                            // XF_BIRTHDAYMM is a decimal month number compared with the sale
                            // month, 1 to 12.
                            if (BaseData.XF_VIP.XF_BIRTHDAYMM != Convert.ToDecimal(SalesData.TxDateTime.Month))
                            {
                                continue;
                            }
                        }
                    }
                    #endregion
                    #region 促销周期条件
                    if (!string.IsNullOrEmpty(Rule.EB_WEEK))
                    {
                        // DayOfWeek converts to 0 for Sunday up to 6 for Saturday, and is looked
                        // for as a substring. EB_WEEK "1,3,5" accepts Monday, Wednesday and
                        // Friday.
                        if (!Rule.EB_WEEK.Contains(Convert.ToInt32(SalesData.TxDateTime.DayOfWeek).ToString()))
                        {
                            continue;
                        }
                    }

                    if (!string.IsNullOrEmpty(Rule.EB_DAYNUM))
                    {
                        // Split on commas, with each part compared exactly against the day without
                        // a leading zero. "1,15" accepts days 1 and 15; a part "01" would not
                        // match day 1.
                        if (!Rule.EB_DAYNUM.Split(',').Contains(SalesData.TxDateTime.Day.ToString()))
                        {
                            continue;
                        }
                    }

                    if (!string.IsNullOrEmpty(Rule.XF_SHIPPINGTIME))
                    {
                        // Each comma-separated part is read at fixed offsets as
                        // "HH:mm:ss~HH:mm:ss", for example "09:00:00~12:00:00". The end is parsed
                        // from the positions after "~", and empty parts, such as after a trailing
                        // comma, are skipped. Both ends are inclusive, and the first range that
                        // contains the sale time is enough.
                        string[] Times = Rule.XF_SHIPPINGTIME.Split(',');
                        bool InShippingTime = false;
                        foreach (string time in Times)
                        {
                            if (!string.IsNullOrEmpty(time))
                            {
                                TimeSpan BonusRuleTimeSpan_Start = new TimeSpan(Convert.ToInt32(time.Substring(0, 2)), Convert.ToInt32(time.Substring(3, 2)), Convert.ToInt32(time.Substring(6, 2)));
                                TimeSpan BonusRuleTimeSpan_End = new TimeSpan(Convert.ToInt32(time.Substring(time.IndexOf("~") + 1, 2)), Convert.ToInt32(time.Substring(time.IndexOf("~") + 4, 2)), Convert.ToInt32(time.Substring(time.IndexOf("~") + 7, 2)));
                                if (BonusRuleTimeSpan_Start <= SalesData.TxDateTime.TimeOfDay && BonusRuleTimeSpan_End >= SalesData.TxDateTime.TimeOfDay)
                                {
                                    InShippingTime = true;
                                    break;
                                }
                            }
                        }

                        if (!InShippingTime)
                        {
                            continue;
                        }
                    }
                    #endregion
                    // Every filled-in "And" condition held, so this rule is the result and the
                    // scan stops.
                    BonusRuleInfo = BonusRule;
                    break;
                }
                #endregion
                #region 或者条件
                // "Or" rules: the first condition that is filled in and holds accepts the rule. A
                // condition that is empty or fails falls through to the next test.
                if (!string.IsNullOrEmpty(Rule.XF_GRADE))
                {
                    if (Rule.XF_GRADE.Contains(BaseData.XF_VIPCARD.XF_GRADE))
                    {
                        BonusRuleInfo = BonusRule;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(Rule.XF_FROMVIPCARDNO) && !string.IsNullOrEmpty(Rule.XF_TOVIPCARDNO))
                {
                    if (string.Compare(Rule.XF_FROMVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) <= 0 && string.Compare(Rule.XF_TOVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) >= 0)
                    {
                        BonusRuleInfo = BonusRule;
                        break;
                    }
                }

                // The same M, F or U check as in the "And" branch: an invalid value fails the
                // whole call.
                if (!string.IsNullOrEmpty(Rule.XF_SEX))
                {
                    Validation.CheckExp(Rule.XF_SEX != "M" && Rule.XF_SEX != "F" && Rule.XF_SEX != "U", "促销积分规则的会员条件的会员性别有误，只能是F或者M或者U", "6006");
                    if (Rule.XF_SEX == BaseData.XF_VIP.XF_SEX)
                    {
                        BonusRuleInfo = BonusRule;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(Rule.EB_BIRTHFLAG))
                {
                    if (Rule.EB_BIRTHFLAG == "1")
                    {
                        if (BaseData.XF_VIP.EB_BIRTHMMDD == SalesData.TxDateTime.ToString("MMdd"))
                        {
                            BonusRuleInfo = BonusRule;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(Rule.EB_BIRTHWEEKFLAG))
                {
                    if (Rule.EB_BIRTHWEEKFLAG == "1")//生日前后3天
                    {
                        // Same three-day birthday window as in the "And" branch, built in the
                        // current year.
                        DateTime BirthFrom = Convert.ToDateTime(DateTime.Now.Year + "-" + BaseData.XF_VIP.EB_BIRTHDAY.AddDays(-3).ToString("MM-dd")), BirthTo = Convert.ToDateTime(DateTime.Now.Year + "-" + BaseData.XF_VIP.EB_BIRTHDAY.AddDays(3).ToString("MM-dd"));
                        if (SalesData.TxDateTime.Date >= BirthFrom && SalesData.TxDateTime.Date <= BirthTo || BirthFrom > BirthTo && (SalesData.TxDateTime.Date >= BirthFrom || SalesData.TxDateTime.Date <= BirthTo))
                        {
                            BonusRuleInfo = BonusRule;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(Rule.EB_BIRTHMMFLAG))
                {
                    if (Rule.EB_BIRTHMMFLAG == "1")
                    {
                        if (BaseData.XF_VIP.XF_BIRTHDAYMM == Convert.ToDecimal(SalesData.TxDateTime.Month))
                        {
                            BonusRuleInfo = BonusRule;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(Rule.EB_WEEK))
                {
                    if (Rule.EB_WEEK.Contains(Convert.ToInt32(SalesData.TxDateTime.DayOfWeek).ToString()))
                    {
                        BonusRuleInfo = BonusRule;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(Rule.EB_DAYNUM))
                {
                    if (Rule.EB_DAYNUM.Split(',').Contains(SalesData.TxDateTime.Day.ToString()))
                    {
                        BonusRuleInfo = BonusRule;
                        break;
                    }
                }

                // A rule that reaches here with no matched condition is skipped. This happens
                // through the else when XF_SHIPPINGTIME is empty, and otherwise by reaching the
                // end of the loop body. An "Or" rule with no conditions filled in therefore never
                // matches.
                if (!string.IsNullOrEmpty(Rule.XF_SHIPPINGTIME))
                {
                    string[] Times = Rule.XF_SHIPPINGTIME.Split(',');
                    bool InShippingTime = false;
                    foreach (string time in Times)
                    {
                        if (!string.IsNullOrEmpty(time))
                        {
                            TimeSpan BonusRuleTimeSpan_Start = new TimeSpan(Convert.ToInt32(time.Substring(0, 2)), Convert.ToInt32(time.Substring(3, 2)), Convert.ToInt32(time.Substring(6, 2)));
                            TimeSpan BonusRuleTimeSpan_End = new TimeSpan(Convert.ToInt32(time.Substring(time.IndexOf("~") + 1, 2)), Convert.ToInt32(time.Substring(time.IndexOf("~") + 4, 2)), Convert.ToInt32(time.Substring(time.IndexOf("~") + 7, 2)));
                            if (BonusRuleTimeSpan_Start <= SalesData.TxDateTime.TimeOfDay && BonusRuleTimeSpan_End >= SalesData.TxDateTime.TimeOfDay)
                            {
                                InShippingTime = true;
                                break;
                            }
                        }
                    }

                    if (InShippingTime)
                    {
                        BonusRuleInfo = BonusRule;
                        break;
                    }
                }
                else
                {
                    continue;
                }
                #endregion
                #endregion
            }

            // Either the first accepted rule or the empty object from the start of the method.
            return BonusRuleInfo;
        }
    }
    #endregion

    #region 积分购买模式
    public static partial class BonusRuleLogic
    {
        /// <summary>
        ///积分购买模式的新增、修改、删除
        /// </summary>
        public static bool BonusPurchaseMode_Modify(List<EB_BONUSPURCHASE_MODE> List, OperationEnum Type)
        {
            // A null or empty list throws "数据有误，请检查操作" instead of returning false.
            if (List != null && List.Count > 0)
            {
                try
                {
                    // Uses its own DataAccess that the using block disposes, unlike the other
                    // methods, which share DBHelper.dataaccess. All items are written in one
                    // transaction.
                    using (DataAccess dataAccess = new DataAccess())
                    {
                        return dataAccess.TransRunQuery(CRMCommon.OperationSQLTrans(List, Type));
                    }
                }
                catch (Exception ex)
                {
                    // Callers receive a plain Exception carrying only the original message.
                    throw new Exception(ex.Message);
                }
            }

            throw new Exception("数据有误，请检查操作");
        }

        /// <summary>
        ///积分购买模式的审核
        /// </summary>
        public static bool ReviewByBonusPurchase(string Id, Boolean Review, string User)
        {
            try
            {
                DataAccess dataAccess = DBHelper.dataaccess;

                #region 参数校验
                Validation.CheckExp(string.IsNullOrEmpty(Id), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Id"));
                Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "User"));
                #endregion

                DateTime Date = DateTime.Now;
                // Approving sets EB_STATUS '1' with the confirm user and time. Revoking sets '0'
                // with the unconfirm user and time. Both update the last-modified fields. The
                // placeholders are ?, so the parameter list must stay in the same order as the
                // columns in each statement.
                if (Review)
                {
                    return dataAccess.RunQuery("Update EB_BONUSPURCHASE_MODE set EB_STATUS='1',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,EB_CONFIRMBY=?,EB_CONFIRMDATE=? where EB_ID=?"
                        , new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", Date), new dsParams("XF_ISREVIEWBY", User), new dsParams("EB_CONFIRMBY", User), new dsParams("EB_CONFIRMDATE", Date), new dsParams("EB_ID", Id) });

                }
                return dataAccess.RunQuery("Update EB_BONUSPURCHASE_MODE set EB_STATUS='0',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,EB_UNCONFIRBY=?,EB_UNCONFIRDATE=? where EB_ID=?"
                    , new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", Date), new dsParams("XF_ISREVIEWBY", User), new dsParams("EB_UNCONFIRBY", User), new dsParams("EB_UNCONFIRDATE", Date), new dsParams("EB_ID", Id) });
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 查询购买积分最新的模式
        /// </summary>
        public static EB_BONUSPURCHASE_MODE GetPurchaseBonusInfo(string Grade)
        {
            try
            {
                DataAccess dataAccess = DBHelper.dataaccess;
                // Returns the mode for the grade that is active right now, judged by the database
                // clock: strictly between its effect and expiry times, not deleted, and approved.
                // Among several, the one confirmed most recently wins. The ordering sits in a
                // subquery because Oracle applies rownum before an ORDER BY at the same level. No
                // row gives null.
                return dataAccess.GetTable(@"select * from ( select * from eb_bonuspurchase_mode where eb_grade = ? and sysdate > eb_effect_datetime and sysdate < eb_expiry_datetime and eb_isdelete = '0' and eb_status = '1'  order by eb_confirmdate desc ) where rownum<2"
                    , new List<dsParams>() {new dsParams("EB_GRADE", Grade) }).ToList<EB_BONUSPURCHASE_MODE>().FirstOrDefault();
            }
            catch (Exception ex) { 
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// 会员购买积分
        /// </summary>
        public static decimal PurchaseBonus(string VipCode, string PurchasePointValue, string Basics_Bonus, string Basics_Amount, string User, string Mallid)
        {
            try
            {
                DataAccess dataAccess = DBHelper.dataaccess;
                #region 参数校验
                Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"));
                Validation.CheckExp(string.IsNullOrEmpty(PurchasePointValue), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "PurchasePointValue"));
                Validation.CheckExp(string.IsNullOrEmpty(Basics_Bonus), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Basics_Bonus"));
                Validation.CheckExp(string.IsNullOrEmpty(Basics_Amount), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Basics_Amount"));
                Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "User"));
                #endregion
                // One timestamp serves as both transaction date and time, so the ledger's day and
                // time always agree.
                DateTime Date = DateTime.Now;
                List<TransParams> Trans = new List<TransParams>();

                // The member's base data supplies the card grade and card number written into the
                // ledger entry.
                ComboModel.Vip_BaseData baseData = VIPCoreLibrary.MemberManage.VIPLogic.GetVipBaseInfo(VipCode, Mallid, "", true);
                //生成积分账本
                XF_BONUSLEDGER bonusledger = new XF_BONUSLEDGER()
                {
                    XF_VIPCODE = VipCode,
                    XF_TXDATE = Date.Date,
                    XF_TXDATETIME = Date,
                    XF_DOCNO = "*",
                    XF_ACTION = "M",
                    XF_BONUS = Convert.ToDecimal(PurchasePointValue) * (Convert.ToDecimal(Basics_Bonus) / Convert.ToDecimal(Basics_Amount)),//积分 = 购买加值数 * （购买积分 / 购买金额）
                    XF_AMOUNT = Convert.ToDecimal(PurchasePointValue),
                    EB_MALLID = Mallid,
                    EB_CREATEBY = User,
                    EB_LASTMODIFYBY = User,
                    EB_STOREID = "*",
                    XF_TILLID = "*",
                    EB_PAYBONUS = Convert.ToDecimal(Basics_Bonus),
                    EB_RULECODE = null,
                    EB_RULEBONUS = 0,
                    EB_PAYAMOUNT = Convert.ToDecimal(Basics_Amount),
                    XF_GRADE=baseData.XF_VIPCARD.XF_GRADE,
                    XF_REMARK="积分购买",
                    XF_VIPCARDNO = baseData.XF_VIPCARD.XF_VIPCARDNO
                };
                // Worked example of the ledger formula: buying 50 with Basics_Bonus "10" and
                // Basics_Amount "100" books 50 × (10 / 100) = 5 points. A Basics_Amount of "0"
                // throws DivideByZeroException, and non-numeric strings throw FormatException.
                // BonusPool_Manage turns the entry into statements that run in one transaction.
                Trans.AddRange(BonusLogic.BonusPool_Manage(bonusledger, baseData));

                //执行积分更新
                dataAccess.TransRunQuery(Trans);

                // The balance is read fresh after the transaction, so the caller gets the balance
                // including this purchase.
                decimal bonus = VIPCoreLibrary.MemberManage.VIPLogic.GetVipBonus(Mallid, VipCode);

                return bonus;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
    #endregion
}
