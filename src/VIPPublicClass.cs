/*
 * Static helpers for a membership and inventory back end. Query maps each QueryModel either to SQL
 * text for querySQL or to an entity type name for queryInfo. Both hand the work to ORMCommon and
 * copy the rows and paging counts into a QueryResult. Reference data such as grades, stores,
 * malls, catalogs, categories, upgrade rules, tickets and gift bags is built per cache key through
 * common.GetCache, and ClearCompleteData drops those keys and starts a background rule reload.
 * Other members issue document and member numbers, read eb_params switches, compute expiry dates
 * and bonus totals, convert dates to the lunar calendar, build trees and write CSV to the HTTP
 * response.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary;
using EBLibrary.SqlParse;
using EBLibrary.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Web;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.Enum;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.RuleFlowManage;

namespace VIPCoreLibrary
{
    /// <summary>
    /// IsOpenFunction turns each value into an eb_params STR_KEY spelled like the member name. A
    /// new value needs its own case there, or IsOpenFunction returns false for it without a query.
    /// </summary>
    public enum IsOpenFunctionEnum
    {
        /// <summary>
        /// 指定店铺开卡处理模式
        /// </summary>
        [Description("开启指定店铺开卡处理模式")]
        Function_ChangeOpenCardMallId = 0,
        /// <summary>
        /// 会员消费时没有流水信息 会员消费时不进行数据验证
        /// </summary>
        [Description("会员消费时没有流水信息 ")]
        Function_VIPConusme_NoHaveSalesData = 1,
    }
    /// <summary>
    /// The class is static, so the lunar calendar instance and the name tables below are shared by
    /// every caller in the process.
    /// </summary>
    public static class Public
    {
        /// <summary>
        /// 天干
        /// </summary>
        public const string CelestialStem = "甲乙丙丁戊己庚辛壬癸";
        /// <summary>
        /// 地支
        /// </summary>
        public const string TerrestrialBranch = "子丑寅卯辰巳午未申酉戌亥";

        /// <summary>
        /// 实时时间
        /// </summary>
        public static string ChineseTimeNow="";

        /// <summary>
        /// 外部时间格式
        /// </summary>
        public static string ForignTimeNow="";

        /// <summary>
        /// One ChineseLunisolarCalendar serves GetStemBranch, GetYear, GetMonth and GetDay. Its
        /// supported range limits the dates they accept, and a date outside it makes the calendar
        /// calls throw ArgumentOutOfRangeException.
        /// </summary>
        static ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();

        /// <summary>
        /// 数字字符，用于年
        /// </summary>
        static string ChineseNumber = "0123456789";

        /// <summary>
        /// 农历日
        /// </summary>
        public readonly static string[] ChineseDayName = new string[]{
        "01","02","03","04","05","06","07","08","09","10",
        "11","12","13","14","15","16","17","18","19","20","21",
        "22","23","24","25","26","27","28","29","30"};

        /// <summary>
        /// 农历月
        /// </summary>
        public readonly static string[] ChineseMonthName = new string[]{
        "01","02","03","04","05","06","07","08","09","10","11","12"};

        /// <summary>
        /// 会员查询
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Condition"></param>
        /// <param name="size"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <param name="isPager"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        public static QueryResult Query(QueryModel Model, IList<MemoryCondition> Condition, int? size = null, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null)
        {
            // Each case either returns at once through querySQL, or sets queryPara and breaks to
            // the shared queryInfo call after the switch.
            try
            {
                string DBType = System.Configuration.ConfigurationManager.AppSettings["DbType"];
                // Stays null for any QueryModel without a case in the switch, and Query then
                // returns null instead of throwing.
                string[] queryPara = null;

                switch (Model)
                {
                    //InventoryCenter
                    case QueryModel.GetQAH:
                        // This status column recurs in most document queries. xf_status '10' reads
                        // 10:新增 and '20' reads 20:编辑. Every other value, null included, falls
                        // through to 30:已确认. The inner join to EB_STD_OPTION under root
                        // inventory_XF_ADJTYPE drops headers whose adjustment type has no option
                        // row.
                        return querySQL("select case when q.xf_status='10' then '10:新增' else case when q.xf_status='20' then '20:编辑' else '30:已确认' end end as status,ss.eb_desc,q.* from eb_item_qtyadjh q inner join eb_store s on q.xf_storecode = s.eb_storeid " +
                            "inner join (select * from EB_STD_OPTION s where eb_root_id='inventory_XF_ADJTYPE') ss on ss.eb_id=q.xf_adjtype",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Stock image headers joined to their store. The join is inner, so a header
                    // whose xf_storecode matches no store is left out.
                    case QueryModel.GetSIH://库存调整查询
                        return querySQL("select ebext1.*,case when ebext1.xf_status='10' then '10:新增' else case when ebext1.xf_status='20' then '20:编辑' else '30:已确认' end end as status, ebext2.eb_name from eb_item_stkimgh ebext1 inner join eb_store ebext2 on ebext1.xf_storecode = ebext2.eb_storeid",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Joins the store by xf_localstorecode and the adjustment type option under
                    // root cost_XF_ADJTYPE. Both are inner joins, so a header missing either one
                    // is not returned.
                    case QueryModel.GetCAH://成本调整查询
                        return querySQL("select ebext1.*,case when ebext1.xf_status='10' then '10:新增' else case when ebext1.xf_status='20' then '20:编辑' else '30:已确认' end end as status, ebext3.eb_name xf_storedesci,std.eb_desc from eb_item_costadjh ebext1 inner join eb_store ebext3 on ebext3.eb_storeid= ebext1.xf_localstorecode inner join eb_std_option std on std.eb_id=ebext1.xf_adjtype and std.eb_root_id='cost_XF_ADJTYPE'",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // EB_ISUNLOCK '0' is shown as 已解锁 and any other value as 已锁定. Wrapping the
                    // rows in the derived table info gives the outer query the relabelled column
                    // under its plain name.
                    case QueryModel.GetSLK://锁定表查询
                        return querySQL("select * from ( select EB_ID,XF_TXDATE,CASE WHEN EB_ISUNLOCK='0' THEN '已解锁' else '已锁定' end as EB_ISUNLOCK,eb_create_datetime,eb_createby,eb_lastmodify_datetime,eb_lastmodifyby,eb_isdelete "
                            + " from eb_item_stocklock order by eb_lastmodify_datetime desc) info ",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // The left join to eb_item_gritem yields one row per item line. DISTINCT folds
                    // them back to one row per header, because every selected column comes from
                    // the header, store or supplier, or from the two per-header subtotals. XF_QTY
                    // sums supplier quantities, and XF_TTCOST sums item cost times quantity, over
                    // lines of the same store and document number.
                    case QueryModel.GetGRH://进货通知单查询
                        return querySQL("SELECT DISTINCT ebext1.*," +
                        "case when ebext1.xf_status='10' then '10:新增' else case when ebext1.xf_status='20' then '20:编辑' else '30:已确认' end end as status, ebext2.eb_name,  " +
                  "ebext3.EB_NAME AS SUPPER_NAME,  " +
                  SqlParse.IsNull("(select sum(xf_suppqty) from eb_item_gritem where xf_grstorecode=ebext1.xf_grstorecode and xf_grno=ebext1.xf_grno)") + " XF_QTY, " +
                  SqlParse.IsNull("(select sum(XF_ITEMTTLCOST*xf_suppqty) from eb_item_gritem where xf_grstorecode=ebext1.xf_grstorecode and xf_grno=ebext1.xf_grno)") + " XF_TTCOST" +
                "    FROM eb_item_grh ebext1" +
                " INNER JOIN eb_store ebext2" +
                "  ON ebext1.xf_grstorecode = ebext2.eb_storeid" +
                " LEFT JOIN EB_SUPPLIER ebext3" +
                "  ON ebext3.EB_SUPPLIER_ID=ebext1.XF_SUPPCODE" +
                "  left JOIN eb_item_gritem ebext4" +
                "   ON ebext1.xf_grstorecode = ebext4.xf_grstorecode" +
                "  AND ebext1.xf_grno       = ebext4.xf_grno",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // The item join repeats each header once per line. When DBType is not MYSQL,
                    // row_number numbers the rows of each xf_gtno by creation time and the outer
                    // nRow=1 keeps one row per document number. Store, supplier and the per-header
                    // quantity and cost subtotals are added around it.
                    case QueryModel.GetGTH://退货通知单查询
                        return querySQL("select *  from (select * from "
                  + " (SELECT ebext1.*, "
                  + " CASE "
                  + "   WHEN ebext1.xf_status='10' "
                  + "   THEN '10:新增' "
                  + "   ELSE "
                  + "    CASE "
                  + "WHEN ebext1.xf_status='20' "
                  + "     THEN '20:编辑' "
                  + "      ELSE '30:已确认' "
                  + "      END "
                  + "  END AS status, "
                  + " ebext2.eb_name, "
                  + "ebext3.EB_NAME AS SUPPER_NAME, "
                  + " " + SqlParse.IsNull("(select sum(XF_QTY) from eb_item_gtitem where xf_gtstorecode=ebext1.xf_gtstorecode and xf_gtno=ebext1.xf_gtno)") + " XF_QTY, "
                  + " (select sum(XF_SUPPTTLCOST) from eb_item_gtitem where xf_gtstorecode=ebext1.xf_gtstorecode and xf_gtno=ebext1.xf_gtno) XF_TTCOST"
                  + (DBHelper.dataaccess.DBType == "MYSQL" ? "" : ",  row_number() over(partition by ebext1.xf_gtno order by ebext1.eb_create_datetime  asc) nRow")
                  + " ,ebext2.EB_MALLID " +
                  "FROM eb_item_gth ebext1 "
                  + "INNER JOIN eb_store ebext2 "
                  + "ON ebext1.xf_gtstorecode = ebext2.eb_storeid "
                  + "LEFT JOIN EB_SUPPLIER ebext3 "
                  + "ON ebext3.EB_SUPPLIER_ID=ebext1.XF_SUPPCODE "
                  + "LEFT JOIN eb_item_gtitem ebext4 "
   + "   ON ebext1.xf_gtstorecode = ebext4.xf_gtstorecode"
   + "   AND ebext1.xf_gtno       = ebext4.xf_gtno"
                  + " " + (DBHelper.dataaccess.DBType == "MYSQL" ? "where ebext1.xf_gtno=(select xf_gtno from eb_item_gth where xf_gtno=ebext1.xf_gtno order by eb_create_datetime ASC limit 0,1)" : "") + ""
                  + ") info where 1=1"
                  + (DBHelper.dataaccess.DBType == "MYSQL" ? "" : " and nRow=1")
                  + ") result",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // DISTINCT collapses the repeats produced by the left join to eb_item_trfoutd.
                    // XF_QTY is the summed XF_ACTOUTQTY of the lines with the same store and
                    // number. The modifier's login name and both store names come through left
                    // joins, so a missing match leaves that column null.
                    case QueryModel.GetTOH://调拨出库通知单查询
                        return querySQL(@"SELECT DISTINCT case when ebext1.xf_status='10' then '10:新增' else case when ebext1.xf_status='20' then '20:编辑' else '30:已确认' end end as status,ebext1.xf_trfoutno,
  ebext1.xf_trfoutstore,
  ebext4.eb_name xf_trfoutstoredesci,
  ebext1.xf_trfinstore,
  ebext5.eb_name xf_trfinstoredesci,
  ebext1.xf_trfoutdate,
  xf_status,
  ebext1.eb_create_datetime,
  ebext1.eb_createby,
  ebext1.eb_lastmodify_datetime,
  ebext1.eb_lastmodifyby,
  ebext3.STR_LOGIN_NAME,
  xf_version,
  " + SqlParse.IsNull("(select SUM(XF_ACTOUTQTY) from eb_item_trfoutd where xf_trfoutstore=ebext2.xf_trfoutstore and xf_trfoutno=ebext2.xf_trfoutno )") + @" XF_QTY
FROM eb_item_trfouth ebext1
left JOIN eb_item_trfoutd ebext2
ON ebext1.xf_trfoutstore = ebext2.xf_trfoutstore
AND ebext1.xf_trfoutno   = ebext2.xf_trfoutno
LEFT JOIN EB_USERINFO ebext3
ON ebext3.STR_USER_CODE=ebext1.eb_lastmodifyby
LEFT JOIN eb_store ebext4
ON ebext4.eb_storeid=ebext1.xf_trfoutstore
LEFT JOIN eb_store ebext5
ON ebext5.eb_storeid=ebext1.xf_trfinstore",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Each item gets at most one tax-rate row: the one with the latest
                    // xf_effectdate for its PLU. Outside MySQL it is picked by row_number, and on
                    // MySQL by a correlated LIMIT subquery. Any effect date counts, later ones
                    // included. The left join keeps items that have no rate, with null rate
                    // columns.
                    case QueryModel.GetItemInfo://物品查询
                        return querySQL("SELECT ebext1.*," +
            "  ebext2.EB_NAME," +
            "  t.XF_EFFECTDATE as EB_EFFECTDATE," +
            "  XF_INPUTVAT" +
            " FROM EB_ITEM_LIBRARY ebext1" +
            " LEFT JOIN EB_SUPPLIER ebext2" +
            " ON ebext2.EB_SUPPLIER_ID=ebext1.XF_SUPPCODE" +
            " LEFT JOIN " + (DBHelper.dataaccess.DBType == "MYSQL" ? "(select * from eb_item_itemtaskrate eii where xf_effectdate=(select xf_effectdate from eb_item_itemtaskrate where xf_plu=eii.xf_plu order by xf_effectdate desc limit 0,1))" : "(select * from (   select  row_number()over(partition by i.xf_plu order by i.xf_effectdate desc) as row_index , i.* from eb_item_itemtaskrate i    ) itemk where row_index=1)") + @" t
" + " ON t.xf_plu=ebext1.xf_itemno",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Only rates whose effect date is on or before today count, and the newest of
                    // those is joined per supplier. The join is inner, so a supplier with no rate
                    // in force is not returned at all.
                    case QueryModel.GetSUP://供应商查询
                        return querySQL(@"select s.*,sk.xf_inputvat,sk.xf_effectdate as xf_effectdate from eb_supplier s join " + (DBHelper.dataaccess.DBType == "MYSQL" ? "(select * from eb_item_supptaskrate i where xf_effectdate<=now() and concat(xf_suppcode,'|',xf_effectdate)=(select concat(xf_suppcode,'|',xf_effectdate) from eb_item_supptaskrate where xf_suppcode=i.xf_suppcode and xf_effectdate<=now() order by xf_effectdate desc limit 0,1))" : "(select * from (    select  row_number()over(partition by i.xf_suppcode order by i.xf_effectdate desc) as row_index , i.* from eb_item_supptaskrate i  where i.xf_effectdate<=" + SqlParse.GetToday() + "  ) itemk where row_index=1)") + @" sk on sk.xf_suppcode=s.eb_supplier_id",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Entity cases like this pass only a type name. queryInfo hands that name to
                    // ORMCommon.query as the table name.
                    case QueryModel.GetGRP://物品组合查询
                        queryPara = getqueryPara<EB_ITEM_GROUP>();
                        break;
                    case QueryModel.GetIAS:// 查询定价调整单
                        return querySQL("select a.*,b.XF_ITEMDESCI XF_NAME from eb_item_ITEMTASKRATE a left join eb_item_library b on a.XF_PLU=b.XF_ITEMNO", Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    case QueryModel.GetSAS:// 查询供应商调整单
                        return querySQL("select a.*,b.EB_NAME XF_NAME from eb_item_SUPPTASKRATE a left join EB_SUPPLIER b on a.XF_SUPPCODE=b.EB_SUPPLIER_id", Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    //MembershipCenter
                    case QueryModel.GetVipBaseData://获取会员基础数据
                        // EB_EFFECTBONUS sums the bonus pool rows of the same member and circle
                        // that are in force today: effect date on or before today and expiry on or
                        // after it. The inner joins to the card list and grade mean a member
                        // without a card, or a card whose grade row is missing, is not listed.
                        return querySQL(@"select v.xf_sex,v.xf_vipcode,v.xf_surname,c.eb_circleid, v.xf_vipid,v.EB_DEFAULTMOBILE EB_MOBILE,c.xf_vipcardno,v.xf_active,c.xf_grade,g.xf_desci XF_GRADENAME,c.xf_expirydate,(select " + SqlParse.IsNull("sum(xf_bonus)") + @" from xf_bonuspool b where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=" + SqlParse.GetToday() + @"  and b.EB_EFFECTDATE<=" + SqlParse.GetToday() + @" and b.eb_circleid=c.eb_circleid) as EB_EFFECTBONUS from xf_vip v inner join xf_vipcardlist c on v.xf_vipcode=c.xf_vipcode left join XF_VIPMOBILELIST m on v.xf_vipcode=m.xf_vipcode inner join xf_vipgrade g on g.xf_grade=c.xf_grade",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Grades, bonus rules and tickets are read by type name. getqueryPara adds the
                    // "false" flag when the type has an EB_ISDELETE property.
                    case QueryModel.XF_VIPGRADE://查询会员等级 
                        queryPara = getqueryPara<XF_VIPGRADE>();
                        break;
                    case QueryModel.XF_VIPBONUSRULE://查询积分规则
                        queryPara = getqueryPara<XF_VIPBONUSRULE>();
                        break;
                    case QueryModel.XF_TICKET://查询券
                        queryPara = getqueryPara<XF_TICKET>();
                        break;

                    //PriceCenter
                    case QueryModel.ITEM_MSG://查询商品信息
                        // Quantity on hand comes per store from xf_v_qoh. The where clause drops
                        // items with no stock row, so each item appears once for each store that
                        // holds a quantity.
                        return querySQL(@"SELECT * FROM (SELECT vq.XF_ITEMNO AS XF_ITEMNO, 
  vq.XF_ITEMDESCI    AS XF_ITEMDESCI,  
  vq.XF_AUCOST       AS AUCOST,
  "+ SqlParse.IsNull("il.xf_qoh")+ @"   AS qoh, 
  il.xf_storecode, 
  vq.xf_mallid,
  s.eb_name
FROM eb_item_library vq
LEFT JOIN xf_v_qoh il
ON il.xf_plu=vq.xf_itemno
LEFT JOIN eb_store s
ON s.eb_storeid =il.xf_storecode
where il.xf_qoh is not null ) item",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Lists only the id and name of stores flagged is_warehouse='1'.
                    case QueryModel.StoreInfo://查询门店信息
                        return querySQL(@"select EB_STOREID,EB_NAME from (select * from EB_STORE where  is_warehouse='1') info",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    case QueryModel.SupplierInfo://查询供应商信息
                        queryPara = getqueryPara<EB_SUPPLIER>();
                        break;
                    // Dates are returned as formatted text. A last-consume time that is null, or
                    // equal to DateTime.MinValue as rendered by SqlParse.ToDateTime, comes back as
                    // null instead of that minimum date. The derived table vbox turns these
                    // computed expressions into plain column names for the outer query.
                    case QueryModel.VipFilter:
                        return querySQL(@"select * from (select v.XF_VIPCODE,v.XF_SURNAME,v.XF_SEX,v.XF_VIPID,v.EB_DEFAULTMOBILE,v.XF_BIRTHDAYYYYY,v.XF_BIRTHDAYMM,v.XF_BIRTHDAYDD,v.XF_ACTIVE,c.XF_VIPCARDNO,c.XF_GRADE,g.XF_DESCI XF_GRADEDESC,c.XF_VIPCARDTYPE,c.EB_CIRCLEID,c.EB_MALLID,m.EB_NAME,c.EB_ISFREEZE,"
+ SqlParse.DateToChar("c.XF_JOINTDATE", "yyyy-MM-dd hh24:mi:ss") + @" XF_JOINTDATE,"
+ SqlParse.DateToChar("c.XF_EXPIRYDATE", "yyyy-MM-dd hh24:mi:ss") + " XF_EXPIRYDATE,c.EB_AMOUNT,c.EB_COUNT,(case when (c.EB_LASTCONSUME_DATETIME is null or c.EB_LASTCONSUME_DATETIME=" + SqlParse.ToDateTime(DateTime.MinValue.ToString()) + ") then null else " + SqlParse.DateToChar("c.EB_LASTCONSUME_DATETIME", "yyyy-MM-dd hh24:mi:ss") + " end ) EB_LASTCONSUME_DATETIME,(select " + SqlParse.IsNull("sum(xf_bonus)") + " from xf_bonuspool b where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=" + SqlParse.GetToday() + @"  and b.EB_EFFECTDATE<=" + SqlParse.GetToday() + @" and b.eb_circleid=c.eb_circleid) as EB_EFFECTBONUS from xf_vip v inner join xf_vipcardlist c on v.xf_vipcode=c.xf_vipcode inner join xf_vipgrade g on g.xf_grade=c.xf_grade  inner join eb_mall m on m.eb_mallid=c.eb_mallid) vbox",
                            Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Lists only transfer-in headers with xf_status '30'. The grouped
                    // eb_item_trfind subquery supplies the line count c and both store codes. It
                    // groups by number and store pair, so a header whose lines span two store
                    // pairs appears once per pair.
                    case QueryModel.GetTIN:
                        return querySQL(@"select * from (SELECT inh.xf_trfinno,
  inh.xf_trfindate,
  ins.eb_name  AS inname,
  outs.eb_name AS outname,
  inh.xf_status,
  case when inh.xf_status='10' then '10:新增' else case when inh.xf_status='20' then '20:编辑' else '30:已确认' end end as status,
  inh.xf_version,
  outh.xf_trfconfirmby,
  outh.xf_trfconfirmdate,
  ind.c,
  ins.eb_mallid
FROM eb_item_trfinh inh
JOIN
  (SELECT xf_trfinno,
    XF_TRFINSTORE,
    xf_trfoutstore,
    COUNT(*) c
  FROM eb_item_trfind
  GROUP BY xf_trfinno,
    XF_TRFINSTORE,
    xf_trfoutstore
  ) ind
ON ind.XF_TRFINNO =inh.XF_TRFINNO
JOIN eb_store ins
ON ins.eb_storeid=ind.xf_trfinstore
JOIN eb_store outs
ON outs.eb_storeid=ind.xf_trfoutstore
JOIN eb_item_trfouth outh
ON outh.XF_TRFOUTNO=inh.XF_TRFOUTNO
WHERE inh.xf_status='30') info",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    case QueryModel.XF_BONUSPOOL://查询积分池
                        queryPara = getqueryPara<XF_BONUSPOOL>();
                        break;
                    case QueryModel.XF_BONUSLEDGER://查询会员积分账
                        // Ledger rows keep all their columns. The store name and reason text are
                        // added by left joins and are null when nothing matches.
                        return querySQL(@"select bl.*,s.eb_name xf_storename,bs.xf_desci xf_reasondesci from xf_bonusledger bl left join eb_store s on bl.eb_storeid=s.eb_storeid left join xf_reason bs on bl.xf_reasoncode=bs.xf_reasoncode",
                  Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    case QueryModel.XF_TRANSSALESTOTAL:
                        return querySQL(@"select t.*,s.eb_name xf_storename from XF_TRANSSALESTOTAL t left join eb_store s on t.eb_storeid=s.eb_storeid",
                  Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // The inner join to xf_ticket drops serials whose ticket master row is gone.
                    // The item description comes from eb_item through a left join and is null for
                    // tickets with no matching item.
                    case QueryModel.XF_TICKETSERIAL://查询会员券账
                        return querySQL(@"select ts.*,t.eb_use_effectdate,t.eb_use_expirationdate,t.xf_desci xf_ticketdesci,t.xf_amount,t.xf_discount,t.xf_itemno,i.xf_itemdesci from xf_ticketserial ts inner join xf_ticket t on t.xf_ticketid=ts.xf_ticketid left join eb_item i on i.xf_itemno=t.xf_itemno",
                  Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    case QueryModel.XF_TICKETLEDGER:
                        return querySQL(@"select tl.*,t.xf_desci xf_ticketdesci,s.eb_name xf_storename from XF_TICKETLEDGER tl left join XF_TICKET t on tl.xf_ticketid=t.xf_ticketid left join eb_store s on tl.eb_storeid=s.eb_storeid",
                  Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    case QueryModel.XF_VIPLEDGER:
                        queryPara = getqueryPara<XF_VIPLEDGER>();
                        break;

                    //会员兑换信息
                    //物品租赁信息查询

                    case QueryModel.ExchangeItemInfo://查询会员兑换信息
                        // Gift-use lines are joined to the item library, to their header for
                        // parent number and remarks, and to the store name. Those three joins are
                        // inner, so a line missing its item, header or store is not returned.
                        return querySQL(@"SELECT ebext1.*,
  ebext2.xf_itemdesci,
  ebext3.xf_parentno,
  ebext3.xf_remarks,
  st.EB_NAME
FROM EB_ITEM_GIFTUSEITEM ebext1
INNER JOIN eb_item_library ebext2
ON ebext1.xf_itemno = ebext2.xf_itemno
INNER JOIN EB_ITEM_GIFTUSEH ebext3
ON ebext1.xf_docno = ebext3.xf_docno
INNER JOIN EB_STORE st
ON ebext1.xf_storecode=st.eb_storeid
left join eb_store s
ON s.eb_storeid =ebext1.xf_storecode",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Several card rows of one member collapse to a single code through DISTINCT.
                    // The card columns are exposed beside the member columns inside temptp.
                    case QueryModel.VipFilterCodeList:
                        return querySQL(@"select distinct XF_VIPCODE from (select v.*,c.EB_CIRCLEID,c.XF_VIPCARDNO,c.XF_GRADE,c.EB_ISFREEZE,c.EB_AMOUNT,c.EB_COUNT,c.EB_EFFECTBONUS,c.EB_MALLID,c.XF_JOINTDATE from xf_vip v inner join xf_vipcardlist c on v.xf_vipcode=c.xf_vipcode) temptp",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);

                    // Returns only items with xf_status 1 and a positive quantity on hand. An item
                    // stocked in several stores appears once per store.
                    case QueryModel.ItemRent:
                        return querySQL(@"SELECT * FROM 
  (SELECT l.*,
    vq.xf_qoh,
    vq.xf_storecode
  FROM eb_item_library l
  INNER JOIN xf_v_qoh vq
  ON vq.xf_plu      =l.xf_itemno
  WHERE l.xf_status =1
  AND vq.xf_qoh     >0
  ) info ",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // Returns a plain item list, with cost renamed AUCOST as in the ITEM_MSG
                    // query.
                    case QueryModel.Item_Library://查询商品信息
                        return querySQL(@"select XF_ITEMNO,XF_ITEMDESCI,XF_AUCOST AS AUCOST,xf_mallid from eb_item_library",
                      Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                    // These entity cases differ only in the type passed to getqueryPara. Each one
                    // ends in the same queryInfo call after the switch.
                    case QueryModel.XF_SALESOFGIFTTYPE:
                        queryPara = getqueryPara<XF_SALESOFGIFTTYPE>();
                        break;
                    case QueryModel.XF_SALESOFGIFT:
                        queryPara = getqueryPara<XF_SALESOFGIFT>();
                        break;
                    case QueryModel.XF_SALESOFGIFT_GIFTTYPE:
                        queryPara = getqueryPara<XF_SALESOFGIFT_GIFTTYPE>();
                        break;
                    case QueryModel.XF_SALESOFGIFT_GIFTTYPE_EXT:
                        queryPara = getqueryPara<XF_SALESOFGIFT_GIFTTYPE_EXT>();
                        break;
                    case QueryModel.XF_VIPMERGELIST:
                        queryPara = getqueryPara<XF_VIPMERGELIST>();
                        break;
                    case QueryModel.XF_BONUSWORTH:
                        queryPara = getqueryPara<XF_BONUSWORTH>();
                        break;
                    case QueryModel.XF_VIPGAME:
                        queryPara = getqueryPara<XF_VIPGAME>();
                        break;
                    case QueryModel.XF_VIPGAMEGIFT:
                        queryPara = getqueryPara<XF_VIPGAMEGIFT>();
                        break;
                    case QueryModel.XF_VIPGAMETYPE:
                        queryPara = getqueryPara<XF_VIPGAMETYPE>();
                        break;
                    case QueryModel.XF_VIPGAMEGIFT_EXT:
                        queryPara = getqueryPara<XF_VIPGAMEGIFT_EXT>();
                        break;
                    case QueryModel.XF_SALESOFGIFTLEVEL:
                        queryPara = getqueryPara<XF_SALESOFGIFTLEVEL>();
                        break;
                    case QueryModel.XF_VIPLARGESS:
                        queryPara = getqueryPara<XF_VIPLARGESS>();
                        break;
                    case QueryModel.XF_SALESOFGIFTLEDGER:
                        queryPara = getqueryPara<XF_SALESOFGIFTLEDGER>();
                        break;
                    case QueryModel.XF_SALESOFGIFTLEDGER_SALESDATA:
                        queryPara = getqueryPara<XF_SALESOFGIFTLEDGER_SALESDATA>();
                        break;

                    case QueryModel.XF_VIPGRADE_UPGRADE:
                        queryPara = getqueryPara<XF_VIPGRADE_UPGRADE>();
                        break;
                    case QueryModel.XF_TICKETGROUP:
                        queryPara = getqueryPara<XF_TICKETGROUP>();
                        break;
                    case QueryModel.XF_TICKET_BATCH:
                        queryPara = getqueryPara<XF_TICKET_BATCH>();
                        break;
                    case QueryModel.EB_CATEGORY:
                        queryPara = getqueryPara<EB_CATEGORY>();
                        break;
                    case QueryModel.XF_GIFTBAG:
                        queryPara = getqueryPara<XF_GIFTBAG>();
                        break;
                    // The inner join to xf_vipgrade adds the grade description as gradename and
                    // drops modes whose eb_grade has no grade row.
                    case QueryModel.EB_BONUSPURCHASE_MODE:
                        return querySQL(@"SELECT bm.*,vg.xf_desci gradename FROM EB_BONUSPURCHASE_MODE bm inner join xf_vipgrade vg on bm.eb_grade=vg.xf_grade",
                  Condition, size, pagesize, pageno, isPager, sp, showtotal: true);
                }

                // Reached only from the entity cases. queryPara[0] is the type name, and
                // queryPara[1] is the flag from getqueryPara.
                if (queryPara == null)
                    return null;
                else
                    return queryInfo(queryPara[0], Condition, size, pagesize, pageno, isPager, sp, queryPara[1], showtotal: true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取查询参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private static string[] getqueryPara<T>()
        {
            // Returns two strings. The first is the simple name of T. The second is "false" only
            // when T has a property named EB_ISDELETE in any letter case, and null otherwise. For
            // example, XF_GIFTBAG, which carries EB_ISDELETE, gives {"XF_GIFTBAG", "false"}.
            return new string[] { typeof(T).Name,typeof(T).GetProperties().Where(s=>s.Name.ToUpper()=="EB_ISDELETE").Count()>0?"false":null };
        }
        /// <summary>
        /// 通过参数获取查询数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="Condition"></param>
        /// <param name="size"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <param name="isPager"></param>
        /// <param name="sp"></param>
        /// <param name="flag"></param>
        /// <param name="showtotal"></param>
        /// <returns></returns>
        private static QueryResult queryInfo(string tablename, IList<MemoryCondition> Condition, int? size, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null, string flag = null, bool showtotal = true)
        {
            MemoryResult result = new MemoryResult();
            QueryResult qresult = new QueryResult();
            // flag and showtotal are forwarded unchanged. A null MemoryResult is returned as null,
            // and otherwise the rows, page count and record count are copied across.
            result = ORMCommon.query(tablename, Condition, size, pagesize, pageno, isPager, sp, flag, showtotal);
            if (result == null)
                return null;
            else
            {
                qresult.result = result.result;
                qresult.pagecount = result.pagecount;
                qresult.recordcount = result.recordcount;
                return qresult;
            }
        }
        /// <summary>
        /// 多表查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="Condition"></param>
        /// <param name="size"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <param name="isPager"></param>
        /// <param name="sp"></param>
        /// <param name="flag"></param>
        /// <param name="showtotal"></param>
        /// <returns></returns>
        private static QueryResult querySQL(string sql, IList<MemoryCondition> Condition, int? size, int pagesize = 100, int pageno = 0, bool isPager = false, SortParam sp = null, string flag = null, bool showtotal = true)
        {
            MemoryResult result = new MemoryResult();
            QueryResult qresult = new QueryResult();
            // Works like queryInfo, but runs SQL text built by the caller through
            // ORMCommon.querySQL.
            result = ORMCommon.querySQL(sql, Condition, size, pagesize, pageno, isPager, sp, flag, showtotal);
            // A non-blank ErrorMsg is passed to EX.Error with its own text before any rows are
            // copied.
            EX.Error(!string.IsNullOrWhiteSpace(result.ErrorMsg), result.ErrorMsg);
            if (result == null)
                return null;
            else
            {
                qresult.result = result.result;
                qresult.pagecount = result.pagecount;
                qresult.recordcount = result.recordcount;
                return qresult;
            }
        }
        /// <summary>
        /// 获取单据号
        /// </summary>
        /// <param name="StoreCode">门店代码</param>
        /// <param name="DocType">单据类型 例如 XF_CC_RECEIPTH</param>
        /// <param name="SerLength">流水号长度</param>
        /// <param name="DocTypePrefix">是否在单据号添加单据类型前缀</param>
        /// <param name="StoreCodePrefix">是否在单据号添加门店号前缀</param>
        /// <returns></returns>
        public static string GetDocno(string StoreCode, string DocType, int SerLength = 18, bool DocTypePrefix = true, bool StoreCodePrefix = false)
        {
            long index;
            string DocNo = "";
            // The standard numeric format D followed by the length pads with leading zeros. With
            // SerLength 6 the value 42 becomes 000042, and a value with more digits is not cut.
            string DocLength = "D" + SerLength;
            // DocType is placed into the SQL text as part of a sequence name, so it is limited to
            // letters, digits and underscore first. A null DocType counts as empty and fails with
            // code 1009.
            Validation.CheckExp(!System.Text.RegularExpressions.Regex.IsMatch(DocType ?? "", "^[A-Za-z0-9_]+$"), "单据类型无效", "1009");
            // The number is the next value of the sequence {DocType}_SEQUENCE, read from dual, not
            // derived from rows already stored.
            index = long.Parse(DBHelper.dataaccess.GetStringValue(string.Format("select {0}_SEQUENCE.NextVal from dual", DocType)));
            // The parts are joined in this order: the doc type when DocTypePrefix is set, then the
            // first two characters of StoreCode when StoreCodePrefix is set (StoreCode then needs
            // at least two characters), then the padded number. Example: XF_CC_RECEIPTH, SerLength
            // 6, StoreCodePrefix true with store SH01 and sequence value 42 gives
            // XF_CC_RECEIPTHSH000042.
            DocNo = string.Format("{0}{1}{2}", DocTypePrefix ? DocType : "", StoreCodePrefix ? StoreCode.Substring(0, 2) : "", index.ToString(DocLength));
            return DocNo;
        }


        /// <summary>
        /// 获取新会员卡号
        /// </summary>
        /// <param name="Prefix"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        public static string GetNextVipCode(string Prefix, int Length, ref List<TransParams> _Transparams)
        {
            // Builds the next member code for a prefix and queues the matching counter update into
            // _Transparams. The method only reads XF_VIPPREFIX, so the counter moves only when the
            // caller runs the queued statements. An unknown prefix fails with code 2019.
            DataAccess ds = DBHelper.dataaccess;
            XF_VIPPREFIX PrefixInfo = ds.GetTable("select * from XF_VIPPREFIX  where EB_PREFIX = ? ", new List<dsParams>() { new dsParams("EB_PREFIX", Prefix) }).ToList<XF_VIPPREFIX>().FirstOrDefault();
            Validation.CheckExp(PrefixInfo == null, string.Format("前缀{0}不存在", Prefix), "2019");
            //判断会员卡是否重复
            bool IsRepeat = (ds.GetStringValue("select 1 from xf_vip where xf_vipcode = ? ", new List<dsParams>() { new dsParams("xf_vipcode", Prefix + PrefixInfo.EB_SERIALNO.ToString().PadLeft(Length, '0')) })) == "1";
            // eb_params CreateVIP_VipCodeRule set to "1" inserts the current two-digit year and
            // month after the prefix. A missing row or any other value keeps the plain form.
            var Rule_VipCodeWithTime = Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.equal, Type = MType.Nvarchar, value = "CreateVIP_VipCodeRule" } }).FirstOrDefault();
            var VipCodeWithTime = "0";
            if (Rule_VipCodeWithTime != null)
            {
                VipCodeWithTime = Rule_VipCodeWithTime.STR_VALUE;
            }
            // eb_params CreateVIP_VipCodeRule_AvoidFour set to "1" turns every digit 4 into 5 by
            // text replacement. A missing row or any other value leaves the digits alone.
            var Rule_VipCodeRule_AvoidFour = Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.equal, Type = MType.Nvarchar, value = "CreateVIP_VipCodeRule_AvoidFour" } }).FirstOrDefault();
            var VipCodeRule_AvoidFour = "0";
            if (Rule_VipCodeRule_AvoidFour != null)
            {
                VipCodeRule_AvoidFour = Rule_VipCodeRule_AvoidFour.STR_VALUE;
            }
            if (IsRepeat)
            {
                decimal LastSerialNo;
                //根据卡前缀查询最大流水号
                LastSerialNo = (Convert.ToDecimal(ds.GetStringValue(" select " + SqlParse.IsNull() + @"(max(to_number(substr(xf_vipcode,?))),0) from xf_vip where substr(xf_vipcode,0,?)= ? ", new List<dsParams>()
                        {
                            new dsParams("length",Prefix.Length+1),
                            new dsParams("",Prefix.Length),
                            new dsParams("prefix",Prefix)
                        }
                    )));

                if (VipCodeRule_AvoidFour == "1")
                {
                    // The next number is one past the highest, then each digit 4 becomes 5. A
                    // highest value of 143 gives 144, which becomes 155. The queued update stores
                    // that value plus 2, again with 4 replaced by 5, so the counter becomes 157.
                    LastSerialNo = decimal.Parse(((LastSerialNo + 1).ToString().Replace('4', '5')));
                    _Transparams.Add(new TransParams("update XF_VIPPREFIX set EB_SERIALNO = replace(? + 2,'4','5') where EB_PREFIX = ? ", NH.getParam(new object[] { LastSerialNo, Prefix })));
                }
                else
                {
                    // Without the rule, a highest value of 143 gives 144 as the serial, and the
                    // queued update stores 146.
                    LastSerialNo = LastSerialNo + 1;
                    _Transparams.Add(new TransParams("update XF_VIPPREFIX set EB_SERIALNO = ? +2 where EB_PREFIX = ? ", new List<dsParams>() { new dsParams("", LastSerialNo), new dsParams("EB_PREFIX", Prefix) }));
                }

                if (VipCodeWithTime == "1")
                {
                    // Padding applies to the serial alone. The code is Prefix, then four date
                    // digits, then at least Length serial digits, and a serial longer than Length
                    // is not shortened.
                    return Prefix + DateTime.Now.ToString("yy") + DateTime.Now.ToString("MM") + LastSerialNo.ToString().PadLeft(Length, '0');
                }
                else
                {
                    return Prefix + LastSerialNo.ToString().PadLeft(Length, '0');
                }
            }
            else
            {
                // The stored serial was free, so it becomes the code as is and the queued update
                // advances the counter by one. Under the rule a serial of 39 is returned, and the
                // counter becomes 40, stored as 50.
                if (VipCodeRule_AvoidFour == "1")
                {
                    _Transparams.Add(new TransParams("update XF_VIPPREFIX set EB_SERIALNO = replace(EB_SERIALNO+1,'4','5') where EB_PREFIX = ? ", NH.getParam(new object[] { Prefix })));
                }
                else
                {
                    _Transparams.Add(new TransParams("update XF_VIPPREFIX set EB_SERIALNO = EB_SERIALNO+1 where EB_PREFIX = ? ", new List<dsParams>() { new dsParams("EB_PREFIX", Prefix) }));
                }
                if (VipCodeWithTime == "1")
                {
                    return Prefix + DateTime.Now.ToString("yy") + DateTime.Now.ToString("MM") + PrefixInfo.EB_SERIALNO.ToString().PadLeft(Length, '0');
                }
                else
                {
                    // Example: prefix V, Length 8 and stored serial 1234 give V00001234.
                    return Prefix + PrefixInfo.EB_SERIALNO.ToString().PadLeft(Length, '0');
                }
            }
        }

        /// <summary>
        /// 获取到期日
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="Period"></param>
        /// <returns></returns>
        public static DateTime GetExpirydate(DateTime? StartTime, decimal Period)
        {
            DataAccess ds = DBHelper.dataaccess;
            // Without a start, the current date and time is returned, time of day included, and
            // Period plays no part.
            if (StartTime.HasValue)
            {
                // eb_params VIP_Expirydate set to LastDay moves the result to the last day of its
                // month. Any other value keeps the day reached by adding the years.
                var Rule_VIP_Expirydate  = Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.equal, Type = MType.Nvarchar, value = "VIP_Expirydate" } }).FirstOrDefault();
                if (Rule_VIP_Expirydate.STR_VALUE == "LastDay")
                {
                    // Period is cast to int, so fractions are dropped. Worked case: start on the
                    // 15th of March, Period 2 → same date two years on → back to the 1st → +1
                    // month → −1 day gives the 31st of March. The day is taken from the date
                    // years on, which is the 28th for a 29th of February in a common year.
                    DateTime end = StartTime.Value.AddYears((int)Period).Date;
                    return end.AddDays(1 - end.Day).AddMonths(1).AddDays(-1);
                }
                else
                {
                    // Example: a start on the 10th of a month with Period 3 gives the 10th of that
                    // month three years later, at midnight.
                    return StartTime.Value.AddYears((int)Period).Date;
                }
            }
            else
                return DateTime.Now;
        }
        /// <summary>
        /// 查询系统参数
        /// </summary>
        /// <param name="List"></param>
        /// <returns></returns>
        public static List<EB_PARAMS> Query_SysparamBySql(List<MemoryCondition> List, DataAccess Ds = null)
        {
            if (Ds == null)
            {
                // Callers that already hold a DataAccess can pass it so the read goes through that
                // connection. Otherwise the shared DBHelper.dataaccess is used.
                Ds = DBHelper.dataaccess;
            }
            List<EB_PARAMS> rl = new List<EB_PARAMS>();
            string add = "";
            string sql = "select * from eb_params";
            // Null conditions read every eb_params row. Otherwise ORMCommon.getwhere turns the
            // conditions into the where clause appended to the select.
            if (List != null) sql += ((ORMCommon.getwhere(List, ref add)));
            rl = Ds.GetTable(sql).ToList<EB_PARAMS>();
            return rl;
        }
        /// <summary>
        /// 获取时间段内有效积分
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <param name="CircleId">给出时只计该圈的积分</param>
        /// <returns></returns>
        public static decimal GetRangeBonus(string VipCode, DateTime Start, DateTime End, string CircleId = null)
        {
            DataAccess ds = DBHelper.dataaccess;
            string sql = "select sum(xf_bonus) from xf_bonuspool where  eb_create_datetime >= ? and eb_create_datetime< ? and  eb_expirydate>=? and EB_EFFECTDATE<=?  and  xf_vipcode=?";
            // Start and End are cut to dates, and the upper bound is the day after End, exclusive.
            // So a Start at 10:30 on the 1st and an End at 08:00 on the 5th cover every row
            // created from midnight on the 1st through the whole of the 5th. Only rows also in
            // force today are summed.
            List<dsParams> dspara = new List<dsParams>() { new dsParams("", Start.Date), new dsParams("", End.Date.AddDays(1)), new dsParams("", DateTime.Today.Date), new dsParams("", DateTime.Today.Date), new dsParams("", VipCode) };
            // Only a non-null CircleId narrows the sum. An empty string is still applied as a
            // filter.
            if (CircleId != null)
            {
                sql += " and eb_circleid=?";
                dspara.Add(new dsParams("", CircleId));
            }
            string bonus = ds.GetStringValue(sql, dspara);
            // SUM over no rows yields null, which arrives here as an empty string and maps to 0.
            if (string.IsNullOrEmpty(bonus))
            {
                return new decimal(0);
            }
            else
            {
                return Convert.ToDecimal(bonus);
            }
        }
        #region 月结
        /// <summary>
        /// 获取月份结束日期
        /// </summary>
        /// <returns></returns>
        public static DateTime? GetMonthendstatusObj()
        {
            DataAccess ds = DBHelper.dataaccess;
            // Joins month-end records to the day list of the same year and month, newest day
            // first. The result is the latest eb_datetime among months that have an EB_ENDOFMONTH
            // row.
            DataTable dt = ds.GetTable(@"select ebext2.eb_datetime
from EB_ENDOFMONTH ebext1
  inner join EB_DAYLIST ebext2
  on ebext1.eb_year = ebext2.eb_year
  and ebext1.eb_month = ebext2.eb_month
order by ebext2.eb_datetime 
desc");
            // With no such month the result is null. Otherwise the first column of the first row
            // is cast to DateTime.
            if (dt.Rows.Count > 0)
            {
                return (DateTime)dt.Rows[0][0];
            }
            else
                return null;
        }

        #endregion
        #region 系统参数
        /// <summary>
        /// 是否开启功能
        /// </summary>
        /// <param name="IsOpenFunctionEnum">功能参数枚举</param>
        /// <returns></returns>
        public static bool IsOpenFunction(IsOpenFunctionEnum IsOpenFunctionEnum)
        {
            DataAccess db = DBHelper.dataaccess;
            string strKey = "";
            // The enum member selects an eb_params key with the same spelling. Values without a
            // case return false before any query runs.
            switch (IsOpenFunctionEnum)
            {
                case IsOpenFunctionEnum.Function_ChangeOpenCardMallId:
                    strKey = "Function_ChangeOpenCardMallId";
                    break;
                case IsOpenFunctionEnum.Function_VIPConusme_NoHaveSalesData:
                    strKey = "Function_VIPConusme_NoHaveSalesData";
                    break;
                default:
                    return false;
            }


            var param = Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.equal, Type = MType.Nvarchar, value = strKey } });

            // The function counts as on only when the first matching row holds exactly "1". A
            // missing row or any other value, "true" included, reads as off.
            return (param.Count > 0 ? param.FirstOrDefault().STR_VALUE == "1" ? true : false : false);
        }
        /// <summary>
        /// 获取数字码
        /// </summary>
        /// <param name="Group"></param>
        /// <param name="Filter"></param>
        /// <returns></returns>
        public static string GetDmtable(string Group, int Filter)
        {
            DataAccess ds = DBHelper.dataaccess;
            if (!string.IsNullOrEmpty(Group))
            {
                // Returns the description of the row in this group whose eb_from..eb_to range
                // contains Filter, both ends included. For example, Filter 25 matches a row with
                // range 20 to 29. An empty or null Group gives null without a query.
                return ds.GetStringValue("select eb_desci from EB_DMTABLE_NUMBER where EB_GROUP=? and (? between eb_from and eb_to)", new List<dsParams>() { new dsParams("EB_GROUP", Group), new dsParams("FROMTO", Filter) });
            }
            else
            {
                return null;
            }
        }
        #endregion
        #region 门店项目与时间格式


        /// <summary>
        /// 获取门店对应项目
        /// </summary>
        /// <param name="StoreId"></param>
        /// <returns></returns>
        public static string GetMallID(string StoreId)
        {
            if (!string.IsNullOrEmpty(StoreId))
            {
                // Looks the store up in the cached store list rather than the table. A store added
                // after the cache was built fails with 9001 until that cache is rebuilt. An empty
                // id returns an empty string.
                var _item = GetStoreCompleteData()
                .Where(a => a.EB_STOREID == StoreId).FirstOrDefault();
                _item = Validation.ObjCheckNull(_item, "没有有效的店铺信息", "9001");
                return _item.EB_MALLID;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 合并日期时间字符串
        /// </summary>
        /// <param name="yyyymmdd"></param>
        /// <param name="hhmmss"></param>
        /// <returns></returns>
        public static DateTime CheckTimeFormat(string yyyymmdd, string hhmmss = "")
        {
            DateTime dTrantime = DateTime.MinValue;
            string strDateTime = "";
            if (!string.IsNullOrEmpty(yyyymmdd))
            {
                // Only the length is checked before splitting. Eight characters are cut by
                // position into yyyy-MM-dd, and DateTime.TryParse under the current culture then
                // rejects non-digits and impossible days.
                if (yyyymmdd.Length == 8)
                {
                    strDateTime = string.Format("{0}-{1}-{2}", yyyymmdd.Substring(0, 4), yyyymmdd.Substring(4, 2), yyyymmdd.Substring(6, 2));
                }
                else
                {
                    throw new Exception("日期格式错误");
                }
                // An empty time leaves the result at midnight. A non-empty time must be exactly
                // six characters, split into hours, minutes and seconds.
                if (!string.IsNullOrEmpty(hhmmss))
                {
                    if (hhmmss.Length == 6)
                    {
                        strDateTime += string.Format(" {0}:{1}:{2}", hhmmss.Substring(0, 2), hhmmss.Substring(2, 2), hhmmss.Substring(4, 2));
                    }
                    else
                    {
                        throw new Exception("日期格式错误");
                    }
                }
                // Every failure raises the same plain Exception with 日期格式错误, from a null date
                // through a wrong length to an impossible value.
                if (DateTime.TryParse(strDateTime, out dTrantime))
                {
                    return dTrantime;
                }
                else
                {
                    throw new Exception("日期格式错误");
                }
            }
            else
            {
                throw new Exception("日期格式错误");
            }
        }
        #endregion
        #region 缓存数据集
        /// <summary>
        /// 获取等级信息
        /// </summary>
        /// <returns></returns>
        public static Vip_GradeCompleteData GetVipGradeCompleteData()
        {
            // Built through common.GetCache under the key VipGradeCompleteData with 120 as its
            // time argument. ClearCompleteData removes the key by the same literal, so the two
            // strings must stay equal.
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    Vip_GradeCompleteData result = new Vip_GradeCompleteData();
                    List<VipGradeInfo> _list = new List<VipGradeInfo>();

                    // ListNullorEmpty rejects an empty grade table with 5006 before filtering.
                    // Grades whose effective date is still ahead are dropped afterwards, so the
                    // cached list can end up empty. The remaining grades run from the highest
                    // XF_SEQ down, and each carries its catalog, category and store lists, read
                    // per grade.
                    var vipgrade = Validation.ListNullorEmpty(XF_VIPGRADE.GetList(), "没有等级信息", "5006")
                        .Where(a => a.XF_EFFECTIVE_DATE <= DateTime.Now.Date).OrderByDescending(a => a.XF_SEQ).ToList();
                    foreach (var item in vipgrade)
                    {
                        VipGradeInfo vipGradeInfo = new VipGradeInfo()
                        {
                            XF_VIPGRADE = item,
                            XF_VIPGRADECATALOG_List = XF_VIPGRADECATALOG.GetList("XF_GRADE=?", NH.getParam(item.XF_GRADE)),
                            XF_VIPGRADECATEGORY_List = XF_VIPGRADECATEGORY.GetList("XF_GRADE=?", NH.getParam(item.XF_GRADE)),
                            XF_VIPGRADESTORE_List = XF_VIPGRADESTORE.GetList("XF_GRADE=?",NH.getParam(item.XF_GRADE))
                        };
                        _list.Add(vipGradeInfo);
                    }
                    result.VipGradeInfo = _list;
                    return result;
                }
            }, "VipGradeCompleteData", 120);
        }
        /// <summary>
        /// 获取门店数据集并缓存
        /// </summary>
        /// <returns></returns>
        public static List<EB_STORE> GetStoreCompleteData()
        {
            // The store list behind GetMallID and GetRule_MCS. An empty EB_STORE table fails with
            // 9001 inside the builder.
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    var _item = Validation.ListNullorEmpty(EB_STORE.GetList(), "没有有效的店铺信息", "9001");
                    return _item;
                }
            }, "StoreCompleteData", 120);
        }

        /// <summary>
        /// 获取项目数据集并缓存
        /// </summary>
        /// <returns></returns>
        public static List<EB_MALL> GetMallCompleteData()
        {
            // The mall list cached under MallCompleteData with 720, used by GetRule_MCS. An empty
            // EB_MALL table fails with 10003.
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    var _item = Validation.ListNullorEmpty(EB_MALL.GetList(), "没有有效的项目信息", "10003");
                    return _item;
                }
            }, "MallCompleteData", 720);
        }

        /// <summary>
        /// 获取业态数据集并缓存
        /// </summary>
        /// <returns></returns>
        public static List<EB_CATALOG> GetCatalogCompleteData()
        {
            // The catalog list cached under CatalogCompleteData. An empty table fails with 20001.
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    var _item = Validation.ListNullorEmpty(EB_CATALOG.GetList(), "没有有效的业态信息", "20001");
                    return _item;
                }
            }, "CatalogCompleteData", 720);
        }

        /// <summary>
        /// 获取品类数据集并缓存
        /// </summary>
        /// <returns></returns>
        public static List<EB_CATEGORY> GetCategoryCompleteData()
        {
            // The category list cached under CategoryCompleteData. An empty table fails with
            // 23001.
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    var _item = Validation.ListNullorEmpty(EB_CATEGORY.GetList(), "没有有效的品类信息", "23001");
                    return _item;
                }
            }, "CategoryCompleteData", 720);
        }
        /// <summary>
        /// 升级条件
        /// </summary>
        /// <returns></returns>
        public static List<XF_VIPGRADE_UPGRADE> GetUpGradeCompleteData()
        {
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    List<XF_VIPGRADE_UPGRADE> upGrade = new List<XF_VIPGRADE_UPGRADE>();
                    // Upgrade conditions are sorted by XF_GRADE descending, then by XF_SEQ
                    // descending, so conditions of one grade sit together. No emptiness check is
                    // made, so an empty table is cached as an empty list.
                    upGrade = XF_VIPGRADE_UPGRADE.GetList().OrderByDescending(a => a.XF_GRADE).ThenByDescending(a => a.XF_SEQ).ToList();
                    return upGrade;
                }
            }, "GetUpGradeCompleteData", 60);
        }
        /// <summary>
        /// 获取券数据集并缓存
        /// </summary>
        /// <returns></returns>
        public static TicketCompleteData GetTicketCompleteData()
        {
            return common.GetCache(() =>
            {
                using (DataAccess ds = new DataAccess())
                {
                    TicketCompleteData result = new TicketCompleteData();

                    List<TicketInfo> _list = new List<TicketInfo>();
                    // Only tickets with eb_isdelete '0' and XF_ISREVIEW '1' are cached, ordered by
                    // XF_TICKETID, under TicketCompleteData with 30. Each one is wrapped in a
                    // TicketInfo holding just the ticket row.
                    List<XF_TICKET> tickets = ds.GetTable("Select * from xf_ticket where eb_isdelete='0' and XF_ISREVIEW='1' order by XF_TICKETID").ToList<XF_TICKET>();
                    Validation.ListNullorEmpty(tickets, "没有有效的券的主档信息", "7001");
                    if (tickets != null && tickets.Count > 0)
                    {
                        foreach (var item in tickets)
                        {
                            TicketInfo _TicketInfo = new TicketInfo() { XF_TICKET = item };
                            _list.Add(_TicketInfo);
                        }
                        result.TicketInfo = _list;
                    }
                    return result;
                }
            }, "TicketCompleteData", 30);
        }
        /// <summary>
        /// 获取礼包数据集并缓存
        /// </summary>
        /// <returns></returns>
        public static GiftBagCompleteData GetGiftBagCompleteData()
        {
            return common.GetCache(() =>
            {
                using (DataAccess db = new DataAccess())
                {
                    GiftBagCompleteData result = new GiftBagCompleteData();

                    List<GiftBagInfo> _list = new List<GiftBagInfo>();
                    // The empty-table check (21001) runs first. Then only gift bags with
                    // EB_ISDELETE "0" are kept, ordered by id, and each gets its XF_GIFTBAG_EXT
                    // rows.
                    var _item = Validation.ListNullorEmpty(XF_GIFTBAG.GetList(), "没有有效的礼包的主档信息", "21001").Where(a => a.EB_ISDELETE == "0").OrderBy(a => a.XF_GIFTBAGID).ToList();
                    if (_item != null && _item.Count > 0)
                    {
                        foreach (var item in _item)
                        {
                            GiftBagInfo _giftbag = new GiftBagInfo();
                            _giftbag.XF_GIFTBAG = item;
                            _giftbag.XF_GIFTBAG_EXT_List = XF_GIFTBAG_EXT.GetList("XF_GIFTBAGID=?", NH.getParam(item.XF_GIFTBAGID));
                            _list.Add(_giftbag);
                        }
                        result.GiftBag_Info = _list;
                    }
                    return result;
                }
            }, "GetGiftBagCompleteData", 60);
        }
        /// <summary>
        /// 清除所有缓存数据集
        /// </summary>
        public static void ClearCompleteData()
        {
            // Each key here must match the literal used by the matching Get...CompleteData method.
            // The rule cache is then reloaded on a background thread, so this call returns before
            // the rules are rebuilt.
            common.ClearCache("VipGradeCompleteData");
            common.ClearCache("StoreCompleteData");
            common.ClearCache("MallCompleteData");
            common.ClearCache("CatalogCompleteData");
            common.ClearCache("CategoryCompleteData");
            common.ClearCache("GetUpGradeCompleteData");
            common.ClearCache("TicketCompleteData");
            common.ClearCache("GetGiftBagCompleteData");
            ClearRuleData();
        }
        /// <summary>
        /// 清除所有规则缓存
        /// </summary>
        /// <param name="XF_RULEID"></param>
        public static void ClearRuleData(string XF_RULEID = "")
        {
            // HttpContext.Current belongs to the request thread and is null on the thread started
            // below, so the log folder is resolved here. A call outside a web request fails on
            // this line.
            string logpath = HttpContext.Current.Server.MapPath("") + @"\TASKLOG\";
            Action doAction = () =>
            {
                using (DataAccess ds = new DataAccess())
                {
                    // With a rule id, only that rule is rebuilt and swapped in the cache. An empty
                    // id rebuilds the whole rule cache through InitRuleCache.
                    if (!string.IsNullOrEmpty(XF_RULEID))
                    {
                        // The left join to XF_RULEMAIN_TICKET can give one row per ticket. Only
                        // the first row is passed to FillRule, together with every rule collection
                        // row of the rule.
                        Dictionary<string, object> row = ds.GetDynamicList("Select a.*,b.XF_TICKETID from xf_rulemain a left join XF_RULEMAIN_TICKET b on a.XF_RULEID = b.XF_RULEID where a.XF_RULEID = ?", new List<dsParams>() { new dsParams("XF_RULEID", XF_RULEID) }).FirstOrDefault();
                        var rulecollection = ds.GetTable("Select a.* from xf_rulecollection a inner join xf_rulemain b on a.XF_RULEID = b.XF_RULEID where a.XF_RULEID = ?", new List<dsParams>() { new dsParams("XF_RULEID", XF_RULEID) }).ToList<RuleCollection>();

                        // A rule id with no xf_rulemain row leaves the cache untouched, so any
                        // entry already cached for that id stays.
                        if (row != null)
                        {
                            IRule newRule = RuleLogic.FillRule(row, rulecollection);

                            // Cached rules are matched by the XF_RULEID of their ruleData, reached
                            // through dynamic. Lookup and add hold the cache lock: reloads of two
                            // rules (TicketModify) run on two threads at once. The list is taken
                            // once: a full reload (InitRuleCache) may put a new list in its place
                            // meanwhile, and the rule is then looked up and added in the same list.
                            var cache = RuleLogic.RuleCache;
                            lock (cache)
                            {
                                var r = cache.Where(o => ((RuleData)((dynamic)o).ruleData).XF_RULEID == XF_RULEID).FirstOrDefault();

                                if (r == null)
                                {
                                    cache.Add(newRule);
                                }
                                else
                                {
                                    // Remove and Add run under one lock on the cache list, so other
                                    // threads that lock on it never see the rule missing.
                                    cache.Remove(r);
                                    cache.Add(newRule);
                                }
                            }
                        }
                    }
                    else
                    {
                        RuleLogic.InitRuleCache(ds, logpath);
                    }
                }
            };
            // Runs as a background thread, so an unfinished reload is abandoned when the process
            // shuts down. A reload that fails leaves the cache as it was: an exception left
            // uncaught on this thread would end the whole process.
            Thread thread = new Thread(new ThreadStart(() => { try { doAction(); } catch (Exception) { } }));
            thread.IsBackground = true;
            thread.Start();
        }

        #region 获取会员积分升级数据集
        /// <summary>
        /// 获取会员积分升级数据集
        /// </summary>
        /// <returns></returns>
        public static Vip_BonusRuleCompleteData GetBonusRuleCompleteData()
        {
            // Unlike the grade data, this is read from the database on every call. Rules run from
            // the highest XF_SEQ down, newest first on ties, and each carries its catalog and
            // store lists. With no rules, BonusRuleInfo is left unassigned.
            DataAccess db = DBHelper.dataaccess;
            Vip_BonusRuleCompleteData result = new Vip_BonusRuleCompleteData();

            List<BonusRuleInfo> _list = new List<BonusRuleInfo>();
            List<XF_VIPBONUSRULE> bonusrule = XF_VIPBONUSRULE.GetList().OrderByDescending(a => a.XF_SEQ).ThenByDescending(a => a.EB_CREATE_DATETIME).ToList<XF_VIPBONUSRULE>();
            if (bonusrule != null && bonusrule.Count > 0)
            {
                foreach (var item in bonusrule)
                {
                    BonusRuleInfo _BonusRuleInfo = new BonusRuleInfo()
                    {
                        XF_VIPBONUSRULE = item,
                        XF_VIPBONUSRULECATALOG_List = XF_VIPBONUSRULECATALOG.GetList("XF_RULEID=?", NH.getParam(item.XF_RULEID)),
                        XF_VIPBONUSRULESTORE_List = XF_VIPBONUSRULESTORE.GetList("XF_RULEID=?", NH.getParam(item.XF_RULEID))
                    };
                    _list.Add(_BonusRuleInfo);
                }
                result.BonusRuleInfo = _list;
            }
            return result;
        }
        #endregion
        #region 获取付款方式数据集
        /// <summary>
        /// 获取付款方式数据集
        /// </summary>
        /// <returns></returns>
        public static List<XF_TENDER> GetTransCompleteData()
        {
                DataAccess db = DBHelper.dataaccess;
                List<XF_TENDER> tender = new List<XF_TENDER>();
                // Read from the database on every call; nothing here is cached.
                tender = Validation.ObjCheckNull(XF_TENDER.GetList().ToList<XF_TENDER>(), "没有有效的付款方式信息", "12001");
                return tender;
        }

        #endregion
        #region 获取原因码数据集
        /// <summary>
        /// 获取原因码数据集
        /// </summary>
        /// <returns></returns>
        public static List<XF_REASON> GetReasonCompleteData()
        {
                DataAccess db = DBHelper.dataaccess;
                List<XF_REASON> Reason = new List<XF_REASON>();
                // Read from the database on every call; nothing here is cached.
                Reason = Validation.ObjCheckNull(XF_REASON.GetList().ToList<XF_REASON>(), "没有有效的付款方式信息", "12001");
                return Reason;
        }

        #endregion
        /// <summary>
        /// 获取会员赠品信息
        /// </summary>
        /// <returns></returns>
        public static GiftRuleCompleteData GetGiftRuleCompleteData()
        {
            DataAccess db = DBHelper.dataaccess;
            GiftRuleCompleteData result = new GiftRuleCompleteData();

            List<GiftRuleInfo> _list = new List<GiftRuleInfo>();
            // Read on every call. Only non-deleted gift rules are kept, highest XF_SEQ first and
            // newest first on ties, and each gets its involved items and malls.
            List<EB_ITEM_RULE> giftRule = EB_ITEM_RULE.GetList().Where(s => s.EB_ISDELETE == "0").OrderByDescending(a => a.XF_SEQ).ThenByDescending(a => a.EB_CREATE_DATETIME).ToList<EB_ITEM_RULE>();
            if (giftRule != null && giftRule.Count > 0)
            {
                foreach (var item in giftRule)
                {
                    GiftRuleInfo _GiftRuleInfo = new GiftRuleInfo()
                    {
                        EB_ITEM_RULE = item,
                        EB_ITEM_RULE_INVOLVEDITEM_List = EB_ITEM_RULE_INVOLVEDITEM.GetList("EB_ITEMRULEID=?", NH.getParam(item.EB_ITEMRULEID)),
                        EB_ITEM_RULE_MALL_List = EB_ITEM_RULE_MALL.GetList("EB_ITEMRULEID=?", NH.getParam(item.EB_ITEMRULEID))
                    };
                    _list.Add(_GiftRuleInfo);
                }
                result.GiftRuleInfo = _list;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 将集合转换为树控件数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Source"></param>
        /// <param name="Id"></param>
        /// <param name="Parent"></param>
        /// <param name="Text"></param>
        /// <param name="Url"></param>
        /// <param name="Root_Id"></param>
        /// <param name="Root_Text"></param>
        /// <param name="Check"></param>
        /// <param name="CheckList"></param>
        /// <param name="Extval"></param>
        /// <returns></returns>
        public static ItemTreeModel ToTree<T>(List<T> Source, Func<T, string> Id, Func<T, string> Parent, Func<T, string> Text, Func<T, string> Url, string Root_Id = "root", string Root_Text = "root", bool Check = false, List<string> CheckList = null, Dictionary<string, Func<T, string>> Extval = null)
        {
            // Top-level nodes are the items whose Parent returns null. Each node collects as
            // children the items whose Parent equals its Id, recursively. An item whose parent
            // value matches no item's id never appears in the tree.
            ItemTreeModel root = new ItemTreeModel()
            {
                id = Root_Id,
                text = Root_Text,
                children = FindChildren(Source, Id, Parent, Text, Url, null, Check: Check, CheckList: CheckList, Extval: Extval)
            };
            // leaf is true exactly when no children were found, so for an empty Source the root
            // itself is a leaf.
            if (root.children.Count > 0) root.leaf = false;
            else root.leaf = true;
            // With Check off, the checked state is null. With it on, a node is checked only when
            // its id is in CheckList, so a null CheckList leaves every node unchecked.
            if (Check)
            {
                if (CheckList != null && CheckList.Contains(root.id))
                    root.@checked = true;
                else
                    root.@checked = false;
            }
            else
                root.@checked = null;
            // Only the key iconCls is acted on; any other key in Extval is ignored.
            if (Extval != null)
            {
                foreach (var item in Extval)
                {
                    switch (item.Key)
                    {
                        case "iconCls":
                            // The root has no source item, so the iconCls function gets a fresh T
                            // from Activator.CreateInstance. T therefore needs a public
                            // parameterless constructor, and the function must cope with default
                            // property values.
                            root.iconCls = item.Value(Activator.CreateInstance<T>());
                            break;
                    }
                }

            }
            return root;
        }
        /// <summary>
        /// 递归查询子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Source"></param>
        /// <param name="Id"></param>
        /// <param name="Parent"></param>
        /// <param name="Text"></param>
        /// <param name="Url"></param>
        /// <param name="Check"></param>
        /// <param name="CheckList"></param>
        /// <param name="Extval"></param>
        /// <returns></returns>
        private static List<ItemTreeModel> FindChildren<T>(List<T> Source, Func<T, string> Id, Func<T, string> Parent, Func<T, string> Text, Func<T, string> Url, string Parent_Value, bool Check = false, List<string> CheckList = null, Dictionary<string, Func<T, string>> Extval = null)
        {
            List<ItemTreeModel> list = new List<ItemTreeModel>();
            // Every call scans the whole Source, so building the tree costs about the square of
            // the item count. Parent values are compared as strings with ==, so case and spacing
            // must match exactly.
            foreach (T item in Source.Where(a => Parent(a) == Parent_Value))
            {
                ItemTreeModel itemtree = new ItemTreeModel()
                {
                    id = Id(item),
                    text = Text(item),
                    url = Url(item),
                    children = FindChildren(Source, Id, Parent, Text, Url, Id(item), Check: Check, CheckList: CheckList, Extval: Extval)
                };
                if (itemtree.children.Count > 0) itemtree.leaf = false;
                else itemtree.leaf = true;
                if (Check)
                {
                    if (CheckList != null && CheckList.Contains(itemtree.id))
                        itemtree.@checked = true;
                    else
                        itemtree.@checked = false;
                }
                else
                    itemtree.@checked = null;
                if (Extval != null)
                {
                    foreach (var ent in Extval)
                    {
                        switch (ent.Key)
                        {
                            case "iconCls":
                                // Unlike the root, child icons come from the item itself.
                                itemtree.iconCls = ent.Value(item);
                                break;
                        }
                    }

                }
                list.Add(itemtree);
            }
            return list;
        }
        /// <summary>
        /// 校验组合物品
        /// </summary>
        /// <param name="Group"></param>
        public static void CheckItemGroupQTY(string Group)
        {
            // Sums the quantities of SA and SR lines in eb_item_itemdm over all items of the
            // group. Both types go into one total before the absolute value is taken, so
            // quantities of opposite sign offset each other.
            string sql = @"SELECT 
                              " + SqlParse.IsNull("sum(dm.xf_qty)") + @" as qty
                            FROM eb_item_itemdm dm
                            LEFT JOIN eb_item_library li
                            ON li.xf_itemno=dm.xf_plu
                            LEFT JOIN eb_item_group g
                            ON g.xf_group=li.eb_group
                            where (dm.xf_txtype='SA' OR dm.xf_txtype='SR')  and li.eb_group=?";
            string sql1 = sql + string.Format(" and " + SqlParse.DateToChar("dm.xf_txdate", "YYYY-MM-DD") + " = '{0}'", DateTime.Now.ToString("yyyy-MM-dd"));
            // Day, month and year are compared as formatted text from the application server's clock.
            string sql2 = sql + string.Format(" and " + SqlParse.DateToChar("dm.xf_txdate", "YYYY-MM") + " = '{0}'", DateTime.Now.ToString("yyyy-MM"));
            string sql3 = sql + string.Format(" and " + SqlParse.DateToChar("dm.xf_txdate", "YYYY") + " = '{0}'", DateTime.Now.ToString("yyyy"));
            DataAccess db = DBHelper.dataaccess;
            // The exchange limits come from the group record found by XF_GROUP.
            EB_ITEM_GROUP eb_item_group = new EB_ITEM_GROUP() { XF_GROUP = Group }.GetRecordByField();
            // With no matching lines each SUM gives 0.
            decimal today_qty = decimal.Parse(db.GetStringValue(sql1, new List<dsParams>() { new dsParams("eb_group", Group) }));
            decimal month_qty = decimal.Parse(db.GetStringValue(sql2, new List<dsParams>() { new dsParams("eb_group", Group) }));
            decimal year_qty = decimal.Parse(db.GetStringValue(sql3, new List<dsParams>() { new dsParams("eb_group", Group) }));
            decimal total_qty = decimal.Parse(db.GetStringValue(sql, new List<dsParams>() { new dsParams("eb_group", Group) }));
            // Each window fails with 11026 once its absolute total reaches the limit, equality
            // included. With XF_DAY_EXCHANGE 10, a day total of 10 or -10 already fails. The
            // windows are checked in order: day, month, year, then all time.
            Validation.CheckExp(((today_qty < 0 ? today_qty * -1 : today_qty) >= eb_item_group.XF_DAY_EXCHANGE), string.Format("{0} 物品类别已超出{1}兑换数量", eb_item_group.XF_DESC, "当日"), "11026");
            Validation.CheckExp(((month_qty < 0 ? month_qty * -1 : month_qty) >= eb_item_group.XF_MONTH_EXCHANGE), string.Format("{0} 物品类别已超出{1}兑换数量", eb_item_group.XF_DESC, "当月"), "11026");
            Validation.CheckExp(((year_qty < 0 ? year_qty * -1 : year_qty) >= eb_item_group.XF_YEAR_EXCHANGE), string.Format("{0} 物品类别已超出{1}兑换数量", eb_item_group.XF_DESC, "本年度"), "11026");
            Validation.CheckExp(((total_qty < 0 ? total_qty * -1 : total_qty) >= eb_item_group.XF_TOTAL_EXCHANGE), string.Format("{0} 物品类别已超出{1}兑换数量", eb_item_group.XF_DESC, "可"), "11026");
        }
        /// <summary>
        /// 获取中文日期
        /// </summary>
        /// <param name="time">公历日期</param>
        /// <returns>农历日期</returns>
        public static string GetChineseDate(DateTime time)
        {
            //年
            string cy = GetYear(time);
            //月
            string cm = GetMonth(time);
            //日
            string cd = GetDay(time);
            //干支纪年
            string stembranch = GetStemBranch(time);

            // The lunar year is written in plain digits, and month and day always as two digits,
            // joined by dashes.
            string chinesedate = cy + "-" + cm + "-" + cd;
            return chinesedate;
        }
        /// <summary>
        /// 获取干支纪年
        /// </summary>
        /// <param name="time">公历日期</param>
        /// <returns>干支纪年</returns>
        public static string GetStemBranch(DateTime time)
        {
            //干支纪年
            int syear = calendar.GetSexagenaryYear(time);
            // GetSexagenaryYear returns 1 to 60. One less, taken modulo 10 and 12, indexes the
            // stem and branch strings: 1 gives 甲子, 11 gives 甲戌, and 60 gives 癸亥.
            string stembranch = CelestialStem.Substring((syear - 1) % 10, 1) +
                TerrestrialBranch.Substring((syear - 1) % 12, 1);
            return stembranch;
        }
        /// <summary>
        /// 获取年
        /// </summary>
        /// <param name="time">公历日期</param>
        /// <returns>年</returns>
        public static string GetYear(DateTime time)
        {
            StringBuilder s = new StringBuilder();
            int _Year = calendar.GetYear(time);
            // Builds the year one digit at a time from the right through ChineseNumber. The
            // do-while still emits one digit when the year is 0.
            do
            {
                int n = _Year % 10;
                s.Insert(0, ChineseNumber[n]);
                _Year /= 10;
            } while (_Year > 0);
            return s.ToString();
        }
        /// <summary>
        /// 获取月
        /// </summary>
        /// <param name="time">公历日期</param>
        /// <returns>月</returns>
        public static string GetMonth(DateTime time)
        {
            int _Month = calendar.GetMonth(time);
            int _Year = calendar.GetYear(time);
            int _LeapMonth = 0;
            // ChineseLunisolarCalendar numbers the months of a leap year 1 to 13, with the leap
            // month taking the number after the month it repeats. When a leap month is found at or
            // before the current number, the number drops by one. With the leap month numbered 7,
            // months 6 and 7 both map to 06, and month 9 maps to 08.
            for (int i = 3; i <= _Month; i++)
            {
                if (calendar.IsLeapMonth(_Year, i))
                {
                    _LeapMonth = i;
                    break;
                }
            }
            if (_LeapMonth > 0)
                _Month--;

            return ChineseMonthName[_Month - 1];
        }
        /// <summary>
        /// 获取日
        /// </summary>
        /// <param name="time">公历日期</param>
        /// <returns>日</returns>
        public static string GetDay(DateTime time)
        {
            // GetDayOfMonth gives 1 to 30, which maps to the two-digit strings 01 to 30.
            return ChineseDayName[calendar.GetDayOfMonth(time) - 1];
        }
        #region 获取默认项目MALLID信息
        /// <summary>
        /// 获取默认项目MALLID信息
        /// </summary>
        /// <returns></returns>
        public static DefaultMallIdData GetDefaultMall()
        {
            EB_PARAMS param = EB_PARAMS.GetByPK("DefaultMallId");
            // eb_params DefaultMallId picks the mall, and 000001 is used when that row is missing.
            // A mall id with no EB_MALL row fails with 10001.
            string mallid = param != null ? param.STR_VALUE : "000001";
            var mall = Validation.ObjCheckNull(EB_MALL.GetByPK(mallid), "不是有效的项目号", "10001");
            DefaultMallIdData result = new DefaultMallIdData() { MallId = mall.EB_MALLID, CircleId = mall.EB_CIRCLEID, MallDesci = mall.EB_NAME };
            return result;
        }
        /// <summary>
        /// 获取会员前缀
        /// </summary>
        /// <returns></returns>
        public static List<XF_VIPPREFIX> GetVipPrefix(string Prefix)
        {
            var dataList = XF_VIPPREFIX.GetList();
            EX.Error(dataList.Count == 0, "没有会员前缀数据", "2042");
            // OrderBy on a bool puts false first, so the rows equal to Prefix lead. OrderBy is
            // stable, so the rest keep their GetList order, and an unmatched prefix leaves the
            // whole list in that order.
            return dataList.OrderBy(p => p.EB_PREFIX != Prefix).ToList(); 
        }
        #endregion
        /// <summary>
        /// 导出Csv
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="TList"></param>
        /// <param name="DisplayNameDic"></param>
        /// <param name="FileName"></param>
        /// <param name="ShowColumnName"></param>
        public static void ResponseCsv<T>(List<T> TList, Dictionary<string, string> DisplayNameDic = null, string FileName = null, bool ShowColumnName = true)
        {
            // Columns come from the JSON of the first element only, skipping names that start with
            // $, such as Json.NET reference metadata. Later elements are read for those same
            // names.
            EX.Error(TList == null || TList.Count == 0, "集合不能为空！");
            JObject jObj = Transform.ObjectToJson(TList.First()) as JObject;
            EX.Error(jObj == null, typeof(T).Name + " 不是一个符合条件的对象");

            List<string> proList = jObj.Properties().Where(p => !p.Name.StartsWith("$")).Select(p => p.Name).ToList();

            string fileName;
            // Without a FileName, a unique key from Helper.GetSingleUniqueKey names the file. The
            // name goes into Content-Disposition unquoted.
            fileName = (FileName ?? EB_CORE.Helper.GetSingleUniqueKey()) + ".csv";
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            HttpContext.Current.Response.ContentType = "application/ms-excel";
            HttpContext.Current.Response.Charset = "utf-8";
            HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
            StringBuilder strb = new StringBuilder();
            if (ShowColumnName)
            {
                // The header and every row join their fields with a tab followed by a comma;
                // fields 7 and a,b become 7, tab, comma, then "a,b". With DisplayNameDic, its keys
                // pick the properties and its values label them. Keys and Values of one Dictionary
                // enumerate in matching order, so each label stays over its column.
                strb.AppendLine(string.Join("\t,", (DisplayNameDic == null ? proList : DisplayNameDic.Values.ToList())));
            }
            Transform.ObjectToJson(TList).ToList().ForEach(p =>
            {
                // p[pro] must exist for every column; a property missing from an element or a key
                // not in the JSON makes ToString fail on null. A value holding a comma, quote or
                // line break is quoted, its quotes doubled, so it stays one field.
                strb.AppendLine(string.Join("\t,", (DisplayNameDic == null ? proList : DisplayNameDic.Keys.ToList()).Select(pro => p[pro].ToString())
                    .Select(v => v.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\"").ToList()));
            });

            // Nothing is flushed or ended here: the text is only written to the response. Items
            // then gets IsDownload for later stages of the request. A second call in the same
            // request throws, because Items.Add rejects a key that is already present.
            HttpContext.Current.Response.Write(strb.ToString());
            HttpContext.Current.Items.Add("IsDownload", true);
        }

        #region 规则转换
        public static Rule_MCS GetRule_MCS(string StoreId)
        {
            // Resolves a store to its store, mall, catalog and category rows, all from the cached
            // lists.
            ComboModel.Rule_MCS result = new ComboModel.Rule_MCS();

            // An empty StoreId fails with 1009, and the message names this method through
            // reflection.
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), String.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "StoreId"), "1009");

            result.Store = Validation.ObjCheckNull(GetStoreCompleteData()
                .Where(a => a.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001");
            // A store with a mall id must find that mall, or the call fails with 10001. Catalog
            // and category are optional and stay null when their id is empty or unmatched.
            if (!string.IsNullOrEmpty(result.Store.EB_MALLID))
            {
                result.Mall = Validation.ObjCheckNull(GetMallCompleteData().Where(a => a.EB_MALLID == result.Store.EB_MALLID).FirstOrDefault(),
                    "不是有效的项目号", "10001");

            }
            if (!string.IsNullOrEmpty(result.Store.EB_CATALOGID))
            {
                result.Catalog = GetCatalogCompleteData().Where(a => a.EB_CATALOGID == result.Store.EB_CATALOGID).FirstOrDefault();
            }
            if (!string.IsNullOrEmpty(result.Store.EB_CATEGORYID))
            {
                result.Category = GetCategoryCompleteData().Where(a => a.EB_CATEGORYID == result.Store.EB_CATEGORYID).FirstOrDefault();
            }


            return result;
        }
        #endregion


    }
}
