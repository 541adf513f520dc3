/*
 * Exercises the member library end to end against a database, one [Fact] per area: registration,
 * updates, status changes, lookups, merging, bar codes, MAC visits, grade setup and upgrade,
 * renewal and downgrade. Every test calls Setup first, which passes the tables it touches to
 * Db.Clear and seeds two malls in different circles, grades G1 and G2 in C01, prefix P and a CASH
 * tender. Each test then drives the logic classes and checks rows with SQL through Db.Value.
 * Members come from Create or VipCreate, and error paths go through Code, which returns the Code
 * of the thrown EX. Spend enters through the till web service (Buy) or as raw bonus-ledger rows
 * (Sale), and the grade tests add Standards on top of Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CRM3_0.Model;
using EBLibrary;
using EB_CORE;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.WebServiceManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    /// <summary>
    /// Every test rebuilds its own rows through Setup, so the expected member codes and counts
    /// follow from the calls made inside that test alone.
    /// </summary>
    public class MembersTests
    {
        /// <summary>
        /// Mall M01 in circle C01, grades G1 (seq 1) and G2 (seq 2), member-code prefix P with serial 1.
        /// </summary>
        private static void Setup()
        {
            // The list covers members, cards, mobiles, media, merges, ledgers, bonus tables,
            // grades and their ratio tables, and the lookup tables for zodiac and constellation;
            // tests that use stores, catalogs or MAC tables pass those to Db.Clear themselves.
            Db.Clear("eb_mall", "xf_vipgrade", "xf_vipgradestore", "xf_vipgradecatalog", "xf_vipgradecategory", "xf_vipgrade_upgrade",
                "xf_vipprefix", "eb_params", "xf_vip", "xf_vipcardlist", "xf_vipmobilelist", "xf_vipmedialist", "xf_vipgroup",
                "xf_vipledger", "xf_vip_updataledger", "xf_vipmergelist", "xf_viplargess", "xf_bonusledger", "xf_bonuspool", "eb_dmtable_number", "eb_dmtable_date", "xf_tender", "xf_transsalestotal", "xf_transsalesitem", "xf_transsalestender");
            // M01 (circle C01) is the home mall of every member here; M02 in circle C02 lets the
            // tests try a mall outside the member's circle, which lookups and status changes
            // reject with 2001 as if the member did not exist.
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values (?, ?, ?)", "M01", "C01", "Mall one");
            Db.Exec("insert into eb_mall (eb_mallid, eb_circleid, eb_name) values (?, ?, ?)", "M02", "C02", "Mall two");
            // G1 has continued amount 0 and G2 needs 1000 to renew; the renewal test traces its
            // downgrades against these two values.
            Grade("G1", 1, "C01", 0);
            Grade("G2", 2, "C01", 1000);
            // The serial is the next one to hand out: the first member becomes P000001 and the
            // stored value then reads 2, which RegisterMember_Checks asserts after one success and
            // nine failed creates, so failed creates use up no serial.
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values (?, ?)", "P", "1");
            Db.Exec("insert into eb_params (str_key, str_value) values (?, ?)", "VIP_Expirydate", "");
            // Buy pays every sale with this tender, and it is flagged with eb_isbonus 1.
            Db.Exec("insert into xf_tender (xf_tenderid, eb_isbonus) values ('CASH', '1')");
            // The same InRequest call is repeated by Standards and by the known-mobile test each
            // time they add or edit grades, so later calls see the new grades.
            Db.InRequest(Public.ClearCompleteData);
        }

        /// <summary>A grade as the back office adds it, or edits it (op Edit); with a day standard it takes the old standards, bonus ones out of reach.</summary>
        private static void Grade(string grade, int seq, string circle, decimal continuedAmt, decimal day = 0, decimal month = 0, decimal year = 0, OperationEnum op = OperationEnum.Add)
        {
            // With a day standard the bonus standards are set to 99999, out of reach, so only the
            // amount standards can decide an upgrade; with day 0 every standard is 0 and the final
            // flag passed to VipGradeModify is false.
            decimal bonus = day > 0 ? 99999 : 0;
            // XF_PERIOD 1 here matches the one-year expiry UpgradeMember expects after
            // ChangeGradeTrans; the trailing day > 0 is the flag that SetUpGrades_Errors sets
            // without a day standard to get 5004.
            Assert.True(GradeLogic.VipGradeModify(new XF_VIPGRADE { XF_GRADE = grade, XF_DESCI = "Grade " + grade, XF_SEQ = seq, XF_PERIOD = 1, EB_CIRCLEID = circle, XF_EFFECTIVE_DATE = DateTime.Today.AddYears(-1),
                XF_CONTINUEDAMT = continuedAmt, XF_DEFAULTAMT = 1, XF_DEFAULTBONUS = 1, XF_DAYSTANDARDAMT = day, XF_MONTHSTANDARDAMT = month, XF_STANDARDAMT = year, XF_DAYSTANDARDBONUS = bonus, XF_MONTHSTANDARDBONUS = bonus, XF_STANDARDBONUS = bonus },
                op, new List<XF_VIPGRADESTORE>(), new List<XF_VIPGRADECATEGORY>(), new List<XF_VIPGRADECATALOG>(), day > 0));
        }

        /// <summary>
        /// The member gets surname Li, one mobile (which becomes its default mobile) and a card in
        /// M01 under prefix P with no grade, so the card lands on G1; UpdateMember relies on Li as
        /// the first ledgered surname.
        /// </summary>
        private static string Create(string mobile, string surname = "Li")
        {
            return new XF_VIP { XF_SURNAME = surname, EB_CREATEBY = "u1" }.VipCreate(new Vip_SocialMediaData
            {
                XF_VIPCARDLIST = new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P" },
                XF_VIPMOBILELIST = new List<XF_VIPMOBILELIST> { new XF_VIPMOBILELIST { EB_MOBILE = mobile, EB_CREATEBY = "u1", EB_LASTMODIFYBY = "u1" } }
            });
        }

        /// <summary>
        /// Fails the test unless the call throws EX or a subclass; the returned Code string is what
        /// every error assertion compares.
        /// </summary>
        private static string Code(Action call)
        {
            return Assert.ThrowsAny<EX>(call).Code;
        }

        /// <summary>
        /// The column name goes into the SQL text and the member code is a parameter, so callers
        /// pass only the literal column names used below.
        /// </summary>
        private static string Card(string column, string code)
        {
            return Db.Value("select " + column + " from xf_vipcardlist where xf_vipcode = ?", code);
        }

        /// <summary>
        /// Same as Card but reads the member row in xf_vip.
        /// </summary>
        private static string Vip(string column, string code)
        {
            return Db.Value("select " + column + " from xf_vip where xf_vipcode = ?", code);
        }

        /// <summary>
        /// Builds a mobile row ready for AddVipMobile, which needs the member code and both audit
        /// users filled.
        /// </summary>
        private static XF_VIPMOBILELIST Mob(string code, string mobile)
        {
            return new XF_VIPMOBILELIST { XF_VIPCODE = code, EB_MOBILE = mobile, EB_CREATEBY = "u", EB_LASTMODIFYBY = "u" };
        }

        /// <summary>
        /// Reads a property by name through reflection, for results typed only as object; a wrong
        /// name makes GetProperty return null and the call throw.
        /// </summary>
        private static string Prop(object o, string name)
        {
            return Convert.ToString(o.GetType().GetProperty(name).GetValue(o, null));
        }

        /// <summary>
        /// Each largess is active in C01 from yesterday for ten more days with a count of 5; its
        /// type and bonus decide what a registration path grants.
        /// </summary>
        private static void Largess(string id, string type, decimal bonus)
        {
            Assert.True(LargessLogic.LargessModify(new XF_VIPLARGESS { XF_LARGESSID = id, XF_DESCI = id, EB_CIRCLEID = "C01", XF_ACTIVE = "1", XF_LARGESSTYPE = type, XF_BONUS = bonus,
                EB_EFFECTDATE = DateTime.Today.AddDays(-1), EB_EXPIRATIONDATE = DateTime.Today.AddDays(10), EB_COUNT = 5, EB_LASTMODIFYBY = "u" }, null, OperationEnum.Create));
        }

        [Fact]
        public void RegisterMember_WebService_WelcomeGifts()
        {
            // Setup runs before any largess is added, so the bonus ledger starts empty for both
            // members.
            Setup();
            // Type 0 gives 100 and type 1 gives 50; the bonus sums asserted below tell which gifts
            // each registration path draws.
            Largess("L0", "0", 100);
            Largess("L1", "1", 50);
            var vip = new XF_VIP { XF_SURNAME = "Wang", XF_SEX = "F", EB_BIRTHDAY = new DateTime(1990, 5, 6), XF_EDUCATIONLEVEL = "B", XF_JOB = "J", XF_INCOMERANGE = "I",
                XF_ADDRESS1 = "Road 1", XF_VIPEMAIL = "w@x.com", EB_CREATEBY = "u1" };
            // The card names grade G2 and two mobiles are given, along with a media ID of type WX.
            string code = vip.VipCreate(new Vip_SocialMediaData
            {
                XF_VIPCARDLIST = new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P", XF_GRADE = "G2" },
                XF_VIPMOBILELIST = new List<XF_VIPMOBILELIST> { new XF_VIPMOBILELIST { EB_MOBILE = "13800000011" }, new XF_VIPMOBILELIST { EB_MOBILE = "13800000012" } },
                XF_VIPIDLIST = new XF_VIPMEDIALIST { EB_MEDIAID = "open-1", XF_TYPE = "WX", XF_MEDIABUSINESSID = "WX" }
            });
            // A grade set on the card at creation is kept rather than replaced by the lowest
            // grade.
            Assert.Equal("G2", Card("xf_grade", code));
            Assert.Equal("2", Db.Value("select count(*) from xf_vipmobilelist where xf_vipcode = ?", code));
            // Of the two mobiles the later one in the list becomes eb_defaultmobile.
            Assert.Equal("13800000012", Vip("eb_defaultmobile", code));
            // 150 = 100 + 50: a VipCreate registration receives both gifts.
            Assert.Equal("150", Db.Value("select cast(sum(xf_bonus) as int) from xf_bonusledger where xf_vipcode = ?", code));

            // The web service takes the birthday as yyyyMMdd text and the mall, prefix and user as
            // plain fields.
            string wcode = WebServiceLogic.VipCreate_WebService(new VipCreateData_WebSrevice { SurName = "Zhao", Mobile = "13800000021", Birthday = "19900506",
                MallId = "M01", Extend_Vipcode = "P", User = "ws", MediaId = "open-2" });
            // P000002 is prefix P plus the serial padded to six digits; the serial is 2 because
            // the VipCreate above took 1.
            Assert.Equal("P000002", wcode);
            Assert.Equal("open-2", Db.Value("select eb_mediaid from xf_vipmedialist where xf_vipcode = ?", wcode));
            // Only the type-0 gift's 100 reaches this member.
            Assert.Equal("100", Db.Value("select cast(sum(xf_bonus) as int) from xf_bonusledger where xf_vipcode = ?", wcode));
        }

        [Fact]
        public void UpdateMember()
        {
            Setup();
            // Create's defaults (surname Li, no email) are the original values the update ledger
            // must record.
            string code = Create("13800000101");
            // The complete info carries both the member row and its card, and VipUpdate takes the
            // card as its argument so that one call can write to both.
            var info = VIPLogic.GetVipCompleteInfo(code, "M01");
            var vip = info.XF_VIP;
            vip.XF_SURNAME = "Chen";
            vip.XF_VIPEMAIL = "c@x.com";
            vip.EB_LASTMODIFYBY = "u2";
            info.XF_VIPCARD.XF_PASSWORD = "999";
            // Changing the surname, email and card password leaves the default mobile untouched,
            // as the following asserts check.
            Assert.True(vip.VipUpdate(info.XF_VIPCARD));
            Assert.Equal("Chen", Vip("xf_surname", code));
            Assert.Equal("13800000101", Vip("eb_defaultmobile", code));
            Assert.Equal("999", Card("xf_password", code));
            // One ledger row is kept per changed field, keyed by xf_txtype holding the column
            // name; the surname row holds Li.
            Assert.Equal("Li", Db.Value("select xf_original from xf_vip_updataledger where xf_txtype = 'XF_SURNAME'"));
            // The email row's original is empty because Create never sets an email.
            Assert.Equal("", Db.Value("select xf_original from xf_vip_updataledger where xf_txtype = 'XF_VIPEMAIL'"));

            // Two mobiles in one call bring the member to three, and the last one in the list
            // becomes the default.
            Assert.True(VIPLogic.AddVipMobile(new List<XF_VIPMOBILELIST> {
                Mob(code, "13800000102"),
                Mob(code, "13800000103") }));
            Assert.Equal("3", Db.Value("select count(*) from xf_vipmobilelist where xf_vipcode = ?", code));
            Assert.Equal("13800000103", Vip("eb_defaultmobile", code));
            // UpdateDefaultMobile returns an object whose Sql text names EB_DEFAULTMOBILE; only
            // that text is asserted here, not the stored default.
            Assert.Contains("EB_DEFAULTMOBILE", VIPLogic.UpdateDefaultMobile(code, "13800000102").Sql);

            // Lookup rows for the zodiac and constellation names; the web service update derives
            // xf_zodiac and xf_constellation from the new birthday through them.
            Db.Exec("insert into eb_dmtable_date (eb_from, eb_zodiac) values (?, ?)", new DateTime(1988, 1, 2), "Rabbit");
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci) values (?, ?, ?, ?)", "xingzuo", 1222, 2000, "Capricorn");
            Assert.True(WebServiceLogic.VipUpdate_WebService(new VipUpdateData_WebSrevice { VipCode = code, MallId = "M01", User = "ws", SurName = "Sun", Birthday = "19880102", CarNumber = "A123" }));
            Assert.Equal("Sun", Vip("xf_surname", code));
            Assert.Equal("Rabbit", Vip("xf_zodiac", code));
            Assert.Equal("Capricorn", Vip("xf_constellation", code));
            // The second surname change adds its own row (Chen to Sun) rather than overwriting the
            // first one.
            Assert.Equal("Chen", Db.Value("select xf_original from xf_vip_updataledger where xf_txtype = 'XF_SURNAME' and xf_target = 'Sun'"));
        }

        [Fact]
        public void UpdateMember_Errors()
        {
            Setup();
            string code = Create("13800000111");
            // Two identical mobiles in one list fail with 1003.
            Assert.Equal("1003", Code(() => VIPLogic.AddVipMobile(new List<XF_VIPMOBILELIST> {
                Mob(code, "13800000112"),
                Mob(code, "13800000112") })));
            // A mobile the member already has fails with 2013.
            Assert.Equal("2013", Code(() => VIPLogic.AddVipMobile(new List<XF_VIPMOBILELIST> { Mob(code, "13800000111") })));
            // An empty mobile for UpdateDefaultMobile fails with 1009.
            Assert.Equal("1009", Code(() => VIPLogic.UpdateDefaultMobile(code, "")));
            var info = VIPLogic.GetVipCompleteInfo(code, "M01");
            // Raising the card's grade through a plain VipUpdate is refused with 2022.
            info.XF_VIPCARD.XF_GRADE = "G2";
            Assert.Equal("2022", Code(() => info.XF_VIP.VipUpdate(info.XF_VIPCARD)));
        }

        /// <summary>
        /// Every VipDataModify request carries the member, user u3, mall M01 and a last-modify
        /// stamp that is compared with the stored one.
        /// </summary>
        private static VipDataModifyRequest Request(string code, string stamp)
        {
            return new VipDataModifyRequest { vipcode = code, user = "u3", mallid = "M01", LastModify_Datetime = stamp, remarks = "r" };
        }

        [Fact]
        public void ChangeStatusOrKeyData()
        {
            Setup();
            string code = Create("13800000201");
            string card = Card("xf_vipcardno", code);
            // The stamp is written to every mobile row just below, and each request carries the
            // same text, so they match; in the error test any other stamp fails with 2028.
            string stamp = "2024-01-02 03:04:05";
            Db.Exec("update xf_vipmobilelist set eb_lastmodify_datetime = ?", DateTime.Parse(stamp));

            // A mobile change needs both the old and new numbers and updates the mobile row and
            // the member's default mobile together.
            var r = Request(code, stamp); r.oldmobile = "13800000201"; r.newmobile = "13800000202";
            Assert.True(VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_Mobile));
            Assert.Equal("13800000202", Db.Value("select eb_mobile from xf_vipmobilelist where xf_vipcode = ?", code));
            Assert.Equal("13800000202", Vip("eb_defaultmobile", code));

            // Modify_Action_OFF and Modify_Action_ON set xf_active to 0 and 1 and need no card
            // number.
            Assert.True(VIPLogic.VipDataModify(Request(code, stamp), VipDataModifyEnum.Modify_Action_OFF));
            Assert.Equal("0", Vip("xf_active", code));
            Assert.True(VIPLogic.VipDataModify(Request(code, stamp), VipDataModifyEnum.Modify_Action_ON));
            Assert.Equal("1", Vip("xf_active", code));

            // Freezing works on a card, so the request names the card number read after Create.
            r = Request(code, stamp); r.cardno = card;
            Assert.True(VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_FREEZE_ON));
            Assert.Equal("1", Card("eb_isfreeze", code));
            Assert.True(VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_FREEZE_OFF));
            Assert.Equal("0", Card("eb_isfreeze", code));
            // Freezing and unfreezing leave the card's grade as it was.
            Assert.Equal("G1", Card("xf_grade", code));

            // r still names the old card number; newcardno is the number it is changed to.
            r.newcardno = "CARD-NEW";
            Assert.True(VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_VIPCardNo));
            Assert.Equal("CARD-NEW", Card("xf_vipcardno", code));
            // The card-number change is ledgered as txtype 11 with the new number in
            // xf_target_cardno.
            Assert.Equal("CARD-NEW", Db.Value("select xf_target_cardno from xf_vipledger where xf_txtype = '11'"));

            // A fresh request naming the card's new number, since the old number no longer matches
            // any card.
            r = Request(code, stamp); r.cardno = "CARD-NEW"; r.newmallid = "M02";
            Assert.True(VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_OpenCardMallId));
            Assert.Equal("M02", Card("eb_mallid", code));
            // The open-mall change is ledgered as txtype 12 with the previous mall as its
            // original.
            Assert.Equal("M01", Db.Value("select xf_original from xf_vipledger where xf_txtype = '12'"));
            // The count covers the member's whole ledger after the seven changes made here.
            Assert.Equal("8", Db.Value("select count(*) from xf_vipledger where xf_vipcode = ?", code));
        }

        [Fact]
        public void ChangeStatusOrKeyData_Errors()
        {
            Setup();
            string code = Create("13800000211");
            // An unknown member fails with 2001.
            Assert.Equal("2001", Code(() => VIPLogic.VipDataModify(Request("NOSUCH", "2024-01-01"), VipDataModifyEnum.Modify_Action_ON)));
            // For a real member a stamp other than the stored one fails with 2028.
            Assert.Equal("2028", Code(() => VIPLogic.VipDataModify(Request(code, "2024-01-01"), VipDataModifyEnum.Modify_Action_ON)));
            var r = Request(code, "2024-01-01"); r.oldmobile = "13800000211"; r.newmobile = "13800000212";
            // The same stamp mismatch gives 1007 on a mobile change.
            Assert.Equal("1007", Code(() => VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_Mobile)));
            // Freezing without a card number fails with 2016.
            Assert.Equal("2016", Code(() => VIPLogic.VipDataModify(Request(code, "2024-01-01"), VipDataModifyEnum.Modify_FREEZE_ON)));
            r = Request(code, "2024-01-01"); r.mallid = "M02";
            // Mall M02 is in another circle than the member's card and gives the same 2001 as an
            // unknown member.
            Assert.Equal("2001", Code(() => VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_Action_OFF)));
            r = Request(code, "2024-01-01"); r.cardno = "NOSUCH";
            Assert.Equal("1009", Code(() => VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_OpenCardMallId)));
            // r keeps its unknown card number; with mall M99 as well the mall error 10001 wins
            // over the card error.
            r.mallid = "M99";
            Assert.Equal("10001", Code(() => VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_Action_ON)));
            // r still has the bad mall and card, so the 1003 shows the empty user is rejected
            // before either of them.
            r.user = "";
            Assert.Equal("1003", Code(() => VIPLogic.VipDataModify(r, VipDataModifyEnum.Modify_Action_ON)));
        }

        [Fact]
        public void RegisterMember_Checks()
        {
            Setup();
            // With card type 0 a five-digit ID fails the format check with 2011, and an email
            // without an at sign fails with 2012.
            Assert.Equal("2011", Code(() => new XF_VIP { EB_CARDTYPE = "0", XF_VIPID = "12345" }.CheckVIPFormat()));
            Assert.Equal("2012", Code(() => new XF_VIP { XF_VIPEMAIL = "no-at-sign" }.CheckVIPFormat()));
            // An 18-character ID with card type 0 and a well-formed email pass, so the call
            // returns without throwing.
            new XF_VIP { EB_CARDTYPE = "0", XF_VIPID = "110101199003071234", XF_VIPEMAIL = "a@b.cn" }.CheckVIPFormat();
            // An 11-digit mobile starting with 1 then 2 fails with 2010, while a 10-digit one
            // starting with 09 passes.
            Assert.Equal("2010", Code(() => new XF_VIPMOBILELIST { EB_MOBILE = "12345678901" }.CheckVIPMobileFormat()));
            new XF_VIPMOBILELIST { EB_MOBILE = "0912345678" }.CheckVIPMobileFormat();

            // A successful create with an ID, a given card number and a media ID; the duplicate
            // checks below reuse each of these values.
            string code = new XF_VIP { XF_VIPID = "110101199003071234", EB_CARDTYPE = "0" }.VipCreate(new Vip_SocialMediaData
            {
                XF_VIPCARDLIST = new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P", XF_VIPCARDNO = "CARD-1" },
                XF_VIPMOBILELIST = new List<XF_VIPMOBILELIST> { new XF_VIPMOBILELIST { EB_MOBILE = "13800000301" } },
                XF_VIPIDLIST = new XF_VIPMEDIALIST { EB_MEDIAID = "open-3", XF_TYPE = "WX", XF_MEDIABUSINESSID = "WX" }
            });
            // The card created with an explicit card number is stored with xf_vipcardtype 1.
            Assert.Equal("1", Db.Value("select xf_vipcardtype from xf_vipcardlist where xf_vipcardno = 'CARD-1'"));
            Assert.True(new XF_VIP { XF_VIPID = "110101199003071234" }.CheckVIPExists(VipFiltersEnum.Check_VIPID));
            // Check_NotEqualVIPCode leaves out the member itself, so its own ID is not a
            // duplicate.
            Assert.False(new XF_VIP { XF_VIPCODE = code, XF_VIPID = "110101199003071234" }.CheckVIPExists(VipFiltersEnum.Check_NotEqualVIPCode, VipFiltersEnum.Check_VIPID));
            Assert.True(new XF_VIPMOBILELIST { EB_MOBILE = "13800000301" }.CheckVIPMobileExists());
            Assert.True(new XF_VIPMEDIALIST { EB_MEDIAID = "open-3", XF_TYPE = "WX" }.CheckVIPMediaExists());
            Assert.True(new XF_VIPCARDLIST { XF_VIPCARDNO = "CARD-1", XF_VIPCODE = code }.CheckVIPCardListExists(VipCardListFiltersEnum.Check_VIPCardno, VipCardListFiltersEnum.Check_VIPCode));
            // With no filters given the check still finds no card CARD-2 and returns false.
            Assert.False(new XF_VIPCARDLIST { XF_VIPCARDNO = "CARD-2" }.CheckVIPCardListExists());
            // The list check fails with 2013 because its second mobile is already registered, even
            // though the first is new.
            Assert.Equal("2013", Code(() => VIPLogic.CheckVIPMobileListFormat(new List<string> { "13800000399", "13800000301" })));

            // Each call gets a fresh data object with one mobile; a null media leaves XF_VIPIDLIST
            // null so the media check is skipped.
            Func<XF_VIP, XF_VIPCARDLIST, string, string, string> fail = (vip, card, mobile, media) => Assert.ThrowsAny<EX>(() => vip.VipCreate(new Vip_SocialMediaData
            {
                XF_VIPCARDLIST = card,
                XF_VIPMOBILELIST = new List<XF_VIPMOBILELIST> { new XF_VIPMOBILELIST { EB_MOBILE = mobile } },
                XF_VIPIDLIST = media == null ? null : new XF_VIPMEDIALIST { EB_MEDIAID = media, XF_TYPE = "WX" }
            })).Code;
            // In order: repeated ID 2014, repeated card number 2017, repeated media ID 2018,
            // unknown prefix Q 2019, registered mobile 2013, unknown mall 10001, unknown grade G9
            // 1003, an existing member code 2039, an unknown member code 2001.
            Assert.Equal("2014", fail(new XF_VIP { XF_VIPID = "110101199003071234" }, new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P" }, "13800000302", null));
            Assert.Equal("2017", fail(new XF_VIP(), new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P", XF_VIPCARDNO = "CARD-1" }, "13800000302", null));
            Assert.Equal("2018", fail(new XF_VIP(), new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P" }, "13800000302", "open-3"));
            Assert.Equal("2019", fail(new XF_VIP(), new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "Q" }, "13800000302", null));
            Assert.Equal("2013", fail(new XF_VIP(), new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P" }, "13800000301", null));
            Assert.Equal("10001", fail(new XF_VIP(), new XF_VIPCARDLIST { EB_MALLID = "M99", EB_EXTEND_VIPCODE = "P" }, "13800000302", null));
            Assert.Equal("1003", fail(new XF_VIP(), new XF_VIPCARDLIST { EB_MALLID = "M01", EB_EXTEND_VIPCODE = "P", XF_GRADE = "G9" }, "13800000302", null));
            Assert.Equal("2039", fail(new XF_VIP { XF_VIPCODE = code }, new XF_VIPCARDLIST { EB_MALLID = "M01" }, "13800000302", null));
            Assert.Equal("2001", fail(new XF_VIP { XF_VIPCODE = "NOSUCH" }, new XF_VIPCARDLIST { EB_MALLID = "M01" }, "13800000302", null));
            // After one success and nine failures the serial has moved from 1 to 2 only.
            Assert.Equal("2", Db.Value("select eb_serialno from xf_vipprefix where eb_prefix = 'P'"));
        }

        [Fact]
        public void RegisterMember_WebService_KnownMobileOpensCard()
        {
            Setup();
            // H1 is the only grade in circle C02, so it is the grade a card opened at M02
            // receives.
            Grade("H1", 1, "C02", 0);
            // Repeats Setup's InRequest call now that H1 exists.
            Db.InRequest(Public.ClearCompleteData);
            string code = WebServiceLogic.VipCreate_WebService(new VipCreateData_WebSrevice { SurName = "Qian", Mobile = "13800000501", MallId = "M01", Extend_Vipcode = "P", User = "ws" });
            // The same mobile in another circle's mall opens a second card for the same member.
            Assert.Equal(code, WebServiceLogic.VipCreate_WebService(new VipCreateData_WebSrevice { SurName = "Qian", Mobile = "13800000501", MallId = "M02", Extend_Vipcode = "P", User = "ws" }));
            // The second card lives in circle C02 with grade H1 while the member code stays the
            // same.
            Assert.Equal("H1", Db.Value("select xf_grade from xf_vipcardlist where xf_vipcode = ? and eb_circleid = 'C02'", code));
            // A birthday of today with no surname fails with 2041.
            Assert.Equal("2041", Code(() => WebServiceLogic.VipCreate_WebService(new VipCreateData_WebSrevice { Mobile = "13800000502", MallId = "M01", Birthday = DateTime.Today.ToString("yyyyMMdd"), User = "ws" })));
            // With no user, surname or birthday the call fails with 1009.
            Assert.Equal("1009", Code(() => WebServiceLogic.VipCreate_WebService(new VipCreateData_WebSrevice { Mobile = "13800000502", MallId = "M01" })));
        }

        [Fact]
        public void BindMediaId()
        {
            Setup();
            string code = Create("13800000601");
            // Without Type the media is stored as type WX with business ID WX, and Group1 lands in
            // eb_group1.
            Assert.True(WebServiceLogic.VipBindMediaId_WebService(new VipBindMediaIdData_WebSrevice { VipCode = code, MediaId = "m-1", User = "pms", Group1 = "g1" }));
            Assert.Equal("m-1|WX|g1", Db.Value("select eb_mediaid || '|' || xf_mediabusinessid || '|' || eb_group1 from xf_vipmedialist where xf_vipcode = ? and xf_type = 'WX'", code));
            // Binding the same type again replaces the media ID and remark on the existing row
            // instead of adding one.
            Assert.True(WebServiceLogic.VipBindMediaId_WebService(new VipBindMediaIdData_WebSrevice { VipCode = code, MediaId = "m-2", User = "pms", Remark = "again" }));
            Assert.Equal("m-2|again", Db.Value("select eb_mediaid || '|' || xf_remark from xf_vipmedialist where xf_vipcode = ? and xf_type = 'WX'", code));
            // A different type adds a row, bringing the member to two media rows.
            Assert.True(WebServiceLogic.VipBindMediaId_WebService(new VipBindMediaIdData_WebSrevice { VipCode = code, MediaId = "a-1", Type = "ALI", User = "pms" }));
            Assert.Equal("2", Db.Value("select count(*) from xf_vipmedialist where xf_vipcode = ?", code));
            // A missing media ID fails with 1009.
            Assert.Equal("1009", Code(() => WebServiceLogic.VipBindMediaId_WebService(new VipBindMediaIdData_WebSrevice { VipCode = code, User = "pms" })));

            // The old web service binds by mobile when the member code is empty, or by code when
            // the mobile is empty.
            Assert.True(VIPLogic.BindOpenID_OldWebService("", "13800000601", "o-1"));
            Assert.Equal(code, Db.Value("select xf_vipcode from xf_vipmedialist where eb_mediaid = 'o-1'"));
            Assert.True(VIPLogic.BindOpenID_OldWebService(code, "", "o-3"));
            // An empty open ID fails with 1009, and a mobile no member has fails with 2001.
            Assert.Equal("1009", Code(() => VIPLogic.BindOpenID_OldWebService(code, "", "")));
            Assert.Equal("2001", Code(() => VIPLogic.BindOpenID_OldWebService("", "13999999999", "o-2")));
        }

        [Fact]
        public void LookUpMember()
        {
            Setup();
            // Both members share surname Zhou so the surname search below returns two rows.
            string code = Create("13800000701", "Zhou");
            string other = Create("13800000702", "Zhou");
            // 30 + 12 are still valid and the 99 expired yesterday, so the effective bonus read
            // back below is 42.
            Assert.True(BonusLogic.System_AdjustmentBonus(code, "M01", 30, ExpiryDate: DateTime.Today.AddDays(30)));
            Assert.True(BonusLogic.System_AdjustmentBonus(code, "M01", 12, ExpiryDate: DateTime.Today.AddDays(30)));
            Assert.True(BonusLogic.System_AdjustmentBonus(code, "M01", 99, ExpiryDate: DateTime.Today.AddDays(-1)));
            Assert.True(WebServiceLogic.VipBindMediaId_WebService(new VipBindMediaIdData_WebSrevice { VipCode = code, MediaId = "open-7", User = "u" }));
            // eb_group10 is set by hand; the talent lookup at the end returns this value as
            // FOOD_TALENT.
            Db.Exec("update xf_vip set eb_group10 = 'food' where xf_vipcode = ?", code);
            // The extra mobile checks that a mobile search still returns the member exactly once.
            Assert.True(VIPLogic.AddVipMobile(new List<XF_VIPMOBILELIST> { Mob(code, "13800000703") }));

            // A member made by Create sits on the lowest grade, G1.
            Assert.Equal("G1", VIPLogic.GetVipBaseInfo(code, "M01").XF_VIPCARD.XF_GRADE);
            Assert.Equal(code, TriggerDataCtl.GetVipBasicData(code, "M01").XF_VIP.XF_VIPCODE);
            var complete = VIPLogic.GetVipCompleteInfo(code, "M01");
            Assert.Equal(42m, complete.XF_VIPCARD.EB_EFFECTBONUS);
            Assert.Equal(42m, VIPLogic.GetVipBonus("M01", code));
            Assert.Equal(code, VIPLogic.CheckVip_IsEffective(code));

            // The six arguments are mall, then filters; only the surname is given here, and both
            // Zhou members come back.
            var dis = VIPLogic.GetVipDis("M01", "", "", "Zhou", "", "");
            Assert.Equal(new[] { code, other }, dis.Select(d => d.XF_VIPCODE).OrderBy(c => c).ToArray());
            // The search row's XF_BONUS carries the same effective 42.
            Assert.Equal(42m, Convert.ToDecimal(dis.First(d => d.XF_VIPCODE == code).XF_BONUS));
            // Searching by the first mobile also returns the bound media ID as XF_WEIXIN.
            Assert.Equal("open-7", VIPLogic.GetVipDis("M01", "", "", "", "13800000701", "").Single().XF_WEIXIN);

            var ws = WebServiceLogic.GetVipDis_WebService("M01", "", "", "", "13800000701", "", true).Single();
            // The web service row joins code, bonus 42, open ID and IsThisCircle 1 for a member
            // found in the mall's own circle.
            Assert.Equal(code + "|42|open-7|1", ws.VipCode + "|" + Convert.ToDecimal(ws.Bonus).ToString("0") + "|" + ws.OpenId + "|" + ws.IsThisCircle);

            // DefaultMallId is inserted just before the old lookup, which is given only an open ID
            // and no mall.
            Db.Exec("insert into eb_params (str_key, str_value) values ('DefaultMallId', 'M01')");
            Assert.Equal(code, VIPLogic.GetVipInfoByMobileOpenID_OldWebService("", "", "open-7").Single().XF_VIPCODE);
            Assert.Equal("food", WebServiceLogic.GetVIPTalentInfo_WebService("open-7").FOOD_TALENT);
        }

        [Fact]
        public void LookUpMember_Errors()
        {
            Setup();
            string code = Create("13800000801");
            // Empty code 1009, unknown code 2001, unknown mall 10001, mall in another circle 2001.
            Assert.Equal("1009", Code(() => VIPLogic.GetVipBaseInfo("", "M01")));
            Assert.Equal("2001", Code(() => VIPLogic.GetVipBaseInfo("NOSUCH", "M01")));
            Assert.Equal("10001", Code(() => VIPLogic.GetVipBaseInfo(code, "M99")));
            Assert.Equal("2001", Code(() => VIPLogic.GetVipBaseInfo(code, "M02")));
            // An expired card fails with 2032 unless the extra arguments "" and false are passed,
            // which return the member anyway.
            Db.Exec("update xf_vipcardlist set xf_expirydate = ? where xf_vipcode = ?", DateTime.Today.AddDays(-1), code);
            Assert.Equal("2032", Code(() => VIPLogic.GetVipBaseInfo(code, "M01")));
            Assert.NotNull(VIPLogic.GetVipBaseInfo(code, "M01", "", false));
            // The card is now frozen and expired; 2034 shows the frozen check comes before the
            // expiry check, and CheckVip_IsEffective returns null.
            Db.Exec("update xf_vipcardlist set eb_isfreeze = '1' where xf_vipcode = ?", code);
            Assert.Equal("2034", Code(() => VIPLogic.GetVipBaseInfo(code, "M01")));
            Assert.Null(VIPLogic.CheckVip_IsEffective(code));
            // xf_active 0 gives 2002 although the card is still frozen and expired, so the
            // member's active state is checked first.
            Db.Exec("update xf_vip set xf_active = '0' where xf_vipcode = ?", code);
            Assert.Equal("2002", Code(() => VIPLogic.GetVipBaseInfo(code, "M01")));
            // xf_active 2 gives 2003 even with the false flag that let the expired card through.
            Db.Exec("update xf_vip set xf_active = '2' where xf_vipcode = ?", code);
            Assert.Equal("2003", Code(() => VIPLogic.GetVipBaseInfo(code, "M01", "", false)));

            // No mall gives 10002, no filter at all 1003, an empty code to GetVipBonus 2007, and
            // an unknown value in the web service's second argument 2040.
            Assert.Equal("10002", Code(() => VIPLogic.GetVipDis("", "", code, "", "", "")));
            Assert.Equal("1003", Code(() => VIPLogic.GetVipDis("M01", "", "", "", "", "")));
            Assert.Equal("2007", Code(() => VIPLogic.GetVipBonus("M01", "")));
            Assert.Equal("2040", Code(() => WebServiceLogic.GetVipDis_WebService("M01", "NOSUCH", "", "", "", "", false)));
        }

        [Fact]
        public void LookUpByMobileAndMac()
        {
            Setup();
            Db.Clear("xf_vipmacaddress");
            // A prefix equal to the mall ID, so a member registered on the spot through M01 gets
            // code M01 plus six digits.
            Db.Exec("insert into xf_vipprefix (eb_prefix, eb_serialno) values (?, ?)", "M01", "1");
            string code = Create("13800000901", "Wu");
            object known = WebServiceLogic.GetVipBaseInfoByMobile("13800000901", "AA:01", "M01");
            // GradeInfo is the grade's description, which the Grade helper builds as "Grade " plus
            // the grade code.
            Assert.Equal(code, Prop(known, "VIPCode"));
            Assert.Equal("Grade G1", Prop(known, "GradeInfo"));
            // The call also records the MAC address against the member.
            Assert.Equal(code, Db.Value("select xf_vipcode from xf_vipmacaddress where xf_macaddress = 'AA:01'"));
            // An unknown mobile is registered on the spot under the mall's prefix.
            object created = WebServiceLogic.GetVipBaseInfoByMobile("13800000902", "AA:02", "M01", "Zheng", "F");
            // M01000001 is the first serial under prefix M01; the surname and sex given are
            // written to the new member.
            Assert.Equal("M01000001", Prop(created, "VIPCode"));
            Assert.Equal("Zheng", Db.Value("select xf_surname from xf_vip where xf_vipcode = 'M01000001'"));
            Assert.Equal("M01000001", Db.Value("select xf_vipcode from xf_vipmacaddress where xf_macaddress = 'AA:02'"));
            // A 7-digit mobile fails with 2010 and an empty MAC with 1009.
            Assert.Equal("2010", Code(() => WebServiceLogic.GetVipBaseInfoByMobile("1380000", "AA:03", "M01")));
            Assert.Equal("1009", Code(() => WebServiceLogic.GetVipBaseInfoByMobile("13800000903", "", "M01")));
            // AA:01 already belongs to the first member, so a different mobile with it throws.
            Assert.ThrowsAny<EX>(() => WebServiceLogic.GetVipBaseInfoByMobile("13800000903", "AA:01", "M01"));
            // A known mobile with a new MAC binds that address too, so one member can hold several
            // addresses.
            WebServiceLogic.GetVipBaseInfoByMobile("13800000901", "AA:09", "M01");
            Assert.Equal(code, Db.Value("select xf_vipcode from xf_vipmacaddress where xf_macaddress = 'AA:09'"));
        }

        /// <summary>
        /// Writes a bonus-ledger row in C01 directly, skipping the sale path; action defaults to S
        /// and xf_txdate is the day of when.
        /// </summary>
        private static void Sale(string id, string code, string store, decimal amount, decimal bonus, DateTime when, string action = "S")
        {
            Db.Exec("insert into xf_bonusledger (xf_bonusledgerid, xf_vipcode, eb_circleid, eb_storeid, xf_action, xf_amount, xf_bonus, xf_txdate, xf_txdatetime) values (?, ?, 'C01', ?, ?, ?, ?, ?, ?)",
                id, code, store, action, amount, bonus, when.Date, when);
        }

        /// <summary>A sale paid in cash, as the till sends it.</summary>
        private static void Buy(string doc, string code, string store, decimal amount, DateTime when)
        {
            // One item and one CASH tender, both for the full amount, with the time sent as
            // yyyyMMddHHmmss.
            WebServiceLogic.Consume_WebService(new SalesData_WebService { VipCode = code, StoreId = store, TillId = "T1", DocNo = doc, TxDateTime = when.ToString("yyyyMMddHHmmss"),
                ItemList = new List<Item_SalesData_WebService> { new Item_SalesData_WebService { ItemNo = "I", ItemQty = 1, ItemTotalAmount = amount } },
                TenderList = new List<Tender_SalesData_WebService> { new Tender_SalesData_WebService { TenderId = "CASH", TenderAmount = amount } } });
        }

        [Fact]
        public void MemberPortrait()
        {
            Setup();
            Db.Clear("eb_store", "eb_catalog", "eb_brand");
            // Catalog IDs and names are deliberately crossed with the brand rows so the favourite
            // must come from the purchases, not from the first row.
            Db.Exec("insert into eb_catalog (eb_catalogid, eb_desc) values ('CA', 'Fashion'), ('CB', 'Food')");
            Db.Exec("insert into eb_brand (eb_brandid, eb_name) values ('BA', 'Brand B'), ('BB', 'Brand A')");
            // The favourite catalog and brand (S1's) come last in their tables.
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_catalogid, eb_brandid) values ('S1', 'M01', 'CB', 'BB'), ('S2', 'M01', 'CA', 'BA')");
            // Time bands hold times of day as HHmmss numbers: Morning covers 0 to 115959 and
            // Afternoon 120000 to 235959.
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci, eb_seq) values ('BusinessHours', 0, 115959, 'Morning', 1), ('BusinessHours', 120000, 235959, 'Afternoon', 2)");
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci) values ('xingzuo', 1222, 2000, 'Capricorn'), ('xingzuo', 321, 419, 'Aries')");
            Db.Exec("insert into eb_dmtable_date (eb_from, eb_zodiac) values (?, 'Horse')", new DateTime(1990, 4, 1));
            string code = Create("13800001001");
            // A birthday exactly 30 years ago gives XF_AGE 30.
            Db.Exec("update xf_vip set eb_birthday = ?, xf_job = 'Teacher' where xf_vipcode = ?", DateTime.Today.AddYears(-30), code);
            // The purchasing power expected below, 250, matches 1000 / 4 from the eb_amount and
            // eb_count written here.
            Db.Exec("update xf_vipcardlist set eb_count = 4, eb_amount = 1000 where xf_vipcode = ?", code);
            // S1 (Food, Brand A) gets 100 at 09:00 and 200 at 10:00; S2 (Fashion) gets 700 at
            // 15:00.
            Buy("s1", code, "S1", 100, DateTime.Today.AddHours(9));
            Buy("s2", code, "S1", 200, DateTime.Today.AddHours(10));
            Buy("s3", code, "S2", 700, DateTime.Today.AddHours(15));
            Sale("s4", code, "S2", 999, 0, DateTime.Today.AddHours(15), "B"); // a ledger row of another action at S2 counts for nothing

            var data = VIPLogic.GetVip_EcologicalPortraitData(code, "C01");
            Assert.Equal(30, data.XF_AGE);
            Assert.Equal("Teacher", data.XF_JOB);
            Assert.Equal(250m, data.XF_PURCHASINGPOWER);
            // Food is the favourite with two visits although Fashion has the larger amount, 700
            // against 300.
            Assert.Equal("Food", data.XF_SHOPPINGCATALOGDESC);
            Assert.Equal("Brand A", data.XF_SHOPPINGBRANDNAME);
            // Amounts per catalog are listed largest first: Fashion 700, then Food 100 + 200 =
            // 300, with the 999 row of action B left out.
            Assert.Equal("Fashion:700|Food:300", string.Join("|", data.Vip_ShoppingCatalogAmount.Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + Convert.ToDecimal(r[1]).ToString("0"))));
            Assert.Equal("Food:2|Fashion:1", string.Join("|", VIPLogic.GetVip_ShoppingCatalogCount(code, "C01").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + r[1])));
            // The 09:00 and 10:00 sales fall in Morning and the 15:00 sale in Afternoon.
            Assert.Equal("Morning:2|Afternoon:1", string.Join("|", VIPLogic.GetVip_ShoppingTimeCount(code, "C01").Rows.Cast<System.Data.DataRow>().Select(r => r["eb_desci"] + ":" + r["xf_timecount"])));

            Assert.Equal("Capricorn", VIPLogic.GetConstellationZodiac(new DateTime(1990, 1, 5), VipConstellationZodiac.Constellation));
            Assert.Equal("Aries", VIPLogic.GetConstellationZodiac(new DateTime(1990, 4, 1), VipConstellationZodiac.Constellation));
            Assert.Equal("Horse", VIPLogic.GetConstellationZodiac(new DateTime(1990, 4, 1), VipConstellationZodiac.Zodiac));
            // DateTime.MinValue counts as no birthday and fails with 1009.
            Assert.Equal("1009", Code(() => VIPLogic.GetConstellationZodiac(DateTime.MinValue, VipConstellationZodiac.Zodiac)));

            // The second member exists only so the precision filter has a row to leave out.
            string other = Create("13800001002");
            // The condition's Field is used with the alias v, and the result carries the member's
            // grade.
            var precision = VIPLogic.GetVipPrecisionData(new List<MemoryCondition> { new MemoryCondition { Field = "v.xf_vipcode", Logic = MLogic.and, Operator = MOperator.Equal, Type = MType.String, value = code } }, "C01");
            Assert.Equal(code + "|G1", string.Join(",", precision.Select(p => p.XF_VIPCODE + "|" + p.XF_GRADE)));
            // A condition with an empty value fails with 1009; the portrait for circle C02, where
            // the member has no card, fails with 1003, and an empty circle for the time count with
            // 1009.
            Assert.Equal("1009", Code(() => VIPLogic.GetVipPrecisionData(new List<MemoryCondition> { new MemoryCondition { Field = "xf_vipcode", value = "" } }, "C01")));
            Assert.Equal("1003", Code(() => VIPLogic.GetVip_EcologicalPortraitData(code, "C02")));
            Assert.Equal("1009", Code(() => VIPLogic.GetVip_ShoppingTimeCount(code, "")));
        }

        [Fact]
        public void MergeMembers()
        {
            Setup();
            string keep = Create("13800001101");
            string a = Create("13800001102");
            string b = Create("13800001103");
            // a and b are merged into keep in one call with the user, mall and remark.
            Assert.True(VIPLogic.MergeVip(keep, new List<string> { a, b }, "u7", "M01", "same person"));
            // One merge row per merged member, keyed on the kept code.
            Assert.Equal(a + "," + b, Db.Value("select group_concat(xf_bemergevipcode order by xf_bemergevipcode separator ',') from xf_vipmergelist where xf_mergevipcode = ?", keep));
            // Each merged member adds a txtype 13 ledger row to the kept member, stamped with its
            // grade G1.
            Assert.Equal("2", Db.Value("select count(*) from xf_vipledger where xf_txtype = '13' and xf_vipcode = ? and xf_grade = 'G1'", keep));
            Assert.Equal(2, VIPLogic.GetVipBaseInfo(keep, "M01").XF_VIPMERGE_LIST.Count);

            // Merging a member into itself 1003, an empty list 1009, unknown mall 10001.
            Assert.Equal("1003", Code(() => VIPLogic.MergeVip(keep, new List<string> { keep }, "u7", "M01", "")));
            Assert.Equal("1009", Code(() => VIPLogic.MergeVip(keep, new List<string>(), "u7", "M01", "")));
            Assert.Equal("10001", Code(() => VIPLogic.MergeVip(keep, new List<string> { a }, "u7", "M99", "")));
            // An inactive member to merge gives 2037.
            Db.Exec("update xf_vip set xf_active = '0' where xf_vipcode = ?", b);
            Assert.Equal("2037", Code(() => VIPLogic.MergeVip(keep, new List<string> { b }, "u7", "M01", "")));
            // A frozen kept member gives 2036.
            Db.Exec("update xf_vipcardlist set eb_isfreeze = '1' where xf_vipcode = ?", keep);
            Assert.Equal("2036", Code(() => VIPLogic.MergeVip(keep, new List<string> { a }, "u7", "M01", "")));
        }

        [Fact]
        public void MemberBarCode()
        {
            Setup();
            Db.Clear("eb_weixin_verification");
            string code = Create("13800001201");
            // The code returned is 16 characters long, and UseBarCodeVerification maps it back to
            // the member.
            string bar = WebServiceLogic.GetBarCodeVerification(code);
            Assert.Equal(16, bar.Length);
            Assert.Equal(code, VIPLogic.UseBarCodeVerification(bar));
            // The bar code stands for the member's mobile in the member search.
            Assert.Equal(code, VIPLogic.GetVipDis("M01", "", "", "", bar, "").Single().XF_VIPCODE);
            // With VIP_VipCode_Minute at -1 a freshly made code is already out of date, so using
            // it returns null.
            Db.Exec("insert into eb_params (str_key, str_value) values ('VIP_VipCode_Minute', '-1')");
            string old = WebServiceLogic.GetBarCodeVerification(code);
            Assert.Null(VIPLogic.UseBarCodeVerification(old));
            // An empty code 1009; a bar code for an unknown member 2001.
            Assert.Equal("1009", Code(() => VIPLogic.UseBarCodeVerification("")));
            Assert.Equal("2001", Code(() => WebServiceLogic.GetBarCodeVerification("NOSUCH")));
        }

        [Fact]
        public void WifiVisit()
        {
            Setup();
            Db.Clear("xf_vipmacaddress", "xf_vipmactimes");
            string code = Create("13800001301");
            // The address must first be tied to the member by a lookup, or VipMACRecord records
            // nothing.
            WebServiceLogic.GetVipBaseInfoByMobile("13800001301", "BB:01", "M01");
            WebServiceLogic.VipMACRecord("BB:01", "P01", 3);
            WebServiceLogic.VipMACRecord("BB:01", "P02", 2);
            // 3 + 2 = 5 visits over two rows, one per place ID, both for the member.
            Assert.Equal(code + "|5|2", Db.Value("select max(xf_vipcode) || '|' || cast(sum(xf_times) as int) || '|' || count(distinct xf_mallid) from xf_vipmactimes where xf_macaddress = 'BB:01'"));
            // An unknown address records nothing.
            WebServiceLogic.VipMACRecord("BB:99", "P01", 1);
            // The unknown address leaves the table at the two rows written above.
            Assert.Equal("2", Db.Value("select count(*) from xf_vipmactimes"));
        }

        private static XF_VIPGRADE NewGrade(string grade, int seq)
        {
            // A grade with period 2, continued amount 500 and default ratio 10 to 1, effective
            // today in C01.
            return new XF_VIPGRADE { XF_GRADE = grade, XF_DESCI = "Grade " + grade, XF_SEQ = seq, XF_PERIOD = 2, EB_CIRCLEID = "C01", XF_EFFECTIVE_DATE = DateTime.Today, XF_CONTINUEDAMT = 500, XF_DEFAULTAMT = 10, XF_DEFAULTBONUS = 1 };
        }

        [Fact]
        public void SetUpGrades()
        {
            Setup();
            Db.Clear("eb_store", "eb_floor", "eb_userinfo", "eb_data_role_detail", "eb_catalog");
            Db.Exec("insert into eb_floor (eb_floorid, eb_buildingid) values ('F1', 'B1'), ('F2', 'B2')");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_name, eb_floorid) values ('S1', 'M01', 'Shop one', 'F1'), ('S2', 'M01', 'Shop two', 'F2')");
            Db.Exec("insert into eb_catalog (eb_catalogid, eb_desc) values ('CA', 'Food')");
            // admin has level 1 and no data role; clerk's role R1 names store S1 only; mgr's role
            // R2 names mall M01 and circle C01 with * for floor and building.
            Db.Exec("insert into eb_userinfo (str_user_code, int_level, eb_datapermit) values ('admin', 1, null), ('clerk', 2, 'R1'), ('mgr', 2, 'R2')");
            Db.Exec("insert into eb_data_role_detail (eb_role_code, eb_storeid, eb_floorid, eb_buildingid, eb_mallid, eb_circleid) values ('R1', 'S1', '-', '-', '-', '-'), ('R2', '-', '*', '*', 'M01', 'C01')");

            // G3 gets ratios for stores S1 and S2, catalog CA and category K1.
            var stores = new List<XF_VIPGRADESTORE> { new XF_VIPGRADESTORE { XF_GRADE = "G3", EB_STOREID = "S1", XF_AMOUNT = 10, XF_BONUS = 2 }, new XF_VIPGRADESTORE { XF_GRADE = "G3", EB_STOREID = "S2", XF_AMOUNT = 20, XF_BONUS = 1 } };
            var catalogs = new List<XF_VIPGRADECATALOG> { new XF_VIPGRADECATALOG { XF_GRADE = "G3", XF_CATALOGCODE = "CA", XF_AMOUNT = 5, XF_BONUS = 1 } };
            var categories = new List<XF_VIPGRADECATEGORY> { new XF_VIPGRADECATEGORY { XF_GRADE = "G3", EB_CATEGORYID = "K1", XF_AMOUNT = 8, XF_BONUS = 1 } };
            Assert.True(GradeLogic.VipGradeModify(NewGrade("G3", 3), OperationEnum.Add, stores, categories, catalogs));
            var clerk = GradeLogic.GetVipGradeInfo("G3", "clerk");
            // The clerk sees both stores, but only S1 is marked as his to edit.
            Assert.Equal("S1|1,S2|0", string.Join(",", clerk.XF_VIPGRADESTORE_List.OrderBy(x => x.EB_STOREID).Select(x => x.EB_STOREID + "|" + x.XF_HASPERMIT)));
            // A rule naming mall M01 (any floor) grants each of its stores.
            Assert.Equal("S1|1,S2|1", string.Join(",", GradeLogic.GetVipGradeInfo("G3", "mgr").XF_VIPGRADESTORE_List.OrderBy(x => x.EB_STOREID).Select(x => x.EB_STOREID + "|" + x.XF_HASPERMIT)));
            // An edit writes only the fields it is given and replaces the ratio lists.
            Assert.True(GradeLogic.VipGradeModify(new XF_VIPGRADE { XF_GRADE = "G3", XF_DESCI = "Gold", XF_EFFECTIVE_DATE = DateTime.Today }, OperationEnum.Edit, stores.Take(1).ToList(), new List<XF_VIPGRADECATEGORY>(), catalogs));
            // The edit set only the description and date, so seq 3 and continued 500 stay; S2 and
            // K1 are gone because the lists passed replaced the old ones.
            var admin = GradeLogic.GetVipGradeInfo("G3", "admin");
            Assert.Equal("Gold|3|500", admin.XF_VIPGRADE.XF_DESCI + "|" + admin.XF_VIPGRADE.XF_SEQ.ToString("0") + "|" + admin.XF_VIPGRADE.XF_CONTINUEDAMT.ToString("0"));
            // The store name and catalog description are filled in from eb_store and eb_catalog.
            Assert.Equal("S1|Shop one|1", string.Join(",", admin.XF_VIPGRADESTORE_List.Select(x => x.EB_STOREID + "|" + x.XF_STORENAME + "|" + x.XF_HASPERMIT)));
            Assert.Equal("Food|0", admin.XF_VIPGRADECATALOG_List.Single().EB_CATALOGDESCI + "|" + admin.XF_VIPGRADECATEGORY_List.Count);

            // Type 1 rules carry a date range, while type 0 uses quantity and format; each rule
            // here gets 3, M and 100.
            Func<string, string, XF_VIPGRADE_UPGRADE> up = (id, type) => new XF_VIPGRADE_UPGRADE { XF_UPGRADE_ID = id, XF_DESCI = "d", XF_UPGRADE_TYPE = type, EB_CIRCLEID = "C01", XF_GRADE = "G3", XF_UPGRADE_ORDER = id,
                EB_UPGRADE_EFFECTDATE = new DateTime(2024, 1, 1), EB_UPGRADE_EXPIRATIONDATE = new DateTime(2024, 3, 2), XF_QTY = 3, XF_DATA_FORMAT = "M", XF_UPGRADEAMT = 100 };
            Assert.True(GradeLogic.VipGrade_UpGradeModify(up("U1", "1"), OperationEnum.Add));
            Assert.True(GradeLogic.VipGrade_UpGradeModify(up("U2", "0"), OperationEnum.Add));
            var edit = up("U1", "1");
            edit.XF_UPGRADEAMT = 200;
            // The edit replaces the amount 100 with 200, and U2 is added and then deleted, so only
            // U1 remains.
            Assert.True(GradeLogic.VipGrade_UpGradeModify(edit, OperationEnum.Edit));
            Assert.True(GradeLogic.VipGrade_UpGradeModify(up("U2", "0"), OperationEnum.Delete));
            // A date-range rule's last day counts to its last second.
            Assert.Equal("U1:200:2024-03-02 23:59:59", string.Join(",", GradeLogic.GetVipGradeInfo("G3", "admin").XF_VIPGRADE_UPGRADE.Select(u => u.XF_UPGRADE_ID + ":" + u.XF_UPGRADEAMT.ToString("0") + ":" + u.EB_UPGRADE_EXPIRATIONDATE.ToString("yyyy-MM-dd HH:mm:ss"))));
        }

        [Fact]
        public void SetUpGrades_Errors()
        {
            Setup();
            var none = new List<XF_VIPGRADESTORE>();
            Func<XF_VIPGRADE, OperationEnum, List<XF_VIPGRADESTORE>, bool, string> fail = (g, op, stores, old) =>
                Assert.ThrowsAny<EX>(() => GradeLogic.VipGradeModify(g, op, stores, new List<XF_VIPGRADECATEGORY>(), new List<XF_VIPGRADECATALOG>(), old)).Code;
            // Empty description 1003; an existing grade 5008; seq 2 already taken by G2 5007;
            // deleting G1 5009; the old-standard flag with no day standard 5004; a store ratio for
            // S1 5016.
            Assert.Equal("1003", fail(new XF_VIPGRADE { XF_GRADE = "G5", XF_DESCI = "" }, OperationEnum.Add, none, false));
            Assert.Equal("5008", fail(NewGrade("G1", 9), OperationEnum.Add, none, false));
            Assert.Equal("5007", fail(NewGrade("G5", 2), OperationEnum.Add, none, false));
            Assert.Equal("5009", fail(NewGrade("G1", 1), OperationEnum.Delete, none, false));
            Assert.Equal("5004", fail(NewGrade("G5", 5), OperationEnum.Add, none, true));
            Assert.Equal("5016", fail(NewGrade("G5", 5), OperationEnum.Add, new List<XF_VIPGRADESTORE> { new XF_VIPGRADESTORE { XF_GRADE = "G5", EB_STOREID = "S1" } }, false));
            // The failed adds left G1 as its only row and wrote no G5.
            Assert.Equal("1", Db.Value("select count(*) from xf_vipgrade where xf_grade = 'G1'"));
            Assert.Null(Db.Value("select xf_grade from xf_vipgrade where xf_grade = 'G5'"));

            Func<XF_VIPGRADE_UPGRADE, string> upFail = u => Assert.ThrowsAny<EX>(() => GradeLogic.VipGrade_UpGradeModify(u, OperationEnum.Add)).Code;
            // Every rule built here has order 1 for G2; only the ID, type, quantity and format
            // vary.
            Func<string, string, decimal, string, XF_VIPGRADE_UPGRADE> up = (id, type, qty, format) => new XF_VIPGRADE_UPGRADE { XF_UPGRADE_ID = id, XF_DESCI = "d", XF_UPGRADE_TYPE = type, EB_CIRCLEID = "C01", XF_GRADE = "G2", XF_UPGRADE_ORDER = "1", XF_QTY = qty, XF_DATA_FORMAT = format };
            // Empty ID 1009; type 2 5018; quantity 0 5019; format W 5020; a type 1 rule with no
            // dates 5021.
            Assert.Equal("1009", upFail(up("", "0", 1, "D")));
            Assert.Equal("5018", upFail(up("U9", "2", 1, "D")));
            Assert.Equal("5019", upFail(up("U9", "0", 0, "D")));
            Assert.Equal("5020", upFail(up("U9", "0", 1, "W")));
            Assert.Equal("5021", upFail(up("U9", "1", 0, null)));
            Assert.True(GradeLogic.VipGrade_UpGradeModify(up("U9", "0", 1, "D"), OperationEnum.Add));
            // The same ID again gives 5017, and a new ID that differs from U9 in nothing else
            // gives 5022.
            Assert.Equal("5017", upFail(up("U9", "0", 1, "D")));
            Assert.Equal("5022", upFail(up("U8", "0", 1, "D")));
            // An unknown grade's info fails with 1003.
            Assert.Equal("1003", Code(() => GradeLogic.GetVipGradeInfo("G9", "admin")));
        }

        /// <summary>
        /// G1 &lt; G2 &lt; G3 with the old standards (day, N days, one year) by amount; bonus standards out of reach.
        /// </summary>
        private static void Standards()
        {
            // G3 is added with continued 2000 and standards 5000, 3000 and 4000; G2 is edited to
            // continued 1000 with 500, 800 and 1000.
            Grade("G3", 3, "C01", 2000, 5000, 3000, 4000);
            Grade("G2", 2, "C01", 1000, 500, 800, 1000, OperationEnum.Edit);
            // The N-day window is 30 days, and sales up to 366 days back count.
            Db.Exec("insert into eb_params (str_key, str_value) values ('VIP_UpGradeToDays', '30'), ('Consume_MaxDay', '366')");
            Db.Clear("eb_store");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid) values ('S1', 'M01')");
            // Repeats Setup's InRequest call now that G2 and G3 have changed.
            Db.InRequest(Public.ClearCompleteData);
        }

        private static Vip_SalesData SaleOf(decimal amount)
        {
            // A sale at S1 in M01 made now, for the given amount.
            return new Vip_SalesData { MallId = "M01", StoreId = "S1", TxDateTime = DateTime.Now, TotalAmount = amount };
        }

        [Fact]
        public void UpgradeMember_Old()
        {
            Setup();
            Standards();
            string code = Create("13800001401");
            var vip = VIPLogic.GetVipBaseInfo(code, "M01");
            var config = GradeLogic.GetUpgradeConfig(vip, SaleOf(0));
            // The config lists only the grades above the card's G1, highest first.
            Assert.Equal("G3,G2", string.Join(",", config.VipUpGradeDataList.Select(g => g.GradeID)));
            string reason = "";
            // 600 reaches G2's day standard of 500 but not G3's 5000.
            Assert.Equal("G2", GradeLogic.GetUpGrade_Old(vip, SaleOf(600), 0, config, ref reason));
            Assert.Equal("0", reason);
            // Only spend within the last 30 days counts toward the N-day standard.
            Buy("o0", code, "S1", 750, DateTime.Today.AddDays(-60));
            Assert.Equal("", AlgorithmCtl.GetUpGrade_Old(vip, SaleOf(100), 0, config, ref reason));
            // The 750 from 10 days ago is inside the window: 750 + 100 = 850 reaches G2's 800 but
            // not G3's 3000.
            Buy("o1", code, "S1", 750, DateTime.Today.AddDays(-10));
            Assert.Equal("G2", GradeLogic.GetUpGrade_Old(vip, SaleOf(100), 0, config, ref reason));
            Assert.Equal("2", reason);
            // A merged member's spend is added.
            Db.Exec("delete from xf_bonusledger");
            string merged = Create("13800001402");
            Assert.True(VIPLogic.MergeVip(code, new List<string> { merged }, "u", "M01", ""));
            vip = VIPLogic.GetVipBaseInfo(code, "M01");
            // 2000 + 2000 + 100 = 4100 in the year; without the merged 2000 the total would be
            // 2100, below G3's 4000.
            Buy("o2", code, "S1", 2000, DateTime.Today.AddDays(-100));
            Buy("o3", merged, "S1", 2000, DateTime.Today.AddDays(-200));
            Assert.Equal("G2", GradeLogic.GetUpGrade_Old(vip, SaleOf(100), 0, config, ref reason));
            Assert.Equal("4", reason);
            Db.Exec("insert into eb_params (str_key, str_value) values ('VIPGrade_UpGradeSetting', 'JumpGrade')");
            // JumpGrade lets the 4100 take the card past G2 straight to G3.
            Assert.Equal("G3", GradeLogic.GetUpGrade_Old(vip, SaleOf(100), 0, config, ref reason));
            Db.Exec("update eb_params set str_value = '1' where str_key = 'VIP_UpGradeToDays'");
            // With the window cut to 1 day the call fails with 1002, and an unknown mall for the
            // config with 10001.
            Assert.Equal("1002", Code(() => GradeLogic.GetUpGrade_Old(vip, SaleOf(1), 0, config, ref reason)));
            Assert.Equal("10001", Code(() => GradeLogic.GetUpgradeConfig(vip, new Vip_SalesData { MallId = "M99" })));
        }

        [Fact]
        public void UpgradeMember()
        {
            Setup();
            Standards();
            // A rule with no format is type 1, a date-range rule; the others are type 0 with
            // quantity 3 in their format; the 99999 bonus keeps only amounts in play.
            Func<string, string, string, decimal, string, DateTime, DateTime, XF_VIPGRADE_UPGRADE> rule = (id, grade, format, amount, jump, from, to) => new XF_VIPGRADE_UPGRADE
            {
                XF_UPGRADE_ID = id, XF_DESCI = id, XF_UPGRADE_ORDER = id, XF_GRADE = grade, EB_CIRCLEID = "C01", XF_UPGRADE_TYPE = format == null ? "1" : "0", XF_DATA_FORMAT = format, XF_QTY = 3,
                XF_UPGRADEAMT = amount, XF_UPGRADEBONUS = 99999, XF_ISJUMPGRADE = jump, EB_UPGRADE_EFFECTDATE = from, EB_UPGRADE_EXPIRATIONDATE = to
            };
            string code = Create("13800001501");
            var vip = VIPLogic.GetVipBaseInfo(code, "M01");
            string reason = "";
            // With no upgrade rules yet, 400 upgrades nothing.
            Assert.Equal("", GradeLogic.GetUpGrade(vip, SaleOf(400), 0, ref reason));
            var year = new DateTime(DateTime.Today.Year, 1, 1);
            // U2 asks 500 over D for G2, U3 5000 over M for G3, and U4 8000 across this calendar
            // year for G3 as a jump rule.
            Assert.True(new[] { rule("U2", "G2", "D", 500, "0", DateTime.MinValue, DateTime.MinValue), rule("U3", "G3", "M", 5000, "0", DateTime.MinValue, DateTime.MinValue),
                rule("U4", "G3", null, 8000, "1", year, year.AddYears(1).AddDays(-1)) }.All(r => GradeLogic.VipGrade_UpGradeModify(r, OperationEnum.Add)));
            // 400 still misses U2's 500.
            Assert.Equal("", GradeLogic.GetUpGrade(vip, SaleOf(400), 0, ref reason));
            // G3's month rule is met but G2 lies between, and only jump rules may skip it. (Ledger rows by hand: a sale would upgrade the card itself.)
            Sale("n1", code, "S1", 4600, 0, DateTime.Today.AddDays(-1));
            // 4600 + 600 = 5200 meets U3's 5000, yet the answer is G2 through U2 (also met, 5200 ≥
            // 500) because U3 may not skip G2.
            Assert.Equal("G2", AlgorithmCtl.GetUpGrade(vip, SaleOf(600), 0, ref reason));
            Assert.Equal("U2", reason);
            // The row is dated the second day of the year unless that is after today, so it never
            // lies in the future; the year total becomes 4600 + 3000 + 600 = 8200 ≥ 8000, meeting
            // jump rule U4.
            Sale("n2", code, "S1", 3000, 0, year.AddDays(1) < DateTime.Today ? year.AddDays(1) : DateTime.Today);
            Assert.Equal("G3", GradeLogic.GetUpGrade(vip, SaleOf(600), 0, ref reason));
            Assert.Equal("U4", reason);

            // ChangeGradeTrans returns the statements, and TransRunQuery runs them together.
            Assert.True(DBHelper.dataaccess.TransRunQuery(GradeLogic.ChangeGradeTrans(vip, "G3", "u", "M01", "up", reason, VipGradeEnum.UpGrade)));
            // The new expiry is one year from today, read back with a midnight time.
            Assert.Equal("G3|" + DateTime.Today.AddYears(1).ToString("yyyy-MM-dd") + " 00:00:00", Db.Value("select xf_grade || '|' || xf_expirydate from xf_vipcardlist where xf_vipcode = ?", code));
            Assert.Equal("G1|G3|U4", Db.Value("select xf_original || '|' || xf_target || '|' || xf_reason from xf_vipledger where xf_txtype = '1'"));
            // A downgrade to G2 is ledgered as txtype 2 from G3.
            Assert.True(GradeLogic.ChangeGrade(code, "G2", "u", "M01", "down", VipGradeEnum.DownGrade));
            Assert.Equal("G3|G2", Db.Value("select xf_original || '|' || xf_target from xf_vipledger where xf_txtype = '2'"));
            // Upgrading to G3 with an empty remark gives 1003, and an unknown target grade 5006.
            Assert.Equal("1003", Code(() => GradeLogic.ChangeGrade(code, "G3", "u", "M01", "", VipGradeEnum.UpGrade)));
            Assert.Equal("5006", Code(() => GradeLogic.ChangeGrade(code, "G9", "u", "M01", "", VipGradeEnum.ChangeGrade)));
            // A card on an unknown grade also makes GetUpGrade fail with 5006.
            vip.XF_VIPCARD.XF_GRADE = "G9";
            Assert.Equal("5006", Code(() => GradeLogic.GetUpGrade(vip, SaleOf(1), 0, ref reason)));
        }

        /// <summary>
        /// Makes a member whose sale six months back is still within 366 days, then sets its grade
        /// and makes its year run out yesterday.
        /// </summary>
        private static string Expired(string mobile, string grade, decimal spend)
        {
            string code = Create(mobile);
            Buy("e" + mobile, code, "S1", spend, DateTime.Today.AddMonths(-6));
            Db.Exec("update xf_vipcardlist set xf_grade = ?, xf_effectdate = ?, xf_expirydate = ? where xf_vipcode = ?", grade, DateTime.Today.AddYears(-1), DateTime.Today.AddDays(-1), code);
            return code;
        }

        [Fact]
        public void RenewDowngradeActivate()
        {
            Setup();
            Standards();
            // low has G2 with 300 and kept G2 with 1500, against G2's continued 1000; jump has G3
            // with 300, against 2000; fresh never expires.
            string low = Expired("13800001601", "G2", 300);
            string kept = Expired("13800001602", "G2", 1500);
            string jump = Expired("13800001603", "G3", 300);
            string fresh = Create("13800001604");
            // Codes rise with creation, so the descending order is jump, kept, low; fresh is not
            // expired and both is created only afterwards.
            Assert.Equal(new[] { jump, kept, low }, VIPLogic.GetExpiredVip().Select(v => v.XF_VIP.XF_VIPCODE).OrderByDescending(c => c).ToArray());
            string both = Expired("13800001605", "G2", 300);
            // both (300) absorbs fresh (700), reaching 300 + 700 = 1000.
            Buy("m1", fresh, "S1", 700, DateTime.Today.AddMonths(-6));
            Assert.True(VIPLogic.MergeVip(both, new List<string> { fresh }, "u", "M01", ""));
            bool continued = false;
            Assert.True(GradeLogic.ContinuedOrDownGrade(ref continued, "", "", ""));
            // low falls to G1, kept renews G2, jump drops one step to G2, fresh stays G1, and both
            // renews G2 with the merged spend.
            Assert.Equal("G1|G2|G2|G1|G2", string.Join("|", new[] { low, kept, jump, fresh, both }.Select(c => Card("xf_grade", c))));
            Assert.Equal(DateTime.Today.AddYears(1), Convert.ToDateTime(Card("xf_expirydate", kept)));
            // Called with empty strings, ContinuedOrDownGrade writes the renewal as txtype 5 by
            // admin at M01; its first field is the fixed remark.
            Assert.Equal("续卡|5|admin|M01", Db.Value("select eb_remark || '|' || xf_txtype || '|' || eb_createby || '|' || eb_mallid from xf_vipledger where xf_vipcode = ? and xf_txtype <> '7'", kept));
            // low's downgrade row has txtype 2 with its own fixed remark.
            Assert.Equal("降级|2", Db.Value("select eb_remark || '|' || xf_txtype from xf_vipledger where xf_vipcode = ? and xf_txtype <> '7'", low));
            // After the run no expired card is left.
            Assert.Empty(VIPLogic.GetExpiredVip());

            // With JumpGrade a card drops straight to the highest grade its spend renews.
            Db.Exec("insert into eb_params (str_key, str_value) values ('VIPGrade_UpGradeSetting', 'JumpGrade')");
            // jump is put back on an expired G3 so it can be activated by hand under JumpGrade.
            Db.Exec("update xf_vipcardlist set xf_grade = 'G3', xf_effectdate = ?, xf_expirydate = ? where xf_vipcode = ?", DateTime.Today.AddYears(-1), DateTime.Today.AddDays(-1), jump);
            Assert.True(GradeLogic.ActivatingVipCard(ref continued, jump, "u", "M01", "back"));
            // continued comes back false and the card ends on G1.
            Assert.False(continued);
            Assert.Equal("G1", Card("xf_grade", jump));
            Db.Exec("update xf_vipcardlist set xf_effectdate = ?, xf_expirydate = ? where xf_vipcode = ?", DateTime.Today.AddYears(-1), DateTime.Today.AddDays(-1), kept);
            // kept's 1500 still meets G2's 1000, so activation renews it and continued comes back
            // true.
            Assert.True(GradeLogic.ActivatingVipCard(ref continued, kept, "u", "M01", "back"));
            Assert.True(continued);

            // A card that has not expired fails activation with 2033; an unknown mall for
            // GetExpiredVip gives 10001, and an expired frozen card 2034.
            Assert.Equal("2033", Code(() => GradeLogic.ActivatingVipCard(ref continued, fresh, "u", "M01", "")));
            Assert.Equal("10001", Code(() => VIPLogic.GetExpiredVip(fresh, "M99")));
            Db.Exec("update xf_vipcardlist set eb_isfreeze = '1', xf_expirydate = ? where xf_vipcode = ?", DateTime.Today.AddDays(-1), fresh);
            Assert.Equal("2034", Code(() => VIPLogic.GetExpiredVip(fresh, "M01")));
        }
    }
}
