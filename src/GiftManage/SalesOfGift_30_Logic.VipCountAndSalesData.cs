/*
 * Works out how many more times a member may use a full-purchase gift rule, and collects the sales
 * tickets the member can submit against such a rule. The count method loads the rule and its rule
 * type. One SQL query then totals the member's ledger counts for today, this month, this year and
 * overall, once for the rule and once for its rule type. Remaining counts are the configured
 * limits minus those totals, narrowed from the overall limit down to the day. The sales method
 * checks its inputs, the rule's review state and its validity window, then fetches the member's
 * tickets in that window and keeps those from the rule's stores.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary.Validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 满赠逻辑层
    /// </summary>
    public static partial class SalesOfGift_30_Logic
    {


        /// <summary>
        /// 获取会员满赠可消费次数信息报表
        /// </summary>
        /// <param name="vipcode"></param>
        /// <param name="salesofgiftid"></param>
        /// <returns></returns>
        public static Vip_SalesOfGift_CountData GetVip_SalesOfGift_CountData(string vipcode, string salesofgiftid)
        {
            try
            {
                // Only the two day-level fields of the result are filled in below.
                Vip_SalesOfGift_CountData Sales = new Vip_SalesOfGift_CountData();

                // The rule must exist, and its type id must be non-empty before the type is
                // loaded, because the type's limits are combined with the rule's own limits below.
                XF_SALESOFGIFT salesofgift = Validation.ObjCheckNull(XF_SALESOFGIFT.GetByPK(salesofgiftid), "传入参数有误", "1003");//查询满赠规则

                Validation.CheckExp(string.IsNullOrEmpty(salesofgift.XF_SALESOFGIFTTYPEID), "系统参数异常", "1002");//有效性验证
                XF_SALESOFGIFTTYPE salesofgifttype = Validation.ObjCheckNull(XF_SALESOFGIFTTYPE.GetByPK(salesofgift.XF_SALESOFGIFTTYPEID), "系统参数异常", "1002");//查询满赠规则类型

                // Both branches build the same query, one in MySQL syntax and one using nvl,
                // decode and sysdate. Each half left-joins xf_vip to the member's ledger sums, so
                // a member with no ledger rows still gets a row of zeros. Half a filters by the
                // rule id, half b by the rule type id, and the inner join on vipcode puts both
                // halves in one row.
                string sql = DBHelper.dataaccess.DBType == "MYSQL" ? @"select SOG_NOWDAY,SOG_NOWMONTH,SOG_NOWYEAR,SOG_NOWSUM,SOG_TYPE_NOWDAY,SOG_TYPE_NOWMONTH,SOG_TYPE_NOWYEAR,SOG_TYPE_NOWSUM from (
(select v1.xf_vipcode,IFNULL(a1.SOG_NOWDAY,0) SOG_NOWDAY,IFNULL(a1.SOG_NOWMONTH,0) SOG_NOWMONTH,IFNULL(a1.SOG_NOWYEAR,0) SOG_NOWYEAR,IFNULL(a1.SOG_NOWSUM,0) SOG_NOWSUM from xf_vip v1 left join (
select xf_vipcode,
IFNULL(sum(case DATE_FORMAT(XF_EXCHANGE_DATETIME,'%Y-%m-%d') when DATE_FORMAT(now(),'%Y-%m-%d') then eb_count else 0 end),0) SOG_NOWDAY, 
IFNULL(sum(case DATE_FORMAT(XF_EXCHANGE_DATETIME,'%Y-%m') when DATE_FORMAT(now(),'%Y-%m') then eb_count else 0 end),0) SOG_NOWMONTH, 
IFNULL(sum(case DATE_FORMAT(XF_EXCHANGE_DATETIME,'%Y') when DATE_FORMAT(now(),'%Y') then eb_count else 0 end),0) SOG_NOWYEAR,
sum(eb_count) SOG_NOWSUM from XF_SALESOFGIFTLEDGER
where XF_VIPCODE=? and XF_SALESOFGIFTID=? group by xf_vipcode) a1 on a1.xf_vipcode=v1.xf_vipcode  where v1.XF_VIPCODE=? ) a ) inner join (
(select v2.xf_vipcode,IFNULL(b1.SOG_TYPE_NOWDAY,0) SOG_TYPE_NOWDAY,IFNULL(b1.SOG_TYPE_NOWMONTH,0) SOG_TYPE_NOWMONTH,IFNULL(b1.SOG_TYPE_NOWYEAR,0) SOG_TYPE_NOWYEAR,IFNULL(b1.SOG_TYPE_NOWSUM,0) SOG_TYPE_NOWSUM from xf_vip v2 left join (
select xf_vipcode,
IFNULL(sum(case DATE_FORMAT(XF_EXCHANGE_DATETIME,'%Y-%m-%d') when DATE_FORMAT(now(),'%Y-%m-%d') then eb_count else 0 end),0) SOG_TYPE_NOWDAY, 
IFNULL(sum(case DATE_FORMAT(XF_EXCHANGE_DATETIME,'%Y-%m') when DATE_FORMAT(now(),'%Y-%m') then eb_count else 0 end),0) SOG_TYPE_NOWMONTH, 
IFNULL(sum(case DATE_FORMAT(XF_EXCHANGE_DATETIME,'%Y') when DATE_FORMAT(now(),'%Y') then eb_count else 0 end),0) SOG_TYPE_NOWYEAR,
sum(eb_count) SOG_TYPE_NOWSUM from XF_SALESOFGIFTLEDGER
where XF_VIPCODE=? and XF_SALESOFGIFTTYPEID=? group by xf_vipcode) b1 on b1.xf_vipcode=v2.xf_vipcode  where v2.XF_VIPCODE=?) b )  on b.xf_vipcode=a.xf_vipcode"
: @"select SOG_NOWDAY,SOG_NOWMONTH,SOG_NOWYEAR,SOG_NOWSUM,SOG_TYPE_NOWDAY,SOG_TYPE_NOWMONTH,SOG_TYPE_NOWYEAR,SOG_TYPE_NOWSUM from (
(select v1.xf_vipcode,nvl(a1.SOG_NOWDAY,0) SOG_NOWDAY,nvl(a1.SOG_NOWMONTH,0) SOG_NOWMONTH,nvl(a1.SOG_NOWYEAR,0) SOG_NOWYEAR,nvl(a1.SOG_NOWSUM,0) SOG_NOWSUM from xf_vip v1 left join (
select xf_vipcode,
nvl(sum(decode(to_char(XF_EXCHANGE_DATETIME,'YYYY-MM-DD'),to_char(sysdate,'YYYY-MM-DD'),eb_count,0)),0) SOG_NOWDAY, 
nvl(sum(decode(to_char(XF_EXCHANGE_DATETIME,'YYYY-MM'),to_char(sysdate,'YYYY-MM'),eb_count,0)),0) SOG_NOWMONTH, 
nvl(sum(decode(to_char(XF_EXCHANGE_DATETIME,'YYYY'),to_char(sysdate,'YYYY'),eb_count,0)),0) SOG_NOWYEAR,
sum(eb_count) SOG_NOWSUM from XF_SALESOFGIFTLEDGER
where XF_VIPCODE=? and XF_SALESOFGIFTID=? group by xf_vipcode) a1 on a1.xf_vipcode=v1.xf_vipcode  where v1.XF_VIPCODE=? ) a ) inner join (
(select v2.xf_vipcode,nvl(b1.SOG_TYPE_NOWDAY,0) SOG_TYPE_NOWDAY,nvl(b1.SOG_TYPE_NOWMONTH,0) SOG_TYPE_NOWMONTH,nvl(b1.SOG_TYPE_NOWYEAR,0) SOG_TYPE_NOWYEAR,nvl(b1.SOG_TYPE_NOWSUM,0) SOG_TYPE_NOWSUM from xf_vip v2 left join (
select xf_vipcode,
nvl(sum(decode(to_char(XF_EXCHANGE_DATETIME,'YYYY-MM-DD'),to_char(sysdate,'YYYY-MM-DD'),eb_count,0)),0) SOG_TYPE_NOWDAY, 
nvl(sum(decode(to_char(XF_EXCHANGE_DATETIME,'YYYY-MM'),to_char(sysdate,'YYYY-MM'),eb_count,0)),0) SOG_TYPE_NOWMONTH, 
nvl(sum(decode(to_char(XF_EXCHANGE_DATETIME,'YYYY'),to_char(sysdate,'YYYY'),eb_count,0)),0) SOG_TYPE_NOWYEAR,
sum(eb_count) SOG_TYPE_NOWSUM from XF_SALESOFGIFTLEDGER
where XF_VIPCODE=? and XF_SALESOFGIFTTYPEID=? group by xf_vipcode) b1 on b1.xf_vipcode=v2.xf_vipcode  where v2.XF_VIPCODE=?) b )  on b.xf_vipcode=a.xf_vipcode";

                // The six parameters fill the question marks in textual order: member, rule id and
                // member for half a, then member, type id and member for half b.
                JObject jo = DBHelper.GetJObject(sql, NH.getParam(vipcode, salesofgiftid, vipcode, vipcode, salesofgifttype.XF_SALESOFGIFTTYPEID, vipcode));

                // A null result counts as zero usage in every column. Remaining overall count is
                // the configured maximum minus all ledger counts; for example, a type maximum of
                // 10 with 4 used gives 6.
                decimal typecounttonow = Convert.ToDecimal(salesofgifttype.XF_COUNT_MAX) - (jo == null ? 0 : jo["SOG_TYPE_NOWSUM"].Value<decimal>());//规则类型累计可消费次数（总账记录总数）
                decimal countnow = Convert.ToDecimal(salesofgift.XF_COUNT_MAX) - (jo == null ? 0 : jo["SOG_NOWSUM"].Value<decimal>());//当规则累计可消费次数（总账记录总数）

                decimal counttonowyear, counttonowmonth;
                // Each period's remaining count is the smallest of the wider period's remaining
                // count and of the type and rule limits for that period minus usage, so a tighter
                // outer limit caps the inner ones. For example, overall remaining counts of 6
                // (type) and 3 (rule) with year limits 8-2 and 4-2 give a year value of 2. Month
                // limits 3-1 and 5-1 then give min(2,2,4)=2, and day limits 1-1 and 2-1 give
                // min(2,0,1)=0.
                counttonowyear = new decimal[] { countnow, typecounttonow, Convert.ToDecimal(salesofgifttype.XF_COUNT_YEAR) - (jo == null ? 0 : jo["SOG_TYPE_NOWYEAR"].Value<decimal>()), Convert.ToDecimal(salesofgift.XF_COUNT_YEAR) - (jo == null ? 0 : jo["SOG_NOWYEAR"].Value<decimal>()) }.Min();//当年可消费次数
                counttonowmonth = new decimal[] { counttonowyear, Convert.ToDecimal(salesofgifttype.XF_COUNT_MONTH) - (jo == null ? 0 : jo["SOG_TYPE_NOWMONTH"].Value<decimal>()), Convert.ToDecimal(salesofgift.XF_COUNT_MONTH) - (jo == null ? 0 : jo["SOG_NOWMONTH"].Value<decimal>()) }.Min();//当月可消费次数
                Sales.Vip_Day_Over_Count = new decimal[] { counttonowmonth, Convert.ToDecimal(salesofgifttype.XF_COUNT_DAY) - (jo == null ? 0 : jo["SOG_TYPE_NOWDAY"].Value<decimal>()), Convert.ToDecimal(salesofgift.XF_COUNT_DAY) - (jo == null ? 0 : jo["SOG_NOWDAY"].Value<decimal>()) }.Min();//当天可消费次数
                // Used-today is the smaller of the rule's and the type's day totals; for example,
                // a rule total of 1 and a type total of 3 gives 1.
                Sales.Vip_Day_HasBeen_Count = (jo == null ? 0 : jo["SOG_NOWDAY"].Value<decimal>()) >= (jo == null ? 0 : jo["SOG_TYPE_NOWDAY"].Value<decimal>()) ? (jo == null ? 0 : jo["SOG_TYPE_NOWDAY"].Value<decimal>()) : (jo == null ? 0 : jo["SOG_NOWDAY"].Value<decimal>());//当天已经消费次数

                return Sales;

            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// Not used.
        /// </summary>
        private static object sales_locker = new object();
        /// <summary>
        /// 获取满赠提交数据  //日志表未存满赠红字票记录
        /// </summary>
        /// <returns></returns>
        public static List<VIP_SalesOfGift_SalesDataBySalesOfGiftId> GetSalesDataBySalesOfGiftId(string salesofgiftid, string vipcode, string mallid, string user)
        {
            // Starts as an empty list, so when the filters leave nothing the caller gets an empty
            // list, not null.
            List<VIP_SalesOfGift_SalesDataBySalesOfGiftId> List_salesdata_type = new List<VIP_SalesOfGift_SalesDataBySalesOfGiftId>();
            DataAccess access = DBHelper.dataaccess;
            try
            {
                // Each of the four arguments must be non-empty. The message carries this method's
                // name and the argument's name, and every one of these checks uses code 1009.
                Validation.CheckExp(string.IsNullOrEmpty(salesofgiftid), string.Format("【{0}】传入参数：{1} 不能为空",
                   MethodBase.GetCurrentMethod().Name, "salesofgiftid"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(vipcode), string.Format("【{0}】传入参数：{1} 不能为空",
                   MethodBase.GetCurrentMethod().Name, "vipcode"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(mallid), string.Format("【{0}】传入参数：{1} 不能为空",
                  MethodBase.GetCurrentMethod().Name, "mallid"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(user), string.Format("【{0}】传入参数：{1} 不能为空",
                  MethodBase.GetCurrentMethod().Name, "user"), "1009");

                Vip_BaseData vipbasedata = VIPLogic.GetVipBaseInfo(vipcode, mallid, "", true);//卡状态特殊验证
                // The loaded rule data also holds the rule's store list, which filters the tickets
                // below.
                SalesOfGiftCompleteData salesofgift_Data = Validation.ObjCheckNull(GetSalesOfGift(salesofgiftid, user), "传入参数有误", "1003");//满赠规则数据

                ExtensionMethod.Error(salesofgift_Data.XF_SALESOFGIFT.XF_ISREVIEW == "0", "该满赠规则未审核通过", "14004");//已审核规则才能使用
                // The rule is usable only while the current time lies between its effect and
                // expiration dates, both ends inclusive.
                Validation.CheckExp(salesofgift_Data.XF_SALESOFGIFT.EB_EFFECTDATE > DateTime.Now || salesofgift_Data.XF_SALESOFGIFT.EB_EXPIRATIONDATE < DateTime.Now, "该满赠规则不在有效期内", "14005");//不在有效期内规则

                //按规则有效期取小票，并按规则门店筛选
                List_salesdata_type = VIPGetSalesData_BySalesOfGift(vipcode, user, true, mallid, salesofgift_Data.XF_SALESOFGIFT.EB_EFFECTDATE.ToString(), salesofgift_Data.XF_SALESOFGIFT.EB_EXPIRATIONDATE.ToString()).ToList<VIP_SalesOfGift_SalesDataBySalesOfGiftId>().Join(salesofgift_Data.XF_SALESOFGIFTSTORE_List, l => l.EB_STOREID, r => r.EB_STOREID, (l, r) => l).ToList<VIP_SalesOfGift_SalesDataBySalesOfGiftId>();

                //满赠规则 是否支持多张小票 0串销 1并销
                if (salesofgift_Data.XF_SALESOFGIFT.XF_ISMULTIPLESHEETS == "0")
                    List_salesdata_type = List_salesdata_type.Where(o => o.RefTicketCode == null).ToList<VIP_SalesOfGift_SalesDataBySalesOfGiftId>();

            }
            catch (Exception ex)
            {

                throw ex;
            }
            // The list holds the member's tickets from the rule's validity window whose store
            // appears in the rule's store list, with one copy per matching store row. When
            // XF_ISMULTIPLESHEETS is "0", only tickets without a RefTicketCode remain.
            return List_salesdata_type;
        }


    }
}
