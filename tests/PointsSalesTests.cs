/*
 * Drives the points and sales services end to end against stored rows: manual adjustments and
 * clearing, buying points, ledger queries, points rules, sales and returns earning or taking back
 * points, gifts and coupons, claims by QR code or invoice, paying with points, and promotion
 * pricing. Every test except Promotions calls Setup first. Setup rebuilds one mall, three stores,
 * grade PG1 and member PV000001, so points and codes are predictable. Helpers build rules, grades
 * and sales payloads. Results are checked on the returned objects, on EX codes and on rows read
 * back by SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CRM3_0.Model;
using EBLibrary;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.WebServiceManage;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.TicketManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    /// <summary>
    /// The tests share the same tables, and each one rebuilds its data before it asserts, so no
    /// test counts on rows another test left behind.
    /// </summary>
    public class PointsSalesTests
    {
        // Mall PM1 in circle PC1, store PS1 (catalog PCA), grade PG1 earning 1 point a 10 spent,
        // member PV000001 (VipCreate, code prefix PV) with card PV1C; cash tender CASH earns points.
        private static void Setup()
        {
            // The table list covers every table that Setup and the common helpers write. Tests
            // that use further tables (purchase modes, worth rules, gifts, coupons, promotions)
            // list those in their own Db.Clear call.
            Db.Clear("eb_mall", "eb_store", "xf_vip", "xf_vipcardlist", "xf_vipgrade", "xf_vipgradestore", "xf_vipgradecatalog", "xf_vipgradecategory",
                "xf_vipgrade_upgrade", "xf_vipmergelist", "xf_vipgroup", "xf_vipprefix", "xf_vipledger", "xf_tender", "eb_params", "xf_bonusledger", "xf_bonusledger_bonusrule",
                "xf_bonuspool", "xf_bonuspool_detail", "xf_bonuspool_negativeledger", "xf_rulemain", "xf_rulecollection", "xf_rulemain_ticket",
                "xf_transsalestotal", "xf_transsalesitem", "xf_transsalestender", "eb_catalog", "eb_category");
            // Catalog PCA and category PCT exist before the stores so that stores and grade or
            // rule catalog rows can refer to them and show their descriptions, such as Fashion.
            Db.Exec("insert into eb_catalog (eb_catalogid, eb_desc) values ('PCA', 'Fashion')");
            Db.Exec("insert into eb_category (eb_categoryid, eb_desc) values ('PCT', 'Shoes')");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values ('PM1', 'PC1', 'Mall one')");
            // Sales go to PS1 unless stated otherwise. PS2 and PS3 are in the same mall and
            // catalog, so a rule tied to a store can be told apart from one tied to the catalog by
            // the store a sale uses.
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, eb_categoryid, eb_name) values ('PS1', 'PM1', 'PCA', 'PCT', 'Store one')");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, eb_categoryid, eb_name) values ('PS2', 'PM1', 'PCA', 'PCT', 'Store two')");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, eb_categoryid, eb_name) values ('PS3', 'PM1', 'PCA', 'PCT', 'Store three')");
            // PG1 earns 1 point for each 10 spent, so the usual 250 sale gives 25 grade points
            // before any rule applies.
            Grade("PG1", "Base", 1, 1);
            // The prefix row starts at serial 1, which is why the first member created below is
            // PV000001.
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values ('PV', '1')");
            Db.Exec("insert into eb_params (str_key, str_value) values ('VIP_Expirydate', 'SameDay')");
            // Every test later refers to the member by this code, so Setup fails right here if
            // creation gives any other code.
            Assert.Equal("PV000001", new XF_VIP { XF_SURNAME = "Li", XF_SEX = "F", EB_BIRTHDAY = new DateTime(1990, 1, 1), EB_CREATEBY = "u1" }.VipCreate(new Vip_SocialMediaData
                { XF_VIPCARDLIST = new XF_VIPCARDLIST { XF_VIPCARDNO = "PV1C", EB_MALLID = "PM1", EB_EXTEND_VIPCODE = "PV" } }));
            // CASH and CARD both earn points. WsSale pays 20 of each sale by CARD and the rest by
            // CASH, so the whole amount normally earns points.
            Db.Exec("insert into xf_tender (xf_tenderid, eb_isbonus, xf_issalesgift_ticket) values ('CASH', '1', '1')");
            Db.Exec("insert into xf_tender (xf_tenderid, eb_isbonus, xf_issalesgift_ticket) values ('CARD', '1', '0')");
            // Called once all setup rows are written. Tests that later change grades, malls or
            // tenders call it again for the same reason.
            Db.InRequest(Public.ClearCompleteData);
        }

        // A grade (of circle PC1) earning `bonus` points a 10 spent, as the back office sets it up (or edits it, with its rates).
        private static void Grade(string id, string desci, decimal seq, decimal bonus, OperationEnum type = OperationEnum.Add, List<XF_VIPGRADESTORE> stores = null, List<XF_VIPGRADECATALOG> catalogs = null, string circle = "PC1")
        {
            // XF_DEFAULTAMT is fixed at 10 and XF_DEFAULTBONUS is the bonus argument, so
            // Grade("PG2", ..., 2, 2) makes a grade earning 2 points for each 10. The category
            // list is always empty; stores and catalogs default to empty lists.
            Assert.True(GradeLogic.VipGradeModify(new XF_VIPGRADE { XF_GRADE = id, XF_DESCI = desci, XF_SEQ = seq, EB_CIRCLEID = circle, XF_PERIOD = 1, XF_EFFECTIVE_DATE = DateTime.Today, XF_DEFAULTAMT = 10, XF_DEFAULTBONUS = bonus },
                type, stores ?? new List<XF_VIPGRADESTORE>(), new List<XF_VIPGRADECATEGORY>(), catalogs ?? new List<XF_VIPGRADECATALOG>()));
        }

        /// <summary>
        /// Sums what is left in the member's points pools, across every pool row and circle.
        /// </summary>
        private static decimal Pool(string vip = "PV000001")
        {
            // With no pool rows the sum is empty, and the next line turns that into 0 instead of
            // failing in Convert.
            string v = Db.Value("select sum(xf_bonus) from xf_bonuspool where xf_vipcode=?", vip);
            return string.IsNullOrEmpty(v) ? 0 : Convert.ToDecimal(v);
        }

        [Fact]
        public void ChangePoints()
        {
            Setup();
            Assert.True(BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 50, "u1", "gift", "I"));
            // A deduction of 20 with action A, remark fix and reason R1 leaves 50 - 20 = 30. The
            // returned document number must start with BA.
            var ws = WebServiceLogic.BonusChange_WebService("PV000001", "PM1", -20, "A", "u1", "fix", "", "R1");
            Assert.Equal(30, ws.CurrentBonus);
            Assert.Equal(-20, ws.BonusEarn);
            Assert.StartsWith("BA", ws.DocNo);
            Assert.Equal(30, Pool());
            // Only the mall was passed, yet both ledger rows carry card PV1C and circle PC1, so
            // the card and circle are found from mall PM1.
            Assert.Equal("2", Db.Value("select count(*) from xf_bonusledger where xf_vipcode='PV000001' and xf_vipcardno='PV1C' and eb_circleid='PC1'"));
            // Only the deduction shows up in the pool detail table, as -20 in total; the 50 added
            // earlier does not.
            Assert.Equal("-20", Db.Value("select cast(sum(xf_bonus) as signed) from xf_bonuspool_detail where xf_vipcode='PV000001'"));

            // The same action A with a remark but without the last argument that carried R1 is
            // refused with code 1009.
            var ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.BonusChange_WebService("PV000001", "PM1", 5, "A", "u1", "no reason"));
            Assert.Equal("1009", ex.Code);
            // An unknown action code X gives 3015.
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.BonusChange_WebService("PV000001", "PM1", 5, "X", "u1", ""));
            Assert.Equal("3015", ex.Code);
            // A change of zero points gives 1011.
            ex = Assert.ThrowsAny<EX>(() => BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 0));
            Assert.Equal("1011", ex.Code);
            // not enough points when negative points are not allowed
            ex = Assert.ThrowsAny<EX>(() => BonusLogic.System_AdjustmentBonus("PV000001", "PM1", -31));
            // -31 against the 30 the member holds gives 3007.
            Assert.Equal("3007", ex.Code);
        }

        [Fact]
        public void ClearPoints()
        {
            Setup();
            // 40 + 25 = 65 points, both dated today, which GetRangeBonus reports for the one-day
            // window.
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 40, "u1");
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 25, "u1");
            Assert.Equal(65, Public.GetRangeBonus("PV000001", DateTime.Today, DateTime.Today));
            // 30 more on the member's card in circle PC2: clearing at PM1 clears PC1 only
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values ('PM2', 'PC2', 'Mall two')");
            // Grade PG3 belongs to circle PC2, so the member's second card issued at PM2 has a
            // grade in that circle.
            Grade("PG3", "Base two", 1, 1, circle: "PC2");
            // Calling VipCreate with the existing code adds card PV1C2 at mall PM2 to the same
            // member rather than making a new member.
            new XF_VIP { XF_VIPCODE = "PV000001" }.VipCreate(new Vip_SocialMediaData { XF_VIPCARDLIST = new XF_VIPCARDLIST { XF_VIPCARDNO = "PV1C2", EB_MALLID = "PM2" } });
            Db.InRequest(Public.ClearCompleteData);
            // 30 points go to the PC2 card. Clearing at PM1 must leave them alone.
            BonusLogic.System_AdjustmentBonus("PV000001", "PM2", 30, "u1");
            // The window runs from yesterday to today, so it covers both PC1 adjustments.
            Assert.True(BonusLogic.BonusClear(new BonusClearRequest { vipcode = "PV000001", mallid = "PM1", start = DateTime.Today.AddDays(-1), end = DateTime.Today, user = "u1", remark = "year end" }));
            // What is left is exactly the 30 from circle PC2.
            Assert.Equal(30, Pool());
            // The clearing writes one ledger row with action R for -65, which is the whole PC1
            // balance.
            Assert.Equal("-65", Db.Value("select cast(xf_bonus as signed) from xf_bonusledger where xf_action='R' and xf_vipcode='PV000001'"));
            // Clearing documents start with VR, while adjustments through the web service start
            // with BA.
            Assert.StartsWith("VR", Db.Value("select xf_docno from xf_bonusledger where xf_action='R'"));
            // nothing left to clear
            var ex = Assert.ThrowsAny<EX>(() => BonusLogic.BonusClear(new BonusClearRequest { vipcode = "PV000001", mallid = "PM1", start = DateTime.Today, end = DateTime.Today }));
            // With nothing left in PC1 for today, a second clear gives 3009.
            Assert.Equal("3009", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => BonusLogic.BonusClear(new BonusClearRequest { vipcode = "", mallid = "PM1" }));
            // An empty member code gives 1009 before any other check.
            Assert.Equal("1009", ex.Code);
        }

        [Fact]
        public void BuyPoints()
        {
            Setup();
            Db.Clear("eb_bonuspurchase_mode");
            // Two purchase modes for the same grade are added with status 0, meaning not yet
            // reviewed.
            var modes = new List<EB_BONUSPURCHASE_MODE>
            {
                new EB_BONUSPURCHASE_MODE { EB_ID = "BP1", EB_GRADE = "PG1", EB_EFFECT_DATETIME = DateTime.Today.AddDays(-1), EB_EXPIRY_DATETIME = DateTime.Today.AddDays(10), EB_ISDELETE = "0", EB_STATUS = "0" },
                new EB_BONUSPURCHASE_MODE { EB_ID = "BP2", EB_GRADE = "PG1", EB_EFFECT_DATETIME = DateTime.Today.AddDays(-1), EB_EXPIRY_DATETIME = DateTime.Today.AddDays(10), EB_ISDELETE = "0", EB_STATUS = "0" }
            };
            Assert.True(BonusRuleLogic.BonusPurchaseMode_Modify(modes, OperationEnum.Add));
            // Neither mode has been reviewed yet, so the grade has no purchase mode to offer.
            Assert.Null(BonusRuleLogic.GetPurchaseBonusInfo("PG1"));
            // Once BP2 is reviewed, the lookup returns BP2 with the reviewer stored as
            // EB_CONFIRMBY.
            Assert.True(BonusRuleLogic.ReviewByBonusPurchase("BP2", true, "boss"));
            var mode = BonusRuleLogic.GetPurchaseBonusInfo("PG1");
            Assert.Equal("BP2", mode.EB_ID);
            Assert.Equal("boss", mode.EB_CONFIRMBY);
            // Reviewing with false puts the status back to 0.
            Assert.True(BonusRuleLogic.ReviewByBonusPurchase("BP2", false, "boss"));
            Assert.Equal("0", Db.Value("select eb_status from eb_bonuspurchase_mode where eb_id='BP2'"));

            // 200 bought at 10 points a 100
            Assert.Equal(20, BonusRuleLogic.PurchaseBonus("PV000001", "200", "10", "100", "u1", "PM1"));
            // Bought points are written to the ledger with action M.
            Assert.Equal("M", Db.Value("select xf_action from xf_bonusledger where xf_vipcode='PV000001'"));
            // An empty purchase value fails with a plain Exception whose message names
            // PurchasePointValue, not with an EX code.
            var ex = Assert.ThrowsAny<Exception>(() => BonusRuleLogic.PurchaseBonus("PV000001", "", "10", "100", "u1", "PM1"));
            Assert.Contains("PurchasePointValue", ex.Message);
            ex = Assert.ThrowsAny<Exception>(() => BonusRuleLogic.BonusPurchaseMode_Modify(new List<EB_BONUSPURCHASE_MODE>(), OperationEnum.Add));
            // An empty list fails with this exact message text, so the check compares it byte for
            // byte.
            Assert.Equal("数据有误，请检查操作", ex.Message);
        }

        [Fact]
        public void PointsLedger()
        {
            Setup();
            Db.Clear("xf_bonusaction", "xf_reason");
            Db.Exec("insert into xf_bonusaction (xf_action, xf_action_desci) values ('I', 'Adjust')");
            // +40 with action I, then -15 with action A and reason R1, leave 25 in total.
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 40, "u1", "first", "I");
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", -15, "u1", "second", "A", "R1");
            // Dates go in as yyyyMMdd strings; both of today's rows match mall PM1 and circle PC1,
            // and they sum to 40 - 15 = 25.
            var all = WebServiceLogic.SelectBonusLedger_WebService("PV000001", "PM1", "PC1", DateTime.Today.ToString("yyyyMMdd"), DateTime.Today.ToString("yyyyMMdd"));
            Assert.Equal(2, all.Count);
            Assert.Equal(25, all.Sum(a => a.Bonus));
            var adjust = WebServiceLogic.SelectBonusLedger_WebService("PV000001", "", "", "", "", new List<string> { "I" });
            Assert.Equal("Adjust", adjust.Single().ActionDesci);
            // The last two arguments are a page number and a page size as strings. Page 1 of size
            // 10 holds both rows.
            Assert.Equal(2, WebServiceLogic.SelectBonusLedger_WebService("PV000001", "", "", "", "", new List<string> { "I", "A" }, "1", "10").Count);
            // Page 2 of size 1 holds only the second row. A null action list applies no action
            // filter.
            Assert.Single(WebServiceLogic.SelectBonusLedger_WebService("PV000001", "", "", "", "", null, "2", "1"));
            Assert.Equal(25, Public.GetRangeBonus("PV000001", DateTime.Today, DateTime.Today));
            // A window that ends yesterday holds none of today's rows, so the range total is 0.
            Assert.Equal(0, Public.GetRangeBonus("PV000001", DateTime.Today.AddDays(-5), DateTime.Today.AddDays(-1)));
            var ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.SelectBonusLedger_WebService("", "PM1", "", "", ""));
            // An empty member code gives 1009 here too.
            Assert.Equal("1009", ex.Code);
        }

        private static XF_VIPBONUSRULE_HASPERMIT BonusRule(string id, decimal seq, string type)
        {
            // Rules start valid from yesterday to five days ahead and expire a year from today, in
            // mall PM1 and circle PC1. Logic No means no extra member or date condition; callers
            // change these fields as a test needs.
            return new XF_VIPBONUSRULE_HASPERMIT
            {
                XF_RULEID = id, XF_RULEDESCI = "Rule " + id, EB_TYPE = type, EB_MALLID = "PM1", EB_CIRCLEID = "PC1", XF_SEQ = seq, EB_LOGIC = "No",
                XF_FROMDATE = DateTime.Today.AddDays(-1), XF_TODATE = DateTime.Today.AddDays(5), EB_EXPIRYDATE = DateTime.Today.AddYears(1), EB_CREATEBY = "u1"
            };
        }

        // Waits for the reload that Public.ClearRuleData starts on a background thread.
        private static RuleFlowManage.RuleFlow CachedRule(string id, Func<RuleFlowManage.RuleFlow, bool> ready)
        {
            // Polls 100 times with 50 ms between tries, about five seconds in all. It returns null
            // if the rule never appears or never passes the ready check.
            for (int i = 0; i < 100; i++)
            {
                var rule = Db.Cached().FirstOrDefault(a => a.ruleData.XF_RULEID == id);
                if (rule != null && ready(rule)) return rule;
                System.Threading.Thread.Sleep(50);
            }
            return null;
        }

        [Fact]
        public void SetUpPointRules()
        {
            Setup();
            Db.Clear("eb_userinfo", "eb_data_role_detail", "eb_floor");
            // admin has level 1 and data permit R0. Later the clerk is checked against the level
            // rules.
            Db.Exec("insert into eb_userinfo (str_user_code, int_level, eb_datapermit) values ('admin', 1, 'R0')");
            // Loaded before the rule is saved; AddRule explains why this happens outside the
            // request.
            Public.GetMallCompleteData();
            var stores = new List<XF_VIPBONUSRULESTORE_HASPERMIT>
            {
                new XF_VIPBONUSRULESTORE_HASPERMIT { XF_RULEID = "BR1", EB_STOREID = "PS1", EB_BONUSRATE = 2 },
                new XF_VIPBONUSRULESTORE_HASPERMIT { XF_RULEID = "BR1", EB_STOREID = "PS2", EB_BONUSRATE = 3 }
            };
            var catalogs = new List<XF_VIPBONUSRULECATALOG_HASPERMIT> { new XF_VIPBONUSRULECATALOG_HASPERMIT { XF_RULEID = "BR1", XF_CATALOGCODE = "PCA", EB_BONUSRATE = 1.5m } };
            // Two store rows and one catalog row for a rule of type B0.
            Db.InRequest(() => Assert.True(BonusRuleLogic.BonusRuleModify(BonusRule("BR1", 1, "B0"), OperationEnum.Add, stores, null, catalogs)));
            // Each store and catalog row becomes one collection row, so 2 + 1 = 3.
            Assert.Equal("3", Db.Value("select count(*) from xf_rulecollection where xf_ruleid='BR1'"));
            // Points rules are stored with perform type BR.
            Assert.Equal("BR", Db.Value("select eb_performtype from xf_rulemain where xf_ruleid='BR1'"));
            // Waits until the cached rule holds all 3 entries, because the reload runs in the
            // background.
            Assert.Equal(3, CachedRule("BR1", r => r.ruleSet.Count == 3).ruleSet.Count);

            string level = "";
            // level is passed by ref and must be declared before the call, even though this test
            // does not read it.
            var list = BonusRuleLogic.GetBonusRuleList("admin", ref level);
            Assert.Equal("Rule BR1", list.Single().XF_RULEDESCI);
            var info = BonusRuleLogic.GetBonusRuleInfo("BR1", "admin");
            // Store ids are sorted before comparing, because the order of the returned list is not
            // fixed.
            Assert.Equal(new[] { "PS1", "PS2" }, info.XF_VIPBONUSRULESTORE_List.Select(a => a.EB_STOREID).OrderBy(a => a).ToArray());
            // Store names and the catalog description are filled in from eb_store and eb_catalog,
            // not from the saved rule rows.
            Assert.Equal("Store one", info.XF_VIPBONUSRULESTORE_List.First(a => a.EB_STOREID == "PS1").XF_STORENAME);
            Assert.Equal("Fashion", info.XF_VIPBONUSRULECATALOG_List.Single().EB_CATALOGDESCI);

            // modify: one store left
            var rule = BonusRule("BR1", 1, "B0");
            rule.XF_RULEDESCI = "Changed";
            // Only PS1 is passed, and the catalog list is null.
            Db.InRequest(() => BonusRuleLogic.BonusRuleModify(rule, OperationEnum.Modify, stores.Take(1).ToList(), null, null));
            Assert.Equal("Changed", Db.Value("select xf_ruledesci from xf_rulemain where xf_ruleid='BR1'"));
            // The cached rule drops to 1 entry, so the PS2 row and the catalog row were both
            // removed by the edit, not just the store.
            Assert.NotNull(CachedRule("BR1", r => r.ruleSet.Count == 1));

            // a user below level 1 sees the rule only with the rights to its stores
            Db.Exec("insert into eb_userinfo (str_user_code, int_level, eb_datapermit) values ('clerk', 0, 'R1')");
            // clerk has level 0 and role R1, and R1 has no grants yet, so XF_HASPERMIT is 0.
            Assert.Equal("0", BonusRuleLogic.GetBonusRuleList("clerk", ref level).Single().XF_HASPERMIT);
            // ... and sees it, with its expiry date, once a role grants the mall of those stores
            Db.Exec("insert into eb_floor (eb_floorid, eb_buildingid) values ('PF1', 'PB1')");
            // Every store is put on floor PF1 of building PB1, so the floor and building wildcards
            // in the role row cover them.
            Db.Exec("update eb_store set eb_floorid='PF1'");
            // The grant has store '-' and floor and building '*' inside mall PM1 and circle PC1,
            // which reaches all three stores.
            Db.Exec("insert into eb_data_role_detail (eb_role_code, eb_storeid, eb_floorid, eb_buildingid, eb_mallid, eb_circleid) values ('R1', '-', '*', '*', 'PM1', 'PC1')");
            var granted = BonusRuleLogic.GetBonusRuleList("clerk", ref level).Single();
            Assert.Equal("1", granted.XF_HASPERMIT);
            // The listed rule carries the expiry set by BonusRule, one year from today.
            Assert.Equal(DateTime.Today.AddYears(1), granted.EB_EXPIRYDATE);

            // Adding BR1 a second time gives 6002.
            var ex = Assert.ThrowsAny<EX>(() => Db.InRequest(() => BonusRuleLogic.BonusRuleModify(BonusRule("BR1", 2, "B0"), OperationEnum.Add, stores, null, null)));
            Assert.Equal("6002", ex.Code);
            // A new id BR2 with the same sequence 1 and the same stores gives 6001.
            ex = Assert.ThrowsAny<EX>(() => Db.InRequest(() => BonusRuleLogic.BonusRuleModify(BonusRule("BR2", 1, "B0"), OperationEnum.Add, stores, null, null)));
            Assert.Equal("6001", ex.Code);
            var mallOnly = BonusRule("BR4", 1, "B0");
            // Without a circle the same clash still gives 6001.
            mallOnly.EB_CIRCLEID = null;
            ex = Assert.ThrowsAny<EX>(() => Db.InRequest(() => BonusRuleLogic.BonusRuleModify(mallOnly, OperationEnum.Add, stores, null, null)));
            Assert.Equal("6001", ex.Code);
            var bad = BonusRule("BR3", 3, "B0");
            // An unknown mall gives 10001.
            bad.EB_MALLID = "NOPE";
            ex = Assert.ThrowsAny<EX>(() => Db.InRequest(() => BonusRuleLogic.BonusRuleModify(bad, OperationEnum.Add, stores, null, null)));
            Assert.Equal("10001", ex.Code);
            // An unknown rule id gives 1003.
            ex = Assert.ThrowsAny<EX>(() => BonusRuleLogic.GetBonusRuleInfo("BR9", "admin"));
            Assert.Equal("1003", ex.Code);

            // deleting a rule that points were given under is refused; an unused one is marked deleted
            Db.ReloadRules();
            // The 100 sale at PS1 writes ledger rows under BR1, and that is what blocks the
            // delete.
            WebServiceLogic.Consume_WebService(WsSale("PV000001", "L1", DateTime.Now, 100));
            ex = Assert.ThrowsAny<EX>(() => Db.InRequest(() => BonusRuleLogic.BonusRuleModify(BonusRule("BR1", 1, "B0"), OperationEnum.Delete, null, null, null)));
            Assert.Equal("6012", ex.Code);
            // With every ledger row gone, nothing ties points to BR1 any more.
            Db.Exec("delete from xf_bonusledger");
            Db.InRequest(() => BonusRuleLogic.BonusRuleModify(BonusRule("BR1", 1, "B0"), OperationEnum.Delete, null, null, null));
            // Deleting marks the row with eb_isdelete 1; the row stays in xf_rulemain.
            Assert.Equal("1", Db.Value("select eb_isdelete from xf_rulemain where xf_ruleid='BR1'"));
        }

        // A BR rule of mall PM1 with one store or catalog value row, set up by BonusRuleLogic.BonusRuleModify.
        private static void AddRule(string id, string type, decimal seq, string collect, string code, decimal amount, decimal bonus, decimal rate, decimal add, string logic = "No", string grade = null)
        {
            Public.GetMallCompleteData();   // loaded outside the request: under Mono the cache cannot store inside one
            // Rule points are given with the six-month EB_EXPIRYDATE set here. PointsForSale finds
            // the rule's pool by that date.
            var rule = BonusRule(id, seq, type);
            rule.EB_LOGIC = logic; rule.XF_GRADE = grade; rule.EB_EXPIRYDATE = DateTime.Today.AddMonths(6);
            // amount and bonus give points per full step, rate multiplies grade points, and add
            // gives extra points. Examples used: R1 (100, 15) gives 15 for each full 100; R0 rate
            // 2 doubles points; R2 add 7 adds 7. The same values fill both a store row and a
            // catalog row, and code is a store id or a catalog code.
            var store = new XF_VIPBONUSRULESTORE_HASPERMIT { XF_RULEID = id, EB_STOREID = code, XF_AMOUNT = amount, XF_BONUS = bonus, EB_BONUSRATE = rate, EB_ADDBONUS = add };
            var catalog = new XF_VIPBONUSRULECATALOG_HASPERMIT { XF_RULEID = id, XF_CATALOGCODE = code, XF_AMOUNT = amount, XF_BONUS = bonus, EB_BONUSRATE = rate, EB_ADDBONUS = add };
            // collect picks which list is sent. The other list is null, and the category list is
            // always null.
            Db.InRequest(() => Assert.True(BonusRuleLogic.BonusRuleModify(rule, OperationEnum.Add, collect == "Store" ? new List<XF_VIPBONUSRULESTORE_HASPERMIT> { store } : null, null,
                collect == "Catalog" ? new List<XF_VIPBONUSRULECATALOG_HASPERMIT> { catalog } : null)));
        }

        private static Vip_SalesData Sale(string store, string docno, params decimal[] tenders)
        {
            // Builds the POS-side sale. For example, Sale("PS2", "D2", 250) gives a total of 250,
            // one CASH tender of 250, item I1 at 200 and item I2 (two units) at 50. Tenders
            // summing to less than 50 would make I1 negative.
            return new Vip_SalesData
            {
                VipCode = "PV000001", MallId = "PM1", StoreId = store, TillId = "T1", DocNo = docno, TxDateTime = DateTime.Now, User = "pos",
                TotalAmount = tenders.Sum(),
                TenderList = tenders.Select(a => new Tender_SalesData { TenderId = "CASH", TenderAmount = a }).ToList(),
                ItemList = new List<Item_SalesData> { new Item_SalesData { ItemNo = "I1", ItemQty = 1, ItemTotalAmount = tenders.Sum() - 50 }, new Item_SalesData { ItemNo = "I2", ItemQty = 2, ItemTotalAmount = 50 } }
            };
        }

        [Fact]
        public void PointsForSale()
        {
            Setup();
            AddRule("RG", "B2", 9, "Store", "PS1", 0, 0, 0, 100, "And", "PG9");  // only for grade PG9
            AddRule("R0", "B0", 5, "Store", "PS1", 0, 0, 2, 0);                  // double points
            AddRule("R1", "B1", 4, "Store", "PS2", 100, 15, 0, 0);               // 15 a full 100, instead of grade points
            AddRule("R2", "B2", 1, "Catalog", "PCA", 0, 0, 0, 7);                // 7 more
            // The rules take part in sales only after this reload.
            Db.ReloadRules();
            Db.InRequest(Public.ClearCompleteData);

            // WsSale pays 230 CASH and 20 CARD, and both earn points: 250 at 1 per 10 is 25 grade
            // points, doubled by R0's rate 2 to 50.
            Assert.Equal(50, WebServiceLogic.Consume_WebService(WsSale("PV000001", "D1", DateTime.Now, 200, 50)).BonusEarn);
            // grade points and rule points go to separate pools, the rule's ending with the rule
            Assert.Equal("25", Db.Value("select cast(xf_bonus as signed) from xf_bonuspool where eb_expirydate=?", DateTime.Today.AddMonths(6)));
            // Both pools together hold 25 + 25 = 50.
            Assert.Equal(50, Pool());
            // The rule used for the receipt is recorded as R0.
            Assert.Equal("R0", Db.Value("select eb_rulecode from xf_bonusledger_bonusrule where xf_docno='D1'"));
            Assert.Equal("S", Db.Value("select xf_action from xf_bonusledger where xf_docno='D1'"));

            var c = RewardOperationLogic.CheckConsume(Sale("PS2", "D2", 250));
            // R1 gives 15 for each full 100 at PS2: 250 holds two full steps, so 2 * 15 = 30, with
            // no grade points added.
            Assert.Equal(30, c.FinalBonus);
            Assert.Equal("Rule R1", c.BonusRuleDesci);
            c = RewardOperationLogic.CheckConsume(Sale("PS3", "D3", 250));
            // PS3 has no store rule, so catalog rule R2 applies: 25 grade points + 7 = 32.
            Assert.Equal(32, c.FinalBonus);
            Assert.Equal("Rule R2", c.BonusRuleDesci);

            // grade points: the store's own rate first, then the category's, then the catalog's, then the grade's default
            Grade("PG1", "Base", 1, 1, OperationEnum.Edit, new List<XF_VIPGRADESTORE> { new XF_VIPGRADESTORE { XF_GRADE = "PG1", EB_STOREID = "PS3", XF_AMOUNT = 100, XF_BONUS = 3 } },
                new List<XF_VIPGRADECATALOG> { new XF_VIPGRADECATALOG { XF_GRADE = "PG1", XF_CATALOGCODE = "PCA", XF_AMOUNT = 50, XF_BONUS = 2 } });
            Db.InRequest(Public.ClearCompleteData);
            var vip = TriggerDataCtl.GetVipBasicData("PV000001", "PM1");
            // PS3 has its own grade row, so the store rate wins: 3 points per step.
            var g = GradeLogic.GetGradeBonusConfig(vip, Sale("PS3", "D4", 10));
            Assert.Equal("Store", g.GradeType);
            Assert.Equal(3, g.GradeBonus);
            // PS1 has no grade store row, so the catalog rate applies.
            Assert.Equal("Catalog", GradeLogic.GetGradeBonusConfig(vip, Sale("PS1", "D4", 10)).GradeType);
            // 120 at PS3 holds one full 100, which gives 3, and R2 adds 7.
            Assert.Equal(3 + 7, RewardOperationLogic.CheckConsume(Sale("PS3", "D4", 120)).FinalBonus);

            // the back office's view of the matching rule
            var cfg = BonusRuleLogic.GetGradeBonusConfig(vip, Sale("PS2", "D5", 10));
            Assert.Equal("R1", cfg.BonusRuleID);
            Assert.Equal("Store", cfg.BonusRuleStyle);
            Assert.Equal(15, cfg.BonusRuleBonus);
            // At PS3 only catalog rule R2 matches.
            Assert.Equal("Catalog", BonusRuleLogic.GetGradeBonusConfig(vip, Sale("PS3", "D5", 10)).BonusRuleStyle);
            // a rule of the 11th and 12th of a month is not the rule of the 1st
            var days = BonusRule("RD", 8, "B2");
            // The rule's dates lie in January 2020 and its day list is 11 and 12, so only a sale
            // dated on one of those days matches. The sale's TxDateTime is set by hand below.
            days.EB_LOGIC = "And"; days.EB_DAYNUM = "11,12"; days.XF_FROMDATE = new DateTime(2020, 1, 1); days.XF_TODATE = new DateTime(2020, 1, 31);
            Db.InRequest(() => BonusRuleLogic.BonusRuleModify(days, OperationEnum.Add, new List<XF_VIPBONUSRULESTORE_HASPERMIT> { new XF_VIPBONUSRULESTORE_HASPERMIT { XF_RULEID = "RD", EB_STOREID = "PS2", EB_ADDBONUS = 5 } }, null, null));
            var day = Sale("PS2", "D8", 10);
            day.TxDateTime = new DateTime(2020, 1, 11);
            Assert.Equal("RD", BonusRuleLogic.GetGradeBonusConfig(vip, day).BonusRuleID);
            day.TxDateTime = new DateTime(2020, 1, 1);
            // On the 1st neither RD nor any rule valid now matches, so no rule id is returned.
            Assert.Null(BonusRuleLogic.GetGradeBonusConfig(vip, day).BonusRuleID);
            // The same day list checked straight through CheckCondition, with every other
            // condition null, gives false for the 1st.
            Assert.False(RuleFlowManage.RuleLogic.CheckCondition(vip, day.TxDateTime, "And", null, null, null, null, null, null, null, null, "11,12", null));   // the sale's rule check

            // no points for a frozen card
            Db.Exec("update xf_vipcardlist set eb_isfreeze='1'");
            // With eb_isfreeze set to 1 on the card, the sale earns 0 even where R0 would double
            // the points.
            Assert.Equal(0, RewardOperationLogic.CheckConsume(Sale("PS1", "D6", 100)).FinalBonus);

            var ex = Assert.ThrowsAny<EX>(() => GradeLogic.GetGradeBonusConfig(vip, Sale("NOPE", "D7", 10)));
            // An unknown store gives 9001.
            Assert.Equal("9001", ex.Code);
            // PG9 has no grade row, so the grade lookup gives 1003.
            vip.XF_VIPCARD.XF_GRADE = "PG9";
            ex = Assert.ThrowsAny<EX>(() => GradeLogic.GetGradeBonusConfig(vip, Sale("PS1", "D7", 10)));
            Assert.Equal("1003", ex.Code);
            // a fixed-step rule with no step amount
            Db.Exec("update xf_rulecollection set xf_amount=0 where xf_ruleid='R1'");
            ex = Assert.ThrowsAny<EX>(() => BonusRuleLogic.GetGradeBonusConfig(vip, Sale("PS2", "D7", 10)));
            // With R1's step amount set to 0, its fixed step cannot be computed, and the lookup
            // gives 6010.
            Assert.Equal("6010", ex.Code);
        }

        private static SalesData_WebService WsSale(string vip, string docno, DateTime at, params decimal[] items)
        {
            // Each amount becomes one item (quantity -1 when negative), and 20 of the total moves
            // to CARD with the total's sign. For example, (200, 50) pays CASH 230 and CARD 20, and
            // (-200, -50) pays CASH -230 and CARD -20. Mall is not set; only store PS1 is given.
            return new SalesData_WebService
            {
                VipCode = vip, StoreId = "PS1", TillId = "T1", DocNo = docno, TxDateTime = at.ToString("yyyyMMddHHmmss"),
                ItemList = items.Select((a, i) => new Item_SalesData_WebService { ItemNo = "I" + i, ItemQty = a < 0 ? -1 : 1, ItemTotalAmount = a }).ToList(),
                TenderList = new List<Tender_SalesData_WebService> { new Tender_SalesData_WebService { TenderId = "CASH", TenderAmount = items.Sum() - Math.Sign(items.Sum()) * 20 }, new Tender_SalesData_WebService { TenderId = "CARD", TenderAmount = Math.Sign(items.Sum()) * 20 } }
            };
        }

        [Fact]
        public void PurchaseAndReturn()
        {
            Setup();
            AddRule("R0", "B0", 5, "Store", "PS1", 0, 0, 2, 0);
            Db.ReloadRules();
            // 200 spent in a day lifts PG1 to PG2
            Grade("PG2", "Gold", 2, 2);
            // U1 moves a PG1 member to PG2 once 200 is spent in one day (type 0, data format D,
            // qty 1). No jump to higher grades is allowed.
            Assert.True(GradeLogic.VipGrade_UpGradeModify(new XF_VIPGRADE_UPGRADE { XF_UPGRADE_ID = "U1", XF_DESCI = "Day", XF_GRADE = "PG2", EB_CIRCLEID = "PC1", XF_UPGRADE_TYPE = "0", XF_DATA_FORMAT = "D",
                XF_QTY = 1, XF_UPGRADEAMT = 200, XF_UPGRADEBONUS = 9999, XF_ISJUMPGRADE = "0", XF_UPGRADE_ORDER = "1" }, OperationEnum.Add));
            Db.InRequest(Public.ClearCompleteData);
            // The sale is dated five minutes ago, so the return made now comes after it, and the
            // parent time below must repeat this exact timestamp.
            DateTime at = DateTime.Now.AddMinutes(-5);
            var r = WebServiceLogic.Consume_WebService(WsSale("PV000001", "D1", at, 200, 50));
            Assert.Equal("PG2", Db.Value("select xf_grade from xf_vipcardlist where xf_vipcode='PV000001'"));
            // 50 earned and the member started at 0, so 50 is held. The grade change to PG2 comes
            // from the same sale.
            Assert.Equal(50, r.BonusEarn);
            Assert.Equal(50, r.CurrentBonus);
            Assert.Equal("D1", r.Traceno);
            // The sales total is stored with action S and a net of 230 + 20 = 250, with one row
            // for each item and one for each tender.
            Assert.Equal("PV000001", Db.Value("select xf_vipcode from xf_transsalestotal where xf_docno='D1' and xf_action='S' and xf_netamount=250"));
            Assert.Equal("2", Db.Value("select count(*) from xf_transsalesitem where xf_docno='D1'"));
            Assert.Equal("2", Db.Value("select count(*) from xf_transsalestender where xf_docno='D1'"));

            // the same receipt again is refused
            var ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_WebService(WsSale("PV000001", "D1", at, 200, 50)));
            // Same document number, store, till and time gives 4007.
            Assert.Equal("4007", ex.Code);

            // the return names its parent receipt and takes the points back
            var ret = WsSale("PV000001", "D2", DateTime.Now, -200, -50);
            // The parent store, till, number and time must all match the original sale for the
            // return to find it.
            ret.Parent_DocNo = "D1"; ret.Parent_StoreId = "PS1"; ret.Parent_TillId = "T1"; ret.Parent_TxDateTime = at.ToString("yyyyMMddHHmmss");
            r = WebServiceLogic.Consume_WebService(ret);
            // -50 takes back everything D1 earned, leaving 0.
            Assert.Equal(-50, r.BonusEarn);
            Assert.Equal(0, r.CurrentBonus);
            Assert.Equal("T", Db.Value("select xf_action from xf_transsalestotal where xf_docno='D2' and xf_parent_docno='D1'"));
            // The rule part of the return is -25, so of the 50 earned, 25 came from R0 and 25 from
            // the grade.
            Assert.Equal("-25", Db.Value("select cast(eb_rulebonus as signed) from xf_bonusledger where xf_docno='D2' and xf_action='T'"));
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_WebService(WsSale("PV000001", "D1", at, 200, 50)));
            // After the return the same receipt gives 4012, not the 4007 it gave before.
            Assert.Equal("4012", ex.Code);
            ret.DocNo = "D5";
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_WebService(ret));
            // A second return of D1 under a new number gives 3011.
            Assert.Equal("3011", ex.Code);

            // a return for another member's receipt; a sale with an empty item code
            var other = WsSale("PV2", "D3", DateTime.Now, -250);
            other.Parent_DocNo = "D1"; other.Parent_StoreId = "PS1"; other.Parent_TillId = "T1"; other.Parent_TxDateTime = at.ToString("yyyyMMddHHmmss");
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_WebService(other));
            // Member PV2 returning PV000001's receipt gives 4010.
            Assert.Equal("4010", ex.Code);
            var empty = WsSale("PV000001", "D4", DateTime.Now, 100);
            empty.ItemList[0].ItemNo = "";
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_WebService(empty));
            // An item with an empty code gives 4014.
            Assert.Equal("4014", ex.Code);

            // negative points allowed: a sale paid with more points than the member has; its return cancels the debt
            Db.Clear("xf_bonusworth");
            // W1 values 100 points at 10 of money, from yesterday to nine days ahead.
            Db.Exec("insert into xf_bonusworth (xf_bonusworthid, eb_effect_datetime, eb_expirydate, eb_circleid, xf_isreview, eb_isdelete, xf_seq, eb_basebonus, eb_basebonus_to_amount) values ('W1', ?, ?, 'PC1', '1', '0', 1, 100, 10)", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(9));
            // LessBonus set to 1 lets the balance go below zero.
            Db.Exec("insert into eb_params (str_key, str_value) values ('LessBonus', '1')");
            // 100 points before the sale.
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 100);
            DateTime owedAt = DateTime.Now.AddMinutes(-2);
            var owe = WsSale("PV000001", "D6", owedAt, 80, 20);
            owe.TenderList[1].IsBonusWorth = true;   // 20 paid with 200 points
            // 100 - 200 + 40 = -60. The sale is paid even though the member held only 100.
            Assert.Equal(100 - 200 + 40, WebServiceLogic.Consume_WebService(owe).CurrentBonus);
            ret = WsSale("PV000001", "D7", DateTime.Now, -80, -20);
            ret.Parent_DocNo = "D6"; ret.Parent_StoreId = "PS1"; ret.Parent_TillId = "T1"; ret.Parent_TxDateTime = owedAt.ToString("yyyyMMddHHmmss");
            // The return gives back the 200 spent and takes back the 40 earned: -60 + 200 - 40 =
            // 100.
            Assert.Equal(100, WebServiceLogic.Consume_WebService(ret).CurrentBonus);
        }

        [Fact]
        public void PurchaseSpendGiftAndTicket()
        {
            Setup();
            Db.Clear("xf_ticket", "xf_ticket_batch", "xf_ticketledger", "xf_ticketserial", "xf_giftbag", "xf_giftbag_ext", "xf_salesgiftledger",
                "xf_salesgiftledger_gift", "xf_salesgiftledger_salesdata", "xf_salesgiftledger_ticketcost", "eb_exception");
            // coupon PT1 of 20, for anyone, used at PS1, with its batch PB1 of 10, as the back office makes them
            Public.GetMallCompleteData();
            // Made after GetMallCompleteData and before the next ClearCompleteData, like the rule
            // set up in AddRule.
            Db.Coupon("PT1", "PM1", "PS1", "PB1");
            // a coupon tender: earns no points and does not count toward spend gifts
            Db.Exec("insert into xf_tender (xf_tenderid, eb_isbonus, xf_issalesgift_ticket) values ('TKT', '0', '0')");
            Db.InRequest(Public.ClearCompleteData);
            // Gift bag PGB holds one coupon PT1 (type 0, value 1) and a type 1 entry of 30. The
            // sale below shows that entry as 30 points.
            Assert.True(GiftManage.GiftBagLogic.GiftBagModify(new List<XF_GIFTBAG> { new XF_GIFTBAG { XF_GIFTBAGID = "PGB", XF_DESCI = "Bag" } }, OperationEnum.Create, new List<XF_GIFTBAG_EXT>
            {
                new XF_GIFTBAG_EXT { XF_GIFTBAGID = "PGB", XF_TYPE = "0", XF_TICKETID = "PT1", XF_VALUE = 1 },
                new XF_GIFTBAG_EXT { XF_GIFTBAGID = "PGB", XF_TYPE = "1", XF_VALUE = 30 },
            }));
            // Spend gift PSG gives one PGB for 200 to 1000 spent at PS1, with 10 in stock and at
            // most 2 a day, 5 a month, 10 a year and 20 in all.
            Db.InRequest(() => GiftManage.SalesGiftLogic.SalesGiftModify(new XF_SALESGIFT_HASPERMIT
            {
                XF_SALESGIFTID = "PSG", XF_DESCI = "Spend 200", XF_ISMULTIPLESHEETS = "0", EB_MALLID = "PM1", EB_LOGIC = "No", EB_QOH = 10, EB_QTY = 10,
                EB_SALES_EFFECTDATE = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), EB_SALES_EXPIRATIONDATE = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"),
                XF_FROMDATE = DateTime.Today.AddDays(-1), XF_TODATE = DateTime.Today.AddDays(1), EB_CREATEBY = "u1", EB_CREATE_DATETIME = DateTime.Now,
                XF_COUNT_DAY = 2, XF_COUNT_MONTH = 5, XF_COUNT_YEAR = 10, XF_COUNT_MAX = 20
            }, OperationEnum.ADD, null, new List<XF_SALESGIFTSTORE_HASPERMIT> { new XF_SALESGIFTSTORE_HASPERMIT { XF_SALESGIFTID = "PSG", EB_STOREID = "PS1" } },
                new List<XF_SALESGIFTLEVEL_HASPERMIT> { new XF_SALESGIFTLEVEL_HASPERMIT { XF_SALESGIFTID = "PSG", XF_GIFTBAGID = "PGB", EB_QTY = 1, XF_FRMVALUE = 200, XF_TOVALUE = 1000 } }));
            // The gift takes effect only once reviewed.
            GiftManage.SalesGiftLogic.ReviewBySalesGift("PSG", true, "u1");
            Db.ReloadRules();
            // a second on, the late reloads of the coupon's and the gift's rules have left each rule once in the cache
            System.Threading.Thread.Sleep(1000);
            // The count of cached rules equals the count of distinct rule ids, so no rule appears
            // twice.
            Assert.Equal(Db.Cached().Count, Db.Cached().Select(x => x.ruleData.XF_RULEID).Distinct().Count());

            // the web host names its POS user on the call context
            System.Runtime.Remoting.Messaging.CallContext.LogicalSetData("WebUser", new WebUser { EB_WEBUSER_ID = "pos", EB_MALLID = "PM1", XF_SOURCE_ID = "S0" });
            // The finally block frees the WebUser slot so later tests do not run with this POS
            // user.
            try
            {
            // 250 paid: 230 cash, 20 by coupon tender
            DateTime at = DateTime.Now.AddMinutes(-5);
            // The second tender becomes TKT, which earns no points and does not count toward the
            // gift.
            var sale = WsSale("PV000001", "G1", at, 200, 50);
            sale.TenderList[1].TenderId = "TKT";
            var r = WebServiceLogic.Consume_WebService(sale);
            // Only the 230 CASH earns points: 230 / 10 = 23.
            Assert.Equal(23, r.BonusEarn);
            // 23 earned + 30 gift points = 53.
            Assert.Equal(53, r.CurrentBonus);
            string ledger = Db.Value("select xf_salesgift_ledgerid from xf_salesgiftledger where xf_salesgiftid='PSG' and xf_vipcode='PV000001' and xf_action='1'");
            // The gift ledger counts 230, the CASH part, which is above the 200 threshold.
            Assert.Equal("230", Db.Value("select cast(xf_amount as signed) from xf_salesgiftledger_salesdata where xf_docno='G1' and xf_salesgift_ledgerid=?", ledger));
            // Two gift rows: the coupon and the points.
            Assert.Equal("2", Db.Value("select count(*) from xf_salesgiftledger_gift where xf_salesgift_ledgerid=?", ledger));
            string serial = Db.Value("select eb_serialid from xf_ticketledger where xf_vipcode='PV000001' and xf_ticketid='PT1' and xf_salesgiftid='PSG'");
            Assert.Equal(ledger, Db.Value("select xf_salesgift_ledgerid from xf_ticketledger where eb_serialid=?", serial));
            // The coupon serial given is active and points back to the same gift ledger row.
            Assert.Equal("1", Db.Value("select xf_active from xf_ticketserial where eb_serialid=?", serial));
            // Stock of the gift went from 10 to 9.
            Assert.Equal("9", Db.Value("select cast(eb_qoh as signed) from xf_rulemain where xf_ruleid='PSG'"));

            // the return with its parent receipt takes the points, the gift points and the coupon back
            var ret = WsSale("PV000001", "G2", DateTime.Now, -200, -50);
            ret.TenderList[1].TenderId = "TKT";
            ret.Parent_DocNo = "G1"; ret.Parent_StoreId = "PS1"; ret.Parent_TillId = "T1"; ret.Parent_TxDateTime = at.ToString("yyyyMMddHHmmss");
            // The check returns -23 without writing anything, and the real return gives the same
            // figure.
            Assert.Equal(-23, WebServiceLogic.CheckConsume_WebService(ret).BonusEarn);
            r = WebServiceLogic.Consume_WebService(ret);
            Assert.Equal(-23, r.BonusEarn);
            // All negative ledger rows add up to -23 - 30 = -53, so the gift points are taken back
            // along with the earned ones.
            Assert.Equal("-53", Db.Value("select cast(sum(xf_bonus) as signed) from xf_bonusledger where xf_bonus < 0"));
            Assert.Equal(0, r.CurrentBonus);
            Assert.Equal(0, Pool());
            // The reversal is a new gift ledger row with action -1 whose parent is the original
            // row.
            Assert.Equal("-1", Db.Value("select xf_action from xf_salesgiftledger where xf_parent_id=?", ledger));
            // The coupon serial is made inactive, and its ledger gets a D row besides the B row.
            Assert.Equal("0", Db.Value("select xf_active from xf_ticketserial where eb_serialid=?", serial));
            Assert.Equal("D", Db.Value("select xf_action from xf_ticketledger where eb_serialid=? and xf_action<>'B'", serial));
            // a second gift the same day (two allowed): 25 points and 30 gift points
            Assert.Equal(55, WebServiceLogic.Consume_WebService(WsSale("PV000001", "G3", DateTime.Now, 200, 50)).CurrentBonus);
            // No row was written to eb_exception during the whole flow.
            Assert.Equal("0", Db.Value("select count(*) from eb_exception"));
            }
            finally { System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("WebUser"); }
        }

        [Fact]
        public void PurchaseByQRCode()
        {
            Setup();
            Db.ReloadRules();
            // Without a member the sale of 180 + 70 earns nothing but returns a QR code.
            var r = WebServiceLogic.Consume_WebService(WsSale("", "Q1", DateTime.Now.AddMinutes(-1), 180, 70));
            Assert.Equal(0, r.BonusEarn);
            Assert.False(string.IsNullOrEmpty(r.QRCode));
            // nvl turns a missing member code into an empty string so it can be compared.
            Assert.Equal("", Db.Value("select nvl(xf_vipcode, '') from xf_transsalestotal where xf_docno='Q1'"));

            var q = WebServiceLogic.Consume_QRCode_WebService("PV000001", r.QRCode);
            // Claiming the code gives the member 250 / 10 = 25 points.
            Assert.Equal(25, q.BonusEarn);
            Assert.Equal(25, q.CurrentBonus);
            Assert.Equal("Q1", q.Traceno);
            Assert.Equal("PV000001", Db.Value("select xf_vipcode from xf_transsalestotal where xf_docno='Q1'"));
            // The claim fills in the existing sales row instead of adding a second one.
            Assert.Equal("1", Db.Value("select count(*) from xf_transsalestotal"));

            // the code is used up; a code that is not one of ours; no member
            var ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_QRCode_WebService("PV000001", r.QRCode));
            Assert.Equal("4007", ex.Code);
            // A code made with the same encryption but for a receipt that was never stored gives
            // 1013.
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_QRCode_WebService("PV000001", AESEncryption.AESEncrypt("20200101|PS1")));
            Assert.Equal("1013", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.Consume_QRCode_WebService("", r.QRCode));
            // An empty member code gives 1009.
            Assert.Equal("1009", ex.Code);
        }

        [Fact]
        public void CheckPurchase()
        {
            Setup();
            AddRule("R0", "B0", 5, "Store", "PS1", 0, 0, 2, 0);
            Db.ReloadRules();
            var c = WebServiceLogic.CheckConsume_WebService(WsSale("PV000001", "C1", DateTime.Now, 200, 50));
            // The check gives 250 / 10 * 2 = 50 under R0, while the balance stays 0.
            Assert.Equal(50, c.BonusEarn);
            Assert.Equal(0, c.CurrentBonus);
            Assert.Equal("C1", c.Traceno);
            Assert.False(string.IsNullOrEmpty(c.TransactionId));
            Assert.False(string.IsNullOrEmpty(c.QRCode));
            // Nothing is written: no ledger row and no sales row.
            Assert.Equal("0", Db.Value("select count(*) from xf_bonusledger"));
            Assert.Equal("0", Db.Value("select count(*) from xf_transsalestotal"));

            var d = RewardOperationLogic.CheckConsume(Sale("PS1", "C2", 120));
            // SalesAction 0 for a new receipt. 120 / 10 = 12, doubled by R0 to 24.
            Assert.Equal("0", d.SalesAction);
            Assert.Equal(24, d.FinalBonus);
            Assert.Equal("Rule R0", d.BonusRuleDesci);

            // a receipt already entered without a member may still be claimed by one
            WebServiceLogic.Consume_WebService(WsSale("", "C3", DateTime.Now, 100));
            var claim = Sale("PS1", "C3", 100);
            // A receipt already stored without a member gives SalesAction 1 when a member checks
            // it.
            Assert.Equal("1", RewardOperationLogic.CheckConsume(claim).SalesAction);
            claim.VipCode = "";
            var ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.CheckConsume(claim));
            // The same stored receipt without a member gives 4008.
            Assert.Equal("4008", ex.Code);
            var none = Sale("PS1", "C4", 100);
            none.TenderList.Clear();
            ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.CheckConsume(none));
            // A sale with no tenders gives 1009.
            Assert.Equal("1009", ex.Code);
            var old = Sale("PS1", "C5", 100);
            old.TxDateTime = DateTime.Now.AddDays(-40);
            ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.CheckConsume(old));
            // A sale dated 40 days back gives 4014.
            Assert.Equal("4014", ex.Code);
        }

        [Fact]
        public void PointsForPastReceipt()
        {
            Setup();
            Db.ReloadRules();
            // Entered without a member two days back, 300 + 50 = 350.
            var q = WsSale("", "M1", DateTime.Now.AddDays(-2), 300, 50);
            WebServiceLogic.Consume_WebService(q);
            // The invoice id is set by SQL, since the sale payload does not carry one.
            Db.Exec("update xf_transsalestotal set xf_invoiceid='INV1' where xf_docno='M1'");

            var data = RewardOperationLogic.GetNoVipSalesData_InvoiceId("INV1");
            Assert.Equal("M1", data.DocNo);
            Assert.Equal(350, data.TotalAmount);
            Assert.Equal(2, data.ItemList.Count);
            // The receipt is rebuilt from the stored rows: 350 total, two items, tenders summing
            // to 350.
            Assert.Equal(350, data.TenderList.Sum(a => a.TenderAmount));

            Assert.True(RewardOperationLogic.VipSalesBonusMakeup("INV1", "PV000001"));
            // The catch-up gives 350 / 10 = 35 points and fills the member code on the receipt
            // with action S.
            Assert.Equal(35, Pool());
            Assert.Equal("PV000001", Db.Value("select xf_vipcode from xf_transsalestotal where xf_invoiceid='INV1'"));
            Assert.Equal("S", Db.Value("select xf_action from xf_bonusledger where xf_docno='M1'"));

            var ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.GetNoVipSalesData_InvoiceId("INV1"));
            // Once claimed, the invoice is no longer a receipt without a member and gives 4013.
            Assert.Equal("4013", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.VipSalesBonusMakeup("INV1", "PV000001"));
            // Claiming it again gives 4007.
            Assert.Equal("4007", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.VipSalesBonusMakeup("NOPE", "PV000001"));
            // An unknown invoice gives 4002.
            Assert.Equal("4002", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => RewardOperationLogic.GetNoVipSalesData_InvoiceId(""));
            // An empty invoice id gives 1009.
            Assert.Equal("1009", ex.Code);
        }

        [Fact]
        public void PayWithPoints()
        {
            Setup();
            Db.Clear("xf_bonusworth", "xf_bonusworthstore");
            // W1: 100 points for each 10, at most 50 in one payment.
            Db.Exec("insert into xf_bonusworth (xf_bonusworthid, eb_effect_datetime, eb_expirydate, eb_circleid, xf_isreview, eb_isdelete, xf_seq, eb_basebonus, eb_basebonus_to_amount, eb_basebonus_singlemax_amount) values ('W1', ?, ?, 'PC1', '1', '0', 1, 100, 10, 50)", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(9));
            // W2 applies only to grade PG9, so member PV000001 on PG1 never gets it.
            Db.Exec("insert into xf_bonusworth (xf_bonusworthid, eb_effect_datetime, eb_expirydate, eb_circleid, xf_isreview, eb_isdelete, xf_seq, xf_grade, eb_basebonus, eb_basebonus_to_amount) values ('W2', ?, ?, 'PC1', '1', '0', 9, 'PG9', 1, 1)", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(9));
            // At PS2 the store row changes the rate to 200 points for each 10.
            Db.Exec("insert into xf_bonusworthstore (xf_bonusworthid, eb_storeid, eb_basebonus, eb_basebonus_to_amount) values ('W1', 'PS2', 200, 10)");
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 500);

            // At PS1 the circle's W1 values apply as they are.
            var q = WebServiceLogic.BonusWorth_Query_WebService("PS1", "PV000001");
            Assert.Equal(100, q.BaseBonus);
            Assert.Equal(10, q.BaseBonus_To_Amount);
            Assert.Equal(50, q.BaseBonus_SingleMAX_Amount);
            Assert.Equal(200, WebServiceLogic.BonusWorth_Query_WebService("PS2", "PV000001").BaseBonus);

            // The points tender is flagged with IsBonusWorth 1 as a string, while CASH has 0.
            var pay = new Vip_SalesData_BonusWorth_WebService
            {
                VipCode = "PV000001", MallId = "PM1", StoreId = "PS1", TillId = "T1", DocNo = "W1", TxDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                TenderList = new List<Tender_SalesData_BonusWorth_WedService>
                {
                    new Tender_SalesData_BonusWorth_WedService { TenderId = "PTS", TenderAmount = 30, IsBonusWorth = "1" },
                    new Tender_SalesData_BonusWorth_WedService { TenderId = "CASH", TenderAmount = 70, IsBonusWorth = "0" }
                }
            };
            var paid = WebServiceLogic.PayBonusWorth_WebService(pay);
            Assert.Equal(30, paid.PayAmount);
            // 30 / 10 * 100 = 300 points are spent, leaving 500 - 300 = 200.
            Assert.Equal(300, paid.PayBonus);
            Assert.Equal(200, Pool());
            // The stored payment can be read back by store and receipt number.
            var check = WebServiceLogic.CheckBonusWorth_WebService("PS1", "W1");
            Assert.Equal(30, check.PayAmount);
            Assert.Equal(300, check.PayBonus);

            // over the single-payment limit; more points than the member has; unknown receipt; unknown store
            pay.TenderList[0].TenderAmount = 60;
            var ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.PayBonusWorth_WebService(pay));
            // 60 is over the single-payment cap of 50, which gives 3017.
            Assert.Equal("3017", ex.Code);
            pay.TenderList[0].TenderAmount = 25;
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.PayBonusWorth_WebService(pay));
            // 25 costs 250 points, more than the 200 left, which gives 3007.
            Assert.Equal("3007", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.CheckBonusWorth_WebService("PS1", "NOPE"));
            // An unknown receipt gives 3018.
            Assert.Equal("3018", ex.Code);
            ex = Assert.ThrowsAny<EX>(() => WebServiceLogic.BonusWorth_Query_WebService("NOPE", "PV000001"));
            // An unknown store gives 9001.
            Assert.Equal("9001", ex.Code);
        }

        [Fact]
        public void PurchasePaidWithPointsAndItsReturn()
        {
            Setup();
            Db.Clear("xf_bonusworth", "xf_bonusworthstore");
            // W1 values 100 points at 10 of money.
            Db.Exec("insert into xf_bonusworth (xf_bonusworthid, eb_effect_datetime, eb_expirydate, eb_circleid, xf_isreview, eb_isdelete, xf_seq, eb_basebonus, eb_basebonus_to_amount) values ('W1', ?, ?, 'PC1', '1', '0', 1, 100, 10)", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(9));
            Db.ReloadRules();
            BonusLogic.System_AdjustmentBonus("PV000001", "PM1", 300);
            DateTime at = DateTime.Now.AddMinutes(-5);
            var sale = WsSale("PV000001", "P1", at, 80, 20);
            sale.TenderList[1].IsBonusWorth = true;   // 20 paid with 200 points
            var r = WebServiceLogic.Consume_WebService(sale);
            // 100 spent at 1 per 10 earns 10, the 20 paid with points included.
            Assert.Equal(10, r.BonusEarn);
            // 300 - 200 + 10 = 110.
            Assert.Equal(110, r.CurrentBonus);
            // The points paid are written with action N as -200.
            Assert.Equal("-200", Db.Value("select cast(xf_bonus as signed) from xf_bonusledger where xf_action='N' and xf_docno='P1'"));

            var ret = WsSale("PV000001", "P2", DateTime.Now, -80, -20);
            ret.Parent_DocNo = "P1"; ret.Parent_StoreId = "PS1"; ret.Parent_TillId = "T1"; ret.Parent_TxDateTime = at.ToString("yyyyMMddHHmmss");
            r = WebServiceLogic.Consume_WebService(ret);
            // the return gives back the points paid and takes back the points earned
            Assert.Equal(300, r.CurrentBonus);
            // The refund of points is an N row of +200 that names P1 as its parent.
            Assert.Equal("200", Db.Value("select cast(xf_bonus as signed) from xf_bonusledger where xf_action='N' and xf_docno='P2' and xf_parent_docno='P1'"));
        }

        private static Vip_SalesData PromoSale()
        {
            // 150 in all: A is two units of 50, B one unit of 50, paid 100 CASH and 50 CARD. Every
            // figure matches, so the PromoLogic constructor's checks pass.
            return new Vip_SalesData
            {
                VipCode = "PV000001", MallId = "PM1", StoreId = "PS1", TillId = "T1", DocNo = "PR1", TxDateTime = DateTime.Now, TotalAmount = 150,
                ItemList = new List<Item_SalesData>
                {
                    new Item_SalesData { ItemNo = "A", ItemQty = 2, ItemUnitAmount = 50, ItemTotalAmount = 100 },
                    new Item_SalesData { ItemNo = "B", ItemQty = 1, ItemUnitAmount = 50, ItemTotalAmount = 50 }
                },
                TenderList = new List<Tender_SalesData> { new Tender_SalesData { TenderId = "CASH", TenderAmount = 100 }, new Tender_SalesData { TenderId = "CARD", TenderAmount = 50 } }
            };
        }

        private static void AddPromo(string id, string type, int seq, string condition, string algorithm)
        {
            // Type, sequence, condition expression and algorithm expression are stored as one
            // promo detail row.
            Db.Exec("insert into eb_promo_detail (eb_promo_id, eb_promo_type, eb_seq, eb_condition_exp, eb_algorithm_exp) values (?, ?, ?, ?, ?)", id, type, seq, condition, algorithm);
        }

        [Fact]
        public void Promotions()
        {
            // This test uses only eb_promo_detail and does not call Setup.
            Db.Clear("eb_promo_detail");
            // P1 acts on item A, P2 on the CARD tender and P3 on unit B_0.
            AddPromo("P1", "1", 3, "ItemNo = 'A'", "ItemTotalAmount * 0.8");
            AddPromo("P2", "2", 2, "TenderId = 'CARD'", "TenderAmount - 3");
            AddPromo("P3", "3", 1, "UnitNo = 'B_0'", "CurUnitPrice - 5");
            // Set to null after every change to the promo rows in this test, and again in finally.
            SalesManage.PromoLogic.li = null;
            try
            {
                // one after another: A 100 -> 80 (tenders rescaled), CARD -3 (items rescaled), B's one unit -5
                var r = new SalesManage.PromoLogic(PromoSale()).RunPromo();
                // 150 - 20 - 3 - 5 = 122, and tenders and items must both add up to it.
                Assert.Equal(122, r.TotalAmount);
                Assert.Equal(122, r.TenderList.Sum(a => a.TenderAmount));
                Assert.Equal(122, r.ItemList.Sum(a => a.ItemTotalAmount));
                // A to 80 makes 130, and CARD scaled by 130/150 is 43.33 before 3 comes off,
                // making 127. B scaled by 127/130 is 48.85, and B_0 takes off 5, leaving 43.85.
                Assert.Equal(43.85m, r.ItemList[1].ItemTotalAmount);
                // a free item of two units takes no share
                var free = PromoSale();
                // C is two units at 0.
                free.ItemList.Add(new Item_SalesData { ItemNo = "C", ItemQty = 2, ItemUnitAmount = 0, ItemTotalAmount = 0 });
                // The total stays 122.
                Assert.Equal(122, new SalesManage.PromoLogic(free).RunPromo().TotalAmount);

                // each promotion on its own, the cheapest kept: the whole order 150 - 40
                AddPromo("P4", "0", 0, "TotalAmount >= 100", "TotalAmount - 40");
                SalesManage.PromoLogic.li = null;
                var each = new SalesManage.PromoLogic(PromoSale()) { TypeRelationShip = "0" }.RunPromo();
                // Alone, P1 gives 130, P2 147, P3 145 and P4 110, so 110 is kept.
                Assert.Equal(110, each.TotalAmount);
                // Both lists scale by 110/150: 100 becomes 73.33 and 50 becomes 36.67.
                Assert.Equal(new[] { 73.33m, 36.67m }, each.TenderList.Select(a => a.TenderAmount).ToArray());
                Assert.Equal(new[] { 73.33m, 36.67m }, each.ItemList.Select(a => a.ItemTotalAmount).ToArray());
                // chained, the whole order is 40 off what the others left: 122 - 40
                Assert.Equal(82, new SalesManage.PromoLogic(PromoSale()).RunPromo().TotalAmount);

                var bad = PromoSale();
                bad.TotalAmount = 140;
                // The constructor checks the items against 140 and rejects the order with this
                // exact message.
                Assert.Equal("商品总计与传入整单价格不符", Assert.ThrowsAny<Exception>(() => new SalesManage.PromoLogic(bad)).Message);
                bad = PromoSale();
                bad.ItemList[1].ItemUnitAmount = 40;
                // B at 40 for one unit does not match its subtotal of 50.
                Assert.Equal("B的单价数量统计与传入小计不符", Assert.ThrowsAny<Exception>(() => new SalesManage.PromoLogic(bad)).Message);
                bad = PromoSale();
                bad.TenderList[0].TenderAmount = 90;
                // Tenders of 90 + 50 do not match the total of 150.
                Assert.Equal("付款方式总计与传入整单价格不符", Assert.ThrowsAny<Exception>(() => new SalesManage.PromoLogic(bad)).Message);

                // a name within a longer one (DocNo in Parent_DocNo) is left to the longer one
                Db.Clear("eb_promo_detail");
                AddPromo("P5", "0", 0, "TotalAmount > 0", "case when Parent_DocNo is null then TotalAmount - 10 else TotalAmount end");
                SalesManage.PromoLogic.li = null;
                // Parent_DocNo is empty on this sale, so the case takes 10 off: 140. Matching
                // DocNo inside the longer name would not have read it as empty.
                Assert.Equal(140, new SalesManage.PromoLogic(PromoSale()).RunPromo().TotalAmount);
                // no promotion at all: the order as it came
                Db.Clear("eb_promo_detail");
                SalesManage.PromoLogic.li = null;
                // With no rows, RunPromo returns the 150 it was given.
                Assert.Equal(150, new SalesManage.PromoLogic(PromoSale()) { TypeRelationShip = "0" }.RunPromo().TotalAmount);
            }
            finally
            {
                // Reset here as well so the promo rows of this test cannot reach any later test.
                SalesManage.PromoLogic.li = null;
            }
        }
    }
}
