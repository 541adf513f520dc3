/*
 * Keeps coupon (ticket) setup data in the XF_TICKET tables. It reviews or un-reviews single
 * tickets and ticket batches, adds or modifies batches with a stock ledger entry, and adds,
 * modifies or soft-deletes ticket groups. It also reads ticket details for a mall. Writes either
 * run one UPDATE through RunQuery or build a list of TransParams that TransRunQuery runs together.
 * GetTicketInfo finds its ticket through GetTicketList, so a ticket that is outside the mall's
 * permitted list cannot be read through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EB_CORE.Transform;
using EBLibrary.Validation;
using EBLibrary;
using CRM3_0.Model;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.TicketManage
{
    public static partial class TicketLogic
    {
        /// <summary>
        /// Sets XF_ISREVIEW to '1' or '0' on one XF_TICKET row, with the same timestamp dt in the
        /// modify time and in the review or anti-review time. Un-reviewing writes the
        /// XF_ANTIREVIEWBY columns and leaves XF_REVIEWBY and its time as they were. The bool comes
        /// straight from RunQuery.
        /// </summary>
        public static bool ReviewByTicket(string TicketId, bool Review, string User)
        {
            // The cached entry is cleared before the parameter checks and the update, so it is
            // cleared even when a check rejects the call.
            common.ClearCache("TicketCompleteData");

            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;

            #endregion

            #region 参数校验

            Validation.CheckExp(string.IsNullOrEmpty(TicketId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "User"), "1009");
            #endregion

            #region 业务处理

            DateTime dt = DateTime.Now;

            if (Review)
            {
                 // The '?' placeholders are bound in list order, not by the dsParams names: time,
                 // user (EB_LASTMODIFYBY), user (XF_REVIEWBY), time, ticket id. Adding a column
                 // means inserting its parameter at the matching position.
                 return dataaccess.RunQuery("Update XF_TICKET set XF_ISREVIEW='1',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,XF_REVIEWBY=?,XF_REVIEWBY_DATETIME=? where XF_TICKETID=?", new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", dt),new dsParams("XF_ISREVIEWBY", User),new dsParams("XF_REVIEWBY", User),new dsParams("XF_REVIEWBY_DATETIME", dt), new dsParams("XF_TICKETID", TicketId) }, System.Data.CommandType.Text);
            }
            else {
                 return dataaccess.RunQuery("Update XF_TICKET set XF_ISREVIEW='0',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,XF_ANTIREVIEWBY=?,XF_ANTIREVIEWBY_DATETIME=? where XF_TICKETID=?", new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", dt),new dsParams("XF_ISREVIEWBY", User),new dsParams("XF_ANTIREVIEWBY", User),new dsParams("XF_ANTIREVIEWBY_DATETIME", dt), new dsParams("XF_TICKETID", TicketId) }, System.Data.CommandType.Text);
            }
            #endregion
        }

        /// <summary>
        /// Handles Add and Modify for one ticket batch and commits the queued statements in one
        /// TransRunQuery call. For any other OperationEnum value, nothing is queued and an empty
        /// list is passed on.
        /// </summary>
        public static bool TicketBatchModify(XF_TICKET_BATCH Batch, OperationEnum Type)
        {

            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;
            List<TransParams> TransParams_List = new List<TransParams>();
            #endregion

            #region 参数校验
            Validation.CheckExp(Batch == null, "没有券批次信息", "7055");
            Validation.CheckExp(Batch.EB_FROMDATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.EB_FROMDATE"), "1009");
            Validation.CheckExp(Batch.EB_TODATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.EB_TODATE"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Batch.XF_BATCHID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.XF_TICKETID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Batch.XF_TICKETID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.XF_TICKETID"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Batch.EB_CREATEBY), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.EB_CREATEBY"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Batch.EB_LASTMODIFYBY), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.EB_LASTMODIFYBY"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Batch.XF_BATCHNAME), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.XF_BATCHNAME"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Batch.EB_EFFECTMODE), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Batch.EB_EFFECTMODE"), "1009");
            // In effect mode "0" the batch needs a fixed use window: both use dates must be set.
            // In any other mode it needs a period of at least 1 instead.
            if (Batch.EB_EFFECTMODE == "0")
            {
                Validation.CheckExp(Batch.EB_USE_EFFECTDATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Ticket.EB_USE_EFFECTDATE"), "1009");
                Validation.CheckExp(Batch.EB_USE_EXPIRATIONDATE == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Ticket.EB_USE_EXPIRATIONDATE"), "1009");
            }
            else
            {
                Validation.CheckExp(Batch.EB_EFFECTPERIOD < 1, string.Format("【{0}】传入参数：{1} 不能小于等于零", System.Reflection.MethodBase.GetCurrentMethod().Name, "Ticket.EB_EFFECTPERIOD"), "1010");
            }
            Validation.CheckExp(Batch.EB_QTY < 0, "传入参数有误", "1003");
            Validation.CheckExp(Batch.EB_QOH < 0, "传入参数有误", "1003");

            // A new batch is stored as already reviewed by its creator. Its on-hand stock EB_QOH
            // is reset to EB_QTY, so a caller's EB_QOH is checked for being negative but is not
            // stored on Add.
            if (Type == OperationEnum.Add)
            {
                string ReviewState = "1";
                Batch.XF_ISREVIEW = ReviewState;
                if (ReviewState == "1")
                {
                    //如果审核状态为已审核   就直接插入 审核人 与审核日期
                    Batch.XF_REVIEWBY = Batch.EB_CREATEBY;
                    // The review time is the moment of insertion, as the creation time set below.
                    Batch.XF_REVIEWBY_DATETIME = DateTime.Now;
                }

                Batch.EB_CREATE_DATETIME = DateTime.Now;
                Batch.EB_LASTMODIFY_DATETIME = DateTime.Now;
                Batch.EB_QOH = Batch.EB_QTY;
                TransParams_List.AddRange(CRMCommon.OperationSQLTrans<XF_TICKET_BATCH>(Batch, Type));
            }
            else if (Type == OperationEnum.Modify)
            {
                // Modify works on the stored row and not on the caller's object, so the stored
                // stock can be compared with the requested stock.
                XF_TICKET_BATCH xtb = dataaccess.GetTable("select * from XF_TICKET_BATCH where xf_batchid=?", new List<dsParams>() { new dsParams("xf_batchid", Batch.XF_BATCHID) }, null, System.Data.CommandType.Text).ToList<XF_TICKET_BATCH>().FirstOrDefault();
                Validation.CheckExp(xtb == null, "没有券批次信息", "7044");
                // Stock may only be lowered here. For example, stored 100 and requested 80 writes
                // a ledger row with EB_QOH = -20. Requesting 120 is rejected with code 7066, and
                // an equal value writes no ledger row.
                if (Batch.EB_QOH != xtb.EB_QOH)
                {
                    Validation.CheckExp(Batch.EB_QOH > xtb.EB_QOH, "券批次当前库存数量大于要修改的库存数量", "7066");
                    XF_TICKET_BATCH_LEDGER xbl = new XF_TICKET_BATCH_LEDGER
                    {
                        XF_BATCHID = Batch.XF_BATCHID,
                        XF_TICKETID = Batch.XF_TICKETID,
                        EB_QOH = Batch.EB_QOH - xtb.EB_QOH,
                        EB_CREATEBY = Batch.EB_LASTMODIFYBY,
                        EB_CREATE_DATETIME = DateTime.Now,
                        
                    };
                    // The ledger insert is queued before the batch update, and both run in the
                    // same TransRunQuery call at the end.
                    TransParams_List.Add(xbl.GetAddTransParam());//添加台账
                }

                xtb.XF_BATCHNAME = Batch.XF_BATCHNAME;
                xtb.EB_LASTMODIFYBY = Batch.EB_LASTMODIFYBY;
                // Only the name, stock, date and effect-mode fields are copied from the input, and
                // the modify time is now. Other columns keep the values just read, so a Modify call
                // cannot change XF_TICKETID, review state or EB_QTY through this path.
                xtb.EB_LASTMODIFY_DATETIME = DateTime.Now;
                xtb.EB_QOH = Batch.EB_QOH;
                xtb.EB_FROMDATE = Batch.EB_FROMDATE;
                xtb.EB_TODATE = Batch.EB_TODATE;
                xtb.EB_USE_EFFECTDATE = Batch.EB_USE_EFFECTDATE;
                xtb.EB_USE_EXPIRATIONDATE = Batch.EB_USE_EXPIRATIONDATE;
                xtb.EB_EFFECTMODE = Batch.EB_EFFECTMODE;
                xtb.EB_EFFECTPERIOD = Batch.EB_EFFECTPERIOD;

                TransParams_List.AddRange(CRMCommon.OperationSQLTrans<XF_TICKET_BATCH>(xtb, Type));


            }
            return dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text);
            #endregion





        }

        /// <summary>
        /// Same as ReviewByTicket but for XF_TICKET_BATCH keyed by XF_BATCHID, with the same
        /// positional parameter order. It does not clear the TicketCompleteData cache.
        /// </summary>
        public static bool ReviewByTicketBatch(string BatchId, bool Review, string User)
        {
            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;

            #endregion

            #region 参数校验

            Validation.CheckExp(string.IsNullOrEmpty(BatchId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BatchId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "User"), "1009");
            #endregion

            #region 业务处理

            DateTime dt = DateTime.Now;

            if (Review)
            {
                 return dataaccess.RunQuery("Update XF_TICKET_BATCH set XF_ISREVIEW='1',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,XF_REVIEWBY=?,XF_REVIEWBY_DATETIME=? where XF_BATCHID=?", new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", dt),new dsParams("XF_ISREVIEWBY", User),new dsParams("XF_REVIEWBY", User),new dsParams("XF_REVIEWBY_DATETIME", dt), new dsParams("XF_BATCHID", BatchId) }, System.Data.CommandType.Text);
            }
            else
            {
                 return dataaccess.RunQuery("Update XF_TICKET_BATCH set XF_ISREVIEW='0',EB_LASTMODIFY_DATETIME=?,EB_LASTMODIFYBY=?,XF_ANTIREVIEWBY=?,XF_ANTIREVIEWBY_DATETIME=? where XF_BATCHID=?", new List<dsParams>() { new dsParams("EB_LASTMODIFY_DATETIME", dt),new dsParams("XF_ISREVIEWBY", User),new dsParams("XF_ANTIREVIEWBY", User),new dsParams("XF_ANTIREVIEWBY_DATETIME", dt), new dsParams("XF_BATCHID", BatchId) }, System.Data.CommandType.Text);
            }
            #endregion
        }

        /// <summary>
        /// Applies one operation to every group in the list in a single TransRunQuery call. Delete
        /// is a soft delete: the rows are written as a Modify with EB_ISDELETE = "1".
        /// </summary>
        public static bool TicketGroupModify(List<XF_TICKETGROUP> TicketGroup_List, OperationEnum Type)
        {
            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;
            List<TransParams> TransParams_List = new List<TransParams>();
            #endregion

            #region 参数校验
            // The list must hold at least one group. Each group is then checked in turn, and the
            // loop changes the caller's objects while it checks them, so groups before a failing
            // one are already altered.
            Validation.CheckExp(TicketGroup_List == null || TicketGroup_List.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketGroup"), "1009");
            foreach (XF_TICKETGROUP TicketGroup in TicketGroup_List)
            {
                Validation.CheckExp(string.IsNullOrEmpty(TicketGroup.XF_TICKETGROUPID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketGroup.XF_TICKETGROUPID"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(TicketGroup.EB_CREATEBY), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketGroup.EB_CREATEBY"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(TicketGroup.EB_LASTMODIFYBY), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketGroup.EB_LASTMODIFYBY"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(TicketGroup.XF_DESCI), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketGroup.XF_DESCI"), "1009");
                if (Type == OperationEnum.Delete)
                {
                    // A group that any XF_TICKET still refers to cannot be deleted.
                    Validation.CheckExp(new XF_TICKET { XF_TICKETGROUPID = TicketGroup.XF_TICKETGROUPID }.Exist(), string.Format("该组别：{0}已经有操作记录，所以不能删除", TicketGroup.XF_TICKETGROUPID), "7036");
                    TicketGroup.EB_ISDELETE = "1";
                }
                else
                {
                    // Add and Modify both force EB_ISDELETE to "0", so a Modify also restores a
                    // soft-deleted group. Only Add sets the create and modify times here.
                    TicketGroup.EB_ISDELETE = "0";
                    if (Type == OperationEnum.Add)
                    {
                        TicketGroup.EB_CREATE_DATETIME = DateTime.Now;
                        TicketGroup.EB_LASTMODIFY_DATETIME = DateTime.Now;
                        // The duplicate-id check for Add runs after the timestamps are set and
                        // rejects an id that already exists in XF_TICKETGROUP.
                        Validation.CheckExp(new XF_TICKETGROUP { XF_TICKETGROUPID = TicketGroup.XF_TICKETGROUPID }.Exist(), "该电子券组别编号已存在，请更换编号", "7053");
                    }
                }
            }


            // From here on Delete is treated as Modify, so OperationSQLTrans builds UPDATEs that
            // carry EB_ISDELETE = "1" rather than DELETE statements.
            if (Type == OperationEnum.Delete)
                Type = OperationEnum.Modify;

            #endregion

            #region 业务处理

            TransParams_List.AddRange(CRMCommon.OperationSQLTrans<XF_TICKETGROUP>(TicketGroup_List, Type));
            #endregion

            #region 业务处理

            return dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text);
            #endregion
        }

        /// <summary>
        /// 查询电子券信息
        /// 根据mallid进行编号权限过滤
        /// </summary>
        public static List<XF_TICKET_HASPERMIT> GetTicketList(string User, string MallId, ref string Int_Level)
        {
            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;

            #endregion

            #region 参数校验
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "user"), "1009");
            #endregion

            #region 业务处理

            // Int_Level is returned through ref as the user's int_level from eb_userinfo. The
            // ticket query below does not use it.
            Int_Level = dataaccess.GetStringValue("select int_level from eb_userinfo where STR_USER_CODE=?", new List<dsParams>() { new dsParams("STR_USER_CODE", User) }, System.Data.CommandType.Text);

            string selectMall_sql = "";
            // MallId must match an EB_CIRCLEID in the cached mall data, otherwise the call fails
            // with 10001 before any ticket query.
            EB_MALL mallObj = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(p => p.EB_CIRCLEID == MallId).FirstOrDefault(), "不是有效的项目号", "10001");

            // Only non-deleted tickets of this mall that are linked to at least one rule with
            // EB_PERFORMTYPE 'TU' are listed. DISTINCT removes duplicates when a ticket has
            // several such rules. Every row starts with XF_HASPERMIT '1'.
            selectMall_sql = @"SELECT distinct H.*, '1' XF_HASPERMIT FROM XF_TICKET H
                inner join XF_RULEMAIN_TICKET RT on RT.XF_TICKETID=H.XF_TICKETID
                inner join XF_RULEMAIN R on r.xf_ruleid=rt.xf_ruleid and r.EB_PERFORMTYPE='TU'
                where H.EB_ISDELETE='0' and H.EB_CIRCLEID=?";

            // The DataTable is passed through DataPermit.FilterPermitDt with MallId before it is
            // mapped to XF_TICKET_HASPERMIT, and the mapping returns each object unchanged.
            List<XF_TICKET_HASPERMIT> Ticket_List = DataPermit.FilterPermitDt(dataaccess.GetTable(selectMall_sql, new List<dsParams>() { new dsParams("EB_CIRCLEID", mallObj.EB_CIRCLEID) }, null, System.Data.CommandType.Text), MallId).ToList<XF_TICKET_HASPERMIT>((p) =>
            {
                return p;
            });
            return Ticket_List;

            #endregion
        }




        /// <summary>
        /// 获取现金券基本信息
        /// </summary>
        public static TicketInfo_Info GetTicketInfo(string TickId, string MallId, string User)
        {
            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;

            #endregion

            #region 参数校验
            Validation.CheckExp(string.IsNullOrEmpty(TickId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "tickid"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "user"), "1009");

            #endregion

            #region 业务处理

            string Int_Level = "";
            // Finding the ticket through GetTicketList applies the same mall and TU-rule
            // filtering. An id outside that list fails with 1003 even if the ticket exists. The
            // Int_Level it returns is not used here.
            XF_TICKET_HASPERMIT XF_TICKET = Validation.ObjCheckNull(GetTicketList(User, MallId, ref Int_Level).Where(p => p.XF_TICKETID == TickId).FirstOrDefault(), "传入参数有误", "1003");
            // The XF_HASPERMIT value of '1' from the list query is replaced with the result of
            // DataPermit.WritePermit for this ticket.
            XF_TICKET.XF_HASPERMIT = DataPermit.WritePermit<XF_TICKET_HASPERMIT>(XF_TICKET);

            List<XF_TICKETSTORE_HASPERMIT> XF_TICKETSTORE_List = new List<XF_TICKETSTORE_HASPERMIT>();
            // Store rows come from the 'Store' collection entries of the ticket's TU rules. The
            // left join keeps a store code that has no eb_store row, with a null name.
            XF_TICKETSTORE_List = dataaccess.GetTable(@"select distinct RC.XF_RULEID,RC.XF_RULECOLLECTIONID,RT.XF_TICKETID,RC.XF_NCODE EB_STOREID,s.EB_NAME xf_storename,RC.XF_ACTIVE, '1' XF_HASPERMIT from XF_RULECOLLECTION RC
                inner join XF_RULEMAIN_TICKET RT on RC.xf_ruleid=rt.xf_ruleid 
                inner join XF_RULEMAIN R on r.xf_ruleid=rt.xf_ruleid and r.EB_PERFORMTYPE='TU' 
                left join eb_store s on s.eb_storeid=RC.XF_NCODE where RT.XF_TICKETID=? and RC.XF_COLLECTTYPE='Store'", new List<dsParams>() { new dsParams("XF_TICKETID", TickId) }, null, System.Data.CommandType.Text).ToList<XF_TICKETSTORE_HASPERMIT>((p) =>
            {
                return p;
            });
            // One query text serves both rule lookups, and only the perform type parameter
            // changes: "TS" for the send rule and "TU" for the use rule. Each takes the first
            // match, so either can be null when the ticket has no such rule.
            string Sendsql = "select R.* from XF_RULEMAIN R inner join XF_RULEMAIN_TICKET RT on R.xf_ruleid=rt.xf_ruleid where RT.XF_TICKETID=? and R.EB_PERFORMTYPE=?";

            XF_RULEMAIN SendTicketRule = dataaccess.GetTable(Sendsql, new List<dsParams>() { new dsParams("RT.XF_TICKETID", TickId), new dsParams("R.EB_PERFORMTYPE", "TS") }, null, System.Data.CommandType.Text).ToList<XF_RULEMAIN>((p) =>
            {
                return p;
            }).FirstOrDefault();

            XF_RULEMAIN UseTicketRule = dataaccess.GetTable(Sendsql, new List<dsParams>() { new dsParams("RT.XF_TICKETID", TickId), new dsParams("R.EB_PERFORMTYPE", "TU") }, null, System.Data.CommandType.Text).ToList<XF_RULEMAIN>((p) =>
            {
                return p;
            }).FirstOrDefault();

            List<XF_TICKETVIPGRADE_HASPERMIT> XF_TICKETVIPGRADE_List = new List<XF_TICKETVIPGRADE_HASPERMIT>();
            // Unlike the store query, this one has no DISTINCT and no perform type filter, so
            // grade entries come from any rule linked to the ticket. XF_LESSBONUS is returned as
            // XF_BONUS.
            XF_TICKETVIPGRADE_List = dataaccess.GetTable(@"select RC.XF_RULEID,RC.XF_RULECOLLECTIONID,RT.XF_TICKETID,RC.XF_NCODE XF_GRADE,g.XF_DESCI xf_gradename,RC.XF_LESSBONUS XF_BONUS from XF_RULECOLLECTION RC 
                inner join XF_RULEMAIN_TICKET RT on RC.xf_ruleid=rt.xf_ruleid
                left join XF_VIPGRADE g on g.XF_GRADE=RC.XF_NCODE where  RT.XF_TICKETID=? and RC.XF_COLLECTTYPE='VipGrade'", new List<dsParams>() { new dsParams("XF_TICKETID", TickId) }, null, System.Data.CommandType.Text).ToList<XF_TICKETVIPGRADE_HASPERMIT>((p) =>
            {
                return p;
            });

            List<XF_TICKETCATALOG_HASPERMIT> XF_TICKETCATALOG_List = new List<XF_TICKETCATALOG_HASPERMIT>();
            // Catalog entries come from 'Catalog' collection rows of any rule linked to the
            // ticket. The left join keeps codes that have no EB_CATALOG row.
            XF_TICKETCATALOG_List = dataaccess.GetTable(@"select distinct RC.XF_RULEID,RC.XF_RULECOLLECTIONID,RT.XF_TICKETID,RC.XF_NCODE XF_CATALOGCODE,g.EB_DESC EB_CATALOGDESCI from XF_RULECOLLECTION RC 
                inner join XF_RULEMAIN_TICKET RT on RC.xf_ruleid=rt.xf_ruleid
                left join EB_CATALOG g on g.EB_CATALOGID=RC.XF_NCODE where  RT.XF_TICKETID=? and RC.XF_COLLECTTYPE='Catalog'", new List<dsParams>() { new dsParams("XF_TICKETID", TickId) }, null, System.Data.CommandType.Text).ToList<XF_TICKETCATALOG_HASPERMIT>((p) =>
            {
                return p;
            });

            List<XF_TICKETAMOUNT_HASPERMIT> XF_TICKETAMOUNT_List = new List<XF_TICKETAMOUNT_HASPERMIT>();
            // Amount ranges map XF_FRMVALUE and XF_TOVALUE to start and end amounts, read from
            // 'Range' collection rows of any rule linked to the ticket.
            XF_TICKETAMOUNT_List = dataaccess.GetTable(@"select distinct RC.XF_RULEID,RC.XF_RULECOLLECTIONID,RT.XF_TICKETID,RC.XF_FRMVALUE XF_START_AMOUNT,RC.XF_TOVALUE XF_END_AMOUNT,RC.XF_COUNT from XF_RULECOLLECTION RC 
                inner join XF_RULEMAIN_TICKET RT on RC.xf_ruleid=rt.xf_ruleid
                where  RT.XF_TICKETID=? and RC.XF_COLLECTTYPE='Range'", new List<dsParams>() { new dsParams("XF_TICKETID", TickId) }, null, System.Data.CommandType.Text).ToList<XF_TICKETAMOUNT_HASPERMIT>((p) =>
            {
                return p;
            });

            return new TicketInfo_Info()
            {
                XF_TICKET = XF_TICKET,
                XF_TICKETSTORE_List = XF_TICKETSTORE_List,
                XF_TICKETCATALOG_List = XF_TICKETCATALOG_List,
                XF_TICKETVIPGRADE_List = XF_TICKETVIPGRADE_List,
                SendTicketRule = SendTicketRule,
                UseTicketRule = UseTicketRule,
                XF_TICKETAMOUNT_List = XF_TICKETAMOUNT_List
            };
            #endregion
        }

        /// <summary>
        /// Builds the summary that is shown when a gift or verification ticket is redeemed. It
        /// reads the ticket from Public.GetTicketCompleteData and not from the database, and it
        /// considers only tickets with EB_ISDELETE "0".
        /// </summary>
        public static TicketInfo_ByGiftOrCancelAfterVerificationOrTime CheckTicketInfo_ByGiftOrCancelAfterVerificationOrTime(string TicketId)
        {
            #region 实例化

            DataAccess dataaccess = DBHelper.dataaccess;
            TicketInfo_ByGiftOrCancelAfterVerificationOrTime result = new TicketInfo_ByGiftOrCancelAfterVerificationOrTime();
            #endregion

            #region 参数校验

            Validation.CheckExp(string.IsNullOrEmpty(TicketId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "ticketid"), "1009");


            #endregion

            #region 业务处理
            XF_TICKET Ticket = Validation.ObjCheckNull(Public.GetTicketCompleteData().TicketInfo.Where(p => p.XF_TICKET.XF_TICKETID == TicketId && p.XF_TICKET.EB_ISDELETE == "0").FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;
            // Types "0" and "1" are refused. Any other type goes on, and only type "2" gets item
            // details.
            Validation.CheckExp(Ticket.XF_TYPE == "0" || Ticket.XF_TYPE == "1", "不允许核销现金券和打折券", "7040");
                          
            // A gift ticket must name an item number that exists in EB_ITEM_LIBRARY. Otherwise the
            // call fails with 1002, and the result's item fields are filled only on this path.
            if (Ticket.XF_TYPE == "2")//礼品兑换券
            {
                Validation.CheckExp(string.IsNullOrEmpty(Ticket.XF_ITEMNO), "系统参数异常", "1002");
                EB_ITEM_LIBRARY itemLibrary = Validation.ObjCheckNull(EB_ITEM_LIBRARY.GetByPK(Ticket.XF_ITEMNO), "系统参数异常", "1002");
                
                result.XF_ITEMDESCI = itemLibrary.XF_ITEMDESCI;
                result.XF_ITEMNO = Ticket.XF_ITEMNO;
                result.XF_ITEM_REMARK = itemLibrary.XF_REMARKS;
            }
            result.XF_TICKET_REMARK = Ticket.XF_REMARK;
            // The quantity is fixed at 1 for every ticket this method returns.
            result.XF_QTY = 1;
            result.XF_TICKETDESCI = Ticket.XF_DESCI;
            result.XF_TICKETID = Ticket.XF_TICKETID;
            result.XF_TYPE = Ticket.XF_TYPE;
            #endregion
            return result;
        }
    }


}
