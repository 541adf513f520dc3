/*
 * Exercises the library's shared services against a live schema. These include member media
 * binding and buffet-bonus uploads, event sign-ups, paged queries, document and member-code
 * numbering, custom and lunar dates, CSV download, tree building, system parameters and the cached
 * complete-data lists. Each fact empties the tables it reads, then fills them with Db.Exec or with
 * the library's own create calls, and checks results through Db.Rows and Db.Value. Members, Member
 * and Ticket build members and tickets the way the back office does. Calls that need a web
 * request, or that clear cached lists, run inside Db.InRequest, and refusals are checked by the
 * Code on the thrown EX.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CRM3_0.Model;
using EB_CORE;
using EBLibrary;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.Enum;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.TicketManage;
using VIPCoreLibrary.WebServiceManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    public class SharedServicesTests
    {
        /// <summary>
        /// Yields the code of the library's EX and null for any other exception, so an assertion on
        /// a code also fails when a different exception type is thrown.
        /// </summary>
        private static string Code(Exception ex)
        {
            return (ex as EX)?.Code;
        }

        /// <summary>
        /// Malls M01 (circle CI1) and M02 (CI2), grade G1 of CI1 and G2 of CI2, member-code prefix V: members are then opened as the back office opens them.
        /// </summary>
        private static void Members()
        {
            // Empties malls, parameters, grades, prefixes and member tables, so member codes start
            // from the prefix serial and no earlier member matches a mobile or open id.
            Db.Clear("eb_mall", "eb_params", "xf_vipgrade", "xf_vipgradestore", "xf_vipgradecatalog", "xf_vipgradecategory", "xf_vipprefix", "xf_viplargess",
                "xf_vip", "xf_vipcardlist", "xf_vipmobilelist", "xf_vipmedialist", "xf_vipgroup", "xf_vipledger");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid) values (?, ?), (?, ?)", "M01", "CI1", "M02", "CI2");
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "VIP_Expirydate", "");
            // Member passes V as EB_EXTEND_VIPCODE, so new member codes are drawn from this row's
            // serial.
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values (?, ?)", "V", "1");
            // The direct inserts above bypass the cached lists, which CompleteData shows stay
            // cached until cleared; clearing here lets later reads see these malls.
            Db.InRequest(Public.ClearCompleteData);
            // Grades go through GradeLogic with empty store, category and catalog lists; each
            // grade belongs to a single circle, G1 to CI1 and G2 to CI2.
            foreach (var (grade, circle) in new[] { ("G1", "CI1"), ("G2", "CI2") })
                Assert.True(GradeLogic.VipGradeModify(new XF_VIPGRADE { XF_GRADE = grade, XF_DESCI = grade, XF_SEQ = 1, XF_PERIOD = 1, EB_CIRCLEID = circle, XF_EFFECTIVE_DATE = DateTime.Today },
                    OperationEnum.Add, new List<XF_VIPGRADESTORE>(), new List<XF_VIPGRADECATEGORY>(), new List<XF_VIPGRADECATALOG>()));
        }

        /// <summary>A member opened at a mall with its mobiles, bound to an open id of app APP1 when one is given; returns its code.</summary>
        private static string Member(string mall, string openId, params string[] mobiles)
        {
            // VipCreate returns the new member code; with a null openId XF_VIPIDLIST is null and
            // no media binding is made, which Query relies on for members that need none.
            return new XF_VIP { XF_SURNAME = "Li", EB_CREATEBY = "u1" }.VipCreate(new Vip_SocialMediaData
            {
                XF_VIPCARDLIST = new XF_VIPCARDLIST { EB_MALLID = mall, EB_EXTEND_VIPCODE = "V" },
                XF_VIPMOBILELIST = mobiles.Select(m => new XF_VIPMOBILELIST { EB_MOBILE = m, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }).ToList(),
                XF_VIPIDLIST = openId == null ? null : new XF_VIPMEDIALIST { EB_MEDIAID = openId, XF_MEDIABUSINESSID = "APP1", XF_TYPE = "WX" }
            });
        }

        /// <summary>
        /// A member ticket as the back office adds it (reviewed on adding), usable in every store, issued to grade G1.
        /// A deleted one is taken off review first, as a reviewed ticket cannot be deleted.
        /// </summary>
        private static void Ticket(string id, string type, bool deleted = false, string item = null)
        {
            // One timestamp serves both rules and the ticket, so their create and modify times
            // agree.
            DateTime now = DateTime.Now;
            // Each rule id is a prefix plus the ticket id, keeping the two rules of every ticket
            // distinct; every count limit is 1.
            Func<string, XF_RULEMAIN> rule = r => new XF_RULEMAIN { XF_RULEID = r + id, EB_LOGIC = "No", XF_COUNT_DAY = 1, XF_COUNT_MONTH = 1, XF_COUNT_YEAR = 1, XF_COUNT_MAX = 1,
                EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1", EB_CREATE_DATETIME = now, EB_LASTMODIFY_DATETIME = now };
            // send and use are passed to TicketModify in that order, and the grade permit below
            // refers to send's rule id.
            XF_RULEMAIN send = rule("TS_"), use = rule("TU_");
            // XF_ITEMNO links the ticket to an item, which Query later reads back as xf_itemdesci.
            var t = new XF_TICKET { XF_TICKETID = id, EB_MALLID = "M01", EB_CIRCLEID = "CI1", XF_VIPOWN = "1", XF_TYPE = type, XF_DESCI = id, XF_ISONSHELVES = "1", EB_ISCOMMON = "1",
                XF_ITEMNO = item, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1", EB_CREATE_DATETIME = now, EB_LASTMODIFY_DATETIME = now };
            var grades = new List<XF_TICKETVIPGRADE_HASPERMIT> { new XF_TICKETVIPGRADE_HASPERMIT { XF_RULEID = send.XF_RULEID, XF_GRADE = "G1" } };
            // Adding runs inside Db.InRequest; the review call below does not.
            Db.InRequest(() => Assert.True(TicketLogic.TicketModify(t, send, use, OperationEnum.Add, new List<XF_TICKETSTORE_HASPERMIT>(), new List<XF_TICKETCATALOG_HASPERMIT>(), grades, null)));
            if (!deleted) return;
            // Passing false undoes the review that adding set, so the delete below is allowed.
            Assert.True(TicketLogic.ReviewByTicket(id, false, "u1"));
            // The same object is passed to the delete, so its review flag must match the stored
            // one.
            t.XF_ISREVIEW = "0";
            // After this the ticket must not appear in an XF_TICKET query, as Query checks with
            // T2.
            Db.InRequest(() => Assert.True(TicketLogic.TicketModify(t, send, use, OperationEnum.Delete, null, null, null, null)));
        }

        [Fact]
        public void BuffetBonus()
        {
            Db.Clear("xf_vipmedialist", "eb_vipbuffetbonus");
            // The bonus calls find the member only through this binding of OPEN1 under APP1;
            // OPEN9, never bound, is refused below.
            Assert.True(WebServiceLogic.VipBindMediaId_WebService(new VipBindMediaIdData_WebSrevice { VipCode = "V001", MediaId = "OPEN1", MediabusinessId = "APP1", User = "u1" }));

            // The six image arguments follow the app id; here only the first two are filled, and
            // the last argument is the caller name.
            Assert.True(WxServiceLogic.VipBuffetBonus("M01", "OPEN1", "APP1", "a.jpg", "b.jpg", "", "", "", "", "wx"));
            // The seventh argument lands in eb_oldimage1, as the row checks show: this upload
            // replaces a.jpg with c.jpg.
            Assert.True(WxServiceLogic.VipBuffetBonus("M01", "OPEN1", "APP1", "c.jpg", "", "", "a.jpg", "", "", "wx"));

            // Ordering by eb_image1 puts the a.jpg row first and the c.jpg row second, which the
            // indexes below depend on.
            DataTable rows = Db.Rows("select * from eb_vipbuffetbonus order by eb_image1");
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("V001", rows.Rows[0]["xf_vipcode"]);
            Assert.Equal("M01", rows.Rows[0]["eb_mallid"]);
            // A new upload starts with eb_status 0 and eb_show 1.
            Assert.Equal("0", rows.Rows[0]["eb_status"]);
            Assert.Equal("1", rows.Rows[0]["eb_show"]);
            Assert.Equal("b.jpg", rows.Rows[0]["eb_image2"]);
            Assert.Equal("a.jpg", rows.Rows[1]["eb_oldimage1"]);
            // Each row gets a generated buffetcode 32 characters long.
            Assert.Equal(32, rows.Rows[0]["buffetcode"].ToString().Length);

            // All six image arguments empty gives 2051.
            Assert.Equal("2051", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipBuffetBonus("M01", "OPEN1", "APP1", "", "", "", "", "", "", "wx"))));
            // An unbound open id gives 2001 and an empty mall id gives 1009.
            Assert.Equal("2001", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipBuffetBonus("M01", "OPEN9", "APP1", "a.jpg", "", "", "", "", "", "wx"))));
            Assert.Equal("1009", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipBuffetBonus("", "OPEN1", "APP1", "a.jpg", "", "", "", "", "", "wx"))));
        }

        [Fact]
        public void ActiveApply()
        {
            Members();
            Db.Clear("eb_active", "eb_activeapply");
            // v1 has two mobiles under OPEN1 and v2 one mobile under OPEN2, so v2's mobile can be
            // offered under v1's open id.
            string v1 = Member("M01", "OPEN1", "13800000001", "13800000002"), v2 = Member("M01", "OPEN2", "13800000003");
            // A1 starts in three days and A0 began yesterday, so only A1 still takes sign-ups.
            Db.Exec("insert into eb_active (eb_activeid, eb_starttime) values (?, ?)", "A1", DateTime.Now.AddDays(3));
            Db.Exec("insert into eb_active (eb_activeid, eb_starttime) values (?, ?)", "A0", DateTime.Now.AddDays(-1));

            // One sign-up is allowed per mobile: both of v1's mobiles are accepted for A1 under
            // the same open id.
            Assert.True(WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000001", "OPEN1", "APP1", "wx"));
            Assert.True(WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000002", "OPEN1", "APP1", "wx"));
            // Ordered by mobile, the first row belongs to the first mobile; both rows carry v1's
            // code.
            DataTable rows = Db.Rows("select * from eb_activeapply order by eb_mobile");
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(v1, rows.Rows[0]["xf_vipcode"]);
            Assert.Equal("A1", rows.Rows[1]["eb_activeid"]);
            // The last argument is stored as eb_createby.
            Assert.Equal("wx", rows.Rows[1]["eb_createby"]);

            // the same mobile again, an event already begun, a mobile of another member, an unbound open id
            Assert.Equal("2049", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000001", "OPEN1", "APP1", "wx"))));
            Assert.Equal("2046", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A0", "M01", "13800000001", "OPEN1", "APP1", "wx"))));
            Assert.Equal("2005", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000003", "OPEN1", "APP1", "wx"))));
            Assert.Equal("2045", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000001", "OPEN9", "APP1", "wx"))));
            // An empty mobile gives 1009, the same code an empty mall id gives in BuffetBonus and
            // an empty store id gives GetRule_MCS.
            Assert.Equal("1009", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "", "OPEN1", "APP1", "wx"))));
            // With xf_active 0, v2 is refused even with its own mobile and open id, with 2001, the
            // code an unbound open id gives in BuffetBonus.
            Db.Exec("update xf_vip set xf_active = '0' where xf_vipcode = ?", v2);
            Assert.Equal("2001", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000003", "OPEN2", "APP1", "wx"))));
            // The refused calls wrote nothing: only the two accepted sign-ups remain.
            Assert.Equal(2, Rows("select * from eb_activeapply").Count);
        }

        /// <summary>
        /// One equality condition on a varchar field joined with and, the filter form that
        /// Public.Query and Query_SysparamBySql take; field names are written in upper case.
        /// </summary>
        private static List<MemoryCondition> Where(string field, string value)
        {
            return new List<MemoryCondition> { new MemoryCondition { Field = field, Logic = MLogic.and, Operator = MOperator.equal, Type = MType.Nvarchar, value = value } };
        }

        [Fact]
        public void Query()
        {
            Members();
            // Bonus, ticket, rule and item tables are emptied so each record count below counts
            // only rows made here.
            Db.Clear("xf_bonusledger", "xf_bonuspool", "eb_store", "xf_reason", "xf_ticket", "xf_ticket_batch", "xf_ticketserial", "xf_ticketledger", "xf_rulemain", "xf_rulemain_ticket", "xf_rulecollection", "eb_item");
            // Members at malls of different circles, neither bound to an open id.
            string v1 = Member("M01", null), v2 = Member("M02", null);
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_name) values (?, ?, ?)", "S01", "M01", "Store one");
            Db.Exec("insert into xf_reason (xf_reasoncode, xf_desci) values (?, ?)", "R1", "Reason one");
            // a sale's row, with its store (an adjustment has none, so its store name is null)
            Db.Exec("insert into xf_bonusledger (xf_bonusledgerid, xf_vipcode, eb_storeid, xf_reasoncode, xf_bonus) values (?, ?, ?, ?, ?)", "L1", v1, "S01", "R1", 10);
            // The adjustments add ledger rows of 30 for v1 and 20 for v2, so v1 has two rows (10
            // and 30) and the table three.
            Assert.True(BonusLogic.System_AdjustmentBonus(v1, "M01", 30, ReasonCode: "R1"));
            Assert.True(BonusLogic.System_AdjustmentBonus(v2, "M02", 20, ReasonCode: "R1"));

            // fixed SQL: condition, sorting and the second page of one row each
            QueryResult r = Public.Query(QueryModel.XF_BONUSLEDGER, Where("XF_VIPCODE", v1), pagesize: 1, pageno: 2, isPager: true, sp: new SortParam { Field = "XF_BONUS", Desc = true });
            Assert.Equal(2, r.recordcount);
            Assert.Equal(2, r.pagecount);
            Assert.Single(r.result.Rows.Cast<DataRow>());
            Assert.Equal("L1", r.result.Rows[0]["xf_bonusledgerid"]);
            // Store name and reason description are joined in from eb_store and xf_reason.
            Assert.Equal("Store one", r.result.Rows[0]["xf_storename"]);
            Assert.Equal("Reason one", r.result.Rows[0]["xf_reasondesci"]);
            // size keeps only the first 2 rows of the ascending sort, 10 and 20, while recordcount
            // still counts all 3.
            r = Public.Query(QueryModel.XF_BONUSLEDGER, null, size: 2, sp: new SortParam { Field = "XF_BONUS" });
            Assert.Equal(new[] { 10m, 20m }, r.result.Rows.Cast<DataRow>().Select(d => (decimal)d["xf_bonus"]));
            Assert.Equal(3, r.recordcount);

            // per table: a table with EB_ISDELETE lists only the rows not deleted
            Ticket("T1", "A", item: "I1");
            Ticket("T2", "A", deleted: true);
            Ticket("T3", "B");
            r = Public.Query(QueryModel.XF_TICKET, Where("XF_TYPE", "A"));
            Assert.Equal(1, r.recordcount);
            Assert.Equal("T1", r.result.Rows[0]["xf_ticketid"]);

            // a select list naming a column twice (ts.* and t.eb_use_effectdate, which no set-up call writes): v1 gets a code of a batch valid from 2024-02-01
            Db.Exec("insert into eb_item (xf_itemno, xf_itemdesci) values (?, ?)", "I1", "Item one");
            DateTime from = new DateTime(2024, 2, 1);
            // A batch of one code for T1, issuable from from until tomorrow, with use dates
            // starting at from.
            Assert.True(TicketLogic.TicketBatchModify(new XF_TICKET_BATCH { XF_BATCHID = "B1", XF_TICKETID = "T1", XF_BATCHNAME = "b", EB_EFFECTMODE = "0", EB_QTY = 1, EB_LENGTH = 12, EB_FROMDATE = from,
                EB_TODATE = DateTime.Today.AddDays(1), EB_USE_EFFECTDATE = from, EB_USE_EXPIRATIONDATE = from.AddYears(1), EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }, OperationEnum.Add));
            // IsCheckTicketRule false turns off the rule check for this gift.
            Assert.True(TicketLogic.System_GiveTicket(v1, "M01", "T1", "u1", IsCheckTicketRule: false));
            r = Public.Query(QueryModel.XF_TICKETSERIAL, Where("XF_VIPCODE", v1));
            // A DataTable fill names the second of two like-named columns with a trailing 1: the
            // first holds the batch's date from ts.*, the second the ticket's own column, still
            // null.
            Assert.Equal(from, r.result.Rows[0]["eb_use_effectdate"]);
            Assert.Equal(DBNull.Value, r.result.Rows[0]["eb_use_effectdate1"]);
            // The description comes from eb_item through the ticket's XF_ITEMNO.
            Assert.Equal("Item one", r.result.Rows[0]["xf_itemdesci"]);

            // each item with its latest tax rate
            Db.Clear("eb_item_library", "eb_item_itemtaskrate", "eb_supplier");
            Db.Exec("insert into eb_item_library (xf_itemno) values (?)", "I1");
            Db.Exec("insert into eb_item_library (xf_itemno) values (?)", "I2");
            // I1 has rates 6 and 9, and the one with the later effect date gives 9; I2 has a
            // single rate, 13; values come back with four decimals.
            Db.Exec("insert into eb_item_itemtaskrate (xf_plu, xf_effectdate, xf_inputvat) values (?, ?, ?)", "I1", new DateTime(2024, 1, 1), 6);
            Db.Exec("insert into eb_item_itemtaskrate (xf_plu, xf_effectdate, xf_inputvat) values (?, ?, ?)", "I1", new DateTime(2024, 6, 1), 9);
            Db.Exec("insert into eb_item_itemtaskrate (xf_plu, xf_effectdate, xf_inputvat) values (?, ?, ?)", "I2", new DateTime(2023, 1, 1), 13);
            r = Public.Query(QueryModel.GetItemInfo, null, sp: new SortParam { Field = "XF_ITEMNO" });
            Assert.Equal(new[] { "I1:9.0000", "I2:13.0000" }, r.result.Rows.Cast<DataRow>().Select(d => d["xf_itemno"] + ":" + d["xf_inputvat"]));
            // a supplier's rate in effect, with a newer one not yet in effect
            Db.Clear("eb_item_supptaskrate");
            Db.Exec("insert into eb_supplier (eb_supplier_id) values (?)", "P1");
            // The rate of 6 is already in effect; the 9 starts a month from today, so GetSUP
            // returns 6.
            Db.Exec("insert into eb_item_supptaskrate (xf_suppcode, xf_effectdate, xf_inputvat) values (?, ?, ?), (?, ?, ?)", "P1", new DateTime(2024, 4, 1), 6, "P1", DateTime.Today.AddMonths(1), 9);
            Assert.Equal("P1:6.0000", Public.Query(QueryModel.GetSUP, null).result.Rows.Cast<DataRow>().Select(d => d["eb_supplier_id"] + ":" + d["xf_inputvat"]).Single());
            // a receipt note's cost is each line's cost times its quantity: 2 x 100 + 3 x 10
            Db.Clear("eb_item_grh", "eb_item_gritem");
            Db.Exec("insert into eb_item_grh (xf_grno, xf_grstorecode, xf_suppcode, xf_status) values (?, ?, ?, ?)", "GR1", "S01", "P1", "10");
            Db.Exec("insert into eb_item_gritem (xf_grno, xf_grstorecode, xf_plu, xf_suppqty, xf_itemttlcost) values (?, ?, ?, ?, ?), (?, ?, ?, ?, ?)", "GR1", "S01", "I1", 2, 100, "GR1", "S01", "I2", 3, 10);
            Assert.Equal(230m, Convert.ToDecimal(Public.Query(QueryModel.GetGRH, null).result.Rows.Cast<DataRow>().Single()["xf_ttcost"]));

            // conditions on columns that the statement filters on but does not list
            Assert.Equal(v2, Public.Query(QueryModel.VipFilterCodeList, Where("EB_CIRCLEID", "CI2")).result.Rows.Cast<DataRow>().Single()["xf_vipcode"]);

            // every model the switch handles runs against the schema; its page agrees with its count
            foreach (QueryModel m in System.Enum.GetValues(typeof(QueryModel)))
            {
                QueryResult q = Public.Query(m, null, pagesize: 5, isPager: true);
                Assert.Equal(Math.Min(q.recordcount, 5), q.result.Rows.Count);
            }

            // the database's error comes back as the query's error
            var ex = Assert.ThrowsAny<Exception>(() => Public.Query(QueryModel.XF_BONUSLEDGER, Where("NO_SUCH", "1")));
            Assert.Contains("NO_SUCH", ex.Message);
        }

        [Fact]
        public void Numbers()
        {
            // The second call, with true and false, returns the number after the first, one higher
            // past the KI prefix.
            string first = Public.GetDocno("", "KI", 18);
            string next = Public.GetDocno("", "KI", 18, true, false);
            Assert.Matches("^KI[0-9]{18}$", first);
            // Substring(2) drops KI; 18 digits fit in a long.
            Assert.Equal(long.Parse(first.Substring(2)) + 1, long.Parse(next.Substring(2)));
            // With first argument SA01 and the two flags swapped, the result is still SA plus 6
            // digits.
            Assert.Matches("^SA[0-9]{6}$", Public.GetDocno("SA01", "SA", 6, false, true));
            // A prefix containing a space is refused with 1009.
            Assert.Equal("1009", Code(Assert.ThrowsAny<Exception>(() => Public.GetDocno("", "K I", 18))));

            // Each call gives a new id of 32 lowercase hex characters.
            string id1 = WebServiceLogic.GetTransactionId_WebService(), id2 = WebServiceLogic.GetTransactionId_WebService();
            Assert.Matches("^[0-9a-f]{32}$", id1);
            Assert.NotEqual(id1, id2);

            Db.Clear("xf_vipprefix", "xf_vip", "eb_params");
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values (?, ?)", "A", "5");
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values (?, ?)", "B", "13");
            // the stored serial is free: it is the code, and the queued update moves it on by one
            var tp = new List<TransParams>();
            // Serial 5 is padded to six digits; the serial update is only queued in tp, and
            // TransRunQuery runs it, after which the stored serial reads 6.
            Assert.Equal("A000005", Public.GetNextVipCode("A", 6, ref tp));
            DBHelper.dataaccess.TransRunQuery(tp);
            Assert.Equal("6", Db.Value("select eb_serialno from xf_vipprefix where eb_prefix = 'A'"));
            // the stored serial is taken: the highest code of the prefix plus one, the serial that plus two
            Db.Exec("insert into xf_vip (xf_vipcode) values (?)", "A000006");
            Db.Exec("insert into xf_vip (xf_vipcode) values (?)", "A000011");
            tp = new List<TransParams>();
            Assert.Equal("A000012", Public.GetNextVipCode("A", 6, ref tp));
            DBHelper.dataaccess.TransRunQuery(tp);
            Assert.Equal("14", Db.Value("select eb_serialno from xf_vipprefix where eb_prefix = 'A'"));
            // avoiding fours and with year and month in the code
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "CreateVIP_VipCodeRule_AvoidFour", "1");
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "CreateVIP_VipCodeRule", "1");
            tp = new List<TransParams>();
            Assert.Equal("B" + DateTime.Now.ToString("yyMM") + "000013", Public.GetNextVipCode("B", 6, ref tp));
            DBHelper.dataaccess.TransRunQuery(tp);
            Assert.Equal("15", Db.Value("select eb_serialno from xf_vipprefix where eb_prefix = 'B'"));
            // B000013 has no yyMM part yet still counts as taken once the serial is reset to 13:
            // 14 is skipped for its four, the code ends in 15 and the serial becomes 17.
            Db.Exec("insert into xf_vip (xf_vipcode) values (?)", "B000013");
            Db.Exec("update xf_vipprefix set eb_serialno = '13' where eb_prefix = 'B'");
            tp = new List<TransParams>();
            Assert.Equal("B" + DateTime.Now.ToString("yyMM") + "000015", Public.GetNextVipCode("B", 6, ref tp));
            DBHelper.dataaccess.TransRunQuery(tp);
            Assert.Equal("17", Db.Value("select eb_serialno from xf_vipprefix where eb_prefix = 'B'"));

            // A prefix with no xf_vipprefix row gives 2019.
            Assert.Equal("2019", Code(Assert.ThrowsAny<Exception>(() => Public.GetNextVipCode("Z", 6, ref tp))));
        }

        [Fact]
        public void Customdate()
        {
            Db.Clear("eb_customdate");
            // Dates are yyyyMMdd strings with calendar type G or L, and lookups match on both.
            Assert.True(CustomdateLogic.CustomdateCreate(new EB_CUSTOMDATE { EB_DATE = "20240101", EB_CALENDARTYPE = "G" }));
            Assert.True(CustomdateLogic.CustomdateCreate(new EB_CUSTOMDATE { EB_DATE = "20240210", EB_CALENDARTYPE = "L" }));
            var list = CustomdateLogic.GetCustomdateList();
            // The list is sorted here, so the check does not depend on the order GetCustomdateList
            // returns.
            Assert.Equal(new[] { "20240101", "20240210" }, list.Select(t => (string)t["eb_date"]).OrderBy(d => d));

            Assert.Equal("L", CustomdateLogic.GetCustomdate("20240210", "L").EB_CALENDARTYPE);
            // The same date under the other calendar type finds nothing and returns null.
            Assert.Null(CustomdateLogic.GetCustomdate("20240210", "G"));

            // Modifying the existing L record succeeds; the delete removes the G record, leaving
            // only the L one.
            Assert.True(CustomdateLogic.CustomdateModify(new EB_CUSTOMDATE { EB_DATE = "20240210", EB_CALENDARTYPE = "L" }));
            Assert.True(CustomdateLogic.CustomdateDetele(new EB_CUSTOMDATE { EB_DATE = "20240101", EB_CALENDARTYPE = "G" }));
            // a date already there is refused and not added again
            Assert.ThrowsAny<EX>(() => CustomdateLogic.CustomdateCreate(new EB_CUSTOMDATE { EB_DATE = "20240210", EB_CALENDARTYPE = "L" }));
            // One row remains, the L date, so the refused create wrote nothing.
            Assert.Equal("20240210", Db.Value("select eb_date from eb_customdate"));
            Assert.Equal("1", Db.Value("select count(*) from eb_customdate"));

            // A null argument fails with a message that names the method and the parameter obj.
            Assert.Equal("【CustomdateCreate】传入参数：obj 不能为空", Assert.ThrowsAny<Exception>(() => CustomdateLogic.CustomdateCreate(null)).Message);
            Assert.Equal("【CustomdateDetele】传入参数：obj 不能为空", Assert.ThrowsAny<Exception>(() => CustomdateLogic.CustomdateDetele(null)).Message);
        }

        [Fact]
        public void LunarDate()
        {
            // GetChineseDate writes the lunar date as yyyy-MM-dd; this day is the first of the
            // first lunar month, and GetStemBranch names its lunar year.
            Assert.Equal("2024-01-01", Public.GetChineseDate(new DateTime(2024, 2, 10)));
            Assert.Equal("甲辰", Public.GetStemBranch(new DateTime(2024, 2, 10)));
            // the eve of the new year still belongs to the old lunar year
            Assert.Equal("2023", Public.GetYear(new DateTime(2024, 2, 9)));
            // The day before is the 30th of the twelfth month and carries the old year's
            // stem-branch name.
            Assert.Equal("12", Public.GetMonth(new DateTime(2024, 2, 9)));
            Assert.Equal("30", Public.GetDay(new DateTime(2024, 2, 9)));
            Assert.Equal("癸卯", Public.GetStemBranch(new DateTime(2024, 2, 9)));
            // This day opens the sixty-year stem-branch cycle, so its name is the cycle's first.
            Assert.Equal("甲子", Public.GetStemBranch(new DateTime(1984, 2, 2)));
            // 2023 has a leap second month: it and the months after it take the numbers they repeat
            Assert.Equal("2023-02-01", Public.GetChineseDate(new DateTime(2023, 2, 20)));
            Assert.Equal("2023-02-01", Public.GetChineseDate(new DateTime(2023, 3, 22)));
            Assert.Equal("2023-03-01", Public.GetChineseDate(new DateTime(2023, 4, 20)));
        }

        /// <summary>
        /// Without a name map ResponseCsv writes these three properties as columns, Code, Name and
        /// Qty in that order.
        /// </summary>
        private class CsvRow
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public decimal Qty { get; set; }
        }

        [Fact]
        public void ResponseCsv()
        {
            var list = new List<CsvRow> { new CsvRow { Code = "A1", Name = "One", Qty = 2 }, new CsvRow { Code = "A2", Name = "Two", Qty = 3.5m } };
            object download = null;
            string type = null;
            // The string Db.InRequest returns is the text the call wrote to the response; the
            // download flag and content type are read inside the same request.
            string csv = Db.InRequest(() =>
            {
                Public.ResponseCsv(list, FileName: "items");
                download = System.Web.HttpContext.Current.Items["IsDownload"];
                type = System.Web.HttpContext.Current.Response.ContentType;
            });
            // ResponseCsv sets IsDownload to true in the request items and the ms-excel content
            // type.
            Assert.Equal(true, download);
            Assert.Equal("application/ms-excel", type);
            // Each field except the last in a line is followed by a tab, then a comma; lines end
            // in Environment.NewLine, hence the Replace, and 3.5m is written as 3.5.
            Assert.Equal("Code\t,Name\t,Qty\r\nA1\t,One\t,2\r\nA2\t,Two\t,3.5\r\n".Replace("\r\n", Environment.NewLine), csv);

            // chosen columns under display names, no header line
            var names = new Dictionary<string, string> { { "Name", "名称" }, { "Code", "代码" } };
            // Only the map's keys are written, in the order they were added here (Name before
            // Code), with the map's values as headers.
            Assert.Equal("名称\t,代码" + Environment.NewLine + "One\t,A1" + Environment.NewLine + "Two\t,A2" + Environment.NewLine, Db.InRequest(() => Public.ResponseCsv(list, names)));
            // ShowColumnName false drops the header line and leaves the rows unchanged.
            Assert.Equal("One\t,A1" + Environment.NewLine + "Two\t,A2" + Environment.NewLine, Db.InRequest(() => Public.ResponseCsv(list, names, ShowColumnName: false)));

            Exception ex = null;
            // An empty list fails; Record.Exception catches it inside the request so its message
            // can be checked.
            Db.InRequest(() => ex = Record.Exception(() => Public.ResponseCsv(new List<CsvRow>())));
            Assert.Equal("集合不能为空！", ex.Message);
        }

        /// <summary>
        /// A flat node with its parent's id; a null Parent makes it a top-level node.
        /// </summary>
        private class Node
        {
            public string Id { get; set; }
            public string Parent { get; set; }
        }

        [Fact]
        public void ToTree()
        {
            var nodes = new List<Node> { new Node { Id = "1" }, new Node { Id = "2" }, new Node { Id = "11", Parent = "1" }, new Node { Id = "12", Parent = "1" }, new Node { Id = "111", Parent = "11" } };
            // After the id, parent, text and url selectors come root id R, root text All, a true
            // flag, the ids to check and extra attributes; iconCls is computed for each node and,
            // through a node whose Id is null, for the root.
            var tree = Public.ToTree(nodes, n => n.Id, n => n.Parent, n => "T" + n.Id, n => "/" + n.Id, "R", "All", true, new List<string> { "12", "R" },
                new Dictionary<string, Func<Node, string>> { { "iconCls", n => n.Id == null ? "root-icon" : "icon" + n.Id } });
            Assert.Equal(new[] { "R", "All", "root-icon" }, new[] { tree.id, tree.text, tree.iconCls });
            Assert.False(tree.leaf);
            // R is in the checked list, so the root is checked.
            Assert.True(tree.@checked);
            // Top-level nodes 1 and 2 become the root's children in list order.
            Assert.Equal(new[] { "1", "2" }, tree.children.Select(c => c.id));
            var one = tree.children[0];
            Assert.Equal(new[] { "T1", "/1", "icon1" }, new[] { one.text, one.url, one.iconCls });
            Assert.Equal(new[] { "11", "12" }, one.children.Select(c => c.id));
            // @checked is a bool?: false for 11, absent from the list, and true for 12.
            Assert.Equal(new bool?[] { false, true }, one.children.Select(c => c.@checked));
            Assert.Equal("111", one.children[0].children.Single().id);
            // Nodes without children, 111 and 2, are leaves.
            Assert.True(one.children[0].children[0].leaf);
            Assert.True(tree.children[1].leaf);

            // With an empty list and no root arguments the root id is root; it is a leaf with no
            // children, and @checked stays null.
            tree = Public.ToTree(new List<Node>(), n => n.Id, n => n.Parent, n => n.Id, n => n.Id);
            Assert.Equal("root", tree.id);
            Assert.True(tree.leaf);
            Assert.Null(tree.@checked);
            Assert.Empty(tree.children);
        }

        /// <summary>
        /// Db.Rows with the result returned as a list of rows.
        /// </summary>
        private static List<DataRow> Rows(string sql, params object[] values)
        {
            return Db.Rows(sql, values).Rows.Cast<DataRow>().ToList();
        }

        [Fact]
        public void SystemSettings()
        {
            Db.Clear("eb_store", "eb_mall", "eb_catalog", "eb_category", "eb_dmtable_number", "eb_params", "eb_endofmonth", "eb_daylist");
            // S01 has mall, catalog and category; S02 names M09, which has no eb_mall row; S03 has
            // no mall at all.
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, eb_categoryid) values (?, ?, ?, ?)", "S01", "M01", "C1", "G1");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid) values (?, ?)", "S02", "M09");
            Db.Exec("insert into eb_store (eb_storeid) values (?)", "S03");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values (?, ?, ?)", "M01", "CI1", "Mall one");
            // Mall 000001 is what GetDefaultMall returns while DefaultMallId is unset.
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values (?, ?, ?)", "000001", "CI0", "Default mall");
            Db.Exec("insert into eb_catalog (eb_catalogid, eb_desc) values (?, ?)", "C1", "Catalog one");
            Db.Exec("insert into eb_category (eb_categoryid, eb_desc) values (?, ?)", "G1", "Category one");
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci) values (?, ?, ?, ?)", "AGE", 20, 29, "twenties");
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci) values (?, ?, ?, ?)", "AGE", 30, 39, "thirties");
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "Function_ChangeOpenCardMallId", "1");
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "VIP_Expirydate", "LastDay");
            // Cached lists are cleared after the inserts, so the store and mall reads below see
            // these rows.
            Db.InRequest(Public.ClearCompleteData);

            Assert.Equal("LastDay", Public.Query_SysparamBySql(Where("STR_KEY", "VIP_Expirydate")).Single().STR_VALUE);
            // With no condition every parameter row comes back, the two inserted above.
            Assert.Equal(2, Public.Query_SysparamBySql(null).Count);
            Assert.True(Public.IsOpenFunction(IsOpenFunctionEnum.Function_ChangeOpenCardMallId));

            // 29 falls in 20 to 29, so the upper bound is inclusive.
            Assert.Equal("twenties", Public.GetDmtable("AGE", 29));
            // An empty group returns null.
            Assert.Null(Public.GetDmtable("", 25));

            Assert.Equal("M01", Public.GetMallID("S01"));
            // An empty store id returns an empty mall id; an unknown store gives 9001.
            Assert.Equal("", Public.GetMallID(""));
            Assert.Equal("9001", Code(Assert.ThrowsAny<Exception>(() => Public.GetMallID("S99"))));

            var mcs = Public.GetRule_MCS("S01");
            Assert.Equal("Mall one", mcs.Mall.EB_NAME);
            Assert.Equal("Catalog one", mcs.Catalog.EB_DESC);
            Assert.Equal("Category one", mcs.Category.EB_DESC);
            // S03 has no mall, catalog or category, so those parts are null and nothing is thrown;
            // S02 names a mall with no row and gives 10001.
            mcs = Public.GetRule_MCS("S03");
            Assert.Null(mcs.Mall);
            Assert.Null(mcs.Catalog);
            Assert.Equal("10001", Code(Assert.ThrowsAny<Exception>(() => Public.GetRule_MCS("S02"))));
            // An empty store id gives 1009.
            Assert.Equal("1009", Code(Assert.ThrowsAny<Exception>(() => Public.GetRule_MCS(""))));

            // Without DefaultMallId, mall 000001 is used; set to M01, that mall's row is returned;
            // set to M09, which has no row, it gives 10001, the code S02 gave above.
            Assert.Equal("CI0", Public.GetDefaultMall().CircleId);
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "DefaultMallId", "M01");
            var mall = Public.GetDefaultMall();
            Assert.Equal(new[] { "M01", "CI1", "Mall one" }, new[] { mall.MallId, mall.CircleId, mall.MallDesci });
            Db.Exec("update eb_params set str_value = 'M09' where str_key = 'DefaultMallId'");
            Assert.Equal("10001", Code(Assert.ThrowsAny<Exception>(() => Public.GetDefaultMall())));

            // With no month-end row the result is null; once a month is closed, it is the last
            // eb_daylist day of that month, not the following day of the next month.
            Assert.Null(Public.GetMonthendstatusObj());
            Db.Exec("insert into eb_endofmonth (eb_year, eb_month) values ('2024', '01')");
            foreach (var day in new[] { new DateTime(2024, 1, 30), new DateTime(2024, 1, 31), new DateTime(2024, 2, 1) })
                Db.Exec("insert into eb_daylist (eb_year, eb_month, eb_datetime) values (?, ?, ?)", day.ToString("yyyy"), day.ToString("MM"), day);
            Assert.Equal(new DateTime(2024, 1, 31), Public.GetMonthendstatusObj());

            // LastDay adds the 2 years and moves to the last day of that month, the 15th becoming
            // the 31st, with the time dropped.
            Assert.Equal(new DateTime(2026, 3, 31), Public.GetExpirydate(new DateTime(2024, 3, 15, 10, 0, 0), 2));
            Db.Exec("update eb_params set str_value = 'SameDay' where str_key = 'VIP_Expirydate'");
            // SameDay keeps the day and drops the time; the half year adds nothing, giving the
            // same result 2 years would.
            Assert.Equal(new DateTime(2026, 3, 15), Public.GetExpirydate(new DateTime(2024, 3, 15, 10, 0, 0), 2.5m));

            // The date string yyyyMMdd and time string HHmmss combine into one value; with no time
            // the day starts at midnight.
            Assert.Equal(new DateTime(2024, 3, 15, 10, 15, 30), Public.CheckTimeFormat("20240315", "101530"));
            Assert.Equal(new DateTime(2024, 3, 15), Public.CheckTimeFormat("20240315"));
            // A seven-digit date, month 13, a four-digit time and an empty date each fail with the
            // same message.
            foreach (var bad in new[] { new[] { "2024315", "" }, new[] { "20241315", "" }, new[] { "20240315", "1015" }, new[] { "", "101530" } })
                Assert.Equal("日期格式错误", Assert.ThrowsAny<Exception>(() => Public.CheckTimeFormat(bad[0], bad[1])).Message);
        }

        [Fact]
        public void CompleteData()
        {
            Db.Clear("eb_store", "eb_mall", "eb_catalog", "eb_category", "xf_vipgrade", "xf_vipgradestore", "xf_vipgrade_upgrade", "xf_ticket", "xf_giftbag", "xf_giftbag_ext");
            Db.InRequest(Public.ClearCompleteData);
            // With empty tables and caches cleared, the store, grade and ticket lists fail with
            // 9001, 5006 and 7001 instead of returning empty.
            Assert.Equal("9001", Code(Assert.ThrowsAny<Exception>(() => Public.GetStoreCompleteData())));
            Assert.Equal("5006", Code(Assert.ThrowsAny<Exception>(() => Public.GetVipGradeCompleteData())));
            Assert.Equal("7001", Code(Assert.ThrowsAny<Exception>(() => Public.GetTicketCompleteData())));

            Db.Exec("insert into eb_store (eb_storeid, eb_mallid) values (?, ?)", "S01", "M01");
            Db.Exec("insert into eb_mall (eb_mallid) values (?)", "M01");
            Db.Exec("insert into eb_catalog (eb_catalogid) values (?)", "C1");
            Db.Exec("insert into eb_category (eb_categoryid) values (?)", "G1");
            Db.Exec("insert into eb_category (eb_categoryid) values (?)", "G2");
            // grades and tickets by hand: their set-up calls clear these caches themselves, and the empty lists above must be seen not cached
            Db.Exec("insert into xf_vipgrade (xf_grade, xf_seq, xf_effective_date) values (?, ?, ?)", "G1", 1, DateTime.Today);
            Db.Exec("insert into xf_vipgrade (xf_grade, xf_seq, xf_effective_date) values (?, ?, ?)", "G2", 2, DateTime.Today.AddDays(-10));
            Db.Exec("insert into xf_vipgrade (xf_grade, xf_seq, xf_effective_date) values (?, ?, ?)", "G3", 3, DateTime.Today.AddDays(1));
            Db.Exec("insert into xf_vipgradestore (xf_grade, eb_storeid) values (?, ?)", "G2", "S01");
            // T1 and T2 are reviewed and not deleted, T3 is not reviewed and T4 is deleted, so
            // only T1 and T2 are listed, T1 first though inserted second.
            Db.Exec("insert into xf_ticket (xf_ticketid, eb_isdelete, xf_isreview) values (?, ?, ?)", "T2", "0", "1");
            Db.Exec("insert into xf_ticket (xf_ticketid, eb_isdelete, xf_isreview) values (?, ?, ?)", "T1", "0", "1");
            Db.Exec("insert into xf_ticket (xf_ticketid, eb_isdelete, xf_isreview) values (?, ?, ?)", "T3", "0", "0");
            Db.Exec("insert into xf_ticket (xf_ticketid, eb_isdelete, xf_isreview) values (?, ?, ?)", "T4", "1", "1");
            // These are listed U3, U2, U1: G2's rules come before G1's, and within G2 seq 5 comes
            // before seq 1.
            foreach (var (id, grade, seq) in new[] { ("U1", "G1", 2), ("U2", "G2", 1), ("U3", "G2", 5) })
                Assert.True(GradeLogic.VipGrade_UpGradeModify(new XF_VIPGRADE_UPGRADE { XF_UPGRADE_ID = id, XF_DESCI = id, XF_UPGRADE_TYPE = "0", XF_QTY = 1, XF_DATA_FORMAT = "Y",
                    EB_CIRCLEID = "CI1", XF_GRADE = grade, XF_UPGRADE_ORDER = id, XF_SEQ = seq }, OperationEnum.Add));
            // Bag B1 is created with two ticket lines, for T1 and T2.
            Assert.True(GiftBagLogic.GiftBagModify(new List<XF_GIFTBAG> { new XF_GIFTBAG { XF_GIFTBAGID = "B1", XF_DESCI = "B1" } }, OperationEnum.Create,
                new[] { "T1", "T2" }.Select(t => new XF_GIFTBAG_EXT { XF_GIFTBAGID = "B1", XF_TYPE = "0", XF_TICKETID = t, XF_VALUE = 1 }).ToList()));
            // B2 is created and then deleted, so the bag list holds only B1.
            foreach (var op in new[] { OperationEnum.Create, OperationEnum.Delete })
                Assert.True(GiftBagLogic.GiftBagModify(new List<XF_GIFTBAG> { new XF_GIFTBAG { XF_GIFTBAGID = "B2", XF_DESCI = "B2" } }, op, null));

            // the empty lists were not cached: they load now
            var grades = Public.GetVipGradeCompleteData().VipGradeInfo;
            Assert.Equal(new[] { "G2", "G1" }, grades.Select(g => g.XF_VIPGRADE.XF_GRADE));
            Assert.Equal("S01", grades[0].XF_VIPGRADESTORE_List.Single().EB_STOREID);
            Assert.Equal("M01", Public.GetMallCompleteData().Single().EB_MALLID);
            Assert.Equal("C1", Public.GetCatalogCompleteData().Single().EB_CATALOGID);
            Assert.Equal(2, Public.GetCategoryCompleteData().Count);
            Assert.Equal(new[] { "U3", "U2", "U1" }, Public.GetUpGradeCompleteData().Select(u => u.XF_UPGRADE_ID));
            Assert.Equal(new[] { "T1", "T2" }, Public.GetTicketCompleteData().TicketInfo.Select(t => t.XF_TICKET.XF_TICKETID));
            var bag = Public.GetGiftBagCompleteData().GiftBag_Info.Single();
            Assert.Equal("B1", bag.XF_GIFTBAG.XF_GIFTBAGID);
            Assert.Equal(2, bag.XF_GIFTBAG_EXT_List.Count);

            // cached until cleared
            Assert.Equal("M01", Public.GetMallID("S01"));
            // Neither the new store nor the removed ticket is seen while the lists stay cached:
            // S02 still gives 9001 and two tickets are listed.
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid) values (?, ?)", "S02", "M02");
            Db.Exec("delete from xf_ticket where xf_ticketid = 'T1'");
            Assert.Equal("9001", Code(Assert.ThrowsAny<Exception>(() => Public.GetMallID("S02"))));
            Assert.Equal(2, Public.GetTicketCompleteData().TicketInfo.Count);
            // After ClearCompleteData both changes show: S02 maps to M02 and only T2 remains.
            Db.InRequest(Public.ClearCompleteData);
            Assert.Equal("M02", Public.GetMallID("S02"));
            Assert.Equal("T2", Public.GetTicketCompleteData().TicketInfo.Single().XF_TICKET.XF_TICKETID);
        }
    }
}
