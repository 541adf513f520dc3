using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CRM3_0.Model;
using EB_CORE;
using EBLibrary;
using VIPCoreLibrary.Enum;
using VIPCoreLibrary.WebServiceManage;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    public class SharedServicesTests
    {
        private static string Code(Exception ex)
        {
            return (ex as EX)?.Code;
        }

        [Fact]
        public void BuffetBonus_J39()
        {
            Db.Clear("xf_vipmedialist", "eb_vipbuffetbonus");
            Db.Exec("insert into xf_vipmedialist (xf_vipcode, eb_mediaid, xf_mediabusinessid, xf_type) values (?, ?, ?, ?)", "V001", "OPEN1", "APP1", "WX");

            Assert.True(WxServiceLogic.VipBuffetBonus("M01", "OPEN1", "APP1", "a.jpg", "b.jpg", "", "", "", "", "wx"));
            Assert.True(WxServiceLogic.VipBuffetBonus("M01", "OPEN1", "APP1", "c.jpg", "", "", "a.jpg", "", "", "wx"));

            DataTable rows = Db.Rows("select * from eb_vipbuffetbonus order by eb_image1");
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("V001", rows.Rows[0]["xf_vipcode"]);
            Assert.Equal("M01", rows.Rows[0]["eb_mallid"]);
            Assert.Equal("0", rows.Rows[0]["eb_status"]);
            Assert.Equal("1", rows.Rows[0]["eb_show"]);
            Assert.Equal("b.jpg", rows.Rows[0]["eb_image2"]);
            Assert.Equal("a.jpg", rows.Rows[1]["eb_oldimage1"]);
            Assert.Equal(32, rows.Rows[0]["buffetcode"].ToString().Length);

            Assert.Equal("2051", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipBuffetBonus("M01", "OPEN1", "APP1", "", "", "", "", "", "", "wx"))));
            Assert.Equal("2001", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipBuffetBonus("M01", "OPEN9", "APP1", "a.jpg", "", "", "", "", "", "wx"))));
            Assert.Equal("1009", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipBuffetBonus("", "OPEN1", "APP1", "a.jpg", "", "", "", "", "", "wx"))));
        }

        [Fact]
        public void ActiveApply_J40()
        {
            Db.Clear("xf_vipmedialist", "xf_vip", "xf_vipmobilelist", "eb_active", "eb_activeapply");
            Db.Exec("insert into xf_vipmedialist (xf_vipcode, eb_mediaid, xf_mediabusinessid, xf_type) values (?, ?, ?, ?)", "V001", "OPEN1", "APP1", "WX");
            Db.Exec("insert into xf_vipmedialist (xf_vipcode, eb_mediaid, xf_mediabusinessid, xf_type) values (?, ?, ?, ?)", "V002", "OPEN2", "APP1", "WX");
            Db.Exec("insert into xf_vip (xf_vipcode, xf_active) values (?, ?)", "V001", "1");
            Db.Exec("insert into xf_vip (xf_vipcode, xf_active) values (?, ?)", "V002", "1");
            Db.Exec("insert into xf_vipmobilelist (xf_vipcode, eb_mobile) values (?, ?)", "V001", "13800000001");
            Db.Exec("insert into xf_vipmobilelist (xf_vipcode, eb_mobile) values (?, ?)", "V001", "13800000002");
            Db.Exec("insert into xf_vipmobilelist (xf_vipcode, eb_mobile) values (?, ?)", "V002", "13800000003");
            Db.Exec("insert into eb_active (eb_activeid, eb_starttime) values (?, ?)", "A1", DateTime.Now.AddDays(3));
            Db.Exec("insert into eb_active (eb_activeid, eb_starttime) values (?, ?)", "A0", DateTime.Now.AddDays(-1));

            Assert.True(WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000001", "OPEN1", "APP1", "wx"));
            Assert.True(WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000002", "OPEN1", "APP1", "wx"));
            DataTable rows = Db.Rows("select * from eb_activeapply order by eb_mobile");
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("V001", rows.Rows[0]["xf_vipcode"]);
            Assert.Equal("A1", rows.Rows[1]["eb_activeid"]);
            Assert.Equal("wx", rows.Rows[1]["eb_createby"]);

            // the same mobile again, an event already begun, a mobile of another member, an unbound open id
            Assert.Equal("2049", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000001", "OPEN1", "APP1", "wx"))));
            Assert.Equal("2046", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A0", "M01", "13800000001", "OPEN1", "APP1", "wx"))));
            Assert.Equal("2005", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000003", "OPEN1", "APP1", "wx"))));
            Assert.Equal("2045", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000001", "OPEN9", "APP1", "wx"))));
            Assert.Equal("1009", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "", "OPEN1", "APP1", "wx"))));
            Db.Exec("update xf_vip set xf_active = '0' where xf_vipcode = 'V002'");
            Assert.Equal("2001", Code(Assert.ThrowsAny<Exception>(() => WxServiceLogic.VipActiveApplyWx("A1", "M01", "13800000003", "OPEN2", "APP1", "wx"))));
            Assert.Equal(2, Rows("select * from eb_activeapply").Count);
        }

        private static List<DataRow> Rows(string sql, params object[] values)
        {
            return Db.Rows(sql, values).Rows.Cast<DataRow>().ToList();
        }

        [Fact]
        public void SystemSettings_J43()
        {
            Db.Clear("eb_store", "eb_dmtable_number");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_name) values (?, ?, ?)", "S01", "M01", "Store one");
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci) values (?, ?, ?, ?)", "AGE", 20, 29, "twenties");
            Db.InRequest(Public.ClearCompleteData);
            Assert.Equal("M01", Public.GetMallID("S01"));
            Assert.Equal("twenties", Public.GetDmtable("AGE", 25));
            Assert.Null(Public.GetDmtable("AGE", 30));
        }
    }
}
