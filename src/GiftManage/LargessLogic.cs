/*
 * Maintains gift campaign records and reads them back. LargessModify collects parameterised SQL
 * steps in a list. For a delete the list holds a soft delete. For a create or update it holds the
 * deactivation of other records of the same type, then the record's own write, then a replacement
 * of its mall links. The whole list runs in one TransRunQuery call. GetVIPLargess returns the
 * records valid for a circle at a given time, GetVIPLargessList narrows all records to the circles
 * a user's data role reaches, and CheckVIPDataByLargess tests whether a member profile has every
 * required field filled.
 */
using CRM3_0.Model;
using EB_CORE;
using EBLibrary.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using VIPCoreLibrary.FactoryManage;

namespace VIPCoreLibrary.GiftManage
{
    public static class LargessLogic
    {
        /// <summary>
        /// 礼赠券 信息变动，包括新增、修改、删除
        /// </summary>
        /// <param name="Largess">礼赠券参数</param>
        /// <param name="Largess_Mall"></param>
        /// <param name="Type">1、礼赠券变动类型：新增、修改</param>
        /// <returns></returns>
        public static bool LargessModify(XF_VIPLARGESS Largess, List<XF_VIPLARGESS_MALL> Largess_Mall, OperationEnum Type)
        {
            DataAccess dbObj = DBHelper.dataaccess;
            // Collects every statement so that nothing reaches the database until the single
            // TransRunQuery call at the end.
            List<TransParams> trans = new List<TransParams>();
            //基础验证
            Validation.ObjCheckNull(Largess, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess"), "1009");
            // The expiry date is pushed to the last second of its own day, so a campaign set to
            // end on day D stays valid through 23:59:59 of D. This runs before the branch split,
            // so deletes also get the shifted value. An unset date (minimum value) is left as it
            // is, so the check below still refuses it.
            if (Largess.EB_EXPIRATIONDATE != DateTime.MinValue) Largess.EB_EXPIRATIONDATE = Largess.EB_EXPIRATIONDATE.AddDays(1).AddSeconds(-1);

            //需要事务处理的可以自行修改，这样可以放到一个事务中
            if (Type == OperationEnum.Delete)
            {
                // Parameters are positional, so their order must match the ? placeholders in the
                // SQL: modifier, then time, then ID.
                dsParams p = new dsParams();
                p.ColName = "EB_LASTMODIFYBY";
                p.Value = Largess.EB_LASTMODIFYBY;
                dsParams p2 = new dsParams();
                p2.ColName = "EB_LASTMODIFY_DATETIME";
                p2.Value = DateTime.Now;
                dsParams p3 = new dsParams();
                p3.ColName = "XF_LARGESSID";
                p3.Value = Largess.XF_LARGESSID;
                // A delete only flags the row as deleted and inactive. None of the field checks
                // below apply, so only a non-null Largess and its ID matter. Its mall links stay
                // in place because the link block further down runs only for create and update.
                trans.Add(new TransParams("update XF_VIPLARGESS set EB_ISDELETE='1',XF_ACTIVE='0',EB_LASTMODIFYBY=?,EB_LASTMODIFY_DATETIME=? where XF_LARGESSID=?", new List<dsParams>() { p, p2, p3 }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
            }
            else
            {
                // These field checks run only for create and update; each one rejects the call
                // with its code before any statement is collected.
                Validation.CheckExp(string.IsNullOrEmpty(Largess.XF_LARGESSID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.XF_LARGESSID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Largess.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.XF_DESCI"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Largess.XF_LARGESSTYPE), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.XF_LARGESSTYPE"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Largess.EB_CIRCLEID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.EB_CIRCLEID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(Largess.XF_ACTIVE), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.XF_ACTIVE"), "1009");
                Validation.CheckExp(Largess.EB_EFFECTDATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.EB_EFFECTDATE"), "1009");
                Validation.CheckExp(Largess.EB_EXPIRATIONDATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.EB_EXPIRATIONDATE"), "1009");
                // The count must be at least 1.
                Validation.CheckExp(Largess.EB_COUNT <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", System.Reflection.MethodBase.GetCurrentMethod().Name, "Largess.EB_COUNT"), "1010");

                if (Type == OperationEnum.Create)
                {
                    // New records always start undeleted.
                    Largess.EB_ISDELETE = "0";
                    Validation.CheckExp(new XF_VIPLARGESS { XF_LARGESSID = Largess.XF_LARGESSID }.Exist(), "礼赠ID已存在", "8002");
                    // A gift must give something: it is rejected when the bonus is zero or less
                    // and no ticket ID is set. Either one alone is enough.
                    Validation.CheckExp(Largess.XF_BONUS <= 0 && string.IsNullOrEmpty(Largess.XF_TICKETID), "礼赠必须设置赠送的积分或电子券ID", "8003");

                    //让其他相同 档期的活动失效
                    Largess.XF_ACTIVE = "1";
                    // A new record is forced active whatever the caller sent, so this step
                    // deactivates every other record of the same type. Its where clause has no
                    // circle or delete condition, so it reaches records in every circle.
                    dsParams p = new dsParams();
                    p.ColName = "EB_LASTMODIFYBY";
                    p.Value = Largess.EB_LASTMODIFYBY;
                    dsParams p2 = new dsParams();
                    p2.ColName = "EB_LASTMODIFY_DATETIME";
                    p2.Value = DateTime.Now;
                    dsParams p3 = new dsParams();
                    p3.ColName = "XF_LARGESSTYPE";
                    p3.Value = Largess.XF_LARGESSTYPE;
                    dsParams p4 = new dsParams();
                    p4.ColName = "XF_LARGESSID";
                    p4.Value = Largess.XF_LARGESSID;
                    trans.Add(new TransParams("update XF_VIPLARGESS set XF_ACTIVE='0',EB_LASTMODIFYBY=?,EB_LASTMODIFY_DATETIME=? where XF_LARGESSTYPE=? and XF_LARGESSID<>?", new List<dsParams>() { p, p2, p3, p4 }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                }

                if (Type == OperationEnum.Update)
                {
                    // On update, other records of the type are deactivated only when this record
                    // is being made active; saving it as inactive leaves them unchanged.
                    if (Largess.XF_ACTIVE == "1")
                    {
                        dsParams p = new dsParams();
                        p.ColName = "EB_LASTMODIFYBY";
                        p.Value = Largess.EB_LASTMODIFYBY;
                        dsParams p2 = new dsParams();
                        p2.ColName = "EB_LASTMODIFY_DATETIME";
                        p2.Value = DateTime.Now;
                        dsParams p3 = new dsParams();
                        p3.ColName = "XF_LARGESSTYPE";
                        p3.Value = Largess.XF_LARGESSTYPE;
                        dsParams p4 = new dsParams();
                        p4.ColName = "XF_LARGESSID";
                        p4.Value = Largess.XF_LARGESSID;
                        trans.Add(new TransParams("update XF_VIPLARGESS set XF_ACTIVE='0',EB_LASTMODIFYBY=?,EB_LASTMODIFY_DATETIME=? where XF_LARGESSTYPE=? and XF_LARGESSID<>?", new List<dsParams>() { p, p2, p3, p4 }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                    }
                }

                // The record's own insert or update comes after the deactivation step, whose
                // XF_LARGESSID<> condition already leaves this record out.
                trans.AddRange(Largess.OperationSQLTrans<XF_VIPLARGESS>(Type));
            }
            // A null Largess_Mall leaves the existing links untouched, while an empty list removes
            // them all: the delete is always added, but inserts are added only when rows exist.
            if (Largess_Mall != null && (Type == OperationEnum.Create || Type == OperationEnum.Update))
            {
                //先删除之前的关系
                dsParams pTrans1 = new dsParams();
                pTrans1.ColName = "XF_LARGESSID";
                pTrans1.Value = Largess.XF_LARGESSID;
                trans.Add(new TransParams("delete from XF_VIPLARGESS_MALL where XF_LARGESSID=?", new List<dsParams>() { pTrans1 }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                //再添加关系
                if (Largess_Mall.Count > 0)
                {
                    // Each link row is inserted as given; its XF_LARGESSID is not filled from
                    // Largess here, so the caller must set it to match.
                    trans.AddRange(Largess_Mall.OperationSQLTrans(OperationEnum.Create));
                }
            }
            // Returns TransRunQuery's result for the whole collected list.
            return dbObj.TransRunQuery(trans);
        }

        /// <summary>
        /// 获取该商圈下有效的礼赠
        /// </summary>
        /// <param name="CircleId">商圈编号</param>
        /// <param name="MallId">商场编号</param>
        /// <param name="TxDateTime">交易时间</param>
        /// <returns></returns>
        public static List<XF_VIPLARGESS> GetVIPLargess(string CircleId, string MallId, DateTime? TxDateTime = null)
        {
            // When no time is given, the current time is used.
            TxDateTime = TxDateTime.HasValue ? TxDateTime : DateTime.Now;
            EBLibrary.Validation.Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MallId"), "1009");
            // Both date bounds are inclusive, so a record whose expiry was moved to 23:59:59 on
            // day D still matches a transaction at 23:00 on D. Parameter order follows the
            // placeholders: circle, time, time.
            return SysbaseModel<XF_VIPLARGESS>.GetList("EB_ISDELETE='0' and XF_ACTIVE='1' and EB_CIRCLEID=? and EB_EFFECTDATE<=? and EB_EXPIRATIONDATE>=?", NH.getParam(CircleId, TxDateTime, TxDateTime));

        }

        /// <summary>
        /// Loads every mall and every gift record first, then narrows them in memory by the user's
        /// data role.
        /// </summary>
        public static List<XF_VIPLARGESS> GetVIPLargessList(string user)
        {
            DataAccess dbObj = DBHelper.dataaccess;
            List<EB_MALL> list_All_Mall = SysbaseModel<EB_MALL>.GetList();
            List<XF_VIPLARGESS> list_All_VIPLargess = SysbaseModel<XF_VIPLARGESS>.GetList();

            var user_Info = dbObj.GetTable("select * from eb_userinfo where STR_USER_CODE=?", new List<dsParams>() { new dsParams() { ColName = "STR_USER_CODE", Value = user } }).ToList<EB_USERINFO>().FirstOrDefault();
            // Users at level 1 get every record without any role lookup.
            if (user_Info.INT_LEVEL == 1) return list_All_VIPLargess;
            List<EB_DATA_ROLE_DETAIL> list_DataRoleDetail = dbObj.GetTable("select * from EB_DATA_ROLE_DETAIL where EB_ROLE_CODE=?", new List<dsParams>() { new dsParams() { ColName = "EB_ROLE_CODE", Value = user_Info.EB_DATAPERMIT } }).ToList<EB_DATA_ROLE_DETAIL>();
            // A single role row with circle "*" grants every record.
            if (list_DataRoleDetail.Where(s => s.EB_CIRCLEID == "*").Count() > 0)
            {
                return list_All_VIPLargess;
            }
            // The malls granted by ID, and the malls in any circle whose role row uses mall "*".
            List<EB_MALL> list_Mall_ById = list_All_Mall.Where(s => list_DataRoleDetail.Any(a => a.EB_MALLID == s.EB_MALLID)).ToList();
            List<EB_MALL> list_Mall_ByCircle = list_All_Mall.Where(s => list_DataRoleDetail.Where(q => q.EB_MALLID == "*").Any(a => a.EB_CIRCLEID == s.EB_CIRCLEID)).ToList();

            list_All_Mall = list_Mall_ById.Union(list_Mall_ByCircle).ToList();

            // A record is kept when its circle matches the circle of any allowed mall. Granting
            // one mall therefore exposes every record of that mall's circle: a row granting mall
            // M1 in circle C1 returns all records whose EB_CIRCLEID is C1.
            return list_All_VIPLargess.Where(s => list_All_Mall.Any(a => a.EB_CIRCLEID == s.EB_CIRCLEID)).ToList();
        }

        /// <summary>
        /// 检查会员信息完整度
        /// </summary>
        /// <param name="Vip"></param>
        /// <returns></returns>
        public static bool CheckVIPDataByLargess(this XF_VIP Vip)
        {
            // True only when all nine fields are filled; an unset birthday (minimum value) counts
            // as missing, and any one empty field gives false.
            Validation.CheckExp(Vip == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Vip"), "1009");
            if (!string.IsNullOrEmpty(Vip.XF_SURNAME)
             && !string.IsNullOrEmpty(Vip.XF_SEX)
             && Vip.EB_BIRTHDAY != DateTime.MinValue
             && !string.IsNullOrEmpty(Vip.XF_EDUCATIONLEVEL)
             && !string.IsNullOrEmpty(Vip.XF_JOB)
             && !string.IsNullOrEmpty(Vip.XF_INCOMERANGE)
             && !string.IsNullOrEmpty(Vip.XF_ADDRESS1)
             && !string.IsNullOrEmpty(Vip.XF_VIPEMAIL)
             && !string.IsNullOrEmpty(Vip.EB_DEFAULTMOBILE))
            {
                return true;
            }
            return false;
        }
    }
}
