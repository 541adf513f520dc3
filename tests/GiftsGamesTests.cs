/*
 * Tests the gift, redemption, rule, stock, gift-bag, largess, spend-gift, receipt-gift and
 * member-game logic against a live database, through the shared Db helper. Each fact first builds
 * its own rows with the private builders: Member sets up the mall, store, grade and a member with
 * 1000 points; Gifts adds two priced gifts with stock; Users adds an admin and a clerk; Ticket
 * adds a coupon. Every builder empties its tables before inserting, and the rule-writing steps
 * reload the shared rule cache afterwards, so no fact depends on rows or cached rules left by
 * another. Most facts then follow one flow: write through the logic layer, read the tables back
 * with raw SQL, check the points, stock and ledger arithmetic, and end with the refusals and their
 * EX codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CRM3_0.Model;
using EB_CORE;
using EBLibrary;
using EBLibrary.Validation;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.TicketManage;
using VIPCoreLibrary.WebServiceManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    /// <summary>
    /// xUnit runs the facts of one class one after another, so one fact's clearing of the shared
    /// tables does not cut into another fact's reads.
    /// </summary>
    public class GiftsGamesTests
    {
        /// <summary>Mall M01 (circle C01), store S01, grade G1, member V000001 with card and 1000 points.</summary>
        private static void Member()
        {
            // The bonus pool and ledger tables are emptied here, so the member's balance starts at
            // exactly the 1000 points added at the end of this method, and every later point sum
            // is counted from 1000.
            Db.Clear("eb_mall", "eb_store", "eb_params", "xf_vipprefix", "xf_vip", "xf_vipcardlist", "xf_vipgroup", "xf_vipmergelist", "xf_vipgrade", "xf_viplargess",
                "xf_bonuspool", "xf_bonuspool_detail", "xf_bonusledger", "xf_bonusledger_bonusrule");
            // Circle C01 of mall M01 is the circle that the grade, the gift rules, the largess
            // records and the game all use below; store S01 belongs to M01.
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values (?, ?, ?)", "M01", "C01", "Mall");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_name) values (?, ?, ?)", "S01", "M01", "Store");
            // The assertion on VipCreate below expects the code V000001 from this prefix row,
            // which has prefix V and serial 1.
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values ('V', 1)");
            Db.Exec("insert into eb_params (str_key, str_value) values ('VIP_Expirydate', '')");
            // These cached lookups are dropped so that the store, mall, grade and gift-bag data
            // read later come from the rows just inserted, not from a cache an earlier fact
            // filled.
            foreach (string key in new[] { "StoreCompleteData", "MallCompleteData", "VipGradeCompleteData", "GetGiftBagCompleteData" }) common.ClearCache(key);
            // Grade G1 is the grade the new member is expected to get; the game in MemberGames
            // charges G1 players 10 points per play.
            Assert.True(GradeLogic.VipGradeModify(new XF_VIPGRADE { XF_GRADE = "G1", XF_DESCI = "Grade G1", XF_SEQ = 1, XF_PERIOD = 1, EB_CIRCLEID = "C01", XF_EFFECTIVE_DATE = DateTime.Today },
                OperationEnum.Add, new List<XF_VIPGRADESTORE>(), new List<XF_VIPGRADECATEGORY>(), new List<XF_VIPGRADECATALOG>()));
            // The member's card is bound to mall M01. GiftLogic.CheckVIP and the largess, game and
            // spend-gift lookups below all find the member through this card.
            Assert.Equal("V000001", new XF_VIP { XF_SEX = "M", EB_CREATEBY = "u1" }.VipCreate(new Vip_SocialMediaData { XF_VIPCARDLIST = new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "V" } }));
            // This adjustment gives the member the 1000 points that all later balance checks start
            // from, for example 1000 − 250 = 750 after the first redemption.
            Assert.True(BonusLogic.System_AdjustmentBonus("V000001", "M01", 1000));
        }

        /// <summary>Gifts G01 (100 points) and G02 (50 points), 5 of each in store S01.</summary>
        private static void Gifts()
        {
            // The stock-lock and balance-date tables are emptied as well, so CheckLock and the
            // loan movements in GiftStock only see the rows GiftStock inserts itself.
            Db.Clear("eb_item_library", "eb_item_itemext", "eb_item_itemextstat", "eb_item_itemdm", "eb_item_giftuseh", "eb_item_giftuseitem",
                "eb_item_stkimgh", "eb_item_stocklock", "eb_item_movstatloc");
            // Each pair is an item number and its points price: G01 costs 100 points, G02 costs
            // 50.
            foreach (var g in new[] { new object[] { "G01", 100m }, new object[] { "G02", 50m } })
            {
                // The barcode is B plus the item number. RedeemGifts asks for G02 by its barcode
                // BG02, and the redemption still books it as G02.
                Db.Exec("insert into eb_item_library (xf_itemno, xf_itemdesci, xf_bonus, eb_amount, eb_bonus, xf_maxexchange, eb_barcode, xf_status) values (?, ?, ?, 0, 0, 10, ?, '1')",
                    g[0], "Gift " + g[0], g[1], "B" + g[0]);
                // Each gift gets 5 units on hand in S01 at an average cost of 10, with the item
                // number as its style; the stock checks below count from these 5.
                Db.Exec("insert into eb_item_itemext (xf_storecode, xf_plu, xf_qoh, xf_aucost, xf_style) values ('S01', ?, 5, 10, ?)", g[0], g[0]);
            }
            // Gift rules live in the general rule tables, so emptying them and reloading means
            // CheckGiftRule finds no rule left by another fact until SaveRule writes one.
            Db.Clear("xf_rulecollection", "xf_rulemain");
            Db.ReloadRules();
        }

        /// <summary>
        /// Reads one value through Db.Value and parses it. If the query yields no number,
        /// decimal.Parse throws, so the fact fails at that line instead of reading a zero.
        /// </summary>
        private static decimal Dec(string sql, params object[] values)
        {
            return decimal.Parse(Db.Value(sql, values));
        }

        [Fact]
        public void RedeemGifts()
        {
            Member();
            Gifts();
            // The gift list for store S01 is expected to hold exactly the two gifts that Gifts
            // inserted.
            var list = WebServiceLogic.GetGiftList_WebService("S01", "");
            // The names are sorted because the order of the returned list is not part of what is
            // checked.
            Assert.Equal(new[] { "G01", "G02" }, list.Select(g => g.ItemNo).OrderBy(s => s).ToArray());
            // Both gifts start with 5 units, so the check holds whichever gift comes first.
            Assert.Equal(5m, list.First().QOH);

            // Two G01 at 100 points each, plus one G02 asked for by its barcode at 50 points, in a
            // single web-service redemption.
            var result = WebServiceLogic.GiftUseh_WebService(new VipGiftUsehData_WebService
            {
                VipCode = "V000001", StoreId = "S01", TxDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"), User = "u1",
                VipGiftUsehItem = new List<VipGiftUsehItemData_WebService>
                {
                    new VipGiftUsehItemData_WebService { ItemNo = "G01", QTY = 2, Bonus = 100 },
                    new VipGiftUsehItemData_WebService { ItemNo = "BG02", QTY = 1, Bonus = 50 },
                }
            });
            // The document's points are 2 × 100 + 1 × 50 = 250.
            Assert.Equal(250m, result.GiftUseh_Bonus);
            // The head row is stored with transaction type SA under the document number that the
            // service returns.
            Assert.Equal("V000001", Db.Value("select xf_vipcode from eb_item_giftuseh where xf_docno = ? and xf_txtype = 'SA'", result.GiftUseh_DocNo));
            // The item lines add up to 2 + 1 = 3 units.
            Assert.Equal(3m, Dec("select sum(xf_qty) from eb_item_giftuseitem where xf_docno = ?", result.GiftUseh_DocNo));
            // G01 stock in S01 goes from 5 to 5 − 2 = 3.
            Assert.Equal(3m, Dec("select xf_qoh from eb_item_itemext where xf_plu = 'G01'"));
            // The member's pool falls from 1000 to 1000 − 250 = 750.
            Assert.Equal(750m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            // The points ledger records the redemption as one row with action G and −250 points.
            Assert.Equal(-250m, Dec("select xf_bonus from xf_bonusledger where xf_docno = ? and xf_action = 'G'", result.GiftUseh_DocNo));

            // returning one G01 of the two gives its 100 points back; returning 2 more is refused
            string line = Db.Value("select eb_id from eb_item_giftuseitem where xf_docno = ? and xf_itemno = 'G01'", result.GiftUseh_DocNo);
            // One of the line's two G01 comes back, and its 100 points are refunded: 750 + 100 =
            // 850.
            Assert.True(GiveBack(result.GiftUseh_DocNo, line, 1));
            Assert.Equal(850m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            // The line gave out 2 and 1 has already been returned, so returning 2 more is more
            // than the 1 left, and the service refuses it with code 11023.
            Assert.Equal("11023", Assert.ThrowsAny<EX>(() => GiveBack(result.GiftUseh_DocNo, line, 2)).Code);
            // the web service returns its one G02 by item number, once
            var back = new VipGiftUsehData_WebService
            {
                VipCode = "V000001", StoreId = "S01", TxDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"), User = "u1", ParentDocNo = result.GiftUseh_DocNo,
                VipGiftUsehItem = new List<VipGiftUsehItemData_WebService> { new VipGiftUsehItemData_WebService { ItemNo = "G02", QTY = -1, Bonus = 50 } }
            };
            // A negative quantity together with ParentDocNo makes this call a return against the
            // first document; it refunds G02's 50 points, so 850 + 50 = 900.
            WebServiceLogic.GiftUseh_WebService(back);
            Assert.Equal(900m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            // The same return sent a second time finds G02's one unit already back, and is refused
            // with the same code 11023 used for the G01 over-return.
            Assert.Equal("11023", Assert.ThrowsAny<EX>(() => WebServiceLogic.GiftUseh_WebService(back)).Code);
            // a rule line of -5 points is refused when checked
            Users();
            // Users seeds the admin account that SaveRule names as creator. The result of saving
            // the −5 rule is not checked here; the refusal comes later, when the rule is checked.
            SaveRule("R1", "I0", OperationEnum.ADD, -5, 0);
            // With the −5 rule cached for G01 in mall M01, checking the rule for a redemption
            // throws code 18002.
            Assert.Equal("18002", Assert.ThrowsAny<EX>(() => GiftRuleLogic.CheckGiftRule("V000001", "G01", "S01", DateTime.Now)).Code);
        }

        /// <summary>
        /// Returns qty units of G01 from an earlier redemption. EB_ID names the original item line,
        /// and the negated quantity makes Item_Exchange treat the line as a return.
        /// </summary>
        private static bool GiveBack(string parent, string line, decimal qty)
        {
            // XF_PARENTNO links the head to the redemption being returned; the returned quantity
            // is sent as −qty.
            return new EB_ITEM_GIFTUSEH { XF_VIPCODE = "V000001", XF_MALLID = "M01", XF_STORECODE = "S01", XF_PARENTNO = parent, XF_TXDATE = DateTime.Now, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" }
                .Item_Exchange(new List<EB_ITEM_GIFTUSEITEM> { new EB_ITEM_GIFTUSEITEM { EB_ID = line, XF_ITEMNO = "G01", XF_QTY = -qty } });
        }

        /// <summary>Saves a gift rule of the given type for malls M01 and M02 on gifts G01 and G02, as the back office does.</summary>
        private static bool SaveRule(string id, string type, OperationEnum op, decimal bonus, decimal discount)
        {
            // InRequest takes an Action, so GiftRuleModify's result is captured in this local
            // variable and returned once the request has ended.
            bool ok = false;
            // GiftRuleModify runs inside a current web request supplied by Db.InRequest. The rule
            // is valid from yesterday to tomorrow, so it applies to checks made today.
            Db.InRequest(() => ok = GiftRuleLogic.GiftRuleModify(new EB_ITEM_RULE_HASPERMIT
            {
                EB_ITEMRULEID = id, EB_ITEMRULEDESCI = "Rule " + id, EB_TYPE = type, EB_MALLID = "M01", EB_LOGIC = "No", XF_SEQ = 1,
                EB_CIRCLEID = "C01", EB_CREATEBY = "admin", XF_FROMDATE = DateTime.Today.AddDays(-1), XF_TODATE = DateTime.Today.AddDays(1)
            }, op,
                new List<EB_ITEM_RULE_MALL_HASPERMIT> { new EB_ITEM_RULE_MALL_HASPERMIT { EB_ITEMRULEID = id, EB_MALLID = "M01" }, new EB_ITEM_RULE_MALL_HASPERMIT { EB_ITEMRULEID = id, EB_MALLID = "M02" } },
                new List<EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT>
                {
                    new EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT { EB_ITEMRULEID = id, XF_ITEMNO = "G01", XF_BONUS = bonus, XF_DISCOUNT = discount },
                    new EB_ITEM_RULE_INVOLVEDITEM_HASPERMIT { EB_ITEMRULEID = id, XF_ITEMNO = "G02", XF_BONUS = bonus, XF_DISCOUNT = discount },
                }));
            // Reloading makes the cache that CheckGiftRule reads hold the rule just saved, or hold
            // it without that rule after a delete.
            Db.ReloadRules();
            return ok;
        }

        private static void Users()
        {
            // Both tables are emptied so that the permission checks see exactly these two users
            // and one role.
            Db.Clear("eb_userinfo", "eb_data_role_detail");
            // Admin has level 1 and data permit R0. In these facts admin sees every mall, every
            // rule and every largess record.
            Db.Exec("insert into eb_userinfo (str_user_code, int_level, eb_datapermit) values ('admin', 1, 'R0')");
            // Clerk has level 2 and role R1, so the malls the clerk may touch are the ones listed
            // for R1.
            Db.Exec("insert into eb_userinfo (str_user_code, int_level, eb_datapermit) values ('clerk', 2, 'R1')");
            // R1 covers only mall M01 of circle C01. GiftRules later adds M02 to the role to show
            // the permission flag changing.
            Db.Exec("insert into eb_data_role_detail (eb_role_code, eb_circleid, eb_mallid) values ('R1', 'C01', 'M01')");
        }

        [Fact]
        public void GiftRules()
        {
            Member();
            Gifts();
            Users();
            // M02 is made a real mall in circle C01, so the rule's second mall is one that exists.
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values ('M02', 'C01', 'Mall two')");
            // A rule of type I0 is saved for both malls and both gifts, at 40 points each.
            Assert.True(SaveRule("R1", "I0", OperationEnum.ADD, 40, 0));
            // The rule's main row is expected to carry perform type IT.
            Assert.Equal("IT", Db.Value("select eb_performtype from xf_rulemain where xf_ruleid = 'R1'"));
            // Four collection rows, the same count as the rule's two malls plus its two items.
            Assert.Equal(4m, Dec("select count(*) from xf_rulecollection where xf_ruleid = 'R1'"));

            // GetGiftRuleList also hands back a level through ref; these facts do not read it.
            string level = "";
            var list = GiftRuleLogic.GetGiftRuleList("admin", "C01", ref level);
            // Admin sees the one rule that exists.
            Assert.Equal("R1", Assert.Single(list).EB_ITEMRULEID);
            var info = GiftRuleLogic.GetGiftRuleInfo("R1", "admin", "C01");
            // Rule info returns both malls; they are sorted because their order is not part of the
            // check.
            Assert.Equal(new[] { "M01", "M02" }, info.EB_ITEM_RULE_MALL_List.Select(m => m.EB_MALLID).OrderBy(m => m).ToArray());
            Assert.Equal(40m, info.EB_ITEM_RULE_INVOLVEDITEM_List.First(i => i.XF_ITEMNO == "G01").XF_BONUS);

            // a clerk who sees only M01 gets the rule without full permission, and M01 as his
            var clerk = GiftRuleLogic.GetGiftRuleInfo("R1", "clerk", "C01");
            // The clerk's role covers M01 but not M02, so the rule as a whole is marked 0 for the
            // clerk.
            Assert.Equal("0", clerk.EB_ITEM_RULE.XF_HASPERMIT);
            // The permission flag is also kept per mall: 1 for M01, which role R1 names, and 0 for
            // M02.
            Assert.Equal("M01:1,M02:0", string.Join(",", clerk.EB_ITEM_RULE_MALL_List.OrderBy(m => m.EB_MALLID).Select(m => m.EB_MALLID + ":" + m.XF_HASPERMIT)));
            // seeing M02 as well, he has full permission (the rule's item rows do not count against it)
            Db.Exec("insert into eb_data_role_detail (eb_role_code, eb_circleid, eb_mallid) values ('R1', 'C01', 'M02')");
            // Once the role names both malls, the clerk's flag on the rule in the list becomes 1,
            // even though the rule's item rows are not tied to any mall.
            Assert.Equal("1", Assert.Single(GiftRuleLogic.GetGiftRuleList("clerk", "C01", ref level)).XF_HASPERMIT);

            // Adding R1 a second time is refused with code 18001.
            var dup = Assert.ThrowsAny<EX>(() => SaveRule("R1", "I0", OperationEnum.ADD, 40, 0));
            Assert.Equal("18001", dup.Code);
            // Asking for an unknown rule throws code 18006 instead of returning null.
            var missing = Assert.ThrowsAny<EX>(() => GiftRuleLogic.GetGiftRuleInfo("R9", "admin", "C01"));
            Assert.Equal("18006", missing.Code);
        }

        [Fact]
        public void GiftRulePricesRedemption()
        {
            Member();
            Gifts();
            Users();
            // Type I1 with discount 25 and bonus 0 prices both gifts at 25% off, and CheckGiftRule
            // finds it for G01 in S01.
            SaveRule("R1", "I1", OperationEnum.ADD, 0, 25);
            var check = GiftRuleLogic.CheckGiftRule("V000001", "G01", "S01", DateTime.Now);
            Assert.Equal("R1", check.EB_ITEMRULEID);
            Assert.Equal(25m, check.XF_DISCOUNT);

            // the rule's 25% off 100 points is what the member pays
            var head = new EB_ITEM_GIFTUSEH { XF_VIPCODE = "V000001", XF_MALLID = "M01", XF_STORECODE = "S01", XF_TXDATE = DateTime.Now, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" };
            // Two lines of one G01 each. At 25% off 100 points, each costs 75 points, so 150
            // points in total.
            Assert.True(head.Item_Exchange(new List<EB_ITEM_GIFTUSEITEM>
            {
                new EB_ITEM_GIFTUSEITEM { EB_ID = "I1", XF_ITEMNO = "G01", XF_QTY = 1, XF_BONUS = 100, XF_TYPE = "0" },
                new EB_ITEM_GIFTUSEITEM { EB_ID = "I2", XF_ITEMNO = "G01", XF_QTY = 1, XF_BONUS = 100, XF_TYPE = "0" },
            }));
            // 1000 − 150 = 850, which confirms that the member paid the discounted price and not
            // the list price of 100 each.
            Assert.Equal(850m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            // The item line records the rule that priced it.
            Assert.Equal("R1", Db.Value("select eb_itemruleid from eb_item_giftuseitem where xf_itemno = 'G01'"));
            // The stock movement for G01 reads −2, the two units given out.
            Assert.Equal(-2m, Dec("select xf_qty from eb_item_itemdm where xf_plu = 'G01'"));

            // not enough points offered, an unknown gift, more than in stock
            var low = Assert.ThrowsAny<EX>(() => Redeem("G02", 1, 10));
            Assert.Equal("11020", low.Code);
            // G99 is not in the item library, and the redemption is refused with code 11022.
            var unknown = Assert.ThrowsAny<EX>(() => Redeem("G99", 1, 10));
            Assert.Equal("11022", unknown.Code);
            // Six units of G02 are more than the 5 on hand in S01, and the redemption is refused
            // with code 11007.
            var stock = Assert.ThrowsAny<EX>(() => Redeem("G02", 6, 50));
            Assert.Equal("11007", stock.Code);
        }

        /// <summary>
        /// A web-service redemption with one line. The transaction time is sent as a yyyyMMddHHmmss
        /// string, as in RedeemGifts.
        /// </summary>
        private static void Redeem(string item, decimal qty, decimal bonus)
        {
            WebServiceLogic.GiftUseh_WebService(new VipGiftUsehData_WebService
            {
                VipCode = "V000001", StoreId = "S01", TxDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"), User = "u1",
                VipGiftUsehItem = new List<VipGiftUsehItemData_WebService> { new VipGiftUsehItemData_WebService { ItemNo = item, QTY = qty, Bonus = bonus } }
            });
        }

        [Fact]
        public void GiftStock()
        {
            Member();
            Gifts();
            // Every document table that the lookups below read is emptied, so each lookup sees
            // only the rows this fact inserts.
            Db.Clear("eb_item_qtyadjh", "eb_item_qtyadjd", "eb_item_costadjh", "eb_item_costadjd", "eb_item_gth", "eb_item_gtitem", "eb_item_supptaskrate",
                "eb_supplier", "eb_item_trfouth", "eb_item_trfoutd", "eb_item_trfind", "eb_item_grh", "eb_item_gritem", "eb_item_stkcnt", "eb_item_group");
            // Every gift is given supplier SUP and average cost 10. The totals checked below are
            // consistent with this cost of 10.
            Db.Exec("update eb_item_library set xf_suppcode = 'SUP', xf_aucost = 10");
            Db.Exec("insert into eb_supplier (eb_supplier_id, eb_name) values ('SUP', 'Supplier')");
            // the supplier's tax rate went from 6 to 13 ten days ago
            Db.Exec("insert into eb_item_supptaskrate (xf_suppcode, xf_effectdate, xf_inputvat) values ('SUP', ?, 6)", DateTime.Today.AddDays(-100));
            // The goods-return line below is dated the same day the 13 rate takes effect. The
            // lookup is expected to show 13, so a rate that takes effect on the line's own date
            // applies to it.
            Db.Exec("insert into eb_item_supptaskrate (xf_suppcode, xf_effectdate, xf_inputvat) values ('SUP', ?, 13)", DateTime.Today.AddDays(-10));
            // One header per document type for S01 with status 10. The detail rows in the loop
            // below link to them by document number.
            Db.Exec("insert into eb_item_qtyadjh (xf_qtyadjno, xf_storecode, xf_status) values ('QA1', 'S01', '10')");
            Db.Exec("insert into eb_item_costadjh (xf_costadjno, xf_localstorecode, xf_status) values ('CA1', 'S01', '10')");
            Db.Exec("insert into eb_item_gth (xf_gtno, xf_gtstorecode, xf_suppcode, xf_gtdate, xf_version) values ('GT1', 'S01', 'SUP', ?, '1')", DateTime.Today);
            Db.Exec("insert into eb_item_trfouth (xf_trfoutno, xf_trfoutstore, xf_trfinstore, xf_status) values ('TO1', 'S01', 'S02', '10')");
            Db.Exec("insert into eb_item_grh (xf_grno, xf_grstorecode, xf_suppcode, xf_status) values ('GR1', 'S01', 'SUP', '10')");
            Db.Exec("insert into eb_item_stkimgh (xf_stkno, xf_storecode, xf_status, xf_stkdate) values ('ST1', 'S01', '10', ?)", DateTime.Today);
            foreach (string g in new[] { "G01", "G02" })
            {
                // Quantity adjustment of 2 units for each gift.
                Db.Exec("insert into eb_item_qtyadjd (xf_qtyadjno, xf_plu, xf_storecode, xf_adjqty) values ('QA1', ?, 'S01', 2)", g);
                // Cost adjustment of 12 per gift. Its lookup below reports XF_ADJQTY as 5, the
                // units on hand.
                Db.Exec("insert into eb_item_costadjd (xf_costadjno, xf_plu, xf_adjvalue) values ('CA1', ?, 12)", g);
                // Goods return of 4 units, total cost 40 and untaxed unit cost 35, dated ten days
                // ago.
                Db.Exec("insert into eb_item_gtitem (xf_gtno, xf_gtstorecode, xf_plu, xf_qty, xf_suppttlcost, xf_notaxsuppucost, xf_gtdate) values ('GT1', 'S01', ?, 4, 40, 35, ?)", g, DateTime.Today.AddDays(-10));
                // Transfer of 3 units out from S01. The transfer lookup reports TOTAL 30 on its
                // second row, which matches 3 units × cost 10.
                Db.Exec("insert into eb_item_trfoutd (xf_trfoutno, xf_trfoutstore, xf_plu, xf_orgoutqty) values ('TO1', 'S01', ?, 3)", g);
                // Transfer-in detail rows for TI1 with no header row; the lookup below still
                // returns both lines.
                Db.Exec("insert into eb_item_trfind (xf_trfinno, xf_plu, xf_orginqty) values ('TI1', ?, 3)", g);
                // Goods receipt of 2 units with a total cost of 100. Its lookup reports TAX as 26.
                Db.Exec("insert into eb_item_gritem (xf_grno, xf_grstorecode, xf_plu, xf_intrqty, xf_itemttlcost) values ('GR1', 'S01', ?, 2, 100)", g);
                // A count of 7 against 5 on hand. The GAPAMOUNT of 20 checked below matches the
                // gap of 2 units × cost 10.
                Db.Exec("insert into eb_item_stkcnt (xf_stkno, xf_storecode, xf_plu, xf_cntqty) values ('ST1', 'S01', ?, 7)", g);
            }

            // Both adjustment lines come back with their item descriptions, which start with Gift
            // as set in Gifts.
            Assert.Equal(2, ((List<VIEW_ITEM_QTYADJD>)GiftLogic.GetAdjInfo("QA1").EtailedList).Count(d => d.XF_ITEMDESCI.StartsWith("Gift")));
            Assert.Equal(5m, ((DataTable)GiftLogic.GetCostAdjInfo("CA1").EtailedList).Rows[0]["XF_ADJQTY"]);
            var gt = GiftLogic.GetGTHInfo("GT1");
            Assert.NotNull(gt.MianInfo);
            Assert.Equal(13m, ((DataTable)gt.EtailedList).Rows[0]["XF_INPUTVAT"]);
            Assert.Equal(30m, ((DataTable)GiftLogic.GetTOHInfo("TO1").EtailedList).Rows[1]["TOTAL"]);
            Assert.Equal(2, ((DataTable)GiftLogic.GetTINInfo("TI1").EtailedList).Rows.Count);
            // The header of each of these four lookups, serialized to JSON, contains the quoted
            // store code S01.
            Assert.All(new[] { GiftLogic.GetAdjInfo("QA1"), GiftLogic.GetCostAdjInfo("CA1"), GiftLogic.GetTOHInfo("TO1"), GiftLogic.GetStkInfo("ST1") },
                r => Assert.Contains("\"S01\"", Newtonsoft.Json.JsonConvert.SerializeObject(r.MianInfo)));
            var gr = GiftLogic.GetGRinfo("GR1");
            Assert.NotNull(gr.MianInfo);
            Assert.Equal(26m, ((DataTable)gr.EtailedList).Rows[0]["TAX"]);
            var stk = (DataTable)GiftLogic.GetStkInfo("ST1").EtailedList;
            Assert.Equal(20m, stk.Rows[0]["GAPAMOUNT"]);
            // An unknown stock count gives a null header instead of throwing.
            Assert.Null(GiftLogic.GetStkInfo("ST9").MianInfo);

            // GetItemList returns a row for each of the two gifts in S01.
            Assert.Equal(2, GiftLogic.GetItemList("S01").Rows.Count);
            // An unknown store is refused with code 11014, and no store at all with code 9003.
            Assert.Equal("11014", Assert.ThrowsAny<EX>(() => GiftLogic.GetItemList("S09")).Code);
            Assert.Equal("9003", Assert.ThrowsAny<EX>(() => GiftLogic.GetItemList("")).Code);

            Db.Exec("insert into eb_item_group (xf_group, xf_desc, xf_seq) values ('A', 'Toys', '1')");
            Db.Exec("insert into eb_item_group (xf_group, xf_desc, xf_seq, xf_parent_code) values ('A1', 'Small toys', '1', 'A')");
            var tree = GiftLogic.GetItemGroup();
            // The tree starts from a root whose only child is group A, and A's only child is A1,
            // linked through xf_parent_code.
            Assert.Equal("A1", tree.children.Single().children.Single().id);

            // lending a gift out and taking it back moves the stock and writes the movements; being dated
            // before S01's balance dates, it moves those back, and S02's stay
            foreach (string store in new[] { "S01", "S02" })
                Db.Exec("insert into eb_item_movstatloc (xf_costcenter, xf_storecode, xf_costballastmodify, xf_qohballastupdate) values ('C01', ?, ?, ?)", store, DateTime.Today.AddDays(5), DateTime.Today.AddDays(5));
            // Item_Loan only builds statements; TransRunQuery runs them in one transaction.
            // Lending G01 out takes stock from 5 to 4.
            Assert.True(DBHelper.dataaccess.TransRunQuery(GiftLogic.Item_Loan("L1", "G01", "S01", "u1", true), CommandType.Text));
            Assert.Equal(4m, Dec("select xf_qoh from eb_item_itemext where xf_plu = 'G01'"));
            // Taking the loan back restores the stock to 5.
            Assert.True(DBHelper.dataaccess.TransRunQuery(GiftLogic.Item_Loan("L1", "G01", "S01", "u1", false), CommandType.Text));
            Assert.Equal(5m, Dec("select xf_qoh from eb_item_itemext where xf_plu = 'G01'"));
            // The loan and its return write one movement each under document L1, with types SA and
            // SR.
            Assert.Equal("SA,SR", Db.Value("select group_concat(xf_txtype order by xf_txtype) from eb_item_itemdm where xf_docno = 'L1'"));
            // Both stores' balance dates were set five days ahead. The loan is dated today, so
            // S01's dates are moved back before today, while S02, which the loan did not touch,
            // keeps its dates.
            Assert.Equal("S01", Db.Value("select group_concat(xf_storecode) from eb_item_movstatloc where xf_qohballastupdate < ?", DateTime.Today));
            // a gift new to a store gets its stock rows; taking out more than there is fails
            GiftLogic.GPool(new EB_ITEM_ITEMDM { XF_DOCNO = "D1", XF_TXTYPE = "GR", XF_PLU = "G02", XF_STYLE = "G02", XF_STORECODE = "S02", XF_QTY = 3, XF_COST = 30, XF_COSTCENTER = "C01", XF_TXDATE = DateTime.Now });
            // Taking 6 units out of the 5 on hand in S01 is refused with code 11007.
            Assert.Equal("11007", Assert.ThrowsAny<EX>(() => GiftLogic.GPool(new EB_ITEM_ITEMDM { XF_TXTYPE = "SA", XF_PLU = "G02", XF_STORECODE = "S01", XF_QTY = -6, XF_TXDATE = DateTime.Now })).Code);
            // A quantity of zero is refused with code 11018.
            Assert.Equal("11018", Assert.ThrowsAny<EX>(() => GiftLogic.GPool(new EB_ITEM_ITEMDM { XF_TXTYPE = "SA", XF_PLU = "G02", XF_STORECODE = "S01", XF_QTY = 0, XF_TXDATE = DateTime.Now })).Code);

            // a counted store and a locked stock refuse changes dated before them
            GiftLogic.CheckPC("S01", DateTime.Today.AddDays(1));
            // The stock count ST1 is dated today. While its status was 10, a change dated tomorrow
            // passed; at status 30, a change dated today is refused.
            Db.Exec("update eb_item_stkimgh set xf_status = '30'");
            Assert.Contains("不可操作", Assert.ThrowsAny<Exception>(() => GiftLogic.CheckPC("S01", DateTime.Today)).Message);
            // A stock-lock row dated today. The check at midnight today passes, while one at the
            // current time later the same day is refused.
            Db.Exec("insert into eb_item_stocklock (xf_txdate, eb_isunlock) values (?, '1')", DateTime.Today);
            GiftLogic.CheckLock(DateTime.Today);
            Assert.Equal("库存已锁定，不可更改", Assert.ThrowsAny<Exception>(() => GiftLogic.CheckLock(DateTime.Now)).Message);

            // The member holds a card in M01.
            GiftLogic.CheckVIP(DBHelper.dataaccess, "V000001", "M01");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values ('M02', 'C01', 'Mall two')");
            // M02 is in the same circle C01, so the member passes there as well, without a card of
            // M02.
            GiftLogic.CheckVIP(DBHelper.dataaccess, "V000001", "M02");
            // a mall of another circle, where the member has no card
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values ('M03', 'C02', 'Mall three')");
            // M03 is in circle C02, where the member has no card, and the check fails with code
            // 2001.
            Assert.Equal("2001", Assert.ThrowsAny<EX>(() => GiftLogic.CheckVIP(DBHelper.dataaccess, "V000001", "M03")).Code);
            Db.Exec("update xf_vip set xf_active = '0'");
            // An inactive member fails with the same code 2001, even in the member's own mall M01.
            Assert.Equal("2001", Assert.ThrowsAny<EX>(() => GiftLogic.CheckVIP(DBHelper.dataaccess, "V000001", "M01")).Code);
        }

        [Fact]
        public void ItemGroupLimits()
        {
            // Gifts is run without Member, because the group limit is counted from stock movements
            // only.
            Gifts();
            Db.Clear("eb_item_group");
            // Group A allows 3 exchanges per day and 10 per month, per year and in total.
            Db.Exec("insert into eb_item_group (xf_group, xf_desc, xf_day_exchange, xf_month_exchange, xf_year_exchange, xf_total_exchange) values ('A', 'Toys', 3, 10, 10, 10)");
            // Both gifts are put into group A, so their movements count against the group's one
            // daily limit.
            Db.Exec("update eb_item_library set eb_group = 'A'");
            // With no movements yet, the check passes.
            Public.CheckItemGroupQTY("A");
            Db.Exec("insert into eb_item_itemdm (xf_docno, xf_txtype, xf_plu, xf_qty, xf_txdate) values ('D1', 'SA', 'G01', -1, ?)", DateTime.Today);
            // Two units exchanged today, one of each gift, still pass the limit of 3.
            Db.Exec("insert into eb_item_itemdm (xf_docno, xf_txtype, xf_plu, xf_qty, xf_txdate) values ('D2', 'SA', 'G02', -1, ?)", DateTime.Today);
            Public.CheckItemGroupQTY("A");
            // A third unit dated the current time, also today, brings the day's count to 3.
            Db.Exec("insert into eb_item_itemdm (xf_docno, xf_txtype, xf_plu, xf_qty, xf_txdate) values ('D3', 'SA', 'G02', -1, ?)", DateTime.Now);
            // At 3 units the check refuses with code 11026, and the message names the daily
            // period.
            var ex = Assert.ThrowsAny<EX>(() => Public.CheckItemGroupQTY("A"));
            Assert.Equal("11026", ex.Code);
            Assert.Contains("当日", ex.Message);
        }

        /// <summary>Coupon T01 (not member-bound, worth 20, used in S01) with a batch of 10, as the back office sets them up.</summary>
        private static void Ticket()
        {
            // Every coupon table is emptied so that the serial and ledger counts in the facts
            // below come only from their own grants.
            Db.Clear("xf_ticket", "xf_ticket_batch", "xf_ticketledger", "xf_ticketserial", "xf_ticketserial_log", "xf_ticket_batch_ledger", "xf_rulemain_ticket");
            // Only the coupon's own two rules, TS_T01 and TU_T01, are removed, so other rules in
            // the tables stay.
            Db.Exec("delete from xf_rulecollection where xf_ruleid in ('TS_T01', 'TU_T01')");
            Db.Exec("delete from xf_rulemain where xf_ruleid in ('TS_T01', 'TU_T01')");
            // Coupon T01 for M01 and S01, with batch TB1 of 10 coupons, is saved through the
            // ticket logic.
            Db.Coupon("T01", "M01", "S01", "TB1");
            // The coupon's rules are reloaded into the cache, and the cached coupon data is
            // dropped, so T01 is visible to the bag and game grants.
            Db.ReloadRules();
            common.ClearCache("TicketCompleteData");
        }

        /// <summary>
        /// A bag with two contents: type 0 gives 2 coupons of T01, and type 1 gives 30 points.
        /// </summary>
        private static void SaveBag(string id, OperationEnum op)
        {
            // Create and Delete both go through GiftBagModify; the assertion expects it to report
            // success.
            Assert.True(GiftBagLogic.GiftBagModify(new List<XF_GIFTBAG> { new XF_GIFTBAG { XF_GIFTBAGID = id, XF_DESCI = "Bag " + id } }, op, new List<XF_GIFTBAG_EXT>
            {
                new XF_GIFTBAG_EXT { XF_GIFTBAGID = id, XF_TYPE = "0", XF_TICKETID = "T01", XF_VALUE = 2 },
                new XF_GIFTBAG_EXT { XF_GIFTBAGID = id, XF_TYPE = "1", XF_VALUE = 30 },
            }));
        }

        [Fact]
        public void GiftBags()
        {
            Member();
            Ticket();
            Db.Clear("xf_giftbag", "xf_giftbag_ext");
            SaveBag("GB1", OperationEnum.Create);
            SaveBag("GB2", OperationEnum.Create);
            // The bag is read back with both of its content rows.
            Assert.Equal(2, GiftBagLogic.GetGiftBagData("GB1").XF_GIFTBAG_EXT_List.Count);

            // The member's base data for M01 is passed to the grant, so it knows whom the bag goes
            // to.
            var vip = VIPLogic.GetVipBaseInfo("V000001", "M01");
            var sql = new List<TransParams>();
            // SendGiftBag adds its statements to sql and returns what was granted. Nothing is
            // written until TransRunQuery runs the list in one transaction.
            var sent = GiftBagLogic.SendGiftBag(new SendGiftBagData { GiftBagId = "GB1", Vip = vip, MallId = "M01", User = "u1", Action = "B", Action_T_Id = "SG1", Remark = "bag" }, sql);
            Assert.True(DBHelper.dataaccess.TransRunQuery(sql, CommandType.Text));
            // One serial for each of the 2 coupons in the bag.
            Assert.Equal(2, sent.XF_SERIAL_LIST.Count);
            // A single points grant of 30.
            Assert.Equal(30m, Assert.Single(sent.XF_BONUS_LIST).XF_BONUS);
            // Both coupon ledger rows carry SG1, the Action_T_Id that was passed in.
            Assert.Equal(2m, Dec("select count(*) from xf_ticketledger where xf_vipcode = 'V000001' and xf_ticketid = 'T01' and xf_salesgiftid = 'SG1'"));
            // 1000 + 30 = 1030.
            Assert.Equal(1030m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            Assert.Equal("A1", Db.Value("select xf_source_id from xf_bonusledger where xf_action = 'B' and xf_salesgiftid = 'SG1'"));

            // a deleted bag is no longer handed out; an empty description is refused
            SaveBag("GB1", OperationEnum.Delete);
            // A delete keeps the row and sets eb_isdelete to 1.
            Assert.Equal("1", Db.Value("select eb_isdelete from xf_giftbag where xf_giftbagid = 'GB1'"));
            // A deleted bag is no longer returned by GetGiftBagData.
            Assert.Null(GiftBagLogic.GetGiftBagData("GB1"));
            var gone = Assert.ThrowsAny<EX>(() => GiftBagLogic.SendGiftBag(new SendGiftBagData { GiftBagId = "GB1", Vip = vip, MallId = "M01", User = "u1", Action = "B" }, new List<TransParams>()));
            // Sending a deleted bag is refused with code 21001.
            Assert.Equal("21001", gone.Code);
            // A bag without a description is refused with code 1009.
            var empty = Assert.ThrowsAny<EX>(() => GiftBagLogic.GiftBagModify(new List<XF_GIFTBAG> { new XF_GIFTBAG { XF_GIFTBAGID = "GB3" } }, OperationEnum.Create, null));
            Assert.Equal("1009", empty.Code);
        }

        /// <summary>
        /// The record runs from yesterday to midnight today, so it is in force only for the rest of
        /// today.
        /// </summary>
        private static XF_VIPLARGESS Largess(string id, string type, decimal bonus)
        {
            return new XF_VIPLARGESS
            {
                XF_LARGESSID = id, XF_DESCI = "Largess " + id, XF_LARGESSTYPE = type, EB_CIRCLEID = "C01", XF_ACTIVE = "1", EB_COUNT = 1, XF_BONUS = bonus,
                EB_EFFECTDATE = DateTime.Today.AddDays(-1), EB_EXPIRATIONDATE = DateTime.Today, EB_LASTMODIFYBY = "admin"
            };
        }

        [Fact]
        public void WelcomeBirthdayGifts()
        {
            Member();
            Users();
            // The largess tables are emptied, so the counts below cover only the records created
            // in this fact.
            Db.Clear("xf_viplargess", "xf_viplargess_mall");
            var malls = new List<XF_VIPLARGESS_MALL> { new XF_VIPLARGESS_MALL { XF_LARGESSID = "L1", EB_MALLID = "M01" }, new XF_VIPLARGESS_MALL { XF_LARGESSID = "L1", EB_MALLID = "M02" } };
            // Birthday largess L1 is saved for malls M01 and M02.
            Assert.True(LargessLogic.LargessModify(Largess("L1", "Birthday", 50), malls, OperationEnum.Create));
            // Welcome largess L2 is saved with no mall list.
            Assert.True(LargessLogic.LargessModify(Largess("L2", "Welcome", 20), null, OperationEnum.Create));
            Assert.Equal(2m, Dec("select count(*) from xf_viplargess_mall where xf_largessid = 'L1'"));
            // the expiry runs to the end of its day
            Assert.Equal(new[] { "L1", "L2" }, LargessLogic.GetVIPLargess("C01", "M01").Select(l => l.XF_LARGESSID).OrderBy(x => x).ToArray());

            // a new birthday campaign switches the earlier one off
            Assert.True(LargessLogic.LargessModify(Largess("L3", "Birthday", 80), null, OperationEnum.Create));
            // Creating L3, a second birthday campaign in C01, switches L1 off with xf_active set
            // to 0.
            Assert.Equal("0", Db.Value("select xf_active from xf_viplargess where xf_largessid = 'L1'"));
            // At the current time, the active records in force are L2 and L3.
            Assert.Equal(new[] { "L2", "L3" }, LargessLogic.GetVIPLargess("C01", "M01", DateTime.Now).Select(l => l.XF_LARGESSID).OrderBy(x => x).ToArray());
            // Tomorrow is past every expiry, so the list is empty.
            Assert.Empty(LargessLogic.GetVIPLargess("C01", "M01", DateTime.Today.AddDays(1)));
            // The delete keeps the row and sets eb_isdelete to 1.
            Assert.True(LargessLogic.LargessModify(Largess("L3", "Birthday", 80), null, OperationEnum.Delete));
            Assert.Equal("1", Db.Value("select eb_isdelete from xf_viplargess where xf_largessid = 'L3'"));

            var other = Largess("L5", "Profile", 10);
            other.EB_CIRCLEID = "C02";
            // L5 belongs to circle C02.
            Assert.True(LargessLogic.LargessModify(other, null, OperationEnum.Create));
            // Admin lists 4, one for each largess created here: L1, which was switched off, and
            // L3, which was deleted, are counted too.
            Assert.Equal(4, LargessLogic.GetVIPLargessList("admin").Count);
            // The clerk's role covers only circle C01, so L5 in circle C02 drops out: 4 − 1 = 3.
            Assert.Equal(3, LargessLogic.GetVIPLargessList("clerk").Count);

            // Creating L1 again is refused with code 8002.
            Assert.Equal("8002", Assert.ThrowsAny<EX>(() => LargessLogic.LargessModify(Largess("L1", "Birthday", 50), null, OperationEnum.Create)).Code);
            // A largess worth 0 points is refused with code 8003.
            Assert.Equal("8003", Assert.ThrowsAny<EX>(() => LargessLogic.LargessModify(Largess("L4", "Birthday", 0), null, OperationEnum.Create)).Code);
            var unset = Largess("L6", "Welcome", 10);
            unset.EB_EXPIRATIONDATE = DateTime.MinValue;
            // An expiry date left at DateTime.MinValue is refused with code 1009.
            Assert.Equal("1009", Assert.ThrowsAny<EX>(() => LargessLogic.LargessModify(unset, null, OperationEnum.Create)).Code);
            // Asking for the records of no mall is also refused with code 1009.
            Assert.Equal("1009", Assert.ThrowsAny<EX>(() => LargessLogic.GetVIPLargess("C01", "")).Code);
        }

        /// <summary>
        /// The settings allow 1 gift per day, 5 per month, 10 per year and 20 in all. SpendGifts
        /// passes a daily count of 6 to show a refused save.
        /// </summary>
        private static bool SaveSalesGift(string id, OperationEnum op, decimal countDay = 1)
        {
            bool ok = false;
            // GB1 is granted once for sales of 100 to 1000 in store S01. The gift is valid in
            // malls M01 and M02, with a quantity and stock of 10.
            Db.InRequest(() => ok = SalesGiftLogic.SalesGiftModify(new XF_SALESGIFT_HASPERMIT
            {
                XF_SALESGIFTID = id, XF_DESCI = "Spend 100", XF_ISMULTIPLESHEETS = "0", EB_MALLID = "M01", EB_LOGIC = "No", EB_QOH = 10, EB_QTY = 10,
                EB_SALES_EFFECTDATE = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), EB_SALES_EXPIRATIONDATE = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"),
                XF_FROMDATE = DateTime.Today.AddDays(-1), XF_TODATE = DateTime.Today.AddDays(1), EB_CREATEBY = "admin", EB_CREATE_DATETIME = DateTime.Now,
                XF_COUNT_DAY = countDay, XF_COUNT_MONTH = 5, XF_COUNT_YEAR = 10, XF_COUNT_MAX = 20
            }, op,
                new List<XF_SALESGIFTMALL_HASPERMIT> { new XF_SALESGIFTMALL_HASPERMIT { XF_SALESGIFTID = id, EB_MALLID = "M01" }, new XF_SALESGIFTMALL_HASPERMIT { XF_SALESGIFTID = id, EB_MALLID = "M02" } },
                new List<XF_SALESGIFTSTORE_HASPERMIT> { new XF_SALESGIFTSTORE_HASPERMIT { XF_SALESGIFTID = id, EB_STOREID = "S01" } },
                new List<XF_SALESGIFTLEVEL_HASPERMIT> { new XF_SALESGIFTLEVEL_HASPERMIT { XF_SALESGIFTID = id, XF_GIFTBAGID = "GB1", EB_QTY = 1, XF_FRMVALUE = 100, XF_TOVALUE = 1000 } }));
            // The cache is reloaded so that Db.Cached in SpendGifts finds SG1.
            Db.ReloadRules();
            return ok;
        }

        [Fact]
        public void SpendGifts()
        {
            Member();
            Ticket();
            Users();
            // The bag and every spend-gift ledger table are emptied, so the counts below come only
            // from this fact's grants.
            Db.Clear("xf_giftbag", "xf_giftbag_ext", "xf_salesgiftledger", "xf_salesgiftledger_gift", "xf_salesgiftledger_salesdata", "xf_salesgiftledger_ticketcost");
            // Spend gifts are stored as rules of perform type SG. Both the rules and their
            // collection rows are removed, which clears out the spend gifts of other facts.
            Db.Exec("delete from xf_rulecollection where xf_ruleid in (select xf_ruleid from xf_rulemain where eb_performtype = 'SG')");
            Db.Exec("delete from xf_rulemain where eb_performtype = 'SG'");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values ('M02', 'C01', 'Mall two')");
            // GB1 gives 2 coupons and 30 points.
            SaveBag("GB1", OperationEnum.Create);
            Assert.True(SaveSalesGift("SG1", OperationEnum.ADD));
            // Four collection rows, the same count as two malls, one store and one level.
            Assert.Equal(4m, Dec("select count(*) from xf_rulecollection where xf_ruleid = 'SG1'"));

            string level = "";
            // GetSalesGiftList also hands back a level through ref; this fact does not read it.
            Assert.Equal("SG1", Assert.Single(SalesGiftLogic.GetSalesGiftList("admin", ref level)).XF_SALESGIFTID);
            var info = SalesGiftLogic.SelectSalesGift("SG1", "admin");
            Assert.Equal(2, info.XF_SALESGIFTMALL_List.Count);
            Assert.Equal("GB1", Assert.Single(info.XF_SALESGIFTLEVEL_List).XF_GIFTBAGID);
            // a clerk whose role names mall M01 has the rights to M01 alone
            Assert.Equal("M01:1,M02:0", string.Join(",", SalesGiftLogic.SelectSalesGift("SG1", "clerk").XF_SALESGIFTMALL_List.OrderBy(m => m.EB_MALLID).Select(m => m.EB_MALLID + ":" + m.XF_HASPERMIT)));
            // Marking the gift as not reviewed writes 0 into xf_isreview. It is reviewed again
            // right after, and the grant below runs on the reviewed gift.
            Assert.True(SalesGiftLogic.ReviewBySalesGift("SG1", false, "admin"));
            Assert.Equal("0", Db.Value("select xf_isreview from xf_rulemain where xf_ruleid = 'SG1'"));
            Assert.True(SalesGiftLogic.ReviewBySalesGift("SG1", true, "admin"));

            // a sale of 300 in S01 hands out the gift bag: two coupons and 30 points
            var rule = Db.Cached().Single(r => r.ruleData.XF_RULEID == "SG1");
            var sale = new Vip_SalesData { TransactionId = "TX1", VipCode = "V000001", MallId = "M01", StoreId = "S01", TillId = "01", DocNo = "D100", TxDateTime = DateTime.Now, TotalAmount = 300, User = "u1" };
            // A sale of 300 falls inside the level's range of 100 to 1000. The mall and store come
            // from the cached complete data.
            var pd = new RuleFlowManage.ParamData
            {
                RangeAmount = 300, RangeDate = DateTime.Now, Vip = VIPLogic.GetVipBaseInfo("V000001", "M01"), SalesData = sale,
                Mall = Public.GetMallCompleteData().Single(m => m.EB_MALLID == "M01"), Store = Public.GetStoreCompleteData().Single(m => m.EB_STOREID == "S01")
            };
            var sql = new List<TransParams>();
            // GetSalesGift adds the grant's statements to sql, and TransRunQuery writes them in
            // one transaction.
            SalesGiftLogic.GetSalesGift(rule.ruleData, rule.ruleCollection.Single(c => c.XF_COLLECTTYPE == "Range"), pd, sql, "S1");
            Assert.True(DBHelper.dataaccess.TransRunQuery(sql, CommandType.Text));
            // The gift's stock goes from 10 to 9.
            Assert.Equal(9m, Dec("select eb_qoh from xf_rulemain where xf_ruleid = 'SG1'"));
            // Three gift rows, matching the bag's two coupons and its points.
            Assert.Equal(3m, Dec("select count(*) from xf_salesgiftledger_gift"));
            // 1000 + 30 = 1030.
            Assert.Equal(1030m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            // The sale's own points ledger row, with the same store, till and document as the key
            // built below.
            Db.Exec("insert into xf_bonusledger (xf_bonusledgerid, xf_vipcode, xf_action, xf_txdate, eb_storeid, xf_tillid, xf_docno, xf_bonus) values ('BL1', 'V000001', 'S', ?, 'S01', '01', 'D100', 300)", DateTime.Today);

            var key = new SalesData_PK { TxDateTime = sale.TxDateTime, StoreId = "S01", TillId = "01", DocNo = "D100" };
            // The lookup by sale key finds SG1 with its 30 points and its 2 coupons.
            var have = SalesGiftLogic.CheckHaveSalesGift(key);
            Assert.Equal("SG1", have.SalesGiftId);
            Assert.Equal(30m, have.HaveSalesGift.Bonus);
            Assert.Equal(2, have.HaveSalesGift.SalesGift_Ticket.Count);

            // returning the sale takes the points and the coupons back, once
            Assert.True(SalesGiftLogic.ReutnSalesGift(key, "u1", have.CheckHaveSalesGift_Id, "return"));
            Assert.Equal(1000m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            Assert.Equal(2m, Dec("select count(*) from xf_ticketserial where xf_active = '0'"));
            // The return writes a ledger row with action −1 whose parent is the original grant.
            Assert.Equal("-1", Db.Value("select xf_action from xf_salesgiftledger where xf_parent_id = ?", have.SalesGiftLedgerId));
            // After the return, the sale shows status 0.
            Assert.Equal("0", SalesGiftLogic.CheckHaveSalesGift(key).IsHaveSalesGift_Status);
            // returning a sale that earned no gift has nothing to take back
            Assert.True(SalesGiftLogic.ReutnSalesGift(new SalesData_PK { TxDateTime = sale.TxDateTime, StoreId = "S01", TillId = "01", DocNo = "D999" }, "u1"));

            // a second sale's gift, its coupons since voided and the member's points spent, is short ("2")
            sale.DocNo = "D101";
            sql = new List<TransParams>();
            // A second grant: another 2 coupons and 30 points, which brings the balance back to
            // 1030.
            SalesGiftLogic.GetSalesGift(rule.ruleData, rule.ruleCollection.Single(c => c.XF_COLLECTTYPE == "Range"), pd, sql, "S1");
            Assert.True(DBHelper.dataaccess.TransRunQuery(sql, CommandType.Text));
            Db.Exec("insert into xf_bonusledger (xf_bonusledgerid, xf_vipcode, xf_action, xf_txdate, eb_storeid, xf_tillid, xf_docno, xf_bonus) values ('BL2', 'V000001', 'S', ?, 'S01', '01', 'D101', 300)", DateTime.Today);
            // Only D101's two coupons are still active; each is voided.
            foreach (DataRow serial in Db.Rows("select eb_serialid from xf_ticketserial where xf_active = '1'").Rows)
                Assert.True(TicketLogic.InvalidTicketSerialId("V000001", serial[0].ToString(), "u1", "M01"));
            // 1030 − 1000 leaves 30 points.
            Assert.True(BonusLogic.System_AdjustmentBonus("V000001", "M01", -1000));
            // With its coupons voided and the points spent, D101's gift shows status 2.
            Assert.Equal("2", SalesGiftLogic.CheckHaveSalesGift(new SalesData_PK { TxDateTime = sale.TxDateTime, StoreId = "S01", TillId = "01", DocNo = "D101" }).IsHaveSalesGift_Status);

            // An unknown spend gift is refused with code 1003.
            Assert.Equal("1003", Assert.ThrowsAny<EX>(() => SalesGiftLogic.SelectSalesGift("SG9", "admin")).Code);
            // The only setting that differs from SG1, apart from the id, is a daily count of 6,
            // above the monthly 5. The save is refused with code 14001.
            Assert.Equal("14001", Assert.ThrowsAny<EX>(() => SaveSalesGift("SG2", OperationEnum.ADD, 6)).Code);
        }

        [Fact]
        public void ReceiptGifts()
        {
            Member();
            Db.Clear("xf_salesofgift", "xf_salesofgiftstore", "xf_salesofgiftlevel", "xf_salesofgifttype", "xf_salesofgift_gifttype", "xf_salesofgiftledger", "xf_salesofgiftledger_salesdata", "xf_transsalestotal");
            // Type TY allows 3 per day, 5 per month, 10 per year and 20 in all. Gift SO1 sets its
            // own daily limit of 2.
            Db.Exec("insert into xf_salesofgifttype (xf_salesofgifttypeid, xf_count_day, xf_count_month, xf_count_year, xf_count_max) values ('TY', 3, 5, 10, 20)");
            Db.Exec(@"insert into xf_salesofgift (xf_salesofgiftid, xf_desci, xf_salesofgifttypeid, xf_gifttype, xf_isreview, xf_vipown, eb_logic, xf_ismultiplesheets, eb_isdelete,
                eb_effectdate, eb_expirationdate, eb_sales_effectdate, eb_sales_expirationdate, xf_count_day, xf_count_month, xf_count_year, xf_count_max)
                values ('SO1', 'Spend 300', 'TY', '0', '1', '1', 'No', '1', '0', ?, ?, ?, ?, 2, 5, 10, 20)",
                DateTime.Today.AddDays(-1), DateTime.Today.AddDays(2), DateTime.Today.AddDays(-1), DateTime.Today.AddDays(2));
            // SO1 applies to store S01, with two levels, 100 and 300, each holding 5 gifts.
            Db.Exec("insert into xf_salesofgiftstore (xf_salesofgiftid, eb_storeid) values ('SO1', 'S01')");
            Db.Exec("insert into xf_salesofgiftlevel (xf_salesofgiftid, xf_amount, eb_qoh) values ('SO1', 100, 5)");
            Db.Exec("insert into xf_salesofgiftlevel (xf_salesofgiftid, xf_amount, eb_qoh) values ('SO1', 300, 5)");
            // Three receipts made five minutes ago today, D1 150, D2 200 and D3 90, each with a
            // points ledger row that carries its amount.
            foreach (var sale in new[] { new object[] { "D1", 150m }, new object[] { "D2", 200m }, new object[] { "D3", 90m } })
            {
                Db.Exec("insert into xf_transsalestotal (xf_txdate, eb_storeid, xf_tillid, xf_docno, eb_mallid, xf_vipcode, xf_netamount, xf_txdatetime) values (?, 'S01', '01', ?, 'M01', 'V000001', ?, ?)",
                    DateTime.Today, sale[0], sale[1], DateTime.Now.AddMinutes(-5));
                Db.Exec("insert into xf_bonusledger (xf_bonusledgerid, xf_vipcode, xf_action, xf_txdate, eb_storeid, xf_tillid, xf_docno, xf_amount, xf_bonus) values (?, 'V000001', 'S', ?, 'S01', '01', ?, ?, 0)",
                    "BL" + sale[0], DateTime.Today, sale[0], sale[1]);
            }
            // D3 already went into a gift
            Db.Exec("insert into xf_salesofgiftledger_salesdata (eb_id, xf_txdate, eb_storeid, xf_tillid, xf_docno) values ('X1', ?, 'S01', '01', 'D3')", DateTime.Today);

            // D3 is already linked to a gift, so only D1 and D2 are offered.
            var receipts = SalesOfGift_30_Logic.GetSalesDataBySalesOfGiftId("SO1", "V000001", "M01", "u1");
            Assert.Equal(new[] { "D1", "D2" }, receipts.Select(r => r.XF_DOCNO).OrderBy(d => d).ToArray());

            // 150 + 200 reaches the 300 level once
            var list = receipts.Select(r => new VIP_SalesOfGift_SalesData { TxDateTime = r.XF_TXDATETIME, StoreId = r.EB_STOREID, TillId = r.XF_TILLID, DocNo = r.XF_DOCNO }).ToList();
            var levels = new List<XF_SALESOFGIFTLEVEL_Info>();
            decimal sum = 0;
            // 150 + 200 = 350 reaches the 300 level once, so the result is 1, and the level list
            // holds the 300 level.
            Assert.Equal(1m, SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref list, ref levels, ref sum, 0, false));
            Assert.Equal(350m, sum);
            Assert.Equal(300m, Assert.Single(levels).XF_AMOUNT);
            // 150 alone reaches only the 100 level
            var one = new List<VIP_SalesOfGift_SalesData> { list.First(r => r.DocNo == "D1") };
            // 150 reaches the 100 level but not the 300 level.
            SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref one, ref levels, ref sum);
            Assert.Equal(100m, Assert.Single(levels).XF_AMOUNT);
            // 150 + 60 + 40 covers the 100 level twice: the receipts kept for it cover 200, only the 40 is left
            foreach (var sale in new[] { new object[] { "D4", 60m }, new object[] { "D5", 40m } })
                Db.Exec("insert into xf_bonusledger (xf_bonusledgerid, xf_vipcode, xf_action, xf_txdate, eb_storeid, xf_tillid, xf_docno, xf_amount, xf_bonus) values (?, 'V000001', 'S', ?, 'S01', '01', ?, ?, 0)",
                    "BL" + sale[0], DateTime.Today, sale[0], sale[1]);
            var three = new[] { "D1", "D4", "D5" }.Select(d => new VIP_SalesOfGift_SalesData { TxDateTime = DateTime.Now, StoreId = "S01", TillId = "01", DocNo = d }).ToList();
            // 150 + 60 + 40 = 250 covers the 100 level twice, 2 × 100 = 200.
            Assert.Equal(2m, SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref three, ref levels, ref sum));
            // The list is trimmed through ref: D1 and D4 make 210, enough for 200, and D5 is
            // dropped.
            Assert.Equal(new[] { "D1", "D4" }, three.Select(r => r.DocNo).OrderBy(d => d).ToArray());
            // 200 alone covers the 100 level twice, more than the 1 left in stock
            Db.Exec("update xf_salesofgiftlevel set eb_qoh = 1 where xf_amount = 100");
            // 200 covers the 100 level twice, but only 1 gift is left at that level, so the claim
            // is refused with code 14034.
            var two = new List<VIP_SalesOfGift_SalesData> { list.First(r => r.DocNo == "D2") };
            Assert.Equal("14034", Assert.ThrowsAny<EX>(() => SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref two, ref levels, ref sum)).Code);

            // One gift taken today.
            Db.Exec("insert into xf_salesofgiftledger (eb_id, xf_salesofgiftid, xf_salesofgifttypeid, xf_vipcode, xf_exchange_datetime, eb_count, xf_action) values ('L1', 'SO1', 'TY', 'V000001', ?, 1, '1')", DateTime.Now);
            var count = SalesOfGift_30_Logic.GetVip_SalesOfGift_CountData("V000001", "SO1");
            // The day's counts now read 1.
            Assert.Equal(1m, count.Vip_Day_Over_Count);
            Assert.Equal(1m, count.Vip_Day_HasBeen_Count);

            // 4 redeemed a year ago to the day count in neither today's nor this month's limits
            Db.Exec("insert into xf_salesofgiftledger (eb_id, xf_salesofgiftid, xf_salesofgifttypeid, xf_vipcode, xf_exchange_datetime, eb_count, xf_action) values ('L0', 'SO1', 'TY', 'V000001', ?, 4, '1')", DateTime.Now.AddYears(-1));
            var again = receipts.Select(r => new VIP_SalesOfGift_SalesData { TxDateTime = r.XF_TXDATETIME, StoreId = r.EB_STOREID, TillId = r.XF_TILLID, DocNo = r.XF_DOCNO }).ToList();
            // Asking for 1 more today, with 1 already taken, stays within the daily limit of 2.
            Assert.Equal(1m, SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref again, ref levels, ref sum, 1, false));
            // two more today pass the rule's daily limit of 2; a receipt already used; an unknown rule
            Assert.Equal("14022", Assert.ThrowsAny<EX>(() => SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref again, ref levels, ref sum, 2, false)).Code);
            var used = new List<VIP_SalesOfGift_SalesData> { new VIP_SalesOfGift_SalesData { TxDateTime = DateTime.Now, StoreId = "S01", TillId = "01", DocNo = "D3" } };
            // D3 has already been used, and the claim is refused with code 14006.
            Assert.Equal("14006", Assert.ThrowsAny<EX>(() => SalesOfGift_30_Logic.CheckVipGetSalesOfGift("SO1", "V000001", "M01", "u1", DateTime.Now, ref used, ref levels, ref sum)).Code);
            // An unknown gift is refused with code 1003.
            Assert.Equal("1003", Assert.ThrowsAny<EX>(() => SalesOfGift_30_Logic.GetVip_SalesOfGift_CountData("V000001", "SO9")).Code);
        }

        [Fact]
        public void MemberGames()
        {
            Member();
            Ticket();
            // Every game table is emptied, so the ledger and play counts start at zero.
            Db.Clear("xf_vipgame", "xf_vipgamegift", "xf_vipgamegift_ext", "xf_vipgamegrade", "xf_vipgametype", "xf_vipgameledger", "xf_vipgameledger_gift");
            // both prizes saved in one call, each with its own contents
            Assert.True(VIPGameLogic.VIPGameGiftModify(new List<XF_VIPGAMEGIFT> { new XF_VIPGAMEGIFT { XF_GAMEGIFTID = "GG1", XF_DESCI = "Coupon and 20 points" }, new XF_VIPGAMEGIFT { XF_GAMEGIFTID = "GG2", XF_DESCI = "80 points" } }, OperationEnum.Add,
                new List<XF_VIPGAMEGIFT_EXT> { new XF_VIPGAMEGIFT_EXT { XF_GAMEGIFTID = "GG1", XF_TYPE = "0", XF_TICKETID = "T01", XF_VALUE = 1 }, new XF_VIPGAMEGIFT_EXT { XF_GAMEGIFTID = "GG1", XF_TYPE = "1", XF_VALUE = 20 },
                    new XF_VIPGAMEGIFT_EXT { XF_GAMEGIFTID = "GG2", XF_TYPE = "1", XF_VALUE = 80 } }));
            // a guess-the-number game: 50 or more wins GG1, 100 or more wins GG2; a play costs grade G1 10 points
            Assert.True(VIPGameLogic.VIPGameModify(new XF_VIPGAME
            {
                XF_GAMEID = "GAME1", XF_GAMENAME = "Guess", EB_MALLID = "M01", XF_TYPE = "1", XF_COUNT_DAY = 2, XF_COUNT_MONTH = 5, XF_COUNT_YEAR = 10, XF_COUNT_MAX = 20,
                EB_EFFECT_DATETIME = DateTime.Today.AddDays(-1), EB_EXPIRY_DATETIME = DateTime.Today
            }, OperationEnum.Add,
                new List<XF_VIPGAMEGRADE> { new XF_VIPGAMEGRADE { XF_GAMEID = "GAME1", XF_GRADE = "G1", XF_BONUS = 10 }, new XF_VIPGAMEGRADE { XF_GAMEID = "GAME1", XF_GRADE = "G2", XF_BONUS = 5 } },
                new List<XF_VIPGAMETYPE> { new XF_VIPGAMETYPE { XF_GAMEID = "GAME1", XF_GAMEGIFTID = "GG1", XF_VALUE = 50 }, new XF_VIPGAMETYPE { XF_GAMEID = "GAME1", XF_GAMEGIFTID = "GG2", XF_VALUE = 100 } }));
            // The game is expected to carry circle C01, the circle of its mall M01.
            Assert.Equal("C01", VIPGameLogic.GetVIPGame("GAME1").XF_VIPGAME.EB_CIRCLEID);
            var query = VIPGameLogic.VIPGame_Query("V000001", "M01", "");
            // The member's grade G1 pays 10 points per play; G2's price of 5 does not apply.
            Assert.Equal(10m, Assert.Single(query.VipGameInfo).XF_VIPGAMEGRADE.XF_BONUS);
            Assert.Equal(2, query.VipGameInfo[0].XF_VIPGAMETYPE_List.Count);

            // The web-service entry takes its arguments in a different order from
            // VIPGameLogic.VIPGame_Play. A score of 60 wins GG1: 1000 − 10 + 20 = 1010.
            var won = WebServiceLogic.VipGame_Play("V000001", "GAME1", 60, "first", "M01");
            Assert.Equal("GG1", won.VipGame_Gift.GameGiftId);
            Assert.Single(won.VipGame_Gift.Serial_List);
            Assert.Equal(20m, Assert.Single(won.VipGame_Gift.Bonus_List).Bonus);
            Assert.Equal(1010m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));
            // The game ledger row records GG1, and the coupon ledger row points back to it through
            // the game's ledger id.
            Assert.Equal("GG1", Db.Value("select xf_gamegiftid from xf_vipgameledger where eb_ledgerid = ?", won.LedgerId));
            Assert.Equal("GAME1", Db.Value("select xf_gameid from xf_ticketledger where xf_game_ledgerid = ?", won.LedgerId));
            // with the prize coupon run out, a play that wins it fails and the member keeps his points
            Db.Exec("update xf_ticket_batch set eb_qoh = 0 where xf_batchid = 'TB1'");
            // The coupon batch is empty, so a play that wins GG1 fails with code 7058, and the
            // 10-point charge is not kept, so the balance stays at 1010.
            Assert.Equal("7058", Assert.ThrowsAny<EX>(() => VIPGameLogic.VIPGame_Play("V000001", "M01", "GAME1", 60)).Code);
            Assert.Equal(1010m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));

            // A score of 120 wins GG2: 1010 − 10 + 80 = 1080.
            var second = VIPGameLogic.VIPGame_Play("V000001", "M01", "GAME1", 120);
            Assert.Equal("GG2", second.XF_VIPGAME_GIFT.XF_GAMEGIFTID);
            Assert.Equal(1080m, Dec("select sum(xf_bonus) from xf_bonuspool where xf_vipcode = 'V000001'"));

            // a third play today, an unknown game, a gift in use, a wheel whose chances pass 100%
            Assert.Equal("16009", Assert.ThrowsAny<EX>(() => VIPGameLogic.VIPGame_Play("V000001", "M01", "GAME1", 60)).Code);
            // An unknown game is refused with code 1003.
            Assert.Equal("1003", Assert.ThrowsAny<EX>(() => VIPGameLogic.VIPGame_Play("V000001", "M01", "GAME9", 60)).Code);
            // GG1 is a prize of GAME1, so deleting it is refused with code 16001.
            Assert.Equal("16001", Assert.ThrowsAny<EX>(() => VIPGameLogic.VIPGameGiftModify(new List<XF_VIPGAMEGIFT> { new XF_VIPGAMEGIFT { XF_GAMEGIFTID = "GG1", XF_DESCI = "x" } }, OperationEnum.Delete, null)).Code);
            // Type 0 prize chances of 0.6 + 0.5 = 1.1 pass 100%, and the save is refused with code
            // 16002.
            Assert.Equal("16002", Assert.ThrowsAny<EX>(() => VIPGameLogic.VIPGameModify(new XF_VIPGAME { XF_GAMEID = "GAME2", XF_GAMENAME = "Wheel", EB_MALLID = "M01", XF_TYPE = "0", XF_COUNT_DAY = 1, XF_COUNT_MONTH = 1, XF_COUNT_YEAR = 1, XF_COUNT_MAX = 1 },
                OperationEnum.Add, null, new List<XF_VIPGAMETYPE> { new XF_VIPGAMETYPE { XF_GAMEID = "GAME2", XF_VALUE = 0.6m }, new XF_VIPGAMETYPE { XF_GAMEID = "GAME2", XF_VALUE = 0.5m } })).Code);
        }
    }
}
