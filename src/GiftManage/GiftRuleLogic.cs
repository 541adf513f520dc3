/*
 * Stores gift-redemption rules and applies them at checkout. A save writes the rule's row to
 * XF_RULEMAIN and its mall and item rows to XF_RULECOLLECTION, all in one transaction, and a
 * delete only sets the rule's delete flag. For a user, the rule list and the detail view show
 * which rules and malls that user's data role covers. At checkout the code scans the rule set from
 * Public.GetGiftRuleCompleteData in list order and picks the first rule that fits the member,
 * mall, item and time. CalculateGift turns a rule's type and item values into a bonus and an
 * amount. All database work goes through the shared DBHelper.dataaccess object.
 */
using CRM3_0.Model;
using EBLibrary;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EB_CORE.Transform;
using System.Web;
using System.Data;
using VIPCoreLibrary.RuleFlowManage;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// Holds no state of its own. GetGiftRuleInfo depends on GetGiftRuleList for visibility and for
    /// the user level, and CheckGiftRule depends on CheckMatchingGiftRule to choose a rule.
    /// </summary>
    public static class GiftRuleLogic
    {
        #region 修改或保存礼品兑换规则（保存和修改）
        /// <summary>
        /// 修改或保存礼品兑换规则（保存和修改）
        /// </summary>
        /// <param name="Item_Rule">礼品兑换规则数据</param>
        /// <param name="Type">操作类型</param>
        /// <param name="Item_Rule_Mall_List">礼品兑换规则店铺</param>
        /// <param name="Item_Rule_InvolvedItem_List">礼品兑换规则商品</param>
        public static bool GiftRuleModify(EB_ITEM_RULE_HASPERMIT Item_Rule, OperationEnum Type, List<EB_ITEM_RULE_MALL_HASPERMIT> Item_Rule_Mall_List, List<EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT> Item_Rule_InvolvedItem_List)
        {
            // Statements are collected in Entity_list and nothing touches the database until
            // TransRunQuery runs the whole list. The return value is what that call returns.
            List<TransParams> Entity_list = new List<TransParams>();
            DataAccess dataaccess = DBHelper.dataaccess;

            // The null check must stay first, because every check after it reads members of
            // Item_Rule. Each failed check carries code 1009.
            Validation.CheckExp(Item_Rule == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Item_Rule.EB_ITEMRULEID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.EB_ITEMRULEID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Item_Rule.EB_ITEMRULEDESCI), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.EB_ITEMRULEDESCI"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Item_Rule.EB_TYPE), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.EB_TYPE"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Item_Rule.EB_MALLID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.EB_MALLID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Item_Rule.EB_LOGIC), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.EB_LOGIC"), "1009");
            // XF_SEQ must be 1 or more, so 0 and negative values are rejected.
            Validation.CheckExp(Item_Rule.XF_SEQ < 1, string.Format("【{0}】传入参数：{1} 不能小于等于零", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.XF_SEQ"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Item_Rule.EB_CIRCLEID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "item_rule.EB_CIRCLEID"), "1009");
            // This moves the end of the validity window to the last second of that day, so a
            // to-date at 00:00:00 becomes 23:59:59 of the same day. The midnight of
            // DateTime.MaxValue is left as it is, because adding a day to it would go past
            // DateTime.MaxValue and throw.
            Item_Rule.XF_TODATE = Item_Rule.XF_TODATE != DateTime.MaxValue.Date ? Item_Rule.XF_TODATE.AddDays(1).AddSeconds(-1) : DateTime.MaxValue.Date;

            //插入或者修改或者删除
            if (Type == OperationEnum.ADD || Type == OperationEnum.Update)
            {
                // Add and Update both store the rule as not deleted, so saving a rule that was
                // deleted through Update brings it back.
                Item_Rule.EB_ISDELETE = "0";

                if (Type == OperationEnum.ADD)
                {
                    // Both timestamps are set here only on ADD. On Update the caller's values are
                    // written as they arrive.
                    Item_Rule.EB_CREATE_DATETIME = System.DateTime.Now;
                    Item_Rule.EB_LASTMODIFY_DATETIME = System.DateTime.Now;
                    // On ADD the rule id must not exist yet in XF_RULEMAIN, otherwise error 18001
                    // is raised.
                    Validation.CheckExp(XF_RULEMAIN.ExistByPK(Item_Rule.EB_ITEMRULEID), "该礼品兑换规则ID已存在", "18001");
                }
            }
            else if (Type == OperationEnum.Delete)
            {
                // Delete is refused with 18007 while gift-use rows still refer to this rule.
                // Otherwise it becomes an Update that sets EB_ISDELETE to "1", so the row stays in
                // the table. Any other Type value reaches OperationSQLTrans unchanged.
                Validation.CheckExp(new EB_ITEM_GIFTUSEITEM { EB_ITEMRULEID = Item_Rule.EB_ITEMRULEID }.Exist(), "礼品兑换流水数据已有该礼品兑换规则的数据，所以不能删除", "18007");
                Type = OperationEnum.Update;
                Item_Rule.EB_ISDELETE = "1";
            }
            // Matching values are copied into the table entity, and then the rule id and
            // description are mapped to the XF_ names. EB_PERFORMTYPE is set to IT, which is the
            // value both list queries filter on, so a rule saved with another type would not be
            // listed.
            XF_RULEMAIN Entity = Item_Rule.ObjDeepClone<XF_RULEMAIN>();
            Entity.EB_QOH = 1;
            Entity.EB_QTY = 1;
            Entity.XF_RULEID = Item_Rule.EB_ITEMRULEID;
            Entity.XF_RULEDESCI = Item_Rule.EB_ITEMRULEDESCI;
            Entity.EB_PERFORMTYPE = CommonUtils.RulePerFormType.IT.ToString();
            // Every save marks the rule as reviewed by EB_CREATEBY at EB_CREATE_DATETIME. On
            // Update these are the creator values the caller passed in.
            Entity.XF_ISREVIEW = "1";
            Entity.XF_REVIEWBY = Item_Rule.EB_CREATEBY;
            Entity.XF_REVIEWBY_DATETIME = Item_Rule.EB_CREATE_DATETIME;
            // OperationSQLTrans builds the insert or update for the final Type, after a delete has
            // been turned into an update.
            Entity_list.AddRange(Entity.OperationSQLTrans<XF_RULEMAIN>(Type));
            //保存礼品兑换规则对应的店铺信息
            if (Item_Rule_Mall_List != null)
            {
                // A null mall list leaves the stored mall rows alone. An empty list deletes them
                // all, and a non-empty list replaces them. The delete is limited to rows of type
                // Mall, so the rule's item rows are not touched.
                Entity_list.Add(new TransParams("delete from XF_RULECOLLECTION where XF_RULEID=? and XF_COLLECTTYPE=?",
                    new List<dsParams>() { new dsParams("XF_RULEID", Item_Rule.EB_ITEMRULEID), new dsParams("XF_COLLECTTYPE", CommonUtils.CollectType.Mall.ToString()) }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
                if (Item_Rule_Mall_List.Count > 0)
                {
                    // Each new row takes XF_RULEID from that row's own EB_ITEMRULEID, not from
                    // Item_Rule, and XF_NCODE from the mall id.
                    List<XF_RULECOLLECTION> XF_RULECOLLECTION_List = Item_Rule_Mall_List.ObjValueClone<XF_RULECOLLECTION, EB_ITEM_RULE_MALL_HASPERMIT>((a, b) => { a.XF_RULEID = b.EB_ITEMRULEID; a.XF_NCODE = b.EB_MALLID; });
                    // The JSON round trip rebuilds the list as new objects from the serialized
                    // values before keys and types are set on them.
                    XF_RULECOLLECTION_List = Transform.JsonToObject<List<XF_RULECOLLECTION>>(Transform.ObjectToJsonString(XF_RULECOLLECTION_List));
                    // Each row gets its own fresh key, the Mall collect type and XF_SEQ 1.
                    XF_RULECOLLECTION_List.ForEach(a => { a.XF_RULECOLLECTIONID = EB_CORE.Helper.GetSingleUniqueKey(false); a.XF_COLLECTTYPE = CommonUtils.CollectType.Mall.ToString(); a.XF_SEQ = 1; });
                    // The inserts are added after the delete for the same rule and type. Because
                    // the transaction runs in list order, placing them before the delete would
                    // remove the rows just inserted.
                    Entity_list.AddRange(XF_RULECOLLECTION_List.GetAddTransParams());
                }
            }
            //保存礼品兑换规则对应的商品信息
            if (Item_Rule_InvolvedItem_List != null)
            {
                // This is the item version of the mall step above: null keeps the stored item
                // rows, an empty list clears them, and a non-empty list replaces them. Only rows
                // of type Item are deleted.
                Entity_list.Add(new TransParams("delete from XF_RULECOLLECTION where XF_RULEID=? and XF_COLLECTTYPE=?",
                        new List<dsParams>() { new dsParams("XF_RULEID", Item_Rule.EB_ITEMRULEID), new dsParams("XF_COLLECTTYPE", CommonUtils.CollectType.Item.ToString()) }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
                if (Item_Rule_InvolvedItem_List.Count > 0)
                {
                    // For item rows, XF_NCODE holds the item number, XF_ITEMNO.
                    List<XF_RULECOLLECTION> XF_RULECOLLECTION_List = Item_Rule_InvolvedItem_List.ObjValueClone<XF_RULECOLLECTION, EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT>((a, b) => { a.XF_RULEID = b.EB_ITEMRULEID; a.XF_NCODE = b.XF_ITEMNO; });
                    XF_RULECOLLECTION_List = Transform.JsonToObject<List<XF_RULECOLLECTION>>(Transform.ObjectToJsonString(XF_RULECOLLECTION_List));
                    // Each row gets a fresh key, the Item collect type and XF_SEQ 1, the same as
                    // the mall rows.
                    XF_RULECOLLECTION_List.ForEach(a => { a.XF_RULECOLLECTIONID = EB_CORE.Helper.GetSingleUniqueKey(false); a.XF_COLLECTTYPE = CommonUtils.CollectType.Item.ToString(); a.XF_SEQ = 1; });
                    Entity_list.AddRange(XF_RULECOLLECTION_List.GetAddTransParams());
                }
            }
            // The rule, mall and item statements run as one transaction.
            bool saved = dataaccess.TransRunQuery(Entity_list, CommandType.Text);

            // This call is made with the rule id after the transaction whether saved is true or
            // false. It is skipped only if TransRunQuery throws.
            Public.ClearRuleData(Entity.XF_RULEID);

            return saved;
        }
        #endregion

        #region 获取用户有权限的礼品兑换规则
        /// <summary>
        /// 获取用户有权限的礼品兑换规则
        /// </summary>
        /// <param name="User">用户编码</param>
        /// <param name="Int_Level">用户等级</param>
        public static List<EB_ITEM_RULE_HASPERMIT> GetGiftRuleList(string User, string CircleId, ref string Int_Level)
        {
            // The user's int_level is read and passed back through Int_Level. The branch taken
            // depends on it: exactly "1.00000" sees every IT rule in the circle, and any other
            // text, including an empty result, goes through the data-role query.
            DataAccess dataaccess = DBHelper.dataaccess;

            // Only User is checked. CircleId goes into the query as given.
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "user"), "1009");
            Int_Level = dataaccess.GetStringValue("select int_level from eb_userinfo where STR_USER_CODE=?",
                        new List<dsParams> { new dsParams("STR_USER_CODE", User) }, CommandType.Text);
            string sql = "";
            // This is a plain string comparison, so a level stored as "1" or "1.0" takes the
            // data-role branch.
            if (Int_Level == "1.00000")
            {
                //管理员有权限查看所有礼品兑换规则
                sql = @"SELECT XF_RULEID EB_ITEMRULEID,XF_RULEDESCI EB_ITEMRULEDESCI,'0' EB_ISDELETE,EB_CREATE_DATETIME,EB_CREATEBY,EB_LASTMODIFY_DATETIME,EB_LASTMODIFYBY,
                        '' XF_REMARK,EB_TYPE,XF_FROMDATE,XF_TODATE,EB_BIRTHFLAG,EB_WEEK,EB_DAYNUM,EB_LOGIC,EB_BIRTHMMFLAG,XF_SHIPPINGTIME,XF_VIPCONDITION,XF_GRADE,
                        XF_FROMVIPCARDNO,XF_TOVIPCARDNO,XF_SEX,EB_CIRCLEID,EB_MALLID,XF_SEQ,EB_BIRTHWEEKFLAG, '1' XF_HASPERMIT from XF_RULEMAIN where EB_PERFORMTYPE='IT' and EB_CIRCLEID=?";
                // In this branch every row is tagged XF_HASPERMIT '1', and rules with no mall rows
                // are included too.
                return dataaccess.GetTable(sql, new List<dsParams> { new dsParams("EB_CIRCLEID", CircleId) }, null, CommandType.Text).ToList<EB_ITEM_RULE_HASPERMIT>();
            }
            else
            {
                // For each rule, cnt counts its mall rows and scnt those outside the user's data
                // role; item rows are left out. A rule is listed only if at least one of its malls
                // is permitted. XF_HASPERMIT is '1' only when scnt is 0. For example, 3 malls with
                // 1 permitted give cnt 3 and scnt 2, so the rule is listed with '0'. Rules with no
                // mall rows drop out through the inner join.
                sql = @"SELECT H.XF_RULEID EB_ITEMRULEID,H.XF_RULEDESCI EB_ITEMRULEDESCI,'0' EB_ISDELETE,H.EB_CREATE_DATETIME,H.EB_CREATEBY,H.EB_LASTMODIFY_DATETIME,H.EB_LASTMODIFYBY,
                        '' XF_REMARK,H.EB_TYPE,H.XF_FROMDATE,H.XF_TODATE,H.EB_BIRTHFLAG,H.EB_WEEK,H.EB_DAYNUM,H.EB_LOGIC,H.EB_BIRTHMMFLAG,H.XF_SHIPPINGTIME,H.XF_VIPCONDITION,H.XF_GRADE,
                        H.XF_FROMVIPCARDNO,H.XF_TOVIPCARDNO,H.XF_SEX,H.EB_CIRCLEID,H.EB_MALLID,H.XF_SEQ,EB_BIRTHWEEKFLAG,CASE WHEN SCNT >= 1 THEN '0' ELSE '1' END XF_HASPERMIT FROM XF_RULEMAIN H
                        inner join (SELECT XF_RULEID, count(1) cnt, sum(case when S.EB_MALLID is null then 1 else 0 end) scnt  FROM XF_RULECOLLECTION D
                        LEFT JOIN (SELECT DISTINCT M.EB_MALLID FROM  EB_MALL M, EB_DATA_ROLE_DETAIL D, EB_USERINFO U
                        WHERE ((INT_LEVEL = 1) OR ((M.EB_CIRCLEID = D.EB_CIRCLEID OR D.EB_CIRCLEID = '*')
                        AND (M.EB_MALLID = D.EB_MALLID OR D.EB_MALLID = '*')  AND D.EB_ROLE_CODE = U.EB_DATAPERMIT)) AND U.STR_USER_CODE = ?) S ON D.XF_NCODE = S.EB_MALLID
                        where D.XF_COLLECTTYPE='Mall' GROUP BY XF_RULEID) D ON H.XF_RULEID = D.XF_RULEID
                        where cnt > scnt and H.EB_CIRCLEID=? and H.EB_PERFORMTYPE='IT'";
                // The placeholders are positional, so the user must come before the circle to
                // match the order of the two ? marks in the SQL.
                List<dsParams> dsParams_List = new List<dsParams>() { new dsParams("str_user_code", User), new dsParams("EB_CIRCLEID", CircleId) };
                return dataaccess.GetTable(sql, dsParams_List, null, CommandType.Text).ToList<EB_ITEM_RULE_HASPERMIT>();

            }
        }
        #endregion

        #region 获取礼品兑换规则的具体信息
        /// <summary>
        /// 获取礼品兑换规则的具体信息
        /// </summary>
        /// <param name="GiftruleId">规则ID</param>
        /// <param name="User">用户编码</param>
        public static VIPCoreLibrary.ComboModel.GiftRuleInfo_Info GetGiftRuleInfo(string GiftruleId, string User, string CircleId)
        {
            // Visibility is decided by GetGiftRuleList. If the rule is not in that user's list for
            // the circle, the lookup ends with error 18006. The same call returns Int_Level, which
            // picks the mall query below.
            DataAccess dataaccess = DBHelper.dataaccess;

            Validation.CheckExp(string.IsNullOrEmpty(GiftruleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "giftruleid"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "user"), "1009");
            string Int_Level = "";
            // FirstOrDefault gives null when the id is not listed, and ObjCheckNull turns that
            // null into the 18006 error.
            EB_ITEM_RULE_HASPERMIT Item_Rule = GetGiftRuleList(User, CircleId, ref Int_Level).Where(a => a.EB_ITEMRULEID == GiftruleId).FirstOrDefault().ObjCheckNull("获取礼品兑换规则信息有误,请检查该用户的数据权限", "18006");
            List<EB_ITEM_RULE_MALL_HASPERMIT> Item_Rule_Mall_List = new List<EB_ITEM_RULE_MALL_HASPERMIT>();
            // Both mall queries inner-join eb_mall, so a mall code with no eb_mall row is left
            // out. In this branch every mall that remains is flagged '1'.
            if (Int_Level == "1.00000")
            {
                Item_Rule_Mall_List = dataaccess.GetTable(@"select rm.XF_RULEID EB_ITEMRULEID,rm.XF_NCODE EB_MALLID,m.EB_NAME eb_mallname, '1' XF_HASPERMIT from XF_RULECOLLECTION rm inner join eb_mall m on m.eb_mallid=rm.XF_NCODE where rm.XF_RULEID=? and rm.XF_COLLECTTYPE='Mall'",
                                                new List<dsParams> { new dsParams("EB_ITEMRULEID", GiftruleId) }, null, CommandType.Text).ToList<EB_ITEM_RULE_MALL_HASPERMIT>();
            }
            else
            {
                // Every mall of the rule is returned exactly once. The flag is '1' when the user's
                // data role has a row that covers that mall (its circle or '*', and the mall or
                // '*'); otherwise the mall is '0'.
                Item_Rule_Mall_List = dataaccess.GetTable(@"select rm.XF_RULEID EB_ITEMRULEID,rm.XF_NCODE EB_MALLID,m.EB_NAME eb_mallname, '1' XF_HASPERMIT from XF_RULECOLLECTION rm inner join eb_mall m on m.eb_mallid=rm.XF_NCODE  where rm.XF_RULEID=? and rm.XF_COLLECTTYPE='Mall' and
                      exists 
                      (
                          select 1 from EB_DATA_ROLE_DETAIL 
                          where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                          and (eb_circleid = '*' or eb_circleid = m.eb_circleid) and (eb_mallid = '*' or eb_mallid = m.eb_mallid))
                      union all
                      select rm.XF_RULEID EB_ITEMRULEID,rm.XF_NCODE EB_MALLID,m.EB_NAME eb_mallname, '0' XF_HASPERMIT from XF_RULECOLLECTION rm inner join eb_mall m on m.eb_mallid=rm.XF_NCODE where rm.XF_RULEID=? and rm.XF_COLLECTTYPE='Mall' and
                      not exists 
                      (
                          select 1 from EB_DATA_ROLE_DETAIL 
                          where eb_role_code = (select eb_datapermit from eb_userinfo where str_user_code = ?)
                          and (eb_circleid = '*' or eb_circleid = m.eb_circleid) and (eb_mallid = '*' or eb_mallid = m.eb_mallid))
                ",
                new List<dsParams> { new dsParams("EB_ITEMRULEID1", GiftruleId), new dsParams("str_user_code1", User), new dsParams("EB_ITEMRULEID2", GiftruleId), new dsParams("str_user_code2", User) }, null, CommandType.Text)
                .ToList<EB_ITEM_RULE_MALL_HASPERMIT>();
            }

            // The left join keeps items that are missing from EB_ITEM_LIBRARY, and their
            // XF_ITEMDESCI comes back empty. Item_Rule.EB_ITEMRULEID equals GiftruleId because of
            // the earlier filter.
            List<EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT> Item_Rule_InvolvedItemList = dataaccess.GetTable("select ri.XF_RULEID EB_ITEMRULEID,ri.XF_NCODE XF_ITEMNO,ri.XF_AMOUNT,ri.XF_BONUS,ri.XF_DISCOUNT,i.XF_ITEMDESCI from XF_RULECOLLECTION ri left join EB_ITEM_LIBRARY i on i.XF_ITEMNO=ri.XF_NCODE where ri.XF_RULEID=? and ri.XF_COLLECTTYPE='Item'",
                new List<dsParams> { new dsParams("EB_ITEMRULEID", Item_Rule.EB_ITEMRULEID) }, null, CommandType.Text).ToList<EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT>();

            // The rule, its malls and its items are returned together for one rule id.
            return new VIPCoreLibrary.ComboModel.GiftRuleInfo_Info() { EB_ITEM_RULE = Item_Rule, EB_ITEM_RULE_MALL_List = Item_Rule_Mall_List, EB_ITEM_RULE_INVOLVEDITEM_List = Item_Rule_InvolvedItemList };
        }
        #endregion

        #region 校验礼品兑换规则（收银页面）
        /// <summary>
        /// 校验礼品兑换规则（收银页面）
        /// </summary>
        /// <param name="VipCode">会员卡号</param>
        /// <param name="ItemNo">商品编码</param>
        /// <param name="StoreId">店铺编码</param>
        /// <param name="TxDateTime">收银时间</param> 
        public static CheckGiftRuleResult CheckGiftRule(string VipCode, string ItemNo, string StoreId, DateTime TxDateTime)
        {
            // Result starts empty and is filled only when a rule, its mall and its item all match.
            // So a checkout with no applicable rule gets an empty result, not an error. Errors are
            // raised only for missing inputs, an unknown store or negative rule values.
            DataAccess dataaccess = DBHelper.dataaccess;
            CheckGiftRuleResult Result = new CheckGiftRuleResult();
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "vipcode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(ItemNo), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "itemno"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "storeid"), "1009");
            // The store is turned into its mall id, and rules are matched on that mall id, not on
            // the store.
            string mallid = dataaccess.GetStringValue("select eb_mallid from eb_store where eb_storeid=?", new List<dsParams> { new dsParams("eb_storeid", StoreId) }, CommandType.Text);
            // A store with no mall, or no store row at all, fails with 9001.
            Validation.CheckExp(string.IsNullOrEmpty(mallid), "没有有效的店铺信息", "9001");
            //会员基本信息
            VIPCoreLibrary.ComboModel.Vip_BaseData BaseData = VIPLogic.GetVipBaseInfo(VipCode, mallid, "", true);
            //获取礼品兑换规则
            GiftRuleCompleteData Data = Public.GetGiftRuleCompleteData();
            // Rules come from Public.GetGiftRuleCompleteData, not from a query here. A null or
            // empty set returns the empty Result.
            if (Data != null && Data.GiftRuleInfo != null && Data.GiftRuleInfo.Count > 0)
            {
                //获取符合条件的礼品兑换规则
                VIPCoreLibrary.ComboModel.GiftRuleInfo ResultInfo = CheckMatchingGiftRule(BaseData, ItemNo, mallid, Data, TxDateTime);
                // When nothing matches, CheckMatchingGiftRule returns a new GiftRuleInfo, not
                // null, so the EB_ITEM_RULE test is how this code detects a miss.
                if (ResultInfo != null && ResultInfo.EB_ITEM_RULE != null)
                {
                    //检查店铺
                    if (ResultInfo.EB_ITEM_RULE_MALL_List != null && ResultInfo.EB_ITEM_RULE_MALL_List.Count > 0)
                    {
                        // CheckMatchingGiftRule already required this mall and item, but the item
                        // row is looked up again here to read its values. When one item appears
                        // more than once, the first row is used.
                        EB_ITEM_RULE_MALL item_rule_mall = ResultInfo.EB_ITEM_RULE_MALL_List.Where(a => a.EB_MALLID == mallid).ToList().FirstOrDefault();
                        if (item_rule_mall != null)
                        {
                            //检查商品
                            EB_ITEM_RULE_INVOLVEDITEM item_rule_involveditem = ResultInfo.EB_ITEM_RULE_INVOLVEDITEM_List.Where(a => a.XF_ITEMNO == ItemNo).ToList().FirstOrDefault();
                            if (item_rule_involveditem != null)
                            {
                                // Only a negative value throws. EB_TYPE values other than "I0" to
                                // "I3" skip validation but still fill the result.
                                switch (ResultInfo.EB_ITEM_RULE.EB_TYPE)
                                {
                                    // I0 checks XF_BONUS and I1 checks XF_DISCOUNT.
                                    case "I0":
                                        Validation.CheckExp(item_rule_involveditem.XF_BONUS < 0, "礼品兑换规则的积分覆盖（纯积分）不能小于零", "18002");
                                        break;
                                    case "I1":
                                        Validation.CheckExp(item_rule_involveditem.XF_DISCOUNT < 0, "礼品兑换规则的折扣比例（纯积分）不能小于零", "18003");
                                        break;
                                    // I2 and I3 check only XF_AMOUNT, so a negative bonus or
                                    // discount passes for them.
                                    case "I2":
                                        Validation.CheckExp(item_rule_involveditem.XF_AMOUNT < 0, "礼品兑换规则的积分覆盖（积分+金额）的金额不能小于零", "18004");
                                        break;
                                    case "I3":
                                        Validation.CheckExp(item_rule_involveditem.XF_AMOUNT < 0, "礼品兑换规则的折扣比例（积分+金额）的金额不能小于零", "18005");
                                        break;

                                }
                                // The rule id is taken from the matched item row.
                                Result.EB_ITEMRULEID = item_rule_involveditem.EB_ITEMRULEID;
                                Result.EB_TYPE = ResultInfo.EB_ITEM_RULE.EB_TYPE;
                                Result.XF_AMOUNT = item_rule_involveditem.XF_AMOUNT;
                                Result.XF_BONUS = item_rule_involveditem.XF_BONUS;
                                Result.XF_DISCOUNT = item_rule_involveditem.XF_DISCOUNT;
                            }
                        }
                    }
                }
            }
            // When no rule applies, all fields of Result keep their defaults.
            return Result;
        }
        #endregion

        #region 获取复合条件的规则
        /// <summary>
        /// 获取复合条件的规则
        /// </summary>
        /// <param name="BaseData">会员基本信息</param>
        /// <param name="ItemNo">商品编码</param>
        /// <param name="MallId">店铺编码</param>
        /// <param name="Data">礼品兑换规则数据</param>
        /// <param name="TxDateTime">时间</param>
        private static VIPCoreLibrary.ComboModel.GiftRuleInfo CheckMatchingGiftRule(this VIPCoreLibrary.ComboModel.Vip_BaseData BaseData, string ItemNo, string MallId, VIPCoreLibrary.ComboModel.GiftRuleCompleteData Data, DateTime TxDateTime)
        {
            // This is written as an extension on Vip_BaseData but is called as a plain static
            // method. Only rules in the circle of the member's card are scanned, in list order,
            // and the first one to pass is returned, so that order decides which rule wins. Info
            // is the empty object returned when no rule passes.
            VIPCoreLibrary.ComboModel.GiftRuleInfo Info = new VIPCoreLibrary.ComboModel.GiftRuleInfo();
            List<VIPCoreLibrary.ComboModel.GiftRuleInfo> GiftList = Data.GiftRuleInfo.Where(a => a.EB_ITEM_RULE.EB_CIRCLEID == BaseData.XF_VIPCARD.EB_CIRCLEID).ToList();
            foreach (VIPCoreLibrary.ComboModel.GiftRuleInfo Gift in GiftList)
            {
                // The window test includes both ends. Because a save stores XF_TODATE as 23:59:59,
                // a sale late on the last day still falls inside.
                EB_ITEM_RULE Entity = Gift.EB_ITEM_RULE;
                //生效时间笼罩了TxDateTime
                if (Validation.BoolCombo(Entity, new bool[] { Entity.XF_FROMDATE <= TxDateTime, Entity.XF_TODATE >= TxDateTime }))
                {
                    //检查当前店铺，以及当前单明细项是否满足兑换规则
                    if (!(Gift.EB_ITEM_RULE_MALL_List.Where(a => a.EB_MALLID == MallId).ToList().Count == 0 || Gift.EB_ITEM_RULE_INVOLVEDITEM_List.Where(a => a.XF_ITEMNO == ItemNo).ToList().Count == 0))
                    {
                        // Any EB_LOGIC containing "No" returns the rule once date, mall and item
                        // pass, and no member or time condition is checked.
                        if (Entity.EB_LOGIC.Contains("No"))
                        {
                            //返回数据
                            return Gift;
                        }
                        // A rule whose logic has neither And nor Or throws 6005 right here. That
                        // stops the whole scan, even if a later rule would have matched.
                        Validation.CheckExp(!Entity.EB_LOGIC.Contains("And") && !Entity.EB_LOGIC.Contains("Or"), "促销积分规则的条件类型有误，只能是And或者Or", "6005");

                        // In And mode every condition that is set must hold. The first one that
                        // fails moves the scan on to the next rule, and a rule with no conditions
                        // set passes.
                        if (Entity.EB_LOGIC == CommonUtils.Logic.And.ToString())
                        {
                            //等级条件
                            if (!string.IsNullOrEmpty(Entity.XF_GRADE))
                            {
                                // Grade matching is a substring test, so a rule grade of "A,B"
                                // accepts a member graded "B".
                                if (!Entity.XF_GRADE.Contains(BaseData.XF_VIPCARD.XF_GRADE))
                                {
                                    continue;
                                }
                            }
                            //会员卡范围条件
                            if (!string.IsNullOrEmpty(Entity.XF_FROMVIPCARDNO) && !string.IsNullOrEmpty(Entity.XF_TOVIPCARDNO))
                            {
                                // The card range applies only when both ends are set, and both
                                // ends are included. Card numbers compare as text, so 150 lies
                                // between 1000 and 1999, while 2000 fails because "1999" sorts
                                // before it.
                                if (string.Compare(Entity.XF_FROMVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) > 0 ||
                                    string.Compare(Entity.XF_TOVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) < 0)
                                {
                                    continue;
                                }
                            }
                            //性别条件
                            if (!string.IsNullOrEmpty(Entity.XF_SEX))
                            {
                                // A sex value other than M, F or U throws 6006. Otherwise the
                                // member's sex must be exactly equal.
                                Validation.CheckExp(Entity.XF_SEX != "M" && Entity.XF_SEX != "F" && Entity.XF_SEX != "U", "促销积分规则的会员条件的会员性别有误，只能是F或者M或者U", "6006");
                                if (Entity.XF_SEX != BaseData.XF_VIP.XF_SEX)
                                {
                                    continue;
                                }
                            }
                            //生日条件
                            if (!string.IsNullOrEmpty(Entity.EB_BIRTHFLAG))
                            {
                                // Only "1" turns the birthday check on, and any other value that
                                // is set is ignored. The month and day are compared as text, so a
                                // sale on March 5 needs EB_BIRTHMMDD "0305".
                                if (Entity.EB_BIRTHFLAG == "1")
                                {
                                    //就算会员生日信息不是1900-01-01，只要是和当天月日相同即可
                                    if (BaseData.XF_VIP.EB_BIRTHMMDD != TxDateTime.ToString("MMdd"))
                                    {
                                        continue;
                                    }
                                }

                            }
                            //生日月条件
                            if (!string.IsNullOrEmpty(Entity.EB_BIRTHMMFLAG))
                            {
                                // XF_BIRTHDAYMM is compared as a number with the sale month, so
                                // March is 3.
                                if (Entity.EB_BIRTHMMFLAG == "1")
                                {
                                    //就算会员生日信息不是1900-01-01，只要是和当天月份相同即可
                                    if (BaseData.XF_VIP.XF_BIRTHDAYMM != Convert.ToDecimal(TxDateTime.Month))
                                    {
                                        continue;
                                    }
                                }
                            }
                            //星期条件
                            if (!string.IsNullOrEmpty(Entity.EB_WEEK))
                            {
                                // DayOfWeek is turned into 0 for Sunday up to 6 for Saturday and
                                // looked up in EB_WEEK as a substring. With "1,3,5", Monday,
                                // Wednesday and Friday pass.
                                if (!Entity.EB_WEEK.Contains(Convert.ToInt32(TxDateTime.DayOfWeek).ToString()))
                                {
                                    continue;
                                }
                            }
                            //天数条件
                            if (!string.IsNullOrEmpty(Entity.EB_DAYNUM))
                            {
                                // EB_DAYNUM is split on commas and each part is matched whole.
                                // With "1,15", day 15 passes and day 5 does not.
                                if (!Entity.EB_DAYNUM.Split(',').Contains(TxDateTime.Day.ToString()))
                                {
                                    continue;
                                }
                            }
                            //时段
                            if (!string.IsNullOrEmpty(Entity.XF_SHIPPINGTIME))
                            {
                                // Each comma-separated range is read at fixed positions as
                                // HH:mm:ss~HH:mm:ss. The start comes from offsets 0, 3 and 6, and
                                // the end from 1, 4 and 7 past the tilde. With 09:00:00~11:30:00,
                                // a sale at 10:15:00 passes, and empty parts such as one left by a
                                // trailing comma are skipped.
                                string[] Timerange_ss = Entity.XF_SHIPPINGTIME.Split(',');
                                bool match_Timerange = false;
                                foreach (string Timerange in Timerange_ss)
                                {
                                    if (!string.IsNullOrEmpty(Timerange))
                                    {
                                        TimeSpan Timerange_begin = new TimeSpan(Convert.ToInt32(Timerange.Substring(0, 2)), Convert.ToInt32(Timerange.Substring(3, 2)), Convert.ToInt32(Timerange.Substring(6, 2)));
                                        TimeSpan Timerange_end = new TimeSpan(Convert.ToInt32(Timerange.Substring(Timerange.IndexOf("~") + 1, 2)), Convert.ToInt32(Timerange.Substring(Timerange.IndexOf("~") + 4, 2)), Convert.ToInt32(Timerange.Substring(Timerange.IndexOf("~") + 7, 2)));
                                        if (Timerange_begin <= TxDateTime.TimeOfDay && Timerange_end >= TxDateTime.TimeOfDay)
                                        {
                                            match_Timerange = true;
                                            break;
                                        }
                                    }
                                }
                                // The rule is skipped when none of its ranges contains the sale
                                // time.
                                if (!match_Timerange)
                                {
                                    continue;
                                }

                            }

                            // Every condition that was set has passed.
                            return Gift;
                        }
                        else
                        {
                            // In Or mode the first condition that holds returns the rule. They are
                            // tried in this order: grade, card range, sex, birthday, birth month,
                            // weekday, day number, time range.
                            if (!string.IsNullOrEmpty(Entity.XF_GRADE))
                            {
                                if (Entity.XF_GRADE.Contains(BaseData.XF_VIPCARD.XF_GRADE))
                                {
                                    return Gift;
                                }
                            }

                            if (!string.IsNullOrEmpty(Entity.XF_FROMVIPCARDNO) && !string.IsNullOrEmpty(Entity.XF_TOVIPCARDNO))
                            {
                                if (string.Compare(Entity.XF_FROMVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) <= 0 &&
                                   string.Compare(Entity.XF_TOVIPCARDNO, BaseData.XF_VIPCARD.XF_VIPCARDNO) >= 0)
                                {
                                    return Gift;
                                }
                            }
                            if (!string.IsNullOrEmpty(Entity.XF_SEX))
                            {
                                // A bad sex value still throws 6006 in Or mode, but only when none
                                // of the grade or card conditions matched first.
                                Validation.CheckExp(Entity.XF_SEX != "M" && Entity.XF_SEX != "F" && Entity.XF_SEX != "U", "促销积分规则的会员条件的会员性别有误，只能是F或者M或者U", "6006");
                                if (Entity.XF_SEX == BaseData.XF_VIP.XF_SEX)
                                {
                                    return Gift;
                                }
                            }
                            if (!string.IsNullOrEmpty(Entity.EB_BIRTHFLAG))
                            {
                                //就算会员生日信息不是1900-01-01，只要是和当天月日相同即可
                                if (Entity.EB_BIRTHFLAG == "1")
                                {
                                    if (BaseData.XF_VIP.EB_BIRTHMMDD == TxDateTime.ToString("MMdd"))
                                    {
                                        return Gift;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(Entity.EB_BIRTHMMFLAG))
                            {
                                //就算会员生日信息不是1900-01-01，只要是和当天月份相同即可
                                if (Entity.EB_BIRTHMMFLAG == "1")
                                {
                                    if (BaseData.XF_VIP.XF_BIRTHDAYMM == Convert.ToDecimal(TxDateTime.Month))
                                    {
                                        return Gift;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(Entity.EB_WEEK))
                            {
                                if (Entity.EB_WEEK.Contains(Convert.ToInt32(TxDateTime.DayOfWeek).ToString()))
                                {
                                    return Gift;
                                }
                            }
                            if (!string.IsNullOrEmpty(Entity.EB_DAYNUM))
                            {
                                if (Entity.EB_DAYNUM.Split(',').Contains(TxDateTime.Day.ToString()))
                                {
                                    return Gift;
                                }
                            }

                            if (!string.IsNullOrEmpty(Entity.XF_SHIPPINGTIME))
                            {
                                string[] Timerange_ss = Entity.XF_SHIPPINGTIME.Split(',');
                                bool match_Timerange = false;
                                foreach (string Timerange in Timerange_ss)
                                {
                                    if (!string.IsNullOrEmpty(Timerange))
                                    {
                                        TimeSpan Timerange_begin = new TimeSpan(Convert.ToInt32(Timerange.Substring(0, 2)), Convert.ToInt32(Timerange.Substring(3, 2)), Convert.ToInt32(Timerange.Substring(6, 2)));
                                        TimeSpan Timerange_end = new TimeSpan(Convert.ToInt32(Timerange.Substring(Timerange.IndexOf("~") + 1, 2)), Convert.ToInt32(Timerange.Substring(Timerange.IndexOf("~") + 4, 2)), Convert.ToInt32(Timerange.Substring(Timerange.IndexOf("~") + 7, 2)));
                                        if (Timerange_begin <= TxDateTime.TimeOfDay && Timerange_end >= TxDateTime.TimeOfDay)
                                        {
                                            match_Timerange = true;
                                            break;
                                        }
                                    }
                                }
                                if (match_Timerange)
                                {
                                    return Gift;
                                }
                            }
                            else
                            {
                                // Without a time range, or with one that did not match, the scan
                                // moves to the next rule. So an Or rule with no conditions set
                                // never matches, unlike an And rule.
                                continue;
                            }

                        }
                    }
                }
            }

            // The empty GiftRuleInfo is returned when no rule in the circle passes.
            return Info;
        }
        #endregion
        #region 计算礼品卡的积分或金额
        /// <summary>
        /// 计算礼品卡的积分或金额
        /// </summary>
        public static GiftData CalculateGift(RuleData RD, RuleCollection RL, ParamData PD)
        {
            // Data keeps its defaults unless RD has both a rule id and a type and RL and PD are
            // both given. I0 and I2 copy the fixed values from RL. I1 and I3 take XF_DISCOUNT as a
            // percentage off the item's own values, and any other type leaves Data empty.
            GiftData Data = new GiftData();
            if (RD != null)
            {
                if (!string.IsNullOrEmpty(RD.XF_RULEID) && !string.IsNullOrEmpty(RD.EB_TYPE))
                {
                    if (RL != null && PD != null)
                    {
                        switch (RD.EB_TYPE)
                        {
                            case "I0":
                                Data.XF_BONUS = RL.XF_BONUS;
                                break;
                            case "I1":
                                // The sign of the discount is dropped. With decimal values, an
                                // item bonus of 200 and a discount of 25 or -25 give 200 - 200 ×
                                // 0.25 = 150.
                                Data.XF_BONUS = PD.Item.XF_BONUS - (PD.Item.XF_BONUS * (Math.Abs(RL.XF_DISCOUNT) / 100));
                                break;
                            case "I2":
                                Data.XF_BONUS = RL.XF_BONUS;
                                Data.XF_AMOUNT = RL.XF_AMOUNT;
                                break;
                            case "I3":
                                Data.XF_BONUS = PD.Item.XF_BONUS - (PD.Item.XF_BONUS * (Math.Abs(RL.XF_DISCOUNT) / 100));
                                // I3 cuts the item amount by the same percentage as the bonus, so
                                // an amount of 80 with a discount of 25 becomes 60.
                                Data.XF_AMOUNT = PD.Item.EB_AMOUNT - (PD.Item.EB_AMOUNT * (Math.Abs(RL.XF_DISCOUNT) / 100));
                                break;

                        }
                    }
                }
            }

            // Only the fields set by the matching case differ from their defaults.
            return Data;
        }
        #endregion
    }
}
