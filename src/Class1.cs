/*
 * Runs one VIP sale: SalesMethod reads the member's basic data, then the grade growth and bonus
 * rule settings that depend on it, and sends its statement list to the database as one
 * transaction; MainPromo turns the sale into a string-keyed dictionary before querying.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.SalesManage;

namespace VIPCoreLibrary
{
    public class Class1
    {
        /// <summary>
        /// 销售核心方法，销售过程所需要做的事情统一
        /// </summary>
        /// <param name="data">销售信息</param>
        public static void SalesMethod(Vip_SalesData data)
        {
            var base_vip = TriggerDataCtl.GetVipBasicData(data.VipCode, data.MallId);          //获取vip数据
            // Both rule lookups take base_vip as well as the sale, so the member data must be read
            // before them.
            var GradeConfig = RuleCtl.GetGradeBonusConfig(base_vip, data);     //等级成长值配置
            var BonusRuleConfig = RuleCtl.GetBonusRuleConfig(base_vip, data);  //积分规则配置
            // The using block disposes the connection even if the transaction throws.
            using (DataAccess Ds = new DataAccess())
            {
                //生成多个事务的sql集合
                List<TransParams> li = new List<TransParams>();

                //生成销售记录
                li.Add(new TransParams("销售相关要插入的数据，例如销售记录，用掉的券，以及其他", null, false, "更新销售记录时异常", CommandType.Text));

                //事务执行
                Ds.TransRunQuery(li, CommandType.Text);
            }
        }
        public static void promo(Vip_SalesData obj)
        {
        }

        public static void MainPromo(Vip_SalesData param)
        {
            using (DataAccess Ds = new DataAccess())
            {
                var dic = Transform.JsonToObject<Dictionary<string, object>>(Transform.ObjectToJsonString(param));
                var dt = Ds.GetDynamicList("", null, false);
            }
        }

        public static void cal(Vip_SalesData obj, decimal money)
        {
        }


    }
}
