/*
 * Manages VIP membership grades: it checks and saves grade definitions and their upgrade rules,
 * reads one grade with its bonus ratios by store, category and catalog, picks the ratio for a
 * sale, decides whether a member moves up after a sale, and renews or downgrades expired cards.
 * Writes are gathered as TransParams lists and run together through
 * DBHelper.dataaccess.TransRunQuery, and ChangeGradeTrans is the shared builder that both the
 * manual change path and the renewal path feed. Runtime decisions read the cached grade data from
 * Public.GetVipGradeCompleteData and Public.GetUpGradeCompleteData, and the two save methods clear
 * those caches by name. Spending and bonus totals come from xf_bonusledger rows with action S, T
 * or E, summed per circle, and for merged members over the member's own code plus every merged-in
 * code.
 */
using CRM3_0.Model;
using EBLibrary;
using EBLibrary.SqlParse;
using EBLibrary.Validation;
using EB_CORE;
using EB_CORE.Transform;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.MemberManage
{
    /// <summary>
    /// 等级逻辑类
    /// </summary>
    public static class GradeLogic
    {
        #region 修改会员等级
        /// <summary>
        /// 修改会员等级_(暂时没用)
        /// </summary>
        /// <param name="Grade">XF_VIPGRADE</param>
        /// <param name="Type">Operation类型</param>
        /// <param name="Grade_StoreList">店铺</param>
        /// <param name="Grade_CategoryList">品类</param>
        /// <param name="Grade_CatalogList">业态</param>
        /// <param name="Old_Standard">是否启用升级标准</param>
        /// <returns></returns>
        public static bool VipGradeModify(XF_VIPGRADE Grade, OperationEnum Type, List<XF_VIPGRADESTORE> Grade_StoreList, List<XF_VIPGRADECATEGORY> Grade_CategoryList, List<XF_VIPGRADECATALOG> Grade_CatalogList, bool Old_Standard = false)
        {
            // Every write for the grade and its three child tables goes into this one list, so
            // TransRunQuery at the end applies all of them in a single call or none.
            List<TransParams> transList = new List<TransParams>();

            DataAccess dbhelper = DBHelper.dataaccess;
            Validation.CheckExp(Grade == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Grade"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Grade.XF_GRADE) || string.IsNullOrEmpty(Grade.XF_DESCI) || Grade.XF_EFFECTIVE_DATE == DateTime.MinValue, "传入参数有误", "1003");
            // When the old standard is in use, all six upgrade thresholds must be above zero:
            // total, daily and monthly, each for both amount and bonus. A single zero or negative
            // value rejects the whole grade.
            if (Old_Standard)
            {
                Validation.CheckExp(Grade.XF_STANDARDAMT <= 0 || Grade.XF_DAYSTANDARDAMT <= 0 || Grade.XF_MONTHSTANDARDAMT <= 0, "等级的升级标准的金额不能小于等于零", "5004");
                Validation.CheckExp(Grade.XF_STANDARDBONUS <= 0 || Grade.XF_DAYSTANDARDBONUS <= 0 || Grade.XF_MONTHSTANDARDBONUS <= 0, "等级的升级标准的积分不能小于等于零", "5003");
            }
            Validation.CheckExp(Grade.XF_CONTINUEDAMT < 0, "等级的续卡金额不能小于零", "5005");
            Validation.CheckExp(Grade.XF_DEFAULTAMT < 0 || Grade.XF_DEFAULTBONUS < 0, "等级的默认积分比例有误", "5012");
            // On Add the grade code must be new (5008). The (EB_CIRCLEID, XF_SEQ) pair must also
            // be unused, so two grades in one circle cannot share a sequence number. The other
            // methods rely on that number to rank grades.
            if (Type == OperationEnum.Add)
            {
                Validation.CheckExp(XF_VIPGRADE.ExistByPK(Grade.XF_GRADE), "该等级ID已存在", "5008");
                Validation.CheckExp(Grade.ExistByPK(XF_VIPGRADE.PropertiesEnum.EB_CIRCLEID | XF_VIPGRADE.PropertiesEnum.XF_SEQ), "该等级顺序已存在", "5007");
            }
            // Delete requests are refused here with code 5009. Only Add adds an insert and only
            // Edit adds an update; any other value that gets past this guard still rewrites the
            // child rows below.
            Validation.CheckExp(Type == OperationEnum.Delete, "该等级不能删除", "5009");
            if (Type == OperationEnum.Add)
            {
                transList.Add(Grade.GetAddTransParam());
            }
            else if (Type == OperationEnum.Edit)
            {
                transList.Add(Grade.GetUpdateTransParam(null, null, true));
            }

            // Catalog ratios are replaced, not merged: every existing row for this grade is
            // deleted first, then the passed list is inserted. An empty Grade_CatalogList
            // therefore leaves the grade with no catalog ratios.
            transList.Add(new TransParams("delete from XF_VIPGRADECATALOG where XF_GRADE=?", new List<dsParams>() { new dsParams("XF_GRADE", Grade.XF_GRADE) }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
            // Each catalog ratio needs an amount above zero and a bonus of zero or more. The
            // checks run before the inserts are queued, so one bad row stops the whole save before
            // anything reaches the database.
            foreach (XF_VIPGRADECATALOG tmp in Grade_CatalogList)
            {
                Validation.CheckExp(tmp.XF_AMOUNT <= 0, "等级的业态积分比例的金额不能小于等于零", "5014");
                Validation.CheckExp(tmp.XF_BONUS < 0, "等级的业态积分比例的积分不能小于零", "5013");
            }
            transList.AddRange(CRMCommon.OperationSQLTrans(Grade_CatalogList, OperationEnum.Add));

            // Category ratios use the same delete-then-insert pattern as catalogs, keyed only by
            // XF_GRADE.
            transList.Add(new TransParams("delete from XF_VIPGRADECATEGORY where XF_GRADE=?", new List<dsParams>() { new dsParams("XF_GRADE", Grade.XF_GRADE) }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
            foreach (XF_VIPGRADECATEGORY tmp in Grade_CategoryList)
            {
                Validation.CheckExp(tmp.XF_AMOUNT <= 0, "等级的品类积分比例的积分不能小于零", "5023");
                Validation.CheckExp(tmp.XF_BONUS < 0, "等级的品类积分比例的金额不能小于等于零", "5024");
            }
            transList.AddRange(CRMCommon.OperationSQLTrans(Grade_CategoryList, OperationEnum.Add));

            // Store ratios are replaced the same way. Store rows take top priority when
            // GetGradeBonusConfig picks a ratio for a sale.
            transList.Add(new TransParams("delete from XF_VIPGRADESTORE where XF_GRADE=?", new List<dsParams>() { new dsParams("XF_GRADE", Grade.XF_GRADE) }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
            foreach (XF_VIPGRADESTORE tmp in Grade_StoreList)
            {
                Validation.CheckExp(tmp.XF_AMOUNT <= 0, "等级的店铺积分比例的金额不能小于等于零", "5016");
                Validation.CheckExp(tmp.XF_BONUS < 0, "等级的店铺积分比例的积分不能小于零", "5015");
            }
            transList.AddRange(CRMCommon.OperationSQLTrans(Grade_StoreList, OperationEnum.Add));

            // The cached grade data is dropped by name before the transaction runs, so the next
            // call to Public.GetVipGradeCompleteData reloads from the tables.
            common.ClearCache("VipGradeCompleteData");
            // The result is whatever TransRunQuery reports for the whole batch.
            return dbhelper.TransRunQuery(transList, CommandType.Text);
        }

        /// <summary>
        /// 修改会员等级升级标准
        /// </summary>
        /// <param name="UpGrade">XF_VIPGRADE_UPGRADE</param>
        /// <param name="Type">Operation类型</param>
        /// <returns></returns>
        public static bool VipGrade_UpGradeModify(XF_VIPGRADE_UPGRADE UpGrade, OperationEnum Type)
        {
            DataAccess dbhelper = DBHelper.dataaccess;
            List<TransParams> transList = new List<TransParams>();
            Validation.ObjCheckNull(UpGrade, "传入参数有误", "1003");
            Validation.CheckExp(string.IsNullOrEmpty(UpGrade.XF_UPGRADE_ID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UpGrade.XF_UPGRADE_ID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(UpGrade.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UpGrade.XF_DESCI"), "1009"); Validation.CheckExp(string.IsNullOrEmpty(UpGrade.XF_UPGRADE_TYPE), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UpGrade.XF_UPGRADE_TYPE"), "1009"); Validation.CheckExp(string.IsNullOrEmpty(UpGrade.EB_CIRCLEID), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UpGrade.EB_CIRCLEID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(UpGrade.XF_GRADE), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "UpGrade.XF_GRADE"), "1009");
            // Field checks run only for Add and Edit. Any other Type goes straight to
            // OperationSQLTrans with the object as given.
            if (Type == OperationEnum.Add || Type == OperationEnum.Edit)
            {
                if (Type == OperationEnum.Add)
                {
                    // The ID check builds a probe object holding only XF_UPGRADE_ID, so Exist
                    // matches on that field alone. The next check rejects a second rule with the
                    // same XF_UPGRADE_ORDER inside one grade.
                    Validation.CheckExp(new XF_VIPGRADE_UPGRADE()
                    {
                        XF_UPGRADE_ID = UpGrade.XF_UPGRADE_ID
                    }.Exist(), "该会员等级升级标准ID已存在", "5017");
                    Validation.CheckExp(UpGrade.ExistByPK(XF_VIPGRADE_UPGRADE.PropertiesEnum.XF_GRADE | XF_VIPGRADE_UPGRADE.PropertiesEnum.XF_UPGRADE_ORDER), "该会员等级升级标准的顺序已存在", "5022");
                }


                // XF_UPGRADE_TYPE "0" is a rolling period counted back from the sale, measured by
                // XF_QTY and XF_DATA_FORMAT. "1" is a fixed range from EB_UPGRADE_EFFECTDATE to
                // EB_UPGRADE_EXPIRATIONDATE. GetUpGrade builds its ledger window from these same
                // fields.
                Validation.CheckExp(UpGrade.XF_UPGRADE_TYPE != "0" && UpGrade.XF_UPGRADE_TYPE != "1", "该会员等级升级类型有误", "5018");
                if (UpGrade.XF_UPGRADE_TYPE == "0")
                {
                    Validation.CheckExp(UpGrade.XF_QTY <= 0, "会员等级升级标准的日期数量类型：日期数量不能小于等于零", "5019");
                    // Only D, M and Y pass this check. GetUpGrade acts on M, RM, Y and RY, and for
                    // any other format it leaves the window at the single sale day.
                    Validation.CheckExp(UpGrade.XF_DATA_FORMAT != "D" && UpGrade.XF_DATA_FORMAT != "M" && UpGrade.XF_DATA_FORMAT != "Y", "会员等级升级标准的日期数量类型：升级标准日期类型错误", "5020");
                }
                else
                {
                    Validation.CheckExp(UpGrade.EB_UPGRADE_EFFECTDATE == DateTime.MinValue || UpGrade.EB_UPGRADE_EXPIRATIONDATE == DateTime.MinValue, "会员等级升级标准的时间范围类型：升级标准的生效日期或结束日期有误", "5021");
                    // The end date is pushed to the last second of that day, so the inclusive
                    // comparison in GetUpGrade counts the whole final day; a date of day X becomes
                    // X at 23:59:59. DateTime.MaxValue.Date is left as is because adding a day to
                    // it would exceed DateTime.MaxValue and throw.
                    UpGrade.EB_UPGRADE_EXPIRATIONDATE = UpGrade.EB_UPGRADE_EXPIRATIONDATE == DateTime.MaxValue.Date ? DateTime.MaxValue.Date : UpGrade.EB_UPGRADE_EXPIRATIONDATE.AddDays(1).AddSeconds(-1);
                }


            }
            // OperationSQLTrans builds the insert, update or delete for the given Type. The
            // upgrade-rule cache is cleared before the write runs.
            transList.AddRange(CRMCommon.OperationSQLTrans(UpGrade, Type));
            common.ClearCache("GetUpGradeCompleteData");
            return dbhelper.TransRunQuery(transList, CommandType.Text);
        }
        #endregion
        #region 获取会员等级信息
        /// <summary>
        /// 获取会员等级信息
        /// </summary>
        /// <param name="GradeId">等级编码</param>
        /// <param name="User">当前用户</param>
        /// <returns></returns>
        public static VipGradeInfo_Info GetVipGradeInfo(string GradeId, string User)
        {
            DataAccess dbhelper = DBHelper.dataaccess;
            // Both the grade code and the user code are required. The user code decides which
            // store rows come back flagged as permitted.
            Validation.CheckExp(string.IsNullOrEmpty(GradeId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "GradeId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "User"), "1009");
            var Grade = Validation.ObjCheckNull(XF_VIPGRADE.GetByPK(GradeId), "传入参数有误", "1003");
            var Store = new List<XF_VIPGRADESTORE_Info>();
            var Catalog = new List<XF_VIPGRADECATALOG_Info>();
            var Subject = new List<XF_VIPGRADECATEGORY_Info>();
            var Grade_UpGrade = new List<XF_VIPGRADE_UPGRADE>();

            // The user's int_level is read as a string and compared as text. Only the exact value
            // "1.00000" takes the unrestricted branch, in which every store row linked to the
            // grade is returned with XF_HASPERMIT '1'.
            var Int_Level = dbhelper.GetStringValue("select int_level from eb_userinfo where STR_USER_CODE=?", new List<dsParams>() { new dsParams("STR_USER_CODE", User) }, CommandType.Text);
            if (Int_Level == "1.00000")
            {
                Store = dbhelper.GetTable(@"select gs.*,s.EB_NAME xf_storename, '1' XF_HASPERMIT from XF_VIPGRADESTORE gs inner join eb_store s on s.eb_storeid=gs.eb_storeid where gs.xf_grade=?", new List<dsParams>() { new dsParams("xf_grade", GradeId) }, null, CommandType.Text).ToList<XF_VIPGRADESTORE_Info>(a => a);
            }
            else
            {
                // Every store row for the grade is returned exactly once. Rows the user's data
                // role covers get XF_HASPERMIT '1', and the rest get '0' through the NOT EXISTS
                // half of the UNION ALL. A role detail row covers a store when it names that store
                // or '*', or when floor, building, mall and circle each match or are '*'. The four
                // positional parameters follow the order of the ? placeholders: grade, user,
                // grade, user.
                Store = dbhelper.GetTable(@"select bs.*,s.EB_NAME xf_storename, '1' XF_HASPERMIT from XF_VIPGRADESTORE bs inner join eb_store s on s.eb_storeid=bs.eb_storeid 
                    inner join eb_floor f on f.eb_floorid = s.eb_floorid
                    inner join eb_mall m on m.eb_mallid = s.eb_mallid
                    where bs.xf_grade = ?  and
                    exists 
                    (
                        select 1 from EB_DATA_ROLE_DETAIL 
                        where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                        and ((eb_storeid = '*' or eb_storeid=bs.eb_storeid) or ((eb_floorid = '*' or eb_floorid = f.eb_floorid) and 
                        (eb_buildingid = '*' or eb_buildingid = f.eb_buildingid) and (eb_mallid = '*' or eb_mallid = m.eb_mallid) 
                        and (eb_circleid = '*' or eb_circleid = m.eb_circleid)))
                    )
                    union all
                    select bs.*,s.EB_NAME xf_storename, '0' XF_HASPERMIT from XF_VIPGRADESTORE bs  
                    inner join eb_store s on s.eb_storeid=bs.eb_storeid 
                    inner join eb_floor f on f.eb_floorid = s.eb_floorid
                    inner join eb_mall m on m.eb_mallid = s.eb_mallid
                    where bs.xf_grade = ? and
                    not exists 
                    (
                        select 1 from EB_DATA_ROLE_DETAIL 
                        where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                        and ((eb_storeid = '*' or eb_storeid=bs.eb_storeid) or ((eb_floorid = '*' or eb_floorid = f.eb_floorid) and 
                        (eb_buildingid = '*' or eb_buildingid = f.eb_buildingid) and (eb_mallid = '*' or eb_mallid = m.eb_mallid) 
                        and (eb_circleid = '*' or eb_circleid = m.eb_circleid)))
                    )", new List<dsParams>() { new dsParams("xf_grade1", GradeId), new dsParams("str_user_code1", User), new dsParams("xf_grade2", GradeId), new dsParams("str_user_code2", User) }, null, CommandType.Text).ToList<XF_VIPGRADESTORE_Info>(a => a);

            }
            // Left joins keep catalog and category ratio rows that have no matching description;
            // their description columns are simply empty.
            Catalog = dbhelper.GetTable("select gc.*,c.eb_desc EB_CATALOGDESCI from XF_VIPGRADECATALOG gc left join EB_CATALOG c on c.eb_catalogid=gc.xf_catalogcode where gc.XF_GRADE=?", new List<dsParams>() { new dsParams("XF_GRADE", GradeId) }, null, CommandType.Text).ToList<XF_VIPGRADECATALOG_Info>(a => a);

            Subject = dbhelper.GetTable("select gc.*,c.eb_desc EB_CATEGORYDESCI from XF_VIPGRADECATEGORY gc left join EB_CATEGORY c on c.EB_CATEGORYID=gc.EB_CATEGORYID where gc.XF_GRADE=?", new List<dsParams>() { new dsParams("XF_GRADE", GradeId) }, null, CommandType.Text).ToList<XF_VIPGRADECATEGORY_Info>(a => a);

            // The grade's upgrade rules are loaded with a positional filter on XF_GRADE, with no
            // permission filtering.
            Grade_UpGrade = XF_VIPGRADE_UPGRADE.GetList("XF_GRADE=?", NH.getParam(new object[] { GradeId }));
            return new VipGradeInfo_Info()
            {
                XF_VIPGRADE = Grade,
                XF_VIPGRADESTORE_List = Store,
                XF_VIPGRADECATALOG_List = Catalog,
                XF_VIPGRADECATEGORY_List = Subject,
                XF_VIPGRADE_UPGRADE = Grade_UpGrade
            };
        }
        #endregion

        #region 获取等级的积分比例
        /// <summary>
        /// 获取等级的积分比例
        /// </summary>
        /// <param name="BaseData">会员基础信息</param>
        /// <param name="SalesData">单据金额信息</param>
        /// <returns></returns>
        public static Vip_GradeConfig GetGradeBonusConfig(Vip_BaseData BaseData, Vip_SalesData SalesData)
        {
            Vip_GradeConfig ret = new Vip_GradeConfig();
            Vip_GradeCompleteData VipGradeCompleteData = Public.GetVipGradeCompleteData();
            List<EB_STORE> AllStore = Public.GetStoreCompleteData();
            // The store is matched on the contract store code when SalesData.BscontractStorecode
            // is set, and on SalesData.StoreId otherwise, always inside SalesData.MallId. If no
            // such store is in the cached store list, the call fails with 9001.
            var store = Validation.ObjCheckNull(
                AllStore.Where(a => a.EB_STOREID == (string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode)
                                && a.EB_MALLID == SalesData.MallId).ToList().FirstOrDefault(),
                    "没有有效的店铺信息", "9001");
            // The member's grade comes from the cached complete grade data, matched on the card's
            // XF_GRADE.
            var vip_grade = Validation.ObjCheckNull(VipGradeCompleteData.VipGradeInfo.Where(a => a.XF_VIPGRADE.XF_GRADE == BaseData.XF_VIPCARD.XF_GRADE).ToList().FirstOrDefault(), "传入参数有误", "1003");
            Validation.CheckExp(vip_grade == null, "该会员没有有效的等级信息", "5001");
            // Ratios are chosen by priority: a store row for this exact store, then a category row
            // for the store's EB_CATEGORYID, then a catalog row for the store's EB_CATALOGID, then
            // the grade's defaults. The first level that matches returns at once, and the lower
            // levels are not read.
            if (vip_grade.XF_VIPGRADESTORE_List != null && vip_grade.XF_VIPGRADESTORE_List.Count > 0)
            {
                XF_VIPGRADESTORE vipgrade_store = vip_grade.XF_VIPGRADESTORE_List.Where(a => a.EB_STOREID == store.EB_STOREID).ToList().FirstOrDefault();
                if (vipgrade_store != null)
                {
                    // Cached ratio rows are checked again here: an amount of zero or less or a
                    // negative bonus stops the sale calculation.
                    Validation.CheckExp(vipgrade_store.XF_AMOUNT <= 0, "等级的升级标准的金额不能小于等于零", "5004");
                    Validation.CheckExp(vipgrade_store.XF_BONUS < 0, "等级的升级标准的积分不能小于等于零", "5003");
                    ret.GradeType = "Store";
                    ret.GradeTypeID = vipgrade_store.EB_STOREID;
                    ret.GradeAmount = vipgrade_store.XF_AMOUNT;
                    ret.GradeBonus = vipgrade_store.XF_BONUS;
                    return ret;
                }


            }
            // Category rows are matched through the store's own category. A sale at a store with
            // no store-level row still gets a category ratio when one exists for that category.
            if (vip_grade.XF_VIPGRADECATEGORY_List != null && vip_grade.XF_VIPGRADECATEGORY_List.Count > 0)
            {
                XF_VIPGRADECATEGORY vipgrade_category = vip_grade.XF_VIPGRADECATEGORY_List.Where(a => a.EB_CATEGORYID == store.EB_CATEGORYID).ToList().FirstOrDefault();
                if (vipgrade_category != null)
                {
                    Validation.CheckExp(vipgrade_category.XF_AMOUNT <= 0, "等级的升级标准的金额不能小于等于零", "5004");
                    Validation.CheckExp(vipgrade_category.XF_BONUS < 0, "等级的升级标准的积分不能小于等于零", "5003");

                    ret.GradeType = "Category";
                    ret.GradeTypeID = vipgrade_category.EB_CATEGORYID;
                    ret.GradeAmount = vipgrade_category.XF_AMOUNT;
                    ret.GradeBonus = vipgrade_category.XF_BONUS;
                    return ret;
                }

            }
            // Catalog rows are keyed by XF_CATALOGCODE and matched to the store's EB_CATALOGID.
            if (vip_grade.XF_VIPGRADECATALOG_List != null && vip_grade.XF_VIPGRADECATALOG_List.Count > 0)
            {
                XF_VIPGRADECATALOG vipgrade_catalog = vip_grade.XF_VIPGRADECATALOG_List.Where(a => a.XF_CATALOGCODE == store.EB_CATALOGID).ToList().FirstOrDefault();
                if (vipgrade_catalog != null)
                {
                    Validation.CheckExp(vipgrade_catalog.XF_AMOUNT <= 0, "等级的升级标准的金额不能小于等于零", "5004");
                    Validation.CheckExp(vipgrade_catalog.XF_BONUS < 0, "等级的升级标准的积分不能小于等于零", "5003");
                    ret.GradeType = "Catalog";
                    ret.GradeTypeID = vipgrade_catalog.XF_CATALOGCODE;
                    ret.GradeAmount = vipgrade_catalog.XF_AMOUNT;
                    ret.GradeBonus = vipgrade_catalog.XF_BONUS;
                    return ret;
                }

            }
            // For the default case, GradeTypeID carries the grade code instead of a store,
            // category or catalog ID.
            ret.GradeType = "Default";
            ret.GradeTypeID = vip_grade.XF_VIPGRADE.XF_GRADE;
            if (ret.GradeAmount == 0 && ret.GradeBonus == 0)
            {
                // A grade whose default amount and bonus are both zero falls back to amount 1 with
                // bonus 0. For example, defaults of 0 and 0 return (1, 0), while defaults of 10
                // and 1 are returned as (10, 1).
                if (vip_grade.XF_VIPGRADE.XF_DEFAULTAMT == 0 && vip_grade.XF_VIPGRADE.XF_DEFAULTBONUS == 0)
                {
                    ret.GradeAmount = 1;
                    ret.GradeBonus = 0;
                }
                else
                {
                    ret.GradeAmount = vip_grade.XF_VIPGRADE.XF_DEFAULTAMT;
                    ret.GradeBonus = vip_grade.XF_VIPGRADE.XF_DEFAULTBONUS;
                }
            }
            return ret;
        }
        #endregion

        #region 获取会员升级标准
        /// <summary>
        /// 获取会员升级标准
        /// </summary>
        /// <param name="BaseData">会员基础信息</param>
        /// <param name="SalesData">单据信息</param>
        /// <returns></returns>
        public static Vip_UpgradeConfig GetUpgradeConfig(Vip_BaseData BaseData, Vip_SalesData SalesData)
        {
            Vip_UpgradeConfig ret = new Vip_UpgradeConfig();

            List<VipUpGradeData> VipUpGradeDataList = new List<VipUpGradeData>();
            Vip_GradeCompleteData VipGradeCompleteData = Public.GetVipGradeCompleteData();

            List<EB_MALL> AllMall = Public.GetMallCompleteData();
            // The mall must exist in the cached mall list, and its EB_CIRCLEID limits the grades
            // looked at to the same circle.
            var mall = Validation.ObjCheckNull(AllMall.FirstOrDefault(a => a.EB_MALLID == SalesData.MallId), "不是有效的项目号", "10001");
            // GetByPK is asked only for XF_SEQ of the member's current grade, and the only use of
            // that number is in the comparison below.
            XF_VIPGRADE vip_grade = Validation.ObjCheckNull(XF_VIPGRADE.GetByPK(BaseData.XF_VIPCARD.XF_GRADE, XF_VIPGRADE.PropertiesEnum.XF_SEQ), "没有等级信息", "5006");
            foreach (VipGradeInfo tmp in VipGradeCompleteData.VipGradeInfo.Where(a => a.XF_VIPGRADE.EB_CIRCLEID == mall.EB_CIRCLEID))
            {
                // Only grades with a strictly higher sequence are kept, so the current grade and
                // lower ones are left out. The list keeps the cache's order, and GetUpGrade_Old
                // walks that order.
                if (tmp.XF_VIPGRADE.XF_SEQ > vip_grade.XF_SEQ)
                {
                    VipUpGradeData data = new VipUpGradeData();
                    data.GradeID = tmp.XF_VIPGRADE.XF_GRADE;
                    data.GradeDesc = tmp.XF_VIPGRADE.XF_DESCI;
                    data.StandardAmt = tmp.XF_VIPGRADE.XF_STANDARDAMT;
                    data.StandardBonus = tmp.XF_VIPGRADE.XF_STANDARDBONUS;
                    data.DaystandardAmt = tmp.XF_VIPGRADE.XF_DAYSTANDARDAMT;
                    data.DaystandardBonus = tmp.XF_VIPGRADE.XF_DAYSTANDARDBONUS;
                    data.MonthstandardAmt = tmp.XF_VIPGRADE.XF_MONTHSTANDARDAMT;
                    data.MonthstandardBonus = tmp.XF_VIPGRADE.XF_MONTHSTANDARDBONUS;
                    data.Seq = tmp.XF_VIPGRADE.XF_SEQ;
                    VipUpGradeDataList.Add(data);
                }
            }
            ret.VipUpGradeDataList = VipUpGradeDataList;
            return ret;
        }

        /// <summary>
        /// 获取升级标准_旧
        /// </summary>
        /// <param name="Vip">会员基础信息</param>
        /// <param name="SalesData">单据信息</param>
        /// <param name="FinalBonus">最终积分比例</param>
        /// <param name="UpgradeConfig">会员升级标准配置</param>
        /// <param name="Reason">原因</param>
        /// <returns></returns>
        public static string GetUpGrade_Old(Vip_BaseData Vip, Vip_SalesData SalesData, decimal FinalBonus, Vip_UpgradeConfig UpgradeConfig, ref string Reason)
        {
            string grade = "";
            VIPAmt_Bonus AmtBonus = new VIPAmt_Bonus();
            // The system parameter VIPGrade_UpGradeSetting equal to "JumpGrade" turns on skipping.
            // When the parameter is missing or holds any other value, skipping is off.
            EB_PARAMS VIPUpGradeParam = Public.Query_SysparamBySql((new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.Equal, Type = MType.String, value = "VIPGrade_UpGradeSetting" } })).FirstOrDefault();
            bool isJumpGrade = false;
            if (VIPUpGradeParam != null)
            {
                if (VIPUpGradeParam.STR_VALUE == "JumpGrade")
                {
                    isJumpGrade = true;
                }
            }
            // Three tiers are tried in turn, and a later tier runs only when the earlier ones
            // found no grade: today's ledger totals, then the last N days, then the last year.
            // Each tier adds the current sale's TotalAmount and FinalBonus to the stored totals.
            AmtBonus = GetDayAmt_Bonus(Vip, SalesData, "day", 0);

            // Reason records which threshold matched: "0" day amount, "1" day bonus, "2" period
            // amount, "3" period bonus, "4" year amount, "5" year bonus. With skipping on, the
            // first grade in list order that meets a threshold is returned. With it off the loop
            // keeps going, so the last matching grade in the list wins.
            foreach (VipUpGradeData minGrade in UpgradeConfig.VipUpGradeDataList)
            {
                // Example: a day standard of 1000, 600 already in today's ledger and a sale of 500
                // gives 1100, which meets the standard, so Reason becomes "0".
                if (minGrade.DaystandardAmt <= AmtBonus.Day_Amount + SalesData.TotalAmount)
                {
                    Reason = "0";
                    grade = minGrade.GradeID;
                    if (isJumpGrade)
                    {
                        return grade;
                    }
                }
                if (minGrade.DaystandardBonus <= AmtBonus.Day_Bonus + FinalBonus)
                {
                    Reason = "1";
                    grade = minGrade.GradeID;
                    if (isJumpGrade)
                    {
                        return grade;
                    }
                }
            }

            if (string.IsNullOrEmpty(grade))
            {
                DataAccess dbhelper = DBHelper.dataaccess;
                EB_PARAMS param = Validation.ObjCheckNull(Public.Query_SysparamBySql((new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.Equal, Type = MType.String, value = "VIP_UpGradeToDays" } })).FirstOrDefault(), "传入参数有误", "1003");

                // VIP_UpGradeToDays must exist (1003). An empty value means 30 days, and values
                // below 2 are rejected with 1002. A non-numeric value makes Convert.ToInt32 throw.
                int days = Convert.ToInt32(string.IsNullOrEmpty(param.STR_VALUE) ? "30" : param.STR_VALUE);
                Validation.CheckExp(days < 2, "系统参数异常", "1002");
                // The "month" tier sums ledger rows from days before the sale date up to and
                // including the sale date.
                AmtBonus = GetDayAmt_Bonus(Vip, SalesData, "month", days);
                foreach (VipUpGradeData minGrade in UpgradeConfig.VipUpGradeDataList)
                {
                    if (minGrade.MonthstandardAmt <= (AmtBonus.Month_Amount + SalesData.TotalAmount))
                    {
                        Reason = "2";
                        grade = minGrade.GradeID;
                        if (isJumpGrade)
                        {
                            return grade;
                        }
                    }
                    if (minGrade.MonthstandardBonus <= (AmtBonus.Month_Bonus + FinalBonus))
                    {
                        Reason = "3";
                        grade = minGrade.GradeID;
                        if (isJumpGrade)
                        {
                            return grade;
                        }
                    }
                }
                if (string.IsNullOrEmpty(grade))
                {
                    // The last tier sums ledger rows dated from one year before the sale day
                    // through the sale day.
                    AmtBonus = GetDayAmt_Bonus(Vip, SalesData, "effect", 0);
                    foreach (VipUpGradeData minGrade in UpgradeConfig.VipUpGradeDataList)
                    {
                        if (minGrade.StandardAmt <= (AmtBonus.Effect_Amount + SalesData.TotalAmount))
                        {
                            Reason = "4";
                            grade = minGrade.GradeID;
                            if (isJumpGrade)
                            {
                                return grade;
                            }
                        }
                        if (minGrade.StandardBonus <= (AmtBonus.Effect_Bonus + FinalBonus))
                        {
                            Reason = "5";
                            grade = minGrade.GradeID;
                            if (isJumpGrade)
                            {
                                return grade;
                            }
                        }
                    }
                }
            }
            // An empty string means no tier reached any higher grade's standard.
            return grade;
        }

        /// <summary>
        /// 获取会员升级等级
        /// </summary>
        /// <param name="Vip"></param>
        /// <param name="SalesData"></param>
        /// <param name="FinalBonus"></param>
        /// <param name="Reason"></param>
        /// <returns></returns>
        public static String GetUpGrade(Vip_BaseData Vip, Vip_SalesData SalesData, decimal FinalBonus, ref string Reason)
        {
            // Unlike GetUpGrade_Old, this version uses the configured rules in the
            // XF_VIPGRADE_UPGRADE rows instead of the standards on each grade.
            var VipGrade = Validation.ObjCheckNull(XF_VIPGRADE.GetByPK(Vip.XF_VIPCARD.XF_GRADE, XF_VIPGRADE.PropertiesEnum.XF_SEQ), "没有等级信息", "5006");
            var GradeList = Public.GetVipGradeCompleteData();
            if (GradeList != null)
            {
                // Candidates are the grades in the card's circle above the current sequence,
                // highest first. The first candidate that meets a rule wins, so the member goes to
                // the highest grade they qualify for.
                var MinGradeList = (from a in GradeList.VipGradeInfo
                                    where a.XF_VIPGRADE.EB_CIRCLEID == Vip.XF_VIPCARD.EB_CIRCLEID
                                        && a.XF_VIPGRADE.XF_SEQ > VipGrade.XF_SEQ
                                    orderby a.XF_VIPGRADE.XF_SEQ descending
                                    select a).ToList();

                // With no higher grade in the circle, or with no cached upgrade rules, the method
                // returns an empty string.
                if (MinGradeList.Count > 0)
                {
                    var UpGradeList = Public.GetUpGradeCompleteData();
                    DataAccess dbhelper = DBHelper.dataaccess;
                    if (UpGradeList != null && UpGradeList.Count > 0)
                    {
                        List<XF_BONUSLEDGER> ledgers = new List<XF_BONUSLEDGER>();
                        // Ledger rows for this member code and circle with action S, T or E are
                        // loaded once and reused for every candidate and rule. Only the member's
                        // own code is read here; merged codes are not added.
                        ledgers = dbhelper.GetTable("select * from xf_bonusledger where xf_action in ('S','T','E') and xf_vipcode = ? and eb_circleid = ?", new List<dsParams>() { new dsParams("", Vip.XF_VIP.XF_VIPCODE), new dsParams("", Vip.XF_VIPCARD.EB_CIRCLEID) }, null, CommandType.Text).ToList<XF_BONUSLEDGER>((s) => s);
                        VipGradeInfo grade = null;
                        foreach (VipGradeInfo candidate in MinGradeList.ToList())
                        {

                            // isJump is true when some other candidate sits between the current
                            // grade and this one. Example: with current sequence 2 and candidates
                            // 5, 4 and 3, grades 5 and 4 are jumps and 3 is not. A jump candidate
                            // may use only rules whose XF_ISJUMPGRADE is "1", while the next grade
                            // up may use all of its rules.
                            bool isJump = MinGradeList.Where(s => s.XF_VIPGRADE.XF_SEQ < candidate.XF_VIPGRADE.XF_SEQ).Count() > 0;

                            //找到这个等级允许升级的标准列表，循环，检查是否达到列表要求的标准
                            var list = from a in UpGradeList
                                       where a.XF_GRADE == candidate.XF_VIPGRADE.XF_GRADE
                                           && (a.XF_ISJUMPGRADE == "1" || !isJump)
                                       select a;
                            foreach (XF_VIPGRADE_UPGRADE upgradeRule in list)
                            {
                                //明细要排除沉睡卡激活、调整、审核的积分；
                                DateTime start = SalesData.TxDateTime.Date, end = SalesData.TxDateTime.Date; ;

                                // The window starts and ends on the sale day. A period rule ("0")
                                // widens it according to XF_DATA_FORMAT, and a range rule uses the
                                // rule's own dates.
                                if (upgradeRule.XF_UPGRADE_TYPE == "0")
                                {
                                    switch (upgradeRule.XF_DATA_FORMAT)
                                    {
                                        // "M" covers whole calendar months, from the first day of
                                        // the month XF_QTY-1 months back to the last day of the
                                        // sale's month. Example: XF_QTY 3 with a sale in month 5
                                        // covers the start of month 3 through the end of month 5.
                                        case "M":
                                            start = DateTime.Parse(SalesData.TxDateTime.AddMonths((int)-upgradeRule.XF_QTY + 1).ToString("yyyy-MM-01"));
                                            end = DateTime.Parse(SalesData.TxDateTime.ToString("yyyy-MM-01")).AddMonths(1).AddDays(-1);
                                            break;
                                        // "RM" counts back exactly XF_QTY months from the sale
                                        // date. The end stays the sale day.
                                        case "RM":
                                            start = DateTime.Parse(SalesData.TxDateTime.AddMonths((int)-upgradeRule.XF_QTY).ToString("yyyy-MM-dd"));
                                            break;
                                        // "Y" covers whole calendar years, from 1 January of the
                                        // year XF_QTY-1 years back to 31 December of the sale's
                                        // year. XF_QTY 2 covers last year and this year.
                                        case "Y":
                                            start = DateTime.Parse(SalesData.TxDateTime.AddYears((int)-upgradeRule.XF_QTY + 1).ToString("yyyy-01-01"));
                                            end = DateTime.Parse(SalesData.TxDateTime.ToString("yyyy-12-31"));
                                            break;
                                        // "RY" counts back exactly XF_QTY years from the sale
                                        // date. The end stays the sale day.
                                        case "RY":
                                            start = DateTime.Parse(SalesData.TxDateTime.AddYears((int)-upgradeRule.XF_QTY).ToString("yyyy-MM-dd"));
                                            break;
                                        // Any other format, including "D", leaves both start and
                                        // end at the sale day.
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Range rules use the stored dates. VipGrade_UpGradeModify set
                                    // the end to the last second of its day, or kept
                                    // DateTime.MaxValue.Date.
                                    start = upgradeRule.EB_UPGRADE_EFFECTDATE;
                                    end = upgradeRule.EB_UPGRADE_EXPIRATIONDATE;
                                }

                                // Both totals count ledger rows whose XF_TXDATE falls inside the
                                // window, with both ends included.
                                decimal amt = ledgers.Where(s => s.XF_TXDATE >= start && s.XF_TXDATE <= end).Sum(s => s.XF_AMOUNT);
                                decimal bonus = ledgers.Where(s => s.XF_TXDATE >= start && s.XF_TXDATE <= end).Sum(s => s.XF_BONUS);
                                // The current sale is added on top of the stored totals, because
                                // it is not yet in the ledger when this runs.
                                amt = amt + SalesData.TotalAmount;
                                bonus = bonus + FinalBonus;
                                // Meeting either the amount threshold or the bonus threshold is
                                // enough. Reason takes the matching rule's ID, and the rest of
                                // this candidate's rules are skipped.
                                if (amt >= upgradeRule.XF_UPGRADEAMT || bonus >= upgradeRule.XF_UPGRADEBONUS)
                                {
                                    Reason = upgradeRule.XF_UPGRADE_ID;
                                    grade = candidate;
                                    break;
                                }
                            }
                            // Once a candidate qualifies, no lower candidate is tried.
                            if (grade != null)
                            {
                                break;
                            }
                        }
                        if (grade != null)
                        {
                            return grade.XF_VIPGRADE.XF_GRADE;
                        }
                    }

                }
            }
            // Reached when the cache is missing or empty, no higher grade exists, or no rule is
            // met. Reason is then left as the caller passed it.
            return "";

        }

        /// <summary>
        /// 将会员编码转为SQL字符串常量
        /// </summary>
        /// <param name="value">会员编码</param>
        /// <returns></returns>
        private static string SqlQuote(string value)
        {
            // Wraps the value in single quotes and doubles any quote inside it, so ab'c becomes
            // 'ab''c'. Null becomes ''. GetDayAmt_Bonus and ContinuedOrDownGrade use it to build
            // the IN list of member codes.
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// 获取会员订单的积分/金额
        /// </summary>
        /// <param name="Vip">会员基础信息</param>
        /// <param name="SalesData">单据信息</param>
        /// <param name="Action">动作类型</param>
        /// <param name="M_Days">消费天数</param>
        /// <returns></returns>
        private static VIPAmt_Bonus GetDayAmt_Bonus(Vip_BaseData Vip, Vip_SalesData SalesData, string Action, int M_Days)
        {
            DataAccess dbhelper = DBHelper.dataaccess;
            VIPAmt_Bonus amt = new VIPAmt_Bonus();
            // A member with merged accounts is summed over an IN list of the own code plus each
            // XF_BEMERGEVIPCODE. The list is built into the SQL text with string.Format, while the
            // circle and dates stay as parameters.
            if (Vip.XF_VIPMERGE_LIST.Count > 0)
            {
                string Vip_str = SqlQuote(Vip.XF_VIP.XF_VIPCODE);
                foreach (XF_VIPMERGELIST tmp in Vip.XF_VIPMERGE_LIST)
                {
                    Vip_str = Vip_str + "," + SqlQuote(tmp.XF_BEMERGEVIPCODE);
                }
                // Action picks which pair of columns is filled by alias: "day" fills Day_*,
                // "month" fills Month_*, and any other value fills Effect_*. The other fields of
                // the returned VIPAmt_Bonus keep their defaults.
                if (Action == "day")
                {
                    amt = dbhelper.GetTable(string.Format(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Day_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + @" Day_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode in ({0}) and b.XF_TXDATE=?", Vip_str), new List<dsParams>() { new dsParams("eb_circleid", Vip.XF_VIPCARD.EB_CIRCLEID), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date), new dsParams("xf_grade", Vip.XF_VIPCARD.XF_GRADE) }, null, CommandType.Text).ToList<VIPAmt_Bonus>(a => a).FirstOrDefault();
                }
                else if (Action == "month")
                {
                    // The period start is the sale date minus M_Days: MySQL uses date_sub, and
                    // other databases use date arithmetic "? -?". The parameters go in order
                    // circle, date, days, date, and BETWEEN includes both ends. Example: 30 days
                    // covers the 30 days before the sale day plus the sale day.
                    amt = dbhelper.GetTable(string.Format(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Month_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + " Month_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode in ({0}) and (b.XF_TXDATE between (" + (dbhelper.DBType == "MYSQL" ? "date_sub(?, interval ? day)" : "? -?") + ") and ?)", Vip_str), NH.getParam(new object[] { Vip.XF_VIPCARD.EB_CIRCLEID, SalesData.TxDateTime.Date, M_Days, SalesData.TxDateTime.Date }), null, CommandType.Text).ToList<VIPAmt_Bonus>(a => a).FirstOrDefault();
                }
                else
                {
                    // The effect window runs from the same calendar day one year earlier through
                    // the sale day.
                    amt = dbhelper.GetTable(string.Format(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Effect_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + " Effect_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode in ({0}) and (b.XF_TXDATE between ? and ?)", Vip_str), new List<dsParams>() { new dsParams("eb_circleid", Vip.XF_VIPCARD.EB_CIRCLEID), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date.AddYears(-1)), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date) }, null, CommandType.Text).ToList<VIPAmt_Bonus>(a => a).FirstOrDefault();
                }
            }
            else
            {
                // Without merged accounts, the member code is passed as a parameter instead of an
                // inline list. The windows are the same as in the merged branch.
                if (Action == "day")
                {
                    amt = dbhelper.GetTable(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Day_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + @" Day_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode=? and b.XF_TXDATE=?", new List<dsParams>() { new dsParams("eb_circleid", Vip.XF_VIPCARD.EB_CIRCLEID), new dsParams("xf_vipcode", Vip.XF_VIP.XF_VIPCODE), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date) }, null, CommandType.Text).ToList<VIPAmt_Bonus>(a => a).FirstOrDefault();
                }
                else if (Action == "month")
                {
                    // The positional parameters go circle, member code, date, day count, date,
                    // matching the ? order in this query.
                    amt = dbhelper.GetTable(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Month_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + " Month_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode=? and (b.XF_TXDATE between (" + (dbhelper.DBType == "MYSQL" ? "date_sub(?, interval ? day)" : "? -?") + ") and ?)", new List<dsParams>() { new dsParams("eb_circleid", Vip.XF_VIPCARD.EB_CIRCLEID), new dsParams("xf_vipcode", Vip.XF_VIP.XF_VIPCODE), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date), new dsParams("30", M_Days), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date) }, null, CommandType.Text).ToList<VIPAmt_Bonus>(a => a).FirstOrDefault();
                }
                else
                {
                    amt = dbhelper.GetTable(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Effect_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + " Effect_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode=? and (b.XF_TXDATE between ? and ?)", new List<dsParams>() { new dsParams("eb_circleid", Vip.XF_VIPCARD.EB_CIRCLEID), new dsParams("xf_vipcode", Vip.XF_VIP.XF_VIPCODE), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date.AddYears(-1)), new dsParams("XF_TXDATE", SalesData.TxDateTime.Date) }, null, CommandType.Text).ToList<VIPAmt_Bonus>(a => a).FirstOrDefault();
                }
            }
            // Only the first row of the result is mapped.
            return amt;
        }
        #endregion

        #region 更改会员等级ByTrans
        /// <summary>
        /// 更改会员等级ByTrans
        /// </summary>
        /// <param name="Vip">会员基础信息</param>
        /// <param name="NewGrade">更改后的等级</param>
        /// <param name="User">当前用户</param>
        /// <param name="MallId">项目</param> 
        /// <param name="Remark">备注</param> 
        /// <param name="Reason">原因类型</param> 
        /// <param name="GradeEnum">动作</param>
        /// <returns></returns>
        public static List<TransParams> ChangeGradeTrans(Vip_BaseData Vip, string NewGrade, string User, string MallId, string Remark, string Reason, VipGradeEnum GradeEnum)
        {
            List<TransParams> _Transparams = new List<TransParams>();
            Vip_GradeCompleteData VipGradeCompleteData = Public.GetVipGradeCompleteData();
            // NewGrade must be in the cached grade data. Its first match supplies XF_PERIOD for
            // the new expiry date.
            XF_VIPGRADE Grade = Validation.ObjCheckNull(Validation.ObjCheckNull(VipGradeCompleteData.VipGradeInfo.Where(a => a.XF_VIPGRADE.XF_GRADE == NewGrade).ToList(), "没有等级信息", "5006").FirstOrDefault(), "传入参数有误", "1003").XF_VIPGRADE;
            DateTime dt = DateTime.Now;
            // Expiry is worked out from the current time and the new grade's period. The card's
            // effect date is set to that same time, so a renewal that keeps the grade also starts
            // a new term.
            DateTime expirydate = Public.GetExpirydate(dt, Grade.XF_PERIOD);
            // The card row is updated by card number. Grade, expiry, effect date and last-modified
            // fields are all written with one shared timestamp.
            _Transparams.Add(new TransParams("update XF_VIPCARDLIST set XF_GRADE = ?, XF_EXPIRYDATE = ?, EB_LASTMODIFYBY = ?,EB_LASTMODIFY_DATETIME=?, XF_EFFECTDATE = ? where XF_VIPCARDNO = ?", new List<dsParams>() { new dsParams("XF_GRADE", NewGrade), new dsParams("XF_EXPIRYDATE", expirydate), new dsParams("EB_LASTMODIFYBY", User), new dsParams("EB_LASTMODIFY_DATETIME", dt), new dsParams("XF_EFFECTDATE", dt), new dsParams("XF_VIPCARDNO", Vip.XF_VIPCARD.XF_VIPCARDNO) }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
            XF_VIPLEDGER ledger = new XF_VIPLEDGER();
            // The ledger stores the VipGradeEnum value as its integer text. The original grade and
            // effect date come from the card as it was before the change.
            ledger.XF_TXTYPE = ((int)GradeEnum).ToString();
            ledger.XF_VIPCODE = Vip.XF_VIP.XF_VIPCODE;
            ledger.EB_CREATEBY = User;
            ledger.XF_TARGET = NewGrade;
            ledger.XF_ORIGINAL = Vip.XF_VIPCARD.XF_GRADE;
            ledger.EB_MALLID = MallId;
            ledger.XF_GRADE = NewGrade;
            ledger.XF_ORIGINAL_EFFECTDATE = Vip.XF_VIPCARD.XF_EFFECTDATE;
            ledger.XF_TARGET_EXPIRYDATE = expirydate;
            ledger.EB_CREATE_DATETIME = dt;
            ledger.EB_REMARK = Remark;
            ledger.XF_REASON = Reason;
            ledger.XF_TARGET_CARDNO = Vip.XF_VIPCARD.XF_VIPCARDNO;
            // Source and target card numbers are the same because only the grade changes, not the
            // card.
            ledger.XF_ORIGINAL_CARDNO = Vip.XF_VIPCARD.XF_VIPCARDNO;
            _Transparams.Add(ledger.GetAddTransParam());
            // The list is returned without running it. The caller adds it to its own batch and
            // runs the transaction.
            return _Transparams;
        }
        /// <summary>
        /// 更改会员等级
        /// </summary>
        /// <param name="VipCode">会员编码</param>
        /// <param name="NewGrade">更改后的等级</param>
        /// <param name="User">当前用户</param>
        /// <param name="MallId">项目</param>
        /// <param name="GradeEnum">动作</param>
        /// <param name="Remark">备注</param> 
        /// <returns></returns>
        public static bool ChangeGrade(string VipCode, string NewGrade, string User, string MallId, string Remark, VipGradeEnum GradeEnum)
        {
            DataAccess dbhelper = DBHelper.dataaccess;
            // The member's base data is loaded for this mall before the checks, and it provides
            // the card and original grade for the ledger entry.
            var BaseData = VIPLogic.GetVipBaseInfo(VipCode, MallId);
            // This entry point refuses VipGradeEnum.UpGrade with 1003. Any other action value is
            // written with an empty Reason.
            Validation.CheckExp(GradeEnum == VipGradeEnum.UpGrade, "传入参数有误", "1003");
            return dbhelper.TransRunQuery(ChangeGradeTrans(BaseData, NewGrade, User, MallId, Remark, "", GradeEnum), CommandType.Text);
        }
        #endregion

        #region 续卡降级
        /// <summary>
        /// 续卡降级(BUG，判断条件不加xf_mergevipcode变更为=)
        /// </summary>
        /// <param name="Continued">返回是否需要续卡</param>
        /// <param name="User">当前用户</param>
        /// <param name="MallId">项目</param> 
        /// <param name="Remark">备注</param>
        /// <param name="ExpiredVip">指定的会员集合</param>
        /// <returns></returns>
        public static bool ContinuedOrDownGrade(ref bool Continued, string User = "", string MallId = "", string Remark = "", List<Vip_CompleteData> ExpiredVip = null)
        {
            DataAccess dbhelper = DBHelper.dataaccess;
            List<TransParams> _Transparams = new List<TransParams>();
            // The cached grade data is required up front. Every card's renewal or downgrade is
            // decided against it.
            Vip_GradeCompleteData VipGradeCompleteData = Validation.ObjCheckNull(Public.GetVipGradeCompleteData(), "没有等级信息", "5006");
            // When no member list is passed, all expired members are fetched, so the batch covers
            // every expired card.
            if (ExpiredVip == null)
            {
                ExpiredVip = VIPLogic.GetExpiredVip("", "");
            }
            if (ExpiredVip != null && ExpiredVip.Count > 0)
            {
                foreach (Vip_CompleteData Vip in ExpiredVip)
                {
                    // For merged members, the own code and every merged code are put into one
                    // quoted IN list. Spending is then summed per card for its circle between the
                    // card's effect and expiry dates.
                    if (Vip.XF_VIPMERGE_LIST.Count > 0)
                    {
                        string vipcode = SqlQuote(Vip.XF_VIP.XF_VIPCODE);
                        foreach (XF_VIPMERGELIST mergevip in Vip.XF_VIPMERGE_LIST)
                        {
                            vipcode = vipcode + "," + SqlQuote(mergevip.XF_BEMERGEVIPCODE);
                        }
                        foreach (XF_VIPCARDLIST Card in Vip.XF_VIPCARD_LIST)
                        {
                            // The amount is read from the query and turned into a decimal with
                            // Convert.ToDecimal, then passed to the helper. The helper adds this
                            // card's renewal or downgrade to _Transparams and updates Continued.
                            decimal Effect_Amount = Convert.ToDecimal(dbhelper.GetStringValue(string.Format(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Effect_Amount," + SqlParse.IsNull("sum(b.xf_bonus)") + " Effect_Bonus from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode in ({0}) and (b.xf_txdate between ? and ?)", vipcode), new List<dsParams>() { new dsParams("eb_circleid", Card.EB_CIRCLEID), new dsParams("XF_TXDATE", Card.XF_EFFECTDATE), new dsParams("XF_TXDATE", Card.XF_EXPIRYDATE) }, CommandType.Text));
                            GetTransParams_ContinuedOrDownGrade(User, MallId, Remark, _Transparams, VipGradeCompleteData, Vip, Card, Effect_Amount, ref Continued);
                        }
                    }
                    else
                    {
                        foreach (XF_VIPCARDLIST Card in Vip.XF_VIPCARD_LIST)
                        {
                            // Members without merges sum only their own ledger rows over the same
                            // per-card window.
                            decimal Effect_Amount = Convert.ToDecimal(dbhelper.GetStringValue(@"select " + SqlParse.IsNull("sum(b.xf_amount)") + " Effect_Amount from xf_bonusledger b where b.XF_ACTION in ('S','T','E') and b.eb_circleid=? and b.xf_vipcode=? and (b.xf_txdate between ? and ?)", new List<dsParams>() { new dsParams("eb_circleid", Card.EB_CIRCLEID), new dsParams("xf_vipcode", Vip.XF_VIP.XF_VIPCODE), new dsParams("XF_TXDATE", Card.XF_EFFECTDATE), new dsParams("XF_TXDATE", Card.XF_EXPIRYDATE) }, CommandType.Text));
                            GetTransParams_ContinuedOrDownGrade(User, MallId, Remark, _Transparams, VipGradeCompleteData, Vip, Card, Effect_Amount, ref Continued);
                        }
                    }

                }
            }
            // Every card's change runs in one transaction. Continued holds the value set for the
            // last card processed, not a summary over all cards.
            return dbhelper.TransRunQuery(_Transparams, CommandType.Text);
        }
        /// <summary>
        /// 续卡降级(BUG，判断条件不加xf_mergevipcode变更为=)
        /// </summary>
        /// <param name="Continued">返回是否需要续卡</param>
        /// <param name="VipCode">会员编码</param>
        /// <param name="User">当前用户</param>
        /// <param name="MallId">项目</param>
        /// <param name="Remark">备注</param> 
        /// <returns></returns>
        public static bool ActivatingVipCard(ref bool Continued, string VipCode, string User, string MallId, string Remark)
        {
            List<Vip_CompleteData> ExpiredVip = new List<Vip_CompleteData>();
            // Renewal for one member reuses the batch path, restricted to that member's expired
            // cards in the given mall.
            ExpiredVip = VIPLogic.GetExpiredVip(VipCode, MallId);
            return ContinuedOrDownGrade(ref Continued, User, MallId, Remark, ExpiredVip);
        }
        /// <summary>
        /// 获取降级/续卡的事务对象队列
        /// </summary>
        /// <param name="User">当前用户</param>
        /// <param name="MallId">项目</param> 
        /// <param name="Remark">备注</param>  
        /// <param name="_Transparams">事务队列</param>
        /// <param name="GradeCompleteData">会员等级集合</param>
        /// <param name="Vip">会员信息</param>
        /// <param name="Card">会员卡信息</param>
        /// <param name="Effect_Amount">金额累计</param>
        /// <param name="Continued">是否需要续卡</param>
        private static void GetTransParams_ContinuedOrDownGrade(string User, string MallId, string Remark, List<TransParams> _Transparams, Vip_GradeCompleteData GradeCompleteData, Vip_CompleteData Vip, XF_VIPCARDLIST Card, decimal Effect_Amount, ref bool Continued)
        {

            // Any exception while handling this card is written to the database log and swallowed.
            // That card adds no TransParams, and the remaining cards still run.
            try
            {

                #region 续卡降级
                // This is the same JumpGrade switch as in GetUpGrade_Old. Here it controls how far
                // a downgrade may drop.
                EB_PARAMS VIPUpGradeParam = Public.Query_SysparamBySql((new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.Equal, Type = MType.String, value = "VIPGrade_UpGradeSetting" } })).FirstOrDefault();
                bool isJumpGrade = false;
                if (VIPUpGradeParam != null)
                {
                    if (VIPUpGradeParam.STR_VALUE == "JumpGrade")
                    {
                        isJumpGrade = true;
                    }
                }
                // The card's current grade must be in the cache. Its XF_CONTINUEDAMT is the
                // spending needed within the card term to keep the grade.
                var Card_Grade = Validation.ObjCheckNull(GradeCompleteData.VipGradeInfo.Where(a => a.XF_VIPGRADE.XF_GRADE == Card.XF_GRADE).ToList().FirstOrDefault(), "该会员没有有效的等级信息", "5001");
                decimal Continued_Amt = Card_Grade.XF_VIPGRADE.XF_CONTINUEDAMT;
                var Continued_Seq = Validation.ObjCheckNull(GradeCompleteData.VipGradeInfo.Where(a => a.XF_VIPGRADE.XF_GRADE == Card.XF_GRADE).ToList().FirstOrDefault(), "该会员没有有效的等级信息", "5001").XF_VIPGRADE.XF_SEQ;
                // The lowest sequence in the card's circle marks the bottom grade. If the circle
                // has no grades, FirstOrDefault returns null and the exception is handled by the
                // catch below.
                var Grade_MinSeq = (from a in GradeCompleteData.VipGradeInfo
                                    where a.XF_VIPGRADE.EB_CIRCLEID == Card.EB_CIRCLEID
                                    orderby a.XF_VIPGRADE.XF_SEQ
                                    select a).ToList().FirstOrDefault().XF_VIPGRADE.XF_SEQ;

                Vip_BaseData vip_base = new Vip_BaseData()
                {
                    XF_VIP = Vip.XF_VIP,
                    XF_VIPCARD = Card
                };
                VipGradeEnum GradeEnum = VipGradeEnum.KeepGrade;
                string Grade = Card.XF_GRADE;
                // A card drops only when its term spending is below the keep amount and it is not
                // already at the bottom grade. Example: with keep amounts 0, 500 and 2000 for
                // sequences 1 to 3, a sequence-3 card that spent 800 drops, and a sequence-1 card
                // never does.
                if (Effect_Amount < Continued_Amt && Grade_MinSeq != Continued_Seq)
                {
                    //降级
                    Continued = false;
                    GradeEnum = VipGradeEnum.DownGrade;
                    List<VipGradeInfo> QueryList = new List<VipGradeInfo>();
                    // With skipping on, the lower grades considered are those whose keep amount is
                    // met by the spending. In the example, with 800 spent, sequences 1 (keep 0)
                    // and 2 (keep 500) both qualify.
                    if (isJumpGrade)
                    {
                        //允许跳级（找满足续卡金额的下级等级）
                        QueryList = (from a in GradeCompleteData.VipGradeInfo
                                     where a.XF_VIPGRADE.XF_CONTINUEDAMT <= Effect_Amount
                                           && a.XF_VIPGRADE.EB_CIRCLEID == Card.EB_CIRCLEID
                                           && a.XF_VIPGRADE.XF_SEQ < Continued_Seq
                                     select a).ToList();
                    }
                    else
                    {
                        //不允许跳级（找下级的等级）
                        QueryList = (from a in GradeCompleteData.VipGradeInfo
                                     where a.XF_VIPGRADE.EB_CIRCLEID == Card.EB_CIRCLEID
                                           && a.XF_VIPGRADE.XF_SEQ < Continued_Seq
                                     select a).ToList();
                    }
                    // The first grade in QueryList order is chosen.
                    if (QueryList != null && QueryList.Count > 0)
                    {
                        // The pick follows cache order: the grade cache lists grades by sequence, highest first.
                        Grade = QueryList.FirstOrDefault().XF_VIPGRADE.XF_GRADE;
                    }
                    else
                    {
                        // If skipping leaves no lower grade whose keep amount is met, the card
                        // falls to the circle's lowest-sequence grade.
                        Grade = (from a in GradeCompleteData.VipGradeInfo
                                 where a.XF_VIPGRADE.EB_CIRCLEID == Card.EB_CIRCLEID
                                 orderby a.XF_VIPGRADE.XF_SEQ
                                 select a).ToList().FirstOrDefault().XF_VIPGRADE.XF_GRADE;
                    }
                    // A blank remark defaults to the downgrade label, and a given remark is kept.
                    Remark = string.IsNullOrEmpty(Remark) ? "降级" : Remark;
                }
                else
                {
                    //续卡（余额不受影响）
                    Continued = true;
                    // The grade stays the same, but ChangeGradeTrans still writes a new effect and
                    // expiry date and a KeepGrade ledger row, which renews the card.
                    Remark = string.IsNullOrEmpty(Remark) ? "续卡" : Remark;
                }
                // A missing user is written as "admin", and a missing mall falls back to the
                // card's own EB_MALLID.
                _Transparams.AddRange(ChangeGradeTrans(vip_base, Grade, string.IsNullOrEmpty(User) ? "admin" : User, string.IsNullOrEmpty(MallId) ? Card.EB_MALLID : MallId, Remark, "", GradeEnum));
                #endregion
            }
            catch (Exception ex)
            {
                // The log entry records member code, card number and current grade along with the
                // exception message, so a failed card can be found afterwards.
                common.WriteDBLog(User, "{ 续卡或降级的时候报错 }:VipCode:" + Vip.XF_VIP.XF_VIPCODE + ";CardNo:" + Card.XF_VIPCARDNO + ";Grade:" + Card.XF_GRADE, ex.Message, "GetTransParams_ContinuedOrDownGrade");
            }
        }
        #endregion
    }
}
