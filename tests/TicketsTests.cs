/*
 * Exercises the ticket module end to end against a live database: defining tickets with send and
 * use rules, batches and groups, issuing serials to members and to non-members, finding them,
 * paying with them, giving them back, bundling, voiding and re-dating them, and the EX code each
 * refused call raises. Every fact starts with Base, which empties the shared tables and seeds one
 * mall, two stores and one member with a card and 100 points. AddTicket and AddSerial then build
 * the fixtures. Reload must follow them so the cached store, mall, catalog, ticket and rule data
 * the logic reads match the rows just written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CRM3_0.Model;
using EB_CORE;
using EBLibrary;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.RuleFlowManage;
using VIPCoreLibrary.TicketManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    /// <summary>
    /// The class keeps no fields; every fact depends only on the database and the static caches.
    /// xUnit runs the facts of one class one at a time, which these facts need because they share
    /// tables and caches.
    /// </summary>
    public class TicketsTests
    {
        /// <summary>
        /// Mall M01 (circle C01), stores S01/S02 (catalog CAT1), warehouse W01, member V001 (grade G1).
        /// </summary>
        private static void Base()
        {
            // Every table a fact writes to is emptied first, the bonus ledger and pools included,
            // so later counts and sums see only this fact's rows; the -10 bonus total in
            // GiveTickets is one example. eb_item_library is not in this list, so FindTickets and
            // SetUpChecks clear it themselves.
            Db.Clear("eb_mall", "eb_store", "eb_catalog", "xf_vip", "xf_vipcardlist", "xf_vipmobilelist", "xf_vipmergelist", "xf_vipgroup",
                "xf_ticket", "xf_ticket_batch", "xf_ticket_batch_ledger", "xf_ticketgroup", "xf_ticketledger", "xf_ticketserial", "xf_ticketserial_log",
                "xf_rulemain", "xf_rulemain_ticket", "xf_rulecollection", "eb_params", "eb_userinfo", "xf_transsalestotal", "xf_bonusledger", "xf_bonuspool", "xf_bonuspool_detail");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values (?, ?, ?)", "M01", "C01", "Mall one");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, is_warehouse, eb_name) values (?, ?, ?, ?, ?)", "S01", "M01", "CAT1", "0", "Store one");
            // S02 sits in catalog CAT2, outside both the S01 store entry and the CAT1 catalog of
            // every AddTicket use rule, so a ticket offered at S01 is refused at S02 (see
            // UseRules).
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, is_warehouse, eb_name) values (?, ?, ?, ?, ?)", "S02", "M01", "CAT2", "0", "Store two");
            Db.Exec("insert into eb_catalog (eb_catalogid, eb_desc) values (?, ?)", "CAT1", "Food");
            Db.Exec("insert into xf_vip (xf_vipcode, xf_active, eb_defaultmobile) values (?, ?, ?)", "V001", "1", "13800000001");
            // The card puts V001 in circle C01 and mall M01 with grade G1, unfrozen and valid for
            // a year. G1 is the grade AddTicket's send rules name, and CARD1 is the card number
            // later written to ledger rows as xf_vipcardno.
            Db.Exec("insert into xf_vipcardlist (xf_vipcardno, xf_vipcode, eb_circleid, eb_mallid, xf_grade, eb_isfreeze, xf_expirydate) values (?, ?, ?, ?, ?, ?, ?)",
                "CARD1", "V001", "C01", "M01", "G1", "0", DateTime.Now.AddYears(1));
            // This mobile row lets GetVipTicketList and GetCRMTicker find the member by phone
            // number instead of by member code.
            Db.Exec("insert into xf_vipmobilelist (eb_mobile, xf_vipcode) values (?, ?)", "13800000001", "V001");
            // The caches are refreshed once the seed rows exist and before any logic reads them.
            Reload();
            // Credits V001 with 100 points in M01, so tickets that cost points on issue (XF_BONUS
            // on a grade row) can be given; GiveTickets expects two of them at 5 points to leave
            // -10 in the bonus ledger.
            Assert.True(IntegralManage.BonusLogic.System_AdjustmentBonus("V001", "M01", 100, "u1"));
        }

        /// <summary>
        /// The caches the ticket code reads, reloaded the way Public does (rules synchronously).
        /// </summary>
        private static void Reload()
        {
            // The keys are cleared first, so the Get...CompleteData calls below rebuild from the
            // rows now in the tables rather than keep an earlier fact's data.
            foreach (string key in new[] { "StoreCompleteData", "MallCompleteData", "CatalogCompleteData", "CategoryCompleteData", "TicketCompleteData" })
                common.ClearCache(key);
            // Rules are reloaded synchronously here. The reload that TicketModify triggers runs on
            // background threads, which is why SetUpTickets and SetUpChecks poll the rule cache.
            Db.ReloadRules();
            // Loaded outside a request: under Mono the runtime cache cannot store while one is current.
            Public.GetStoreCompleteData();
            Public.GetMallCompleteData();
            Public.GetCatalogCompleteData();
            // The ticket cache is rebuilt only when at least one ticket exists that is not deleted
            // and has xf_isreview "1". Base calls Reload before any ticket is added, so after Base
            // that cache stays cleared until a later Reload.
            if (Db.Value("select count(*) from xf_ticket where eb_isdelete = '0' and xf_isreview = '1'") != "0") Public.GetTicketCompleteData();
        }

        /// <summary>
        /// A ticket set up by the back office: its send rule TS_id (grade G1 pays bonus points, 3 a member), its use rule TU_id
        /// (store S01, or catalog CAT1; sales 100 to 1000 may use 2) and a batch B_id of 10 valid now.
        /// </summary>
        private static void AddTicket(string id, string type, decimal amount, string vipown = "1", decimal discount = 0, decimal bonus = 0, string itemno = null, string password = null, string group = null)
        {
            // NewTicket sets an amount of 50 for type "0" and a discount of 10 for type "1". The
            // assignments below then replace both with the caller's values, so a type "1" ticket
            // made with the default discount argument of 0 ends up with no discount.
            var t = NewTicket(id, type);
            t.XF_AMOUNT = amount;
            t.XF_DISCOUNT = discount;
            t.XF_VIPOWN = vipown;
            // itemno names the gift item of a type "2" ticket, password is the serial password the
            // pay-by-password path checks (UseRules expects 7044 for a wrong one), and group links
            // the ticket to a ticket group.
            t.XF_ITEMNO = itemno;
            t.XF_SERIALPASSWORD = password;
            t.XF_TICKETGROUPID = group;
            var send = NewRule("TS_" + id);
            // The send rule allows 3 a day and 3 in all, overriding NewRule's 2 a day and 10
            // overall. GiveTickets issues 2, then 1, and expects a fourth to throw 7073.
            send.XF_COUNT_DAY = send.XF_COUNT_MAX = 3;
            var grades = new List<XF_TICKETVIPGRADE_HASPERMIT>();
            // Only a member ticket gets a grade row. A non-member ticket keeps an empty grade
            // list, which TicketModify accepts (IssueTakesOldestBatchFirst does the same), while
            // SetUpChecks shows that an empty list on a member ticket throws 7004.
            if (vipown == "1") grades.Add(new XF_TICKETVIPGRADE_HASPERMIT { XF_RULEID = "TS_" + id, XF_GRADE = "G1", XF_BONUS = bonus });
            // The use rule allows store S01 (active) and catalog CAT1, and lets a sale of 100 to
            // 1000 use up to 2 of this ticket. TicketModify runs through InReq because it reaches
            // rule data that needs a current request.
            Assert.True(InReq(() => TicketLogic.TicketModify(t, send, NewRule("TU_" + id), OperationEnum.Add,
                new List<XF_TICKETSTORE_HASPERMIT> { new XF_TICKETSTORE_HASPERMIT { XF_RULEID = "TU_" + id, EB_STOREID = "S01", XF_ACTIVE = "1" } },
                new List<XF_TICKETCATALOG_HASPERMIT> { new XF_TICKETCATALOG_HASPERMIT { XF_RULEID = "TU_" + id, XF_CATALOGCODE = "CAT1" } }, grades,
                new List<XF_TICKETAMOUNT_HASPERMIT> { new XF_TICKETAMOUNT_HASPERMIT { XF_RULEID = "TU_" + id, XF_START_AMOUNT = 100, XF_END_AMOUNT = 1000, XF_COUNT = 2 } })));
            // The batch is added once the ticket exists. SetUpTickets shows that an added batch
            // starts with stock equal to its quantity, so each ticket made here starts with 10 to
            // issue.
            Assert.True(TicketLogic.TicketBatchModify(Batch(id), OperationEnum.Add));
        }

        /// <summary>
        /// The batch B_id of a ticket: 10 of them, its codes valid from yesterday for 30 days.
        /// </summary>
        private static XF_TICKET_BATCH Batch(string id)
        {
            // Valid from yesterday so that codes are usable today. In mode "0" every issued serial
            // gets the to-date, today + 30, as its use expiration, and IssueTakesOldestBatchFirst
            // checks that date.
            DateTime from = DateTime.Today.AddDays(-1), to = DateTime.Today.AddDays(30);
            // EB_EFFECTMODE "0" gives fixed use dates, unlike mode "1", which counts
            // EB_EFFECTPERIOD days from the issue. EB_LENGTH 12 sets the length of generated
            // codes, which AddSerial relies on to find the serial it has just issued.
            return new XF_TICKET_BATCH { XF_BATCHID = "B_" + id, XF_TICKETID = id, XF_BATCHNAME = "b", EB_EFFECTMODE = "0", EB_QTY = 10, EB_LENGTH = 12,
                EB_FROMDATE = from, EB_TODATE = to, EB_USE_EFFECTDATE = from, EB_USE_EXPIRATIONDATE = to, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" };
        }

        /// <summary>
        /// A serial the back office gives a member, renamed to the test's short name. One held by nobody no call
        /// gives (member tickets go to members only), so that one is written by hand.
        /// </summary>
        private static void AddSerial(string serial, string ticket, string vip)
        {
            // A serial held by no member is inserted directly: active, tied to the ticket's batch
            // B_ticket, and usable from yesterday to today + 30, the same window as Batch.
            if (vip == null)
                Db.Exec("insert into xf_ticketserial (eb_serialid, xf_ticketid, xf_batchid, xf_active, eb_use_effectdate, eb_use_expirationdate) values (?, ?, ?, ?, ?, ?)",
                    serial, ticket, "B_" + ticket, "1", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(30));
            else Assert.True(TicketLogic.System_GiveTicket(vip, "M01", ticket, "u1", IsCheckTicketRule: false));
            // A generated serial has 12 characters (the batch's EB_LENGTH) and the short names
            // used here have fewer, so the only 12-character serial in each table is the one just
            // made. Both tables are renamed so their rows still join. A name of exactly 12
            // characters would be renamed again by the next call.
            foreach (string table in new[] { "xf_ticketserial", "xf_ticketledger" })
                Db.Exec("update " + table + " set eb_serialid = ? where length(eb_serialid) = 12", serial);
        }

        /// <summary>
        /// A call that reaches Public.ClearRuleData (which needs a current request), with its result.
        /// </summary>
        private static T InReq<T>(Func<T> call)
        {
            // The lambda assigns into this local, so the value the call returns outlives the
            // request scope and is handed back to the caller.
            T result = default(T);
            Db.InRequest(() => result = call());
            return result;
        }

        /// <summary>
        /// Builds a member ticket for mall M01 that is on the shelves and not deleted: type "0"
        /// gets an amount of 50, type "1" a discount of 10, and any other type 0 for both.
        /// xf_isreview is left unset; SetUpTickets shows that an added ticket comes back with "1",
        /// and the delete cases set it to "0" by hand.
        /// </summary>
        private static XF_TICKET NewTicket(string id, string type)
        {
            DateTime now = DateTime.Now;
            return new XF_TICKET
            {
                XF_TICKETID = id, EB_MALLID = "M01", XF_VIPOWN = "1", XF_TYPE = type, XF_DESCI = "Ticket " + id, XF_ISONSHELVES = "1",
                XF_AMOUNT = type == "0" ? 50 : 0, XF_DISCOUNT = type == "1" ? 10 : 0, EB_ISCOMMON = "0", EB_ISDELETE = "0",
                EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1", EB_CREATE_DATETIME = now, EB_LASTMODIFY_DATETIME = now
            };
        }

        /// <summary>
        /// The rule allows 2 a day and 10 in all; the month and year values are set high so they do
        /// not limit these facts. EB_PERFORMTYPE is not set here, and SetUpTickets shows
        /// TicketModify storing TS for the send rule and TU for the use rule.
        /// </summary>
        private static XF_RULEMAIN NewRule(string id)
        {
            DateTime now = DateTime.Now;
            return new XF_RULEMAIN
            {
                XF_RULEID = id, EB_LOGIC = "No", XF_COUNT_DAY = 2, XF_COUNT_MONTH = 999999999999, XF_COUNT_YEAR = 999999999999, XF_COUNT_MAX = 10,
                EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1", EB_CREATE_DATETIME = now, EB_LASTMODIFY_DATETIME = now
            };
        }

        /// <summary>
        /// Defines a ticket by hand, then checks how its rules, batch, group and permission lists
        /// are stored, switched between states and read back.
        /// </summary>
        [Fact]
        public void SetUpTickets()
        {
            // The ticket is built without AddTicket so that two stores (one inactive), two grades
            // with different bonuses and a bonus of 5 can be checked when read back.
            Base();
            // A member cash ticket: used at S01 (active) but not S02, or in catalog CAT1; grade G1 pays 5 points; 2 per sale above 100.
            var stores = new List<XF_TICKETSTORE_HASPERMIT> {
                new XF_TICKETSTORE_HASPERMIT { XF_RULEID = "TUM1", EB_STOREID = "S01", XF_ACTIVE = "1" },
                new XF_TICKETSTORE_HASPERMIT { XF_RULEID = "TUM1", EB_STOREID = "S02", XF_ACTIVE = "0" } };
            var catalogs = new List<XF_TICKETCATALOG_HASPERMIT> { new XF_TICKETCATALOG_HASPERMIT { XF_RULEID = "TUM1", XF_CATALOGCODE = "CAT1" } };
            var grades = new List<XF_TICKETVIPGRADE_HASPERMIT> {
                new XF_TICKETVIPGRADE_HASPERMIT { XF_RULEID = "TSM1", XF_GRADE = "G1", XF_BONUS = 5 },
                new XF_TICKETVIPGRADE_HASPERMIT { XF_RULEID = "TSM1", XF_GRADE = "G2", XF_BONUS = 8 } };
            var amounts = new List<XF_TICKETAMOUNT_HASPERMIT> { new XF_TICKETAMOUNT_HASPERMIT { XF_RULEID = "TUM1", XF_START_AMOUNT = 100, XF_END_AMOUNT = 1000, XF_COUNT = 2 } };
            // The store, catalog and amount lists attach to the use rule TUM1 and the grade list
            // to the send rule TSM1; each entry names its rule in XF_RULEID.
            Assert.True(InReq(() => TicketLogic.TicketModify(NewTicket("TM1", "0"), NewRule("TSM1"), NewRule("TUM1"), OperationEnum.Add, stores, catalogs, grades, amounts)));

            // The ticket takes circle C01 from its mall M01 and is stored with xf_isreview "1" and
            // its creator u1 in xf_reviewby.
            var t = Db.Rows("select eb_circleid, xf_isreview, xf_reviewby, eb_qty from xf_ticket where xf_ticketid = ?", "TM1").Rows[0];
            Assert.Equal("C01", t[0]);
            Assert.Equal("1", t[1]);
            Assert.Equal("u1", t[2]);
            // Both rules are linked to the ticket through xf_rulemain_ticket. Ordering by rule id
            // puts TSM1 before TUM1, which makes row 0 the send rule.
            var rules = Db.Rows("select r.xf_ruleid, r.eb_performtype, r.xf_count_month, r.xf_count_year from xf_rulemain r join xf_rulemain_ticket rt on rt.xf_ruleid = r.xf_ruleid where rt.xf_ticketid = ? order by r.xf_ruleid", "TM1");
            Assert.Equal(2, rules.Rows.Count);
            Assert.Equal("TS", rules.Rows[0][1]);
            // The send rule's month count is stored as 10, the rule's XF_COUNT_MAX, not the
            // 999999999999 that NewRule passed.
            Assert.Equal(10m, rules.Rows[0][2]);
            Assert.Equal("TU", rules.Rows[1][1]);
            // The six rows match the lists passed in: 2 stores + 1 catalog + 2 grades + 1 amount
            // range = 6.
            Assert.Equal("6", Db.Value("select count(*) from xf_rulecollection where xf_ruleid in ('TSM1', 'TUM1')"));
            // Both rules reach the rule cache (reloaded on background threads).
            for (int i = 0; i < 50 && Db.Cached().Count(r => r.ruleData.XF_TICKETID == "TM1") < 2; i++) System.Threading.Thread.Sleep(100);
            // The loop above waits at most 50 x 100 ms, five seconds, for both rules to reach the
            // cache; if they have not arrived by then, this assertion fails.
            Assert.Equal(new[] { "TS", "TU" }, Db.Cached().Where(r => r.ruleData.XF_TICKETID == "TM1").Select(r => r.ruleData.EB_PERFORMTYPE).OrderBy(x => x));

            // Batches: added (reviewed, stock = quantity), stock lowered 100 -> 80 with a ledger row of -20.
            var batch = new XF_TICKET_BATCH { XF_BATCHID = "BM1", XF_TICKETID = "TM1", XF_BATCHNAME = "First", EB_EFFECTMODE = "1", EB_EFFECTPERIOD = 30, EB_QTY = 100,
                EB_FROMDATE = DateTime.Now.AddDays(-1), EB_TODATE = DateTime.Now.AddDays(30), EB_LENGTH = 12, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" };
            // Mode "1" with a period of 30 gives each issued code 30 days from its issue. The
            // added batch starts with stock equal to EB_QTY, 100.
            Assert.True(TicketLogic.TicketBatchModify(batch, OperationEnum.Add));
            batch.EB_QOH = 80;
            // Modify with EB_QOH 80 lowers the stock from 100 to 80 and logs the difference, -20,
            // in the batch ledger. SetUpChecks shows that raising the stock is refused with 7066.
            Assert.True(TicketLogic.TicketBatchModify(batch, OperationEnum.Modify));
            // Stock columns are decimals that come back as strings with four places, hence
            // "80.0000".
            Assert.Equal("80.0000", Db.Value("select eb_qoh from xf_ticket_batch where xf_batchid = 'BM1'"));
            Assert.Equal("-20.0000", Db.Value("select eb_qoh from xf_ticket_batch_ledger where xf_batchid = 'BM1'"));
            // With false, the batch's xf_isreview becomes "0" and u2 is stored as xf_antireviewby;
            // concat joins the two into "0u2".
            Assert.True(TicketLogic.ReviewByTicketBatch("BM1", false, "u2"));
            Assert.Equal("0u2", Db.Value("select concat(xf_isreview, xf_antireviewby) from xf_ticket_batch where xf_batchid = 'BM1'"));
            Assert.True(TicketLogic.ReviewByTicketBatch("BM1", true, "u3"));
            Assert.True(TicketLogic.ReviewByTicket("TM1", false, "u2"));
            // For a ticket, the user who turns xf_isreview to "0" is stored in eb_lastmodifyby
            // rather than in a separate column as for a batch.
            Assert.Equal("0u2", Db.Value("select concat(xf_isreview, eb_lastmodifyby) from xf_ticket where xf_ticketid = 'TM1'"));
            // Batch and ticket are both set back to "1" before the reads below, which find the
            // ticket in the circle's list and the batch stock of 80.
            Assert.True(TicketLogic.ReviewByTicket("TM1", true, "u3"));

            // Groups: two added, then soft-deleted together.
            var groups = new List<XF_TICKETGROUP> {
                new XF_TICKETGROUP { XF_TICKETGROUPID = "G01", XF_DESCI = "Food", EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" },
                new XF_TICKETGROUP { XF_TICKETGROUPID = "G02", XF_DESCI = "Fashion", EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" } };
            Assert.True(TicketLogic.TicketGroupModify(groups, OperationEnum.Add));
            Assert.True(TicketLogic.TicketGroupModify(groups, OperationEnum.Delete));
            // Delete keeps the group rows and sets eb_isdelete to "1" on both, so two deleted rows
            // remain.
            Assert.Equal("2", Db.Value("select count(*) from xf_ticketgroup where eb_isdelete = '1'"));

            // Reading it back: the list by circle, the full set-up, and the stock.
            Db.Exec("insert into eb_userinfo (str_user_code, int_level) values (?, ?)", "u1", "3");
            // level is passed by ref and filled from the user's int_level, which the line above
            // inserts as 3 and which comes back as "3.00000". SetUpChecks shows that an unknown
            // circle throws 10001.
            string level = "";
            var list = TicketLogic.GetTicketList("u1", "C01", ref level);
            Assert.Equal("3.00000", level);
            Assert.Equal("TM1", Assert.Single(list).XF_TICKETID);
            // GetTicketInfo returns the ticket with both rules and all four permission lists, with
            // store names and catalog descriptions looked up from eb_store and eb_catalog.
            var info = TicketLogic.GetTicketInfo("TM1", "C01", "u1");
            Assert.Equal("TSM1", info.SendTicketRule.XF_RULEID);
            Assert.Equal("TUM1", info.UseTicketRule.XF_RULEID);
            // The inactive S02 entry is returned too; XF_ACTIVE only marks it.
            Assert.Equal(new[] { "S01", "S02" }, info.XF_TICKETSTORE_List.Select(a => a.EB_STOREID).OrderBy(a => a));
            Assert.Equal("Store one", info.XF_TICKETSTORE_List.First(a => a.EB_STOREID == "S01").XF_STORENAME);
            Assert.Equal("Food", Assert.Single(info.XF_TICKETCATALOG_List).EB_CATALOGDESCI);
            Assert.Equal(2, info.XF_TICKETVIPGRADE_List.Count);
            Assert.Equal(2m, Assert.Single(info.XF_TICKETAMOUNT_List).XF_COUNT);
            // For the single batch BM1: the quantity made is 100, the stock after lowering is 80,
            // and the stock still available to issue is also 80.
            var qoh = TicketLogic.GetTicket_Batch_Qoh("TM1");
            Assert.Equal(100m, qoh.TOTAL_QTY);
            Assert.Equal(80m, qoh.TOTAL_QOH);
            Assert.Equal(80m, qoh.CANRECEIVE_QOH);
        }

        /// <summary>
        /// Issues serials to a member through the back office and the web service, and without a
        /// member to an export and a media business, and tracks stock, points and ledger actions
        /// along the way.
        /// </summary>
        [Fact]
        public void GiveTickets()
        {
            Base();
            // T1 is a member cash ticket of 50 that costs a G1 member 5 points; T2 is a non-member
            // cash ticket of 20 with no grade row.
            AddTicket("T1", "0", 50, bonus: 5);
            AddTicket("T2", "0", 20, vipown: "0");
            // Reload after AddTicket so that the ticket cache holds both new tickets; the Reload
            // inside Base ran before any existed.
            Reload();
            // Two member tickets from the back office: two serials, two issue rows, batch stock 10 -> 8, 2 x 5 points paid.
            Assert.True(TicketLogic.System_GiveTicket("V001", "M01", "T1", "u1", Qty: 2));
            var serials = Db.Rows("select s.eb_serialid, s.xf_vipcode, l.xf_action, l.xf_bonus, l.xf_batchid from xf_ticketserial s join xf_ticketledger l on l.eb_serialid = s.eb_serialid where s.xf_ticketid = 'T1'");
            Assert.Equal(2, serials.Rows.Count);
            Assert.All(serials.Rows.Cast<System.Data.DataRow>(), r => { Assert.Equal("V001", r[1]); Assert.Equal("I", r[2]); Assert.Equal(5m, r[3]); Assert.Equal("B_T1", r[4]); });
            Assert.Equal("8.0000", Db.Value("select eb_qoh from xf_ticket_batch where xf_batchid = 'B_T1'"));
            Assert.Equal("-10.0000", Db.Value("select sum(xf_bonus) from xf_bonusledger where xf_ticketid = 'T1'"));
            // One more through the web service.
            Assert.True(WebServiceManage.WebServiceLogic.VipGetTicket("V001", "T1", "M01", "ws"));
            Assert.Equal("7.0000", Db.Value("select eb_qoh from xf_ticket_batch where xf_batchid = 'B_T1'"));
            // A fourth serial for the same member exceeds that limit and throws EX with code 7073.
            var ex = Assert.ThrowsAny<EX>(() => TicketLogic.System_GiveTicket("V001", "M01", "T1", "u1"));
            Assert.Equal("7073", ex.Code);

            // Non-member tickets: two for the back office's export, two for a media business.
            string csv = Db.InRequest(() => TicketLogic.GetTicketByNoVip("T2", "u1", 2));
            Assert.Equal(2, Db.Rows("select 1 from xf_ticketledger where xf_ticketid = 'T2' and xf_action = 'J'").Rows.Count);
            foreach (string serial in Db.Rows("select eb_serialid from xf_ticketserial where xf_ticketid = 'T2'").Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]))
                Assert.Contains("[" + serial + "]", csv);
            // The media business draws two more from T2's batch, so across both non-member draws
            // the stock goes 10 -> 8 -> 6.
            var media = WebServiceManage.WebServiceLogic.GetTicketByNoVip_WebService("T2", "MB1", 2);
            Assert.Equal(2, media.SerialId_List.Count);
            Assert.Equal("6.0000", Db.Value("select eb_qoh from xf_ticket_batch where xf_batchid = 'B_T2'"));
            // The media business hands one out: an E row, once only.
            string given = media.SerialId_List[0].SerialId;
            Assert.True(WebServiceManage.WebServiceLogic.TicketLedgerByMediaBusiness(given, "MB1"));
            // A second hand-out of the same serial still returns true but writes nothing, so a
            // single E row for MB1 remains.
            Assert.True(WebServiceManage.WebServiceLogic.TicketLedgerByMediaBusiness(given, "MB1"));
            Assert.Equal("1", Db.Value("select count(*) from xf_ticketledger where eb_serialid = ? and xf_action = 'E' and xf_mediabusinessid = 'MB1'", given));
            // A code used after its issue (a second later, as the ledger orders by time) cannot be handed out.
            string spent = media.SerialId_List[1].SerialId;
            System.Threading.Thread.Sleep(1100);
            // The write-off uses quantity -1 for 20 at S01 till 01, with no member code because
            // this serial belongs to nobody.
            Assert.True(TicketLogic.TicketByUse(new XF_TICKETLEDGER { EB_SERIALID = spent, XF_QTY = -1, EB_MALLID = "M01", EB_STOREID = "S01", XF_TILLID = "01", XF_AMOUNT = 20, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }));
            // Once the serial's latest row is a use, the hand-out throws 7069 and no E row is
            // written.
            Assert.Equal("7069", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.TicketLedgerByMediaBusiness(spent, "MB1")).Code);
            Assert.Equal("0", Db.Value("select count(*) from xf_ticketledger where eb_serialid = ? and xf_action = 'E'", spent));
        }

        /// <summary>
        /// Looks up a member's serials through the web service, the back office and the till,
        /// including the refusals for a low sale, a cash serial at the gift check, an expired
        /// serial and a frozen card.
        /// </summary>
        [Fact]
        public void FindTickets()
        {
            Base();
            // eb_item_library is not among the tables Base clears, so it is emptied here before
            // gift item I1 is added.
            Db.Clear("eb_item_library");
            Db.Exec("insert into eb_item_library (xf_itemno, xf_itemdesci, xf_remarks) values (?, ?, ?)", "I1", "Umbrella", "Blue");
            AddTicket("T1", "0", 50);
            // T2 is type "2", a gift ticket for item I1 with no cash amount.
            AddTicket("T2", "2", 0, itemno: "I1");
            AddSerial("A1", "T1", "V001");
            AddSerial("A2", "T1", "V001");
            AddSerial("G1", "T2", "V001");
            // Moving A2's use dates to run from yesterday to yesterday makes it expired today. It
            // leaves the usable lists but still shows where expired serials are included.
            Assert.True(TicketLogic.UpdateTicketSerail_UseDate("A2", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1), "u1"));
            Reload();
            // A sale of 200 falls in the use rule's 100 to 1000 range, at S01, the store the rule
            // allows.
            var sale = new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200 };

            // The web service: usable at S01 for a sale of 200 (A2 has expired), all of the member's, one by serial.
            Assert.Equal(new[] { "A1", "G1" }, WebServiceManage.WebServiceLogic.SelectTicketInfo_Store("V001", "", sale).Select(a => a.SerialId).OrderBy(a => a));
            Assert.Equal(new[] { "A1", "G1" }, WebServiceManage.WebServiceLogic.SelectTicketInfo_Vip("V001", "M01").Select(a => a.SerialId).OrderBy(a => a));
            // With the third argument true, the list grows from 2 to 3 and now includes the
            // expired A2.
            Assert.Equal(3, WebServiceManage.WebServiceLogic.SelectTicketInfo_Vip("V001", "M01", true).Count);
            var one = WebServiceManage.WebServiceLogic.SelectTicketInfo("A1");
            // The unused A1 has status "0" and can pay its full cash value of 50.
            Assert.Equal("0", one.TicketStatus);
            Assert.Equal(50m, one.CanUseAmount);

            // The back office and the till.
            var gift = TicketLogic.CheckTicketInfo("V001", "G1", "S01");
            Assert.Equal("Umbrella", gift.XF_ITEMDESCI);
            // Looked up by mobile number alone. The status column holds a text per serial, and the
            // expired A2 and the usable A1 get different texts.
            var mine = TicketLogic.GetVipTicketList("", "13800000001", "");
            Assert.Equal(3, mine.Rows.Count);
            Assert.Equal("已过期", mine.Select("serialno = 'A2'")[0]["status"]);
            Assert.Equal("可使用", mine.Select("serialno = 'A1'")[0]["status"]);
            // Today's rows of action I: three issues, one each for A1, A2 and G1.
            Assert.Equal(3, TicketLogic.GetVipTicketLedger("V001", "", "", DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.ToString("yyyy-MM-dd"), "I").Rows.Count);
            // For a sale of 200 at S01, the till is offered only the cash serial A1; the gift G1
            // and the expired A2 are left out.
            Assert.Equal("A1", Assert.Single(TicketLogic.GetCRMTicker("V001", "S01", 200, "0")).TenderID);
            // CheckTenderID resolves a serial to its ticket and the most it can pay, T1's 50.
            var tender = TicketLogic.CheckTenderID("A1");
            Assert.Equal("T1", tender.Tender_TicketId);
            Assert.Equal(50m, tender.MaxAmt);

            // Mistakes: a sale below the use range, a cash ticket at the gift check, an expired serial.
            sale.TotalAmount = 50;
            // A total of 50 is below the use rule's start of 100, so the store lookup throws 7029.
            Assert.Equal("7029", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.SelectTicketInfo_Store("V001", "", sale)).Code);
            Assert.Equal("7040", Assert.ThrowsAny<EX>(() => TicketLogic.CheckTicketInfo("V001", "A1", "S01")).Code);
            // A2's use window ended yesterday, so the tender check throws 7013.
            Assert.Equal("7013", Assert.ThrowsAny<EX>(() => TicketLogic.CheckTenderID("A2")).Code);

            // The till finds the member by mobile too, but not once its card is frozen.
            Assert.Equal("A1", Assert.Single(TicketLogic.GetCRMTicker("13800000001", "S01", 200, "0")).TenderID);
            // Freezing CARD1 through VipDataModify makes the till's lookup by mobile number throw
            // 2001.
            Assert.True(MemberManage.VIPLogic.VipDataModify(new VipDataModifyRequest { vipcode = "V001", user = "u1", mallid = "M01", LastModify_Datetime = "2024-01-02", cardno = "CARD1" }, VipDataModifyEnum.Modify_FREEZE_ON));
            Assert.Equal("2001", Assert.ThrowsAny<EX>(() => TicketLogic.GetCRMTicker("13800000001", "S01", 200, "0")).Code);
        }

        /// <summary>
        /// Pays with cash serials, a discount serial with its password, and a back office check and
        /// write-off, then tries refused payments that must leave serials untouched.
        /// </summary>
        [Fact]
        public void PayWithTickets()
        {
            Base();
            AddTicket("T1", "0", 50);
            // T3 is a 10% discount ticket whose serials require password 123.
            AddTicket("T3", "1", 0, discount: 10, password: "123");
            // Four serials exceed T1's send limit of 3; AddSerial turns the send rule check off so
            // that all four are issued.
            foreach (string serial in new[] { "A1", "A2", "A3", "A4" }) AddSerial(serial, "T1", "V001");
            AddSerial("D1", "T3", "V001");
            Reload();
            var sale = new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200, TransactionId = "TX1" };

            // The till pays 80 of a sale of 200 with two 50 tickets: 50 + 30, both serials used.
            var paid = WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A1", "A2" }, 80, sale);
            Assert.Equal(80m, paid.CanUseAmount);
            Assert.Equal("TX1", paid.TransactionId);
            var used = Db.Rows("select l.eb_serialid, l.xf_amount, l.xf_action, l.xf_qty, s.xf_active from xf_ticketledger l join xf_ticketserial s on s.eb_serialid = l.eb_serialid where l.xf_transactionid = 'TX1' order by l.xf_amount desc");
            Assert.Equal(2, used.Rows.Count);
            Assert.Equal(50m, used.Rows[0][1]);
            Assert.Equal(30m, used.Rows[1][1]);
            // Each use row has action U and quantity -1, and both serials end with xf_active "2",
            // including A2, which paid only 30 of its 50.
            Assert.All(used.Rows.Cast<System.Data.DataRow>(), r => { Assert.Equal("U", r[2]); Assert.Equal(-1m, r[3]); Assert.Equal("2", r[4]); });

            // A discount ticket with its password: 10% of 200.
            // The web host names its user and source on the call context.
            System.Runtime.Remoting.Messaging.CallContext.LogicalSetData("WebUser", new WebUser { EB_WEBUSER_ID = "pos", XF_SOURCE_ID = "S0" });
            // The finally frees the call-context slot even if the pay throws, so later calls on
            // this thread do not pick up the WebUser.
            TicketValueData_WbeService disc;
            try { disc = WebServiceManage.WebServiceLogic.TicketPay_BySerialPassword("V001", new List<string> { "D1" }, 0, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200 }, "123"); }
            finally { System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("WebUser"); }
            // The use row takes its creator and source from the WebUser set on the call context:
            // "pos" and "S0".
            Assert.Equal("pos S0", Db.Value("select concat(eb_createby, ' ', xf_source_id) from xf_ticketledger where eb_serialid = 'D1' and xf_action = 'U'"));
            // A 10% discount on the 200 sale is 20, returned as CanUseAmount together with the
            // rate of 10.
            Assert.Equal(20m, disc.CanUseAmount);
            Assert.Equal(10m, disc.CanUseDiscount);
            Assert.Equal("2", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'D1'"));

            // The back office: a check without writing off, then a use of its own.
            var check = TicketLogic.CRMTicketPay("V001", "S01", new List<string> { "A3" }, 200, "01", DateTime.Now, "", "", false, 50);
            Assert.Equal(50m, check.CanUseAmount);
            Assert.Equal("1", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'A3'"));
            // A write-off that names the member marks A3 as used, and its use row gets the
            // member's card CARD1.
            Assert.True(TicketLogic.TicketByUse(new XF_TICKETLEDGER { EB_SERIALID = "A3", XF_QTY = -1, XF_VIPCODE = "V001", EB_MALLID = "M01", EB_STOREID = "S01", XF_TILLID = "01", XF_AMOUNT = 50, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }));
            Assert.Equal("2", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'A3'"));
            Assert.Equal("CARD1", Db.Value("select xf_vipcardno from xf_ticketledger where eb_serialid = 'A3' and xf_action = 'U'"));

            // Mistakes: paying more than the ticket holds, a used serial, a sale where the use rule does not hold.
            Assert.Equal("7030", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A4" }, 60, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200 })).Code);
            // A1 was already used in TX1, so it throws 7067.
            Assert.Equal("7067", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A1" }, 10, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200 })).Code);
            // A sale of 50 is below the use rule's start of 100 and throws 7064; none of the three
            // refused pays marks A4 as used, as the last check shows.
            Assert.Equal("7064", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A4" }, 10, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 50 })).Code);
            Assert.Equal("1", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'A4'"));
        }

        /// <summary>
        /// Gives serials back at the till by transaction and by receipt, reverses a use that has no
        /// sale behind it, and takes back a ticket issued for points.
        /// </summary>
        [Fact]
        public void GiveTicketsBack()
        {
            Base();
            AddTicket("T1", "0", 50);
            // T5 costs a G1 member 5 points, so taking it back must return those points.
            AddTicket("T5", "0", 20, bonus: 5);
            foreach (string serial in new[] { "A1", "A2", "A3", "A4" }) AddSerial(serial, "T1", "V001");
            Reload();
            // Builds a sale of 200 at S01 till 01 under the given transaction id.
            Func<string, SalesData_Ticket_WebService> sale = tx => new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200, TransactionId = tx };
            // TX1 uses A1 and A2 for 100, and TX2 and TX3 use A3 and A4 for 50 each. Only TX2
            // later gets a sales record.
            WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A1", "A2" }, 100, sale("TX1"));
            WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A3" }, 50, sale("TX2"));
            WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { "A4" }, 50, sale("TX3"));

            // The sale TX1 is refunded at the till: both serials come back once.
            var back = WebServiceManage.WebServiceLogic.TicketReturn("TX1", "S01", "01", "RT1");
            Assert.Equal("RT1", back.TransactionId);
            Assert.Equal(new[] { "A1", "A2" }, back.TicketInfo_List.Select(a => a.SerialId).OrderBy(a => a));
            Assert.Equal("T1", back.TicketInfo_List[0].TicketId);
            // Two R rows under RT1, each pointing to its parent document, and both serials active
            // again: "1" and "1", joined as "11".
            Assert.Equal("2", Db.Value("select count(*) from xf_ticketledger where xf_transactionid = 'RT1' and xf_action = 'R' and xf_parent_docno is not null"));
            Assert.Equal("11", Db.Value("select group_concat(xf_active separator '') from xf_ticketserial where eb_serialid in ('A1', 'A2')"));
            // A second return of TX1 finds nothing left to give back, and its list is null.
            Assert.Null(WebServiceManage.WebServiceLogic.TicketReturn("TX1", "S01", "01", "RT2").TicketInfo_List);

            // The uses given back at the till are no longer uses in error.
            Assert.DoesNotContain(TicketLogic.QueryTicketUsedError("V001"), u => u.EB_SERIALID == "A1");

            // The sale TX2 is refunded by its receipt.
            Db.Exec("insert into xf_transsalestotal (xf_txdate, eb_storeid, xf_tillid, xf_docno, xf_transactionid) values (?, ?, ?, ?, ?)", DateTime.Today, "S01", "01", "D2", "TX2");
            // The sales record inserted above ties receipt D2 at S01 till 01 to TX2. The return
            // finds that sale by date (yyyyMMdd), store, till and document number, and gives back
            // A3.
            var byReceipt = TicketLogic.SendBackTicket_BySalesData(new ParentSalesData { Parent_TxDate = DateTime.Today.ToString("yyyyMMdd"), Parent_StoreId = "S01", Parent_TillId = "01", Parent_DocNo = "D2" }, "S01", "01", "RT3");
            Assert.Equal("A3", Assert.Single(byReceipt.CRMTender_List).TenderID);
            Assert.Equal("1", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'A3'"));

            // TX3 has no sale behind it: a use in error, which the back office finds and reverses.
            var wrong = Assert.Single(TicketLogic.QueryTicketUsedError("V001"));
            Assert.Equal("A4", wrong.EB_SERIALID);
            // Reversing by ledger id sets A4 active again and writes an R row of -50, the use
            // amount negated.
            Assert.True(TicketLogic.TicketReturn("V001", wrong.EB_LEDGERID, "u1"));
            Assert.Equal("1", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'A4'"));
            Assert.Equal("-50.0000", Db.Value("select xf_amount from xf_ticketledger where eb_serialid = 'A4' and xf_action = 'R'"));
            // A use is reversed once only, and only a use: not again, nor the serial's issue row.
            foreach (string id in new[] { wrong.EB_LEDGERID, Db.Value("select eb_ledgerid from xf_ticketledger where eb_serialid = 'A4' and xf_action = 'I'") })
                Assert.Equal("无效的核销记录", Assert.ThrowsAny<Exception>(() => TicketLogic.TicketReturn("V001", id, "u1")).Message);
            Assert.Empty(TicketLogic.QueryTicketUsedError("V001"));

            // A ticket given for points is taken back: serial gone, stock and points restored.
            TicketLogic.System_GiveTicket("V001", "M01", "T5", "u1");
            var given = Db.Rows("select eb_serialid, xf_docno from xf_ticketledger where xf_action = 'I' and xf_ticketid = 'T5'").Rows[0];
            var vip = MemberManage.VIPLogic.GetVipBaseInfo("V001", "M01");
            // RetuenTicket builds the return's statements from the parent document and the
            // member's base info; the next line runs them through TransRunQuery.
            var steps = TicketLogic.RetuenTicket(new XF_TICKETLEDGER { XF_PARENT_DOCNO = (string)given[1], XF_VIPCODE = "V001", XF_ACTION = "R", XF_QTY = 1, EB_MALLID = "M01", XF_TXDATETIME = DateTime.Now, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }, vip);
            Assert.True(DBHelper.dataaccess.TransRunQuery(steps, System.Data.CommandType.Text));
            Assert.Equal("0", Db.Value("select count(*) from xf_ticketserial where eb_serialid = ?", given[0]));
            // The serial row is gone, T5's batch is back from 9 to 10, and the 5-point cost nets
            // to 0 in the bonus ledger.
            Assert.Equal("10.0000", Db.Value("select eb_qoh from xf_ticket_batch where xf_batchid = 'B_T5'"));
            Assert.Equal("0.0000", Db.Value("select sum(xf_bonus) from xf_bonusledger where xf_ticketid = 'T5'"));

            // Mistakes: no original document, an unknown one, an unknown use record.
            Assert.Equal("7022", Assert.ThrowsAny<EX>(() => TicketLogic.RetuenTicket(new XF_TICKETLEDGER(), vip)).Code);
            Assert.Equal("7023", Assert.ThrowsAny<EX>(() => TicketLogic.RetuenTicket(new XF_TICKETLEDGER { XF_PARENT_DOCNO = "KI0", XF_VIPCODE = "V001" }, vip)).Code);
            // An unknown ledger id gives a plain exception with the same message as a repeated
            // reversal, not an EX code.
            Assert.Equal("无效的核销记录", Assert.ThrowsAny<Exception>(() => TicketLogic.TicketReturn("V001", "NOPE", "u1")).Message);
        }

        /// <summary>
        /// Bundles serials into one payable code, voids a serial, moves another's use dates, and
        /// checks the refusals for each.
        /// </summary>
        [Fact]
        public void LookAfterSerials()
        {
            Base();
            AddTicket("T1", "0", 50);
            foreach (string serial in new[] { "A1", "A2", "A3", "A4", "A5" }) AddSerial(serial, "T1", "V001");
            // N1 belongs to nobody, so bundling it with V001's A5 is refused below.
            AddSerial("N1", "T1", null);
            Reload();

            // The member bundles two serials; the till pays 100 with the bundle alone.
            string bale = WebServiceManage.WebServiceLogic.VipTicketBale_Serial_WebService("V001", new List<string> { "A1", "A2" }, "pack");
            Assert.False(string.IsNullOrEmpty(bale));
            var paid = WebServiceManage.WebServiceLogic.TicketPay("V001", new List<string> { bale }, 100, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200, TransactionId = "TXB" });
            Assert.Equal(100m, paid.CanUseAmount);
            // Both bundled serials end at "2", and the two use rows carry the fixed remark that
            // the query below matches.
            Assert.Equal("22", Db.Value("select group_concat(xf_active separator '') from xf_ticketserial where eb_serialid in ('A1', 'A2')"));
            Assert.Equal("2", Db.Value("select count(*) from xf_ticketledger where xf_transactionid = 'TXB' and xf_action = 'U' and xf_remark = '核销电子券打包码'"));

            // The back office voids one serial and moves the dates of another.
            Assert.True(TicketLogic.InvalidTicketSerialId("V001", "A3", "u1", "M01"));
            Assert.Equal("0", Db.Value("select xf_active from xf_ticketserial where eb_serialid = 'A3'"));
            Assert.Equal("CARD1", Db.Value("select xf_vipcardno from xf_ticketledger where eb_serialid = 'A3' and xf_action = 'D'"));
            DateTime start = DateTime.Today.AddDays(5), end = DateTime.Today.AddDays(60);
            // The new dates go to both the serial and its ledger row, and the old expiration,
            // today + 30 from the batch, is kept in xf_ticketserial_log.
            Assert.True(TicketLogic.UpdateTicketSerail_UseDate("A4", start, end, "u1"));
            Assert.Equal(end, DateTime.Parse(Db.Value("select eb_use_expirationdate from xf_ticketserial where eb_serialid = 'A4'")));
            Assert.Equal(end, DateTime.Parse(Db.Value("select eb_use_expirationdate from xf_ticketledger where eb_serialid = 'A4'")));
            Assert.Equal(DateTime.Today.AddDays(30), DateTime.Parse(Db.Value("select eb_use_expirationdate_old from xf_ticketserial_log where eb_serialid = 'A4'")));

            // Mistakes: bundling someone else's serial, voiding twice, moving the dates of a used serial.
            Assert.Equal("7014", Assert.ThrowsAny<EX>(() => TicketLogic.VipBale_Serial("V001", new List<string> { "A5", "N1" })).Code);
            // A3 is already void, so it throws 7013, the same code as an expired serial at the
            // tender check.
            Assert.Equal("7013", Assert.ThrowsAny<EX>(() => TicketLogic.InvalidTicketSerialId("V001", "A3", "u1", "M01")).Code);
            // A1 was used in the bundle payment, so its dates cannot move: 7069.
            Assert.Equal("7069", Assert.ThrowsAny<EX>(() => TicketLogic.UpdateTicketSerail_UseDate("A1", start, end, "u1")).Code);
        }

        /// <summary>
        /// Checks the refusals of ticket, batch and group changes, a soft delete of an unused
        /// ticket, and the gift check by ticket id.
        /// </summary>
        [Fact]
        public void SetUpChecks()
        {
            Base();
            Db.Clear("eb_item_library");
            Db.Exec("insert into eb_item_library (xf_itemno, xf_itemdesci, xf_remarks) values (?, ?, ?)", "I1", "Umbrella", "Blue");
            // T1 is placed in group G01, which makes G01 a group in use when its delete is tried
            // below.
            AddTicket("T1", "0", 50, group: "G01");
            AddTicket("T2", "2", 0, itemno: "I1");
            AddSerial("A1", "T1", "V001");
            Reload();
            // none is an empty store list for the 7086 case; stores allows only S01 for use rule
            // TUX.
            var none = new List<XF_TICKETSTORE_HASPERMIT>();
            var stores = new List<XF_TICKETSTORE_HASPERMIT> { new XF_TICKETSTORE_HASPERMIT { XF_RULEID = "TUX", EB_STOREID = "S01", XF_ACTIVE = "1" } };
            // Runs TicketModify with use rule TUX, limited to S01 and one use per sale, expects an
            // EX and returns its code.
            Func<XF_TICKET, XF_RULEMAIN, OperationEnum, List<XF_TICKETVIPGRADE_HASPERMIT>, string> modify = (t, send, type, grades) => Assert.ThrowsAny<EX>(() =>
                TicketLogic.TicketModify(t, send, NewRule("TUX"), type, stores, new List<XF_TICKETCATALOG_HASPERMIT>(), grades, new List<XF_TICKETAMOUNT_HASPERMIT> { new XF_TICKETAMOUNT_HASPERMIT { XF_RULEID = "TUX", XF_COUNT = 1 } })).Code;
            // A grade list naming G1 for send rule TSX, with no bonus.
            var g1 = new List<XF_TICKETVIPGRADE_HASPERMIT> { new XF_TICKETVIPGRADE_HASPERMIT { XF_RULEID = "TSX", XF_GRADE = "G1" } };

            var noName = NewTicket("TX", "0");
            noName.XF_DESCI = "";
            // An empty description throws 1009.
            Assert.Equal("1009", modify(noName, NewRule("TSX"), OperationEnum.Add, g1));
            var moreADay = NewRule("TSX");
            moreADay.XF_COUNT_DAY = 5;
            moreADay.XF_COUNT_MONTH = 3;
            // A day limit of 5 above a month limit of 3 throws 7070.
            Assert.Equal("7070", modify(NewTicket("TX", "0"), moreADay, OperationEnum.Add, g1));
            // T1 already exists: 7003.
            Assert.Equal("7003", modify(NewTicket("T1", "0"), NewRule("TSX"), OperationEnum.Add, g1));
            // A member ticket with no grade row: 7004.
            Assert.Equal("7004", modify(NewTicket("TX", "0"), NewRule("TSX"), OperationEnum.Add, new List<XF_TICKETVIPGRADE_HASPERMIT>()));
            // No stores, no catalogs and a null amount list: 7086.
            Assert.Equal("7086", Assert.ThrowsAny<EX>(() => TicketLogic.TicketModify(NewTicket("TX", "0"), NewRule("TSX"), NewRule("TUX"), OperationEnum.Add, none, new List<XF_TICKETCATALOG_HASPERMIT>(), g1, null)).Code);
            var used = NewTicket("T1", "0");
            used.XF_ISREVIEW = "0";
            // T1 has an issued serial, A1, so deleting it throws 7002.
            Assert.Equal("7002", modify(used, NewRule("TS_T1"), OperationEnum.Delete, g1));
            // None of the refused adds left a ticket TX behind.
            Assert.Equal("0", Db.Value("select count(*) from xf_ticket where xf_ticketid = 'TX'"));

            // A ticket nobody has used is deleted softly, with both its rules.
            var unused = NewTicket("T2", "2");
            unused.XF_ISREVIEW = "0";
            unused.XF_ITEMNO = "I1";
            // T2 has no issued serials, so it can be deleted; for a delete the four permission
            // lists are passed as null.
            Assert.True(InReq(() => TicketLogic.TicketModify(unused, NewRule("TS_T2"), NewRule("TU_T2"), OperationEnum.Delete, null, null, null, null)));
            // A soft delete: the ticket and both rules keep their rows with eb_isdelete "1",
            // joined as "111".
            Assert.Equal("111", Db.Value("select concat(t.eb_isdelete, s.eb_isdelete, u.eb_isdelete) from xf_ticket t, xf_rulemain s, xf_rulemain u where t.xf_ticketid = 'T2' and s.xf_ruleid = 'TS_T2' and u.xf_ruleid = 'TU_T2'"));
            // The rule cache takes the delete too (reloaded on background threads).
            Func<int> deleted = () => Db.Cached().Count(r => r.ruleData.XF_TICKETID == "T2" && r.ruleData.EB_ISDELETE == "1");
            for (int i = 0; i < 50 && deleted() < 2; i++) System.Threading.Thread.Sleep(100);
            // Polls as SetUpTickets does, up to five seconds, until both deleted rules show in the
            // cache.
            Assert.Equal(2, deleted());

            // A batch's stock only goes down; a group in use (T1's G01) stays.
            var batch = Batch("T1");
            // Batch B_T1 was added with 10; asking for 11 would raise the stock, which throws
            // 7066.
            batch.EB_QOH = 11;
            Assert.Equal("7066", Assert.ThrowsAny<EX>(() => TicketLogic.TicketBatchModify(batch, OperationEnum.Modify)).Code);
            var group = new List<XF_TICKETGROUP> { new XF_TICKETGROUP { XF_TICKETGROUPID = "G01", XF_DESCI = "Food", EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" } };
            // G01 is still named by T1, so deleting the group throws 7036.
            Assert.Equal("7036", Assert.ThrowsAny<EX>(() => TicketLogic.TicketGroupModify(group, OperationEnum.Delete)).Code);

            // Only a gift (or other non-cash) ticket can be checked off.
            common.ClearCache("TicketCompleteData");
            // T2 was soft-deleted above and the ticket cache was cleared, so T2 is set back to
            // undeleted with xf_isreview "1" before the gift check reads it.
            Db.Exec("update xf_ticket set eb_isdelete = '0', xf_isreview = '1' where xf_ticketid = 'T2'");
            // By ticket id, the gift check returns the item's description and remarks from the
            // item library.
            var gift = TicketLogic.CheckTicketInfo_ByGiftOrCancelAfterVerificationOrTime("T2");
            Assert.Equal("Umbrella", gift.XF_ITEMDESCI);
            Assert.Equal("Blue", gift.XF_ITEM_REMARK);
            // T1 is a cash ticket, so it throws 7040.
            Assert.Equal("7040", Assert.ThrowsAny<EX>(() => TicketLogic.CheckTicketInfo_ByGiftOrCancelAfterVerificationOrTime("T1")).Code);
            string level = "";
            // An unknown ticket throws 1003 and an unknown circle, C99, throws 10001.
            Assert.Equal("1003", Assert.ThrowsAny<EX>(() => TicketLogic.GetTicketInfo("NOPE", "C01", "u1")).Code);
            Assert.Equal("10001", Assert.ThrowsAny<EX>(() => TicketLogic.GetTicketList("u1", "C99", ref level)).Code);
        }

        /// <summary>
        /// Checks which batch an issue draws from and the use dates it gives, then the refusals for
        /// no stock, for the wrong issue path and for an unknown ticket.
        /// </summary>
        [Fact]
        public void IssueTakesOldestBatchFirst()
        {
            Base();
            AddTicket("T1", "0", 50);
            // An older batch with one left, its codes valid for 3 days from the issue (mode 1).
            Db.Exec("insert into xf_ticket_batch (xf_batchid, xf_ticketid, xf_isreview, eb_isdelete, eb_qty, eb_qoh, eb_length, eb_effectmode, eb_effectperiod, eb_create_datetime) values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                "B_OLD", "T1", "1", "0", 5, 1, 8, "1", 3, DateTime.Now.AddDays(-2));
            // The batch B_OLD was inserted directly: two days old, 1 of 5 left, 8-character codes,
            // mode "1" with a period of 3; the Reload after it rebuilds the caches.
            Reload();
            // Two serials are asked for: the first comes from the older B_OLD, which empties it,
            // and the second from B_T1, which goes from 10 to 9.
            Assert.True(TicketLogic.System_GiveTicket("V001", "M01", "T1", "u1", Qty: 2));
            var rows = Db.Rows("select xf_batchid, eb_serialid, eb_use_expirationdate from xf_ticketserial order by xf_batchid");
            Assert.Equal("B_OLD", rows.Rows[0][0]);
            // The B_OLD serial has that batch's length of 8, so a code takes its length from the
            // batch it comes from.
            Assert.Equal(8, ((string)rows.Rows[0][1]).Length);
            // Mode "1" with 3 days covers today, tomorrow and the day after, ending at 23:59:59 of
            // today + 2.
            Assert.Equal(DateTime.Today.AddDays(2).AddHours(23).AddMinutes(59).AddSeconds(59), rows.Rows[0][2]);
            Assert.Equal("B_T1", rows.Rows[1][0]);
            // B_T1 is mode "0", so its serial keeps the batch's fixed end, today + 30.
            Assert.Equal(DateTime.Today.AddDays(30), rows.Rows[1][2]);
            // Stock in batch id order: B_OLD at 0, B_T1 at 9.
            Assert.Equal("0.0000 9.0000", Db.Value("select group_concat(eb_qoh order by xf_batchid separator ' ') from xf_ticket_batch"));

            // Stock runs out, non-member tickets are not given by the system, member tickets not without a member.
            Assert.Equal("7038", Assert.ThrowsAny<EX>(() => Db.InRequest(() => TicketLogic.GetTicketByNoVip("T1", "u1", 1))).Code);
            // Modify is given a fresh Batch that leaves EB_QOH unset; after it, the next member
            // issue throws 7058.
            Assert.True(TicketLogic.TicketBatchModify(Batch("T1"), OperationEnum.Modify));
            Assert.Equal("7058", Assert.ThrowsAny<EX>(() => TicketLogic.System_GiveTicket("V001", "M01", "T1", "u1")).Code);
            // A non-member ticket set up by the back office (the ticket says 1 in stock, its batch 40).
            var t2 = NewTicket("T2", "0");
            // A non-member ticket, defined below with an empty grade list, which TicketModify
            // accepts.
            t2.XF_VIPOWN = "0";
            Assert.True(InReq(() => TicketLogic.TicketModify(t2, NewRule("TS_T2"), NewRule("TU_T2"), OperationEnum.Add, new List<XF_TICKETSTORE_HASPERMIT> { new XF_TICKETSTORE_HASPERMIT { XF_RULEID = "TU_T2", EB_STOREID = "S01", XF_ACTIVE = "1" } },
                new List<XF_TICKETCATALOG_HASPERMIT>(), new List<XF_TICKETVIPGRADE_HASPERMIT>(), new List<XF_TICKETAMOUNT_HASPERMIT> { new XF_TICKETAMOUNT_HASPERMIT { XF_RULEID = "TU_T2", XF_COUNT = 1 } })));
            // Its batch holds 40. The draws of 2 and 3 below come from that batch, beyond the 1
            // that the ticket's own stock shows.
            Assert.True(TicketLogic.TicketBatchModify(new XF_TICKET_BATCH { XF_BATCHID = "B_T2", XF_TICKETID = "T2", XF_BATCHNAME = "b", EB_EFFECTMODE = "1", EB_EFFECTPERIOD = 30, EB_QTY = 40,
                EB_FROMDATE = DateTime.Now.AddDays(-1), EB_TODATE = DateTime.Now.AddDays(30), EB_LENGTH = 12, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }, OperationEnum.Add));
            Reload();
            // The system path refuses a non-member ticket: 7028.
            Assert.Equal("7028", Assert.ThrowsAny<EX>(() => TicketLogic.System_GiveTicket("V001", "M01", "T2", "u1")).Code);
            // Issued without a member from the batch's stock: 2 by the back office, 3 to a media business.
            Db.InRequest(() => TicketLogic.GetTicketByNoVip("T2", "u1", 2));
            Assert.Equal("2", Db.Value("select count(*) from xf_ticketserial where xf_ticketid = 'T2'"));
            Assert.Equal(3, WebServiceManage.WebServiceLogic.GetTicketByNoVip_WebService("T2", "MB1", 3).SerialId_List.Count);
            // An unknown ticket id at the media business path throws 7001.
            Assert.Equal("7001", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.GetTicketByNoVip_WebService("NOPE", "MB1", 1)).Code);
        }

        /// <summary>
        /// Checks the use rule limits: the count per sale, the serial password, one holder per
        /// sale, and the store.
        /// </summary>
        [Fact]
        public void UseRules()
        {
            Base();
            // T1 requires serial password 123; three serials go to V001 and one, N1, to nobody.
            AddTicket("T1", "0", 50, password: "123");
            foreach (string serial in new[] { "A1", "A2", "A3" }) AddSerial(serial, "T1", "V001");
            AddSerial("N1", "T1", null);
            Reload();
            // A sale of 100 to 1000 may use two of T1; a password is asked; one sale, one member.
            Assert.Equal("7020", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.TicketPay_BySerialPassword("V001", new List<string> { "A1", "A2", "A3" }, 0, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200 }, "123")).Code);
            // The wrong password, 999, throws 7044.
            Assert.Equal("7044", Assert.ThrowsAny<EX>(() => WebServiceManage.WebServiceLogic.TicketPay_BySerialPassword("V001", new List<string> { "A1" }, 0, new SalesData_Ticket_WebService { StoreId = "S01", TillId = "01", TotalAmount = 200 }, "999")).Code);
            // A1 belongs to V001 and N1 to nobody, so paying with both in one sale throws 7062.
            Assert.Equal("7062", Assert.ThrowsAny<EX>(() => TicketLogic.CRMTicketPay("", "S01", new List<string> { "A1", "N1" }, 200, "01", DateTime.Now, "", "123")).Code);
            // None of the refused pays marked a serial as used: A1 to A3 all stay at "1".
            Assert.Equal("111", Db.Value("select group_concat(xf_active separator '') from xf_ticketserial where eb_serialid like 'A%'"));
            // At S02 (not a store of the rule, catalog CAT2) the ticket is not offered.
            Assert.Equal("7029", Assert.ThrowsAny<EX>(() => TicketLogic.GetCRMTicker("V001", "S02", 200, "0")).Code);
        }
    }
}
