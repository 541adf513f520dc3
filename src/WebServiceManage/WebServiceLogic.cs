/*
 * Exposes the member, points, coupon, gift and verification-code operations as static web-service
 * entry points. Each method converts caller input into internal models, then either queries the
 * database directly or hands off to the member, ticket, bonus, gift and reward logic classes. Most
 * methods begin with Validation guards that stop the call with a message and an error code, then
 * resolve mall and circle ids from the store or mall master data served by Public. When a
 * "WebUser" thread item is present, its user id, source id and sometimes mall id replace the
 * values the caller passed. Writes are collected as TransParams lists and run through a single
 * DBHelper.dataaccess.TransRunQuery call, and work that must not interleave for one member or
 * ticket first takes a named lock from common.GetLocker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EB_CORE;
using EB_CORE.Transform;
using CRM3_0.Model;
using EBLibrary;
using EBLibrary.Validation;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.TicketManage;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.IntegralManage;

namespace VIPCoreLibrary.WebServiceManage
{
    /// <summary>
    /// Stateless holder of the service methods: it has no fields, so all shared state lives in
    /// DBHelper.dataaccess, the Public master-data caches, the per-thread "WebUser" item and the
    /// named locks handed out by common.GetLocker.
    /// </summary>
    public static class WebServiceLogic
    {
        #region 会员基础

        /// <summary>
        /// 查询会员基础资料
        /// </summary>
        /// <param name="MallId">项目号</param>
        /// <param name="CardNo">卡号</param>
        /// <param name="VipCode">会员编号</param>
        /// <param name="SurName">会员名称姓氏(有一条一条模糊匹配的功能)</param>
        /// <param name="Mobile">手机号</param>
        /// <param name="VipId">证件号码</param>
        /// <param name="IsThisCircle">是否本圈会员</param>
        /// <returns></returns>
        public static List<VIPCoreLibrary.ComboModel.Vip_ServiceData_WebService> GetVipDis_WebService(string MallId, string CardNo, string VipCode, string SurName, string Mobile, string VipId, bool IsThisCircle)
        {
            // Starts as an empty list, but it is replaced wholesale by the query result further
            // down, so this instance is never what the caller receives.
            List<VIPCoreLibrary.ComboModel.Vip_ServiceData_WebService> ReturnVipList = new List<VIPCoreLibrary.ComboModel.Vip_ServiceData_WebService>();

            DataAccess _dataaccess = DBHelper.dataaccess;

            // MallId is required because the circle id is derived from it, and that circle id
            // feeds both the IsThisCircle column and the optional circle filter.
            Validation.CheckExp(string.IsNullOrEmpty(MallId), "项目号不能为空", "10002");

            // At least one exact key must be supplied: card number, member code, mobile or id
            // number. A surname alone does not pass, so the partial-match name filter below can
            // only narrow a search that already has one of these keys.
            Validation.CheckExp(string.IsNullOrEmpty(CardNo) && string.IsNullOrEmpty(VipCode) && string.IsNullOrEmpty(Mobile) && string.IsNullOrEmpty(VipId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "CardNo或VipCode或Mobile或VipId"), "1009");

            // Translates the mall into its circle through the cached mall master data; an unknown
            // MallId fails here, before any SQL is built.
            string circleid = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;

            // Chooses the dialect by DBType. The MySQL text uses DATE_FORMAT, IFNULL, now() and a
            // @rownum user variable to number rows. The other text uses to_char, nvl, sysdate and
            // rownum. Both select distinct because joining XF_VIPMOBILELIST gives one row per
            // stored mobile. Bonus sums only the pool entries whose effect and expiry window
            // contains the current time and whose circle matches the card. The first ? sits inside
            // the IsThisCircle case expression, and the closing "where 1=1" lets every optional
            // filter be appended as " and ...".
            string sql = DBHelper.dataaccess.DBType == "MYSQL" ?
                @"select distinct c.XF_VIPCODE VipCode,c.XF_VIPCARDNO VipCardNo,v.XF_SURNAME SurName,v.XF_ADDRESS1 Address1,v.XF_ADDRESS2 Address2,v.EB_DEFAULTMOBILE Mobile,v.XF_TELEPHONE Telephone,v.XF_BIRTHDAYYYYY BirthdayYYYY,v.XF_BIRTHDAYMM BirthdayMM,v.XF_BIRTHDAYDD BirthdayDD,v.XF_SEX Sex,DATE_FORMAT(c.XF_JOINTDATE,'%Y/%m/%d %H:%i:%s') JoinDate,DATE_FORMAT(c.XF_EFFECTDATE,'%Y/%m/%d %H:%i:%s') EffectDate,DATE_FORMAT(c.XF_EXPIRYDATE,'%Y/%m/%d %H:%i:%s') ExpiryDate,c.XF_GRADE Grade,v.XF_ACTIVE Active,v.XF_POSTAL Postal,v.XF_VIPEMAIL VipEmail,v.XF_VIPID VipId,v.XF_REMARK Remark,v.EB_CARDTYPE IdCardType,c.EB_ISFREEZE IsFreeze,c.eb_mallid OpenCardMallId,c.eb_circleid CircleId,g.xf_discount Discount, 
(select IFNULL(sum(xf_bonus),0) from xf_bonuspool b where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=now()  and b.EB_EFFECTDATE<=now() and b.eb_circleid=c.eb_circleid) as Bonus,
(select EB_MEDIAID from (select @rownum:=@rownum+1 AS ""rownum"",XF_VIPCODE,EB_MEDIAID from (SELECT @rownum:=0) r,XF_VIPMEDIALIST vm where vm.XF_TYPE='WX' order by vm.EB_LASTMODIFY_DATETIME desc) a where a.XF_VIPCODE=v.XF_VIPCODE and rownum=1) as OpenId,
(case when c.eb_circleid=? then 1 else 0 end) IsThisCircle  
from XF_VIP v inner join XF_VIPCARDLIST c on c.XF_VIPCODE=v.XF_VIPCODE inner join XF_VIPMOBILELIST m on v.xf_vipcode=m.xf_vipcode 
inner join XF_VIPGRADE g on g.XF_GRADE=c.XF_GRADE 
where 1=1" :
@"select distinct c.XF_VIPCODE VipCode,c.XF_VIPCARDNO VipCardNo,v.XF_SURNAME SurName,v.XF_ADDRESS1 Address1,v.XF_ADDRESS2 Address2,v.EB_DEFAULTMOBILE Mobile,v.XF_TELEPHONE Telephone,v.XF_BIRTHDAYYYYY BirthdayYYYY,v.XF_BIRTHDAYMM BirthdayMM,v.XF_BIRTHDAYDD BirthdayDD,v.XF_SEX Sex,to_char(c.XF_JOINTDATE,'yyyy/mm/dd hh24:mi:ss') JoinDate,to_char(c.XF_EFFECTDATE,'yyyy/mm/dd hh24:mi:ss') EffectDate,to_char(c.XF_EXPIRYDATE,'yyyy/mm/dd hh24:mi:ss') ExpiryDate,c.XF_GRADE Grade,v.XF_ACTIVE Active,v.XF_POSTAL Postal,v.XF_VIPEMAIL VipEmail,v.XF_VIPID VipId,v.XF_REMARK Remark,v.EB_CARDTYPE IdCardType,c.EB_ISFREEZE IsFreeze,c.eb_mallid OpenCardMallId,c.eb_circleid CircleId,g.xf_discount Discount, 
(select nvl(sum(xf_bonus),0) from xf_bonuspool b where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=sysdate and b.EB_EFFECTDATE<=sysdate and b.eb_circleid=c.eb_circleid) as Bonus,
(select EB_MEDIAID from (select rownum,XF_VIPCODE,EB_MEDIAID from XF_VIPMEDIALIST vm where vm.XF_TYPE='WX' order by vm.EB_LASTMODIFY_DATETIME desc) a where a.XF_VIPCODE=v.XF_VIPCODE and rownum=1) as OpenId,
(case when c.eb_circleid=? then 1 else 0 end) IsThisCircle  
from XF_VIP v inner join XF_VIPCARDLIST c on c.XF_VIPCODE=v.XF_VIPCODE inner join XF_VIPMOBILELIST m on v.xf_vipcode=m.xf_vipcode 
inner join XF_VIPGRADE g on g.XF_GRADE=c.XF_GRADE 
where 1=1 ";

            // Parameters are positional, bound in list order to the ? marks. This first entry
            // therefore fills the ? in the IsThisCircle case expression, and each filter below
            // must add its parameter in the same step that appends its clause.
            List<dsParams> dspara = new List<dsParams>();
            dspara.Add(new dsParams("eb_circleid", circleid));

            // Card number is matched exactly against the card list, so only the card row carrying
            // that number is returned for the member.
            if (!string.IsNullOrEmpty(CardNo))
            {
                sql += " and c.XF_VIPCARDNO = ? ";
                dspara.Add(new dsParams("CardNo", CardNo));
            }
            if (!string.IsNullOrEmpty(VipCode))
            {
                sql += " and c.XF_VIPCODE  = ? ";
                dspara.Add(new dsParams("VipCode", VipCode));
            }
            // The surname filter is the only fuzzy match. The value is wrapped in % on both sides,
            // so "Li" becomes "%Li%" and matches any surname containing that text.
            if (!string.IsNullOrEmpty(SurName))
            {
                sql += " and v.XF_SURNAME like ? ";
                dspara.Add(new dsParams("SurName", "%" + SurName + "%"));
            }
            // Mobile is matched against the mobile list table rather than the default mobile
            // column, so a member can be found by any number stored for them.
            if (!string.IsNullOrEmpty(Mobile))
            {
                sql += " and m.EB_MOBILE = ? ";
                dspara.Add(new dsParams("Mobile", Mobile));
            }
            if (!string.IsNullOrEmpty(VipId))
            {
                sql += " and v.XF_VIPID = ? ";
                dspara.Add(new dsParams("VipId", VipId));
            }
            // Restricts the result to cards in the caller's circle by binding the same circleid a
            // second time. Without this flag, cards from other circles are still returned, marked
            // 0 in IsThisCircle.
            if (IsThisCircle)
            {
                sql += " and c.eb_circleid = ? ";
                dspara.Add(new dsParams("CircleId", circleid));
            }

            // Result columns are mapped onto Vip_ServiceData_WebService by the aliases given in
            // the select list, so renaming an alias breaks that mapping.
            ReturnVipList = _dataaccess.GetTable(sql, dspara, null, CommandType.Text).ToList<VIPCoreLibrary.ComboModel.Vip_ServiceData_WebService>();
            // An empty result fails the call instead of returning an empty list, so a caller that
            // gets a list back always has at least one row.
            EBLibrary.Validation.Validation.CheckExp(ReturnVipList == null || ReturnVipList.Count < 1, "找不到该条件下的会员信息", "2040");

            return ReturnVipList;
        }
        /// <summary>
        /// [售卡机]--[CRM]售卡机传入手机号，刷卡的MAC地址，判断是否有对应手机信息
        /// </summary>
        /// <param name="Mobile">手机号</param>
        /// <param name="MACAddress">必须传入MAC地址才允许进入</param>
        /// <param name="MallId">项目号</param>
        /// <param name="Name">会员姓名</param>
        /// <param name="Sex">性别M男F女U其他</param>
        /// <returns></returns>
        public static object GetVipBaseInfoByMobile(string Mobile, string MACAddress, string MallId, string Name = "", string Sex = "U")
        {
            // All writes in this method go through _translist, but each branch runs TransRunQuery
            // on its own, so every call executes at most one MAC-address statement.
            DataAccess _dataaccess = DBHelper.dataaccess;
            List<TransParams> _translist = new List<TransParams>();
            // Only the length is checked: exactly 11 characters passes, whatever those characters
            // are.
            Validation.CheckExp(string.IsNullOrEmpty(Mobile) || Mobile.Length != 11, "手机号格式有误", "2010");
            Validation.CheckExp(string.IsNullOrEmpty(MACAddress), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MACAddress"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MallId"), "1009");
            // Looks up any existing binding for this MAC address, to enforce that one address
            // stays tied to a single mobile.
            XF_VIPMACADDRESS macaddress = new XF_VIPMACADDRESS() { XF_MACADDRESS = MACAddress }.GetRecordByField();
            if (macaddress != null)
            {
                // A MAC address already bound to a different mobile is rejected. The same mobile
                // arriving again from the same address passes through.
                Validation.CheckExp(macaddress.XF_MOBILE != Mobile, "不支持MACAddress对应多个手机!");
            }
            // Finds the member either through the mobile list or through the default mobile
            // column; the same value is bound to both ? marks. If several members match, the first
            // row returned is used.
            var vip = _dataaccess.GetTable("select v.* from xf_vip v join xf_vipmobilelist vm on v.xf_vipcode=vm.xf_vipcode where vm.eb_mobile=?  or  v.EB_DEFAULTMOBILE=?", new List<dsParams>() { new dsParams("", Mobile), new dsParams("", Mobile) }, null, CommandType.Text).ToList<XF_VIP>().FirstOrDefault();

            // No member owns this mobile, so one is created with the caller's name and sex
            // (defaults "" and "U") and the MAC binding is written afterwards.
            if (vip == null)
            {
                //没有就新开
                XF_VIP xfvip = new XF_VIP();
                xfvip.XF_SURNAME = Name;
                xfvip.XF_SEX = Sex;
                xfvip.EB_DEFAULTMOBILE = Mobile;
                xfvip.EB_CREATEBY = "webservice";
                xfvip.EB_CREATE_DATETIME = DateTime.Now;
                xfvip.EB_LASTMODIFYBY = "webservice";
                xfvip.EB_LASTMODIFY_DATETIME = DateTime.Now;
                xfvip.EB_CARDTYPE = "0";

                XF_VIPMOBILELIST mobileinfo = new XF_VIPMOBILELIST();
                mobileinfo.EB_MOBILE = Mobile;
                mobileinfo.EB_LASTMODIFYBY = "webservice";
                mobileinfo.EB_CREATEBY = "webservice";
                mobileinfo.EB_CREATE_DATETIME = DateTime.Now;
                mobileinfo.EB_LASTMODIFY_DATETIME = DateTime.Now;

                // Only the mall, extend code and source code are set on the card. The code reads
                // the card number, grade and member code back from these same objects after
                // VipCreate, so it depends on that call filling them in.
                XF_VIPCARDLIST cardinfo = new XF_VIPCARDLIST();
                cardinfo.EB_MALLID = MallId;
                cardinfo.EB_EXTEND_VIPCODE = MallId;
                cardinfo.EB_SOURCE_CODE = "SD002";

                // Member creation happens inside VIPLogic.VipCreate. The MAC binding below is
                // written by a separate TransRunQuery once creation returns.
                MemberManage.VIPLogic.VipCreate(xfvip, new Vip_SocialMediaData
                {
                    XF_VIPCARDLIST = cardinfo,
                    XF_VIPMOBILELIST = new List<XF_VIPMOBILELIST>() { mobileinfo },
                });

                // The new binding links this MAC address, mobile and mall to the member code that
                // VipCreate assigned to xfvip.
                XF_VIPMACADDRESS mac = new XF_VIPMACADDRESS();
                mac.XF_MALLID = MallId;
                mac.XF_MOBILE = Mobile;
                mac.XF_VIPCODE = xfvip.XF_VIPCODE;
                mac.XF_MACADDRESS = MACAddress;

                _translist.Add(mac.GetAddTransParam());
                _dataaccess.TransRunQuery(_translist, CommandType.Text);

                //返回值
                XF_VIPGRADE viptype = new XF_VIPGRADE() { XF_GRADE = cardinfo.XF_GRADE }.GetRecordByField();
                // The return type is object, so callers receive an anonymous shape. Its property
                // names form the contract and must match the existing-member branch below.
                return new { GradeCode = cardinfo.XF_GRADE, SurName = xfvip.XF_SURNAME, CardNo = cardinfo.XF_VIPCARDNO, VIPCode = xfvip.XF_VIPCODE, GradeInfo = viptype.XF_DESCI, MacAddress = mac.XF_MACADDRESS };
            }
            else
            {
                // For an existing member the binding is found by mobile, not by MAC address, so a
                // member who swipes from a new device has their single binding moved to that
                // device.
                XF_VIPMACADDRESS mac = new XF_VIPMACADDRESS() { XF_MOBILE = Mobile }.GetRecordByField();
                // This mobile has no binding yet, so one is inserted with creation and
                // modification timestamps.
                if (mac == null)
                {
                    XF_VIPMACADDRESS macaddrss = new XF_VIPMACADDRESS();
                    macaddrss.XF_MALLID = MallId;
                    macaddrss.XF_MOBILE = Mobile;
                    macaddrss.XF_VIPCODE = vip.XF_VIPCODE;
                    macaddrss.XF_MACADDRESS = MACAddress;
                    macaddrss.EB_CREATE_DATETIME = System.DateTime.Now;
                    macaddrss.EB_LASTMODIFY_DATETIME = System.DateTime.Now;

                    _translist.Add(macaddrss.GetAddTransParam());
                    _dataaccess.TransRunQuery(_translist, CommandType.Text);
                }
                else
                {
                    // The address is only reassigned when it differs, but the update statement is
                    // issued in both cases. It is limited to the XF_MACADDRESS property.
                    if (mac.XF_MACADDRESS != MACAddress)
                        mac.XF_MACADDRESS = MACAddress;
                    _translist.Add(mac.GetUpdateTransParam(null, XF_VIPMACADDRESS.PropertiesEnum.XF_MACADDRESS));
                    _dataaccess.TransRunQuery(_translist, CommandType.Text);
                }

                // Reads the member's card by member code, then resolves its grade description for
                // the reply.
                var XF_VIPCARDLIST = new XF_VIPCARDLIST() { XF_VIPCODE = vip.XF_VIPCODE }.GetRecordByField();
                XF_VIPGRADE viptype = new XF_VIPGRADE() { XF_GRADE = XF_VIPCARDLIST.XF_GRADE }.GetRecordByField();
                //返回值
                return new { GradeCode = XF_VIPCARDLIST.XF_GRADE, CardNo = XF_VIPCARDLIST.XF_VIPCARDNO, SurName = vip.XF_SURNAME, VIPCode = vip.XF_VIPCODE, GradeInfo = viptype.XF_DESCI, MacAddress = MACAddress };

            }
        }
        /// <summary>
        /// 异业合作方会员扫码后，记录该MAC地址对应会员在合作方的次数
        /// </summary>
        /// <param name="MACAddress">MAC地址</param>
        /// <param name="MallId">合作方在CRM3.0的MallID</param>
        /// <param name="Times">次数</param>
        public static void VipMACRecord(string MACAddress, string MallId, decimal Times)
        {
            // Records one visit count for the member bound to a MAC address at a partner mall.
            DataAccess _dataaccess = DBHelper.dataaccess;
            // An unknown MAC address writes nothing and returns normally, so the caller cannot
            // tell a stored count from a skipped one.
            var macrecord = new XF_VIPMACADDRESS() { XF_MACADDRESS = MACAddress }.GetRecordByField();
            if (macrecord != null)
            {
                // Every call inserts a new times row stamped with the current time; existing rows
                // are never summed or updated here.
                XF_VIPMACTIMES x = new XF_VIPMACTIMES() { XF_VIPCODE = macrecord.XF_VIPCODE, XF_MALLID = MallId, XF_TXDATE = DateTime.Now, XF_MACADDRESS = MACAddress, XF_TIMES = Times };
                _dataaccess.TransRunQuery(new List<TransParams>() { x.GetAddTransParam() }, CommandType.Text);
            }
        }
        /// <summary>
        /// 更新会员资料
        /// </summary>
        /// <param name="VipUpdateData"></param>
        /// <returns></returns>
        public static bool VipUpdate_WebService(VipUpdateData_WebSrevice VipUpdateData)
        {
            // The payload must be present before the web-user override below can write into it.
            Validation.CheckExp(VipUpdateData == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipUpdateData"), "1009");

            // When a web user is attached to the thread, its id replaces any User in the payload.
            // This id ends up in EB_LASTMODIFYBY and in the change-log rows.
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                VipUpdateData.User = webuser.EB_WEBUSER_ID;
            }
            // CheckClassEmpty runs after the override, so a required User can be satisfied by the
            // thread's web user.
            Validation.CheckClassEmpty(VipUpdateData);

            List<TransParams> translist = new List<TransParams>();
            DataAccess dataaccess = DBHelper.dataaccess;

            // Serialises updates for the same member code within this process. The change-log
            // originals are read inside the lock, and the one-time gift check below relies on no
            // parallel update for this member in between.
            lock (common.GetLocker("VipUpdate_" + VipUpdateData.VipCode))
            {
                // The circle id is needed for the gift-rule lookup and for error logging if a gift
                // fails.
                string circleid = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == VipUpdateData.MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;

                // One key is shared by all change-log rows written in this call, tying the field
                // changes of a single update together.
                string keycode = Helper.GetSingleUniqueKey(true);
                // The member must already exist; its current values supply the originals for the
                // change log and the base data for the gift completeness check.
                XF_VIP oldvip = Validation.ObjCheckNull(XF_VIP.GetByPK(VipUpdateData.VipCode), "不是有效会员", "2001");

                //----------2018-09-26 后台会员资料编辑影响单表单字段---begin---
                string comdtext = @"update xf_vip set ";
                // The SET list is built from non-empty fields only. Each one appends "column = ? ,
                // " and a parameter with the column name. Null or empty inputs leave a column
                // untouched, so this method cannot clear a field. The trailing comma is absorbed
                // by the fixed modification columns appended last.
                List<dsParams> dspms = new List<dsParams>();
                if (VipUpdateData.VipEmail != null && VipUpdateData.VipEmail != string.Empty)
                {
                    comdtext += " XF_VIPEMAIL = ? , ";
                    dspms.Add(new dsParams("XF_VIPEMAIL", VipUpdateData.VipEmail));
                }
                if (VipUpdateData.SurName != null && VipUpdateData.SurName != string.Empty)
                {
                    comdtext += " XF_SURNAME = ? , ";
                    dspms.Add(new dsParams("XF_SURNAME", VipUpdateData.SurName));
                }
                if (VipUpdateData.Address1 != null && VipUpdateData.Address1 != string.Empty)
                {
                    comdtext += " XF_ADDRESS1 =? , ";
                    dspms.Add(new dsParams("XF_ADDRESS1", VipUpdateData.Address1));
                }
                if (VipUpdateData.Address2 != null && VipUpdateData.Address2 != string.Empty)
                {
                    comdtext += " XF_ADDRESS2 = ? , ";
                    dspms.Add(new dsParams("XF_ADDRESS2", VipUpdateData.Address2));
                }
                if (VipUpdateData.Sex != null && VipUpdateData.Sex != string.Empty)
                {
                    comdtext += " XF_SEX = ? , ";
                    dspms.Add(new dsParams("XF_SEX", VipUpdateData.Sex));
                }
                if (VipUpdateData.CardType != null && VipUpdateData.CardType != string.Empty)
                {
                    comdtext += " EB_CARDTYPE = ? , ";
                    dspms.Add(new dsParams("EB_CARDTYPE", VipUpdateData.CardType));
                }
                if (VipUpdateData.VipId != null && VipUpdateData.VipId != string.Empty)
                {
                    comdtext += " XF_VIPID = ? , ";
                    dspms.Add(new dsParams("XF_VIPID", VipUpdateData.VipId));
                }
                if (VipUpdateData.Telephone != null && VipUpdateData.Telephone != string.Empty)
                {
                    comdtext += " XF_TELEPHONE = ? , ";
                    dspms.Add(new dsParams("XF_TELEPHONE", VipUpdateData.Telephone));
                }
                if (VipUpdateData.Postal != null && VipUpdateData.Postal != string.Empty)
                {
                    comdtext += " XF_POSTAL = ? , ";
                    dspms.Add(new dsParams("XF_POSTAL", VipUpdateData.Postal));
                }
                if (VipUpdateData.CarNumber != null && VipUpdateData.CarNumber != string.Empty)
                {
                    comdtext += " XF_CARNUMBER = ? , ";
                    dspms.Add(new dsParams("XF_CARNUMBER", VipUpdateData.CarNumber));
                }
                if (VipUpdateData.Sheng != null && VipUpdateData.Sheng != string.Empty)
                {
                    comdtext += " EB_SHENG = ? , ";
                    dspms.Add(new dsParams("EB_SHENG", VipUpdateData.Sheng));
                }
                if (VipUpdateData.Shi != null && VipUpdateData.Shi != string.Empty)
                {
                    comdtext += " EB_SHI = ? , ";
                    dspms.Add(new dsParams("EB_SHI", VipUpdateData.Shi));
                }
                if (VipUpdateData.Qu != null && VipUpdateData.Qu != string.Empty)
                {
                    comdtext += " EB_QU = ? , ";
                    dspms.Add(new dsParams("EB_QU", VipUpdateData.Qu));
                }
                if (VipUpdateData.Remark != null && VipUpdateData.Remark != string.Empty)
                {
                    comdtext += " XF_REMARK = ? , ";
                    dspms.Add(new dsParams("XF_REMARK", VipUpdateData.Remark));
                }
                // DateTime.MinValue marks "no birthday supplied" both here and in the gift
                // completeness merge below.
                DateTime birthday = DateTime.MinValue;
                if (VipUpdateData.Birthday != null && VipUpdateData.Birthday != string.Empty)
                {
                    // The birthday string is parsed with time "000000", and today or any later day
                    // is rejected.
                    birthday = Public.CheckTimeFormat(VipUpdateData.Birthday, "000000");
                    Validation.CheckExp(birthday >= DateTime.Now.Date, "生日日期不能大于等于今日", "2041");
                }
                // A valid birthday fans out into several columns. For a birthday on the 5th of
                // March, year, month and day are stored as decimals (month 3, day 5), EB_BIRTHMMDD
                // as "0305", EB_BIRTHDAY as the full date, and constellation and zodiac as
                // computed by VIPLogic.
                if (birthday != DateTime.MinValue)
                {
                    comdtext += " XF_BIRTHDAYYYYY = ? , ";
                    dspms.Add(new dsParams("XF_BIRTHDAYYYYY", Convert.ToDecimal(birthday.ToString("yyyy"))));
                    comdtext += " XF_BIRTHDAYMM = ? , ";
                    dspms.Add(new dsParams("XF_BIRTHDAYMM", Convert.ToDecimal(birthday.ToString("MM"))));
                    comdtext += " XF_BIRTHDAYDD = ? , ";
                    dspms.Add(new dsParams("XF_BIRTHDAYDD", Convert.ToDecimal(birthday.ToString("dd"))));
                    comdtext += " EB_BIRTHMMDD = ? , ";
                    dspms.Add(new dsParams("EB_BIRTHMMDD", birthday.ToString("MMdd")));
                    comdtext += " EB_BIRTHDAY = ? , ";
                    dspms.Add(new dsParams("EB_BIRTHDAY", birthday));

                    comdtext += " XF_CONSTELLATION = ? , ";
                    dspms.Add(new dsParams("XF_CONSTELLATION", VIPCoreLibrary.MemberManage.VIPLogic.GetConstellationZodiac(birthday, VipConstellationZodiac.Constellation)));
                    comdtext += " XF_ZODIAC = ? , ";
                    dspms.Add(new dsParams("XF_ZODIAC", VIPCoreLibrary.MemberManage.VIPLogic.GetConstellationZodiac(birthday, VipConstellationZodiac.Zodiac)));
                }
                // Closes the statement with the modification stamp and the member-code filter;
                // their three parameters are added last to match the final ? marks.
                comdtext += " EB_LASTMODIFY_DATETIME = ? ,EB_LASTMODIFYBY=? where XF_VIPCODE = ? ";
                dspms.Add(new dsParams("EB_LASTMODIFY_DATETIME", DateTime.Now));
                dspms.Add(new dsParams("EB_LASTMODIFYBY", VipUpdateData.User));
                dspms.Add(new dsParams("XF_VIPCODE", VipUpdateData.VipCode));

                // The profile update is queued first, so it precedes the change-log and gift
                // statements in the list.
                translist.Add(new TransParams(comdtext, dspms, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));

                // Round-trips the old record through JSON into a dictionary keyed by property
                // name, so an original value can be read with the same column name used as the
                // parameter name.
                Dictionary<string, object> dic = Transform.JsonToObject<Dictionary<string, object>>(Transform.ObjectToJsonString(oldvip));
                foreach (var q in dspms)
                {
                    // Only the listed columns get change-log rows. Remark, card type, car number,
                    // constellation, zodiac, the split birthday columns and the modification
                    // columns are updated without a log entry, and the birthday is logged once,
                    // through EB_BIRTHDAY.
                    switch (q.paramsname)
                    {
                        case "XF_SURNAME":
                        case "XF_ADDRESS1": 
                        case "XF_ADDRESS2":
                        case "XF_TELEPHONE":
                        case "XF_VIPID":
                        case "XF_SEX":
                        case "XF_POSTAL":
                        case "XF_VIPEMAIL":
                        case "EB_BIRTHDAY":
                        case "EB_SHENG":
                        case "EB_SHI":
                        case "EB_QU":
                            // Writes one log row per changed field, holding the old value as text
                            // and the new parameter value via ToString.
                            XF_VIP_UPDATALEDGER xf_vipupdate = new XF_VIP_UPDATALEDGER()
                            {
                                XF_LEDGERID = keycode,
                                XF_TXTYPE = q.paramsname,
                                XF_ORIGINAL = Convert.ToString(dic[q.paramsname]),
                                XF_TARGET = q.paramsvalue.ToString(),
                                EB_CREATE_DATETIME = System.DateTime.Now,
                                EB_CREATEBY = VipUpdateData.User
                            };
                            translist.Add(xf_vipupdate.GetAddTransParam());
                            break;
                        default:
                            break;
                    }

                }
                //----------2018-09-26 后台会员资料编辑影响单表单字段---end---

                //回到原来的方法
                string enumword = "W";

                // Reads the gift rules for this circle and mall and keeps only the first rule of
                // type "1"; if none exists, the profile update runs without any gift.
                XF_VIPLARGESS largess = VIPCoreLibrary.GiftManage.LargessLogic.GetVIPLargess(circleid, VipUpdateData.MallId, null).Where(a => a.XF_LARGESSTYPE == "1").ToList().FirstOrDefault();
                if (largess != null)
                {
                    XF_BONUSLEDGER ledger = new XF_BONUSLEDGER();
                    ledger.XF_ACTION = enumword;
                    ledger.XF_VIPCODE = VipUpdateData.VipCode;
                    // The gift is granted at most once: it is skipped if any bonus ledger or
                    // ticket ledger row with action "W" already exists for this member.
                    if (!ledger.Exist() && !(new XF_TICKETLEDGER() { XF_ACTION = enumword, XF_VIPCODE = VipUpdateData.VipCode }).Exist())
                    {
                        //已有的资料保留，缺少的用本次输入补齐后判断资料是否完整
                        oldvip.XF_SURNAME = !string.IsNullOrEmpty(oldvip.XF_SURNAME) ? oldvip.XF_SURNAME : VipUpdateData.SurName;
                        oldvip.XF_SEX = !string.IsNullOrEmpty(oldvip.XF_SEX) ? oldvip.XF_SEX : VipUpdateData.Sex;
                        // A birthday already on record wins. Otherwise the one parsed above is
                        // used, which stays MinValue if none was sent.
                        oldvip.EB_BIRTHDAY = oldvip.EB_BIRTHDAY != DateTime.MinValue ? oldvip.EB_BIRTHDAY : birthday;
                        oldvip.XF_ADDRESS1 = !string.IsNullOrEmpty(oldvip.XF_ADDRESS1) ? oldvip.XF_ADDRESS1 : VipUpdateData.Address1;
                        oldvip.XF_VIPEMAIL = !string.IsNullOrEmpty(oldvip.XF_VIPEMAIL) ? oldvip.XF_VIPEMAIL : VipUpdateData.VipEmail;
                        // oldvip is changed only in memory for this completeness test. It is never
                        // added to translist, so the merged values are not saved.
                        if (VIPCoreLibrary.GiftManage.LargessLogic.CheckVIPDataByLargess(oldvip))
                        {
                            // The points part of the gift runs only for a positive bonus on the
                            // rule.
                            if (largess.XF_BONUS > 0)
                            {
                                try
                                {
                                    // The points ledger gets a document number with prefix "B"
                                    // followed by "W", amount 0, the rule's bonus, the admin user
                                    // and the rule id, so it can be traced to this gift.
                                    XF_BONUSLEDGER bonusledger = new XF_BONUSLEDGER() { XF_ACTION = enumword, XF_DOCNO = Public.GetDocno("", "B" + enumword, 18, true, false), EB_CREATEBY = "admin", EB_LASTMODIFYBY = "admin", EB_MALLID = VipUpdateData.MallId, XF_AMOUNT = 0, XF_BONUS = largess.XF_BONUS, XF_TXDATETIME = DateTime.Now, XF_TXDATE = DateTime.Today, XF_VIPCODE = VipUpdateData.VipCode, XF_LARGESSID = largess.XF_LARGESSID };
                                    // BonusPool_Manage returns statements that join the same
                                    // translist. Only exceptions thrown while building them are
                                    // caught and logged; the statements themselves run later in
                                    // the shared TransRunQuery.
                                    translist.AddRange(VIPCoreLibrary.IntegralManage.BonusLogic.BonusPool_Manage(bonusledger));
                                }
                                catch (Exception exex)
                                {
                                    //送积分失败不影响会员资料更新
                                    common.WriteDBLog(VipUpdateData.User, VipUpdateData.VipCode, "礼赠_完善资料送积分" + exex.Message, "VipUpdate", circleid, "", null, null);
                                }
                            }

                            // The ticket part runs only when the rule names a ticket id.
                            if (!string.IsNullOrEmpty(largess.XF_TICKETID))
                            {
                                try
                                {
                                    // The ticket ledger carries action "W", the mall, the circle
                                    // and the rule id. These are the same values that the
                                    // once-only check above looks for on a later update.
                                    XF_TICKETLEDGER ticket = new XF_TICKETLEDGER() { EB_CREATE_DATETIME = DateTime.Now, XF_ACTION = enumword, EB_LASTMODIFY_DATETIME = System.DateTime.Now, EB_CREATEBY = "admin", EB_LASTMODIFYBY = "admin", EB_MALLID = VipUpdateData.MallId, XF_TICKETID = largess.XF_TICKETID, XF_TXDATETIME = System.DateTime.Now, XF_VIPCODE = VipUpdateData.VipCode, EB_CIRCLEID = circleid, XF_LARGESSID = largess.XF_LARGESSID };
                                    // SendTicket_ReturnTransParams fills this list by reference
                                    // with the serials it issues; the list is not returned to the
                                    // caller.
                                    List<TicketSerialResult> serial = new List<TicketSerialResult>();
                                    translist.AddRange(TicketLogic.SendTicket_ReturnTransParams(ticket, ref serial, null));
                                }
                                catch (Exception exet)
                                {
                                    //送电子券失败不影响会员资料更新
                                    common.WriteDBLog(VipUpdateData.User, VipUpdateData.VipCode, "礼赠_完善资料送电子券" + exet.Message, "VipUpdate", circleid, "", null, null);
                                }
                            }
                        }
                    }
                }

                // Runs the profile update, the change-log rows and any gift statements in one
                // TransRunQuery call while still holding the member lock, and returns its result.
                return dataaccess.TransRunQuery(translist, CommandType.Text);
            }
        }

        /// <summary>
        /// PMS绑定门店ID到会员(pms调用)
        /// </summary>
        /// <param name="VipBindMediaIdData"></param>
        /// <returns></returns>
        public static bool VipBindMediaId_WebService(VipBindMediaIdData_WebSrevice VipBindMediaIdData)
        {
            // The payload must exist before the web-user override writes into it.
            Validation.CheckExp(VipBindMediaIdData == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipBindMediaId"), "1009");
            // A web user on the thread replaces the payload's User, which is stored as creator and
            // modifier.
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                VipBindMediaIdData.User = webuser.EB_WEBUSER_ID;
            }
            Validation.CheckClassEmpty(VipBindMediaIdData);

            // Type defaults to "WX". The media business id then defaults to the resolved Type, so
            // an empty payload pair becomes ("WX", "WX").
            VipBindMediaIdData.Type = string.IsNullOrEmpty(VipBindMediaIdData.Type) ? "WX" : VipBindMediaIdData.Type;
            VipBindMediaIdData.MediabusinessId = string.IsNullOrEmpty(VipBindMediaIdData.MediabusinessId) ? VipBindMediaIdData.Type : VipBindMediaIdData.MediabusinessId;//媒体商ID为空时默认取类型

            List<TransParams> translist = new List<TransParams>();
            DataAccess dataaccess = DBHelper.dataaccess;

            // A binding is identified by the triple of member code, media business id and type,
            // and that triple decides between update and insert.
            XF_VIPMEDIALIST medialist = XF_VIPMEDIALIST.Get("XF_VIPCODE=? and XF_MEDIABUSINESSID=? and XF_TYPE=?", NH.getParam(new object[] { VipBindMediaIdData.VipCode, VipBindMediaIdData.MediabusinessId, VipBindMediaIdData.Type }));

            if (medialist != null)
            {
                // The update always rewrites the media id and modification stamp. The comma-led
                // clauses below add remark and group columns only when they are non-empty, so
                // existing values survive omitted fields.
                string sql = @"update XF_VIPMEDIALIST set
                                    EB_MEDIAID=?,
                                    EB_LASTMODIFYBY=?,
                                    EB_LASTMODIFY_DATETIME=? ";
                List<dsParams> dspara = new List<dsParams>()
                        {
                            new dsParams("EB_MEDIAID", VipBindMediaIdData.MediaId),
                            new dsParams("EB_LASTMODIFYBY", VipBindMediaIdData.User),
                            new dsParams("EB_LASTMODIFY_DATETIME", System.DateTime.Now)
                        };
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Remark))
                {
                    sql += ",XF_REMARK=? ";
                    dspara.Add(new dsParams("XF_REMARK", VipBindMediaIdData.Remark));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group1))
                {
                    sql += ",EB_GROUP1=? ";
                    dspara.Add(new dsParams("EB_GROUP1", VipBindMediaIdData.Group1));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group2))
                {
                    sql += ",EB_GROUP2=? ";
                    dspara.Add(new dsParams("EB_GROUP2", VipBindMediaIdData.Group2));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group3))
                {
                    sql += ",EB_GROUP3=? ";
                    dspara.Add(new dsParams("EB_GROUP3", VipBindMediaIdData.Group3));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group4))
                {
                    sql += ",EB_GROUP4=? ";
                    dspara.Add(new dsParams("EB_GROUP4", VipBindMediaIdData.Group4));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group5))
                {
                    sql += ",EB_GROUP5=? ";
                    dspara.Add(new dsParams("EB_GROUP5", VipBindMediaIdData.Group5));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group6))
                {
                    sql += ",EB_GROUP6=? ";
                    dspara.Add(new dsParams("EB_GROUP6", VipBindMediaIdData.Group6));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group7))
                {
                    sql += ",EB_GROUP7=? ";
                    dspara.Add(new dsParams("EB_GROUP7", VipBindMediaIdData.Group7));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group8))
                {
                    sql += ",EB_GROUP8=? ";
                    dspara.Add(new dsParams("EB_GROUP8", VipBindMediaIdData.Group8));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group9))
                {
                    sql += ",EB_GROUP9=? ";
                    dspara.Add(new dsParams("EB_GROUP9", VipBindMediaIdData.Group9));
                }
                if (!string.IsNullOrEmpty(VipBindMediaIdData.Group10))
                {
                    sql += ",EB_GROUP10=? ";
                    dspara.Add(new dsParams("EB_GROUP10", VipBindMediaIdData.Group10));
                }
                // The three WHERE parameters are appended after all SET parameters, matching the
                // order of the ? marks in the final statement.
                dspara.AddRange(new List<dsParams>() {
                           new dsParams("XF_VIPCODE", VipBindMediaIdData.VipCode),
                           new dsParams("XF_MEDIABUSINESSID", VipBindMediaIdData.MediabusinessId),
                           new dsParams("XF_TYPE", VipBindMediaIdData.Type)
                        });
                // The update is keyed by the same triple used for the lookup.
                translist.Add(new TransParams(sql + @" where XF_VIPCODE=? and XF_MEDIABUSINESSID=? and XF_TYPE=?", dspara, false, "最后更新时间验证失败，该记录可能已被其他用户编辑", CommandType.Text));
            }
            else
            {
                // A new binding copies every field as given; null remarks or groups are stored as
                // received.
                XF_VIPMEDIALIST _xf_vipidlist = new XF_VIPMEDIALIST()
                {
                    XF_VIPCODE = VipBindMediaIdData.VipCode,
                    EB_MEDIAID = VipBindMediaIdData.MediaId,
                    XF_TYPE = VipBindMediaIdData.Type,
                    XF_REMARK = VipBindMediaIdData.Remark,
                    EB_CREATEBY = VipBindMediaIdData.User,
                    EB_LASTMODIFYBY = VipBindMediaIdData.User,
                    EB_GROUP1 = VipBindMediaIdData.Group1,
                    EB_GROUP2 = VipBindMediaIdData.Group2,
                    EB_GROUP3 = VipBindMediaIdData.Group3,
                    EB_GROUP4 = VipBindMediaIdData.Group4,
                    EB_GROUP5 = VipBindMediaIdData.Group5,
                    EB_GROUP6 = VipBindMediaIdData.Group6,
                    EB_GROUP7 = VipBindMediaIdData.Group7,
                    EB_GROUP8 = VipBindMediaIdData.Group8,
                    EB_GROUP9 = VipBindMediaIdData.Group9,
                    EB_GROUP10 = VipBindMediaIdData.Group10,
                    XF_MEDIABUSINESSID = VipBindMediaIdData.MediabusinessId
                };
                translist.Add(_xf_vipidlist.GetAddTransParam());
            }


            // Runs the single update or insert and returns whether it succeeded.
            return dataaccess.TransRunQuery(translist, CommandType.Text);
        }
        #endregion

        #region 积分操作(消费/调整/清空,盘点)
        /// <summary>
        /// [Webservice]消费
        /// </summary>
        /// <param name="SalesData_WebService"></param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.ConsumeResult_WebService Consume_WebService(VIPCoreLibrary.ComboModel.SalesData_WebService SalesData_WebService)
        {
            // Returned as is when Consume reports failure, so the caller then gets a result with
            // default values.
            VIPCoreLibrary.ComboModel.ConsumeResult_WebService ReturnValue = new VIPCoreLibrary.ComboModel.ConsumeResult_WebService();
            VIPCoreLibrary.ComboModel.ConsumeResult consumeResult = new VIPCoreLibrary.ComboModel.ConsumeResult();

            // returnqrcode is filled by Consume through ref; sourceid comes from the web user and
            // stays empty without one.
            string returnqrcode = "", sourceid = "";
            #region 数据转换&验证
            // Copies matching properties from the service DTO into the internal sales model. Date
            // and list fields are then converted separately below.
            Vip_SalesData vipsalesdata = common.ObjValueClone<Vip_SalesData, SalesData_WebService>(SalesData_WebService);
            // The mall is always derived from the store id; an unknown store fails here.
            vipsalesdata.MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == SalesData_WebService.StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;

            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                vipsalesdata.User = webuser.EB_WEBUSER_ID;
                sourceid = webuser.XF_SOURCE_ID;
            }

            // TxDateTime must be at least 14 characters: the first 8 are the date part and the
            // next 6 the time part. Shorter input makes Substring throw.
            vipsalesdata.TxDateTime = Public.CheckTimeFormat(SalesData_WebService.TxDateTime.Substring(0, 8), SalesData_WebService.TxDateTime.Substring(8, 6));
            // Parent_TxDateTime is optional and is parsed the same way when present.
            if (!string.IsNullOrEmpty(SalesData_WebService.Parent_TxDateTime))
            {
                vipsalesdata.Parent_TxDateTime = Public.CheckTimeFormat(SalesData_WebService.Parent_TxDateTime.Substring(0, 8), SalesData_WebService.Parent_TxDateTime.Substring(8, 6));
            }
            // Tender and item lists are converted only when supplied. Otherwise they keep whatever
            // the clone above produced.
            if (SalesData_WebService.TenderList != null)
            {
                vipsalesdata.TenderList = common.ObjValueClone<Tender_SalesData, Tender_SalesData_WebService>(SalesData_WebService.TenderList);
            }

            if (SalesData_WebService.ItemList != null)
            {
                vipsalesdata.ItemList = common.ObjValueClone<Item_SalesData, Item_SalesData_WebService>(SalesData_WebService.ItemList);
            }

            #endregion



            // RewardOperationLogic.Consume does the scoring and writing. The reply is filled only
            // when it returns true.
            if (VIPCoreLibrary.FactoryManage.RewardOperationLogic.Consume(vipsalesdata, ref consumeResult, ref returnqrcode, sourceid))
            {
                // A sale without a member code reports 0 current points instead of looking up a
                // balance.
                ReturnValue.CurrentBonus = string.IsNullOrEmpty(SalesData_WebService.VipCode) ? 0m : VIPCoreLibrary.MemberManage.VIPLogic.GetVipBonus(vipsalesdata.MallId, SalesData_WebService.VipCode);
                ReturnValue.BonusEarn = consumeResult.BonusEarn;
                ReturnValue.Traceno = SalesData_WebService.DocNo;  //流水号和输入的DocNo相同 
                ReturnValue.QRCode = returnqrcode;
            }

            return ReturnValue;
        }
        /// <summary>
        /// [Webservice]会员扫门店小票二维码
        /// </summary>
        /// <param name="VipCode">会员编号</param>
        /// <param name="QRCode">二维码</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.ConsumeResult_WebService Consume_QRCode_WebService(string VipCode, string QRCode)
        {
            VIPCoreLibrary.ComboModel.ConsumeResult_WebService ReturnValue = new VIPCoreLibrary.ComboModel.ConsumeResult_WebService();

            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(QRCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "QRCode"), "1009");
            // The QR text is AES-decrypted, and the plaintext must split on "|" into exactly four
            // parts: sale date, store, till and document number, in the order used by the lookup
            // below.
            QRCode = AESEncryption.AESDecrypt(QRCode);
            string[] strs = QRCode.Split(Convert.ToChar("|"));
            Validation.CheckExp(strs.Count() != 4, "二维码信息有误", "1013");

            // The stored sale header must match all four parts and have a net amount of zero or
            // more, so sales with a negative net amount cannot be claimed by scanning. The date
            // part is parsed with time "000000".
            XF_TRANSSALESTOTAL totalsales = Validation.ObjCheckNull(SysbaseModel<XF_TRANSSALESTOTAL>.Get(@"XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=? and XF_NETAMOUNT>=0", NH.getParam(new object[] { Public.CheckTimeFormat(strs[0], "000000"), strs[1], strs[2], strs[3] })), "找不到对应该单销售的记录", "4002");
            // Rebuilds full sales data from the stored header, items and tenders, and takes the
            // user from the sale's creator rather than from a web user.
            Vip_SalesData consumeqrcode = new Vip_SalesData()
            {
                DocNo = totalsales.XF_DOCNO,
                MallId = totalsales.EB_MALLID,
                InvoiceId = totalsales.XF_INVOICEID,
                StoreId = totalsales.EB_STOREID,
                User = totalsales.EB_CREATEBY,
                VipCode = VipCode,
                TxDateTime = totalsales.XF_TXDATETIME,
                TillId = totalsales.XF_TILLID,
                ItemList = DBHelper.dataaccess.GetTable(@"select XF_PLU as ItemNo,XF_QTY as ItemQty,XF_AMOUNT as ItemTotalAmount from XF_TRANSSALESITEM where XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?"
                , new List<dsParams>() { new dsParams("XF_TXDATE", totalsales.XF_TXDATE), new dsParams("EB_STOREID", totalsales.EB_STOREID), new dsParams("XF_TILLID", totalsales.XF_TILLID), new dsParams("XF_DOCNO", totalsales.XF_DOCNO) }, null, CommandType.Text).ToList<Item_SalesData>(),
                TenderList = DBHelper.dataaccess.GetTable(@"select XF_TENDERID as TenderId,XF_AMOUNT as TenderAmount,XF_EXTENDED as Extended from XF_TRANSSALESTENDER where XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?"
                , new List<dsParams>() { new dsParams("XF_TXDATE", totalsales.XF_TXDATE), new dsParams("EB_STOREID", totalsales.EB_STOREID), new dsParams("XF_TILLID", totalsales.XF_TILLID), new dsParams("XF_DOCNO", totalsales.XF_DOCNO) }, null, CommandType.Text).ToList<Tender_SalesData>(),
                TotalAmount = totalsales.XF_NETAMOUNT
            };

            VIPCoreLibrary.ComboModel.ConsumeResult consumeResult = new VIPCoreLibrary.ComboModel.ConsumeResult();

            // Source "S3" marks this scan path. QRCode is passed by reference, so the value
            // returned below is whatever Consume leaves in it.
            if (VIPCoreLibrary.FactoryManage.RewardOperationLogic.Consume(consumeqrcode, ref consumeResult, ref QRCode, "S3"))
            {
                // The balance is read after Consume returns, so it includes any points just
                // earned.
                ReturnValue.CurrentBonus = VIPCoreLibrary.MemberManage.VIPLogic.GetVipBonus(consumeqrcode.MallId, consumeqrcode.VipCode);
                ReturnValue.BonusEarn = consumeResult.BonusEarn;
                ReturnValue.Traceno = consumeqrcode.DocNo;  //流水号和输入的DocNo相同 
                ReturnValue.QRCode = QRCode;

            }

            return ReturnValue;
        }
        /// <summary>
        /// [Webservice]--试算积分
        /// </summary>
        /// <param name="SalesData_WebService"></param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.Vip_CheckConsumeData_WebService CheckConsume_WebService(VIPCoreLibrary.ComboModel.SalesData_WebService SalesData_WebService)
        {
            // Returns a trial result computed by CheckConsume.
            VIPCoreLibrary.ComboModel.Vip_CheckConsumeData_WebService ReturnValue = new VIPCoreLibrary.ComboModel.Vip_CheckConsumeData_WebService();
            #region 数据转换&验证
            Vip_SalesData vipsalesdata = common.ObjValueClone<Vip_SalesData, SalesData_WebService>(SalesData_WebService);

            vipsalesdata.MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == SalesData_WebService.StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                vipsalesdata.User = webuser.EB_WEBUSER_ID;
            }

            // A missing TransactionId is generated here and echoed back, giving the caller an id
            // for this trial.
            vipsalesdata.TransactionId = string.IsNullOrEmpty(SalesData_WebService.TransactionId) ? Helper.GetSingleUniqueKey(false) : SalesData_WebService.TransactionId;
            // Same 14-character date-time layout as in Consume_WebService.
            vipsalesdata.TxDateTime = Public.CheckTimeFormat(SalesData_WebService.TxDateTime.Substring(0, 8), SalesData_WebService.TxDateTime.Substring(8, 6));
            if (!string.IsNullOrEmpty(SalesData_WebService.Parent_TxDateTime))
            {
                vipsalesdata.Parent_TxDateTime = Public.CheckTimeFormat(SalesData_WebService.Parent_TxDateTime.Substring(0, 8), SalesData_WebService.Parent_TxDateTime.Substring(8, 6));
            }
            if (SalesData_WebService.TenderList != null)
            {
                vipsalesdata.TenderList = common.ObjValueClone<Tender_SalesData, Tender_SalesData_WebService>(SalesData_WebService.TenderList);
            }

            if (SalesData_WebService.ItemList != null)
            {
                vipsalesdata.ItemList = common.ObjValueClone<Item_SalesData, Item_SalesData_WebService>(SalesData_WebService.ItemList);
            }
            #endregion

            // CheckConsume is asked for a trial result. Its FinalBonus becomes BonusEarn and its
            // QRCode is passed through.
            var checkconsume = FactoryManage.RewardOperationLogic.CheckConsume(vipsalesdata, true); Validation.CheckExp(checkconsume == null, "系统异常：{0}", "1001");
            ReturnValue.TransactionId = vipsalesdata.TransactionId;
            ReturnValue.BonusEarn = checkconsume.FinalBonus;
            // Without a member code the current balance is reported as 0.
            ReturnValue.CurrentBonus = string.IsNullOrEmpty(SalesData_WebService.VipCode) ? 0m : VIPCoreLibrary.MemberManage.VIPLogic.GetVipBonus(vipsalesdata.MallId, SalesData_WebService.VipCode);

            ReturnValue.Traceno = SalesData_WebService.DocNo;  //流水号和输入的DocNo相同 
            ReturnValue.QRCode = checkconsume.QRCode;
            return ReturnValue;
        }
        #endregion

        #region 电子券
        /// <summary>
        /// [Store][Webservice]查询可用券
        /// 只返回该门店可使用的券
        /// </summary>
        /// <param name="VipCode">会员编号</param>
        /// <param name="SerialId">兑换码</param>
        /// <returns></returns>
        public static List<VIPCoreLibrary.ComboModel.TicketInfo_WebService> SelectTicketInfo_Store(string VipCode, string SerialId, VIPCoreLibrary.ComboModel.SalesData_Ticket_WebService SalesData_Ticket)
        {
            // Lists the member's usable tickets at one store: a SQL pass picks candidates, then
            // the ticket-use rules filter them.
            DataAccess _dataaccess = DBHelper.dataaccess;
            List<VIPCoreLibrary.ComboModel.TicketInfo_WebService> lstTicket = new List<ComboModel.TicketInfo_WebService>();
            List<VIPCoreLibrary.ComboModel.TicketInfo_WebService> returnlist = new List<ComboModel.TicketInfo_WebService>();

            // The guard accepts either VipCode or SerialId, but the candidate query below filters
            // by VipCode.
            Validation.CheckExp(string.IsNullOrEmpty(VipCode) && string.IsNullOrEmpty(SerialId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode和SerialId"), "1009");
            Validation.CheckExp(SalesData_Ticket == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SalesData_Ticket"), "1009");
            // The caller's TransactionId is replaced with a fresh key before validation.
            SalesData_Ticket.TransactionId = Helper.GetSingleUniqueKey(false);
            Validation.CheckClassEmpty(SalesData_Ticket);

            // Loads the catalog, mall and store rule context for the store; it becomes part of the
            // rule input for every ticket.
            VIPCoreLibrary.ComboModel.Rule_MCS mcslevel = Public.GetRule_MCS(SalesData_Ticket.StoreId);

            string MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == SalesData_Ticket.StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            string circleid = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;

            // Candidates are active serials owned by the member in this circle whose use window
            // contains now, with ticket and batch not deleted and the ticket reviewed. No
            // candidates fails with the same message as an empty final list.
            lstTicket = Validation.ListNullorEmpty(_dataaccess.GetTable(@"Select nvl(Ebext1.XF_DISCOUNT,0) Discount, ebext3.EB_SERIALID SerialId,Ebext1.XF_TICKETID TicketId, Ebext1.XF_TYPE TicketType, Ebext1.XF_DESCI TicketDesci, ebext1.XF_AMOUNT MinAmt, 
                            0 IncreaseAmt, ebext1.XF_AMOUNT MaxAmt, to_char(ebext3.EB_USE_EFFECTDATE,'yyyy-mm-dd hh24:mi:ss') effectdate, to_char(ebext3.EB_USE_EXPIRATIONDATE,'yyyy-mm-dd hh24:mi:ss') expirydate,Ebext1.XF_REMARK Remark 
                            From xf_ticket Ebext1, XF_TICKET_BATCH Ebext2, XF_TICKETSERIAL Ebext3
                            Where Ebext1.XF_TICKETID = Ebext2.XF_TICKETID And Ebext2.XF_BATCHID = Ebext3.XF_BATCHID and ebext1.EB_ISDELETE = '0' and ebext2.EB_ISDELETE = '0' and ebext3.xf_active='1' and ebext1.EB_CIRCLEID = ?
                            and ebext3.EB_USE_EFFECTDATE <=? and ebext3.EB_USE_EXPIRATIONDATE >= ? and ebext3.xf_vipcode = ? and ebext1.XF_ISREVIEW = '1' order by Ebext1.XF_TICKETID", new List<dsParams>() { new dsParams("EB_CIRCLEID", circleid), new dsParams("EB_USE_EFFECTDATE", DateTime.Now), new dsParams("EB_USE_EXPIRATIONDATE", DateTime.Now), new dsParams("xf_vipcode", VipCode) }, null, CommandType.Text).ToList<VIPCoreLibrary.ComboModel.TicketInfo_WebService>(), "该会员在此店铺下没有可用的电子券", "7029");

            // Ticket master data is needed to run the use rules on each candidate.
            VIPCoreLibrary.ComboModel.TicketCompleteData TicketInfo = Validation.ObjCheckNull(Public.GetTicketCompleteData(), "没有有效的券的主档信息", "7001");

            //获取会员信息放入参数
            VIPCoreLibrary.ComboModel.Vip_BaseData vip = VIPCoreLibrary.MemberManage.VIPLogic.GetVipBaseInfo(VipCode, MallId, circleid, true);
            //根据 condition 条件判断该会员是否可使用
            foreach (var item in lstTicket)
            {
                // Each candidate must have a master record; a candidate without one fails the
                // whole call.
                XF_TICKET _ticket = Validation.ObjCheckNull(TicketInfo.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == item.TicketId).FirstOrDefault(), "传入参数有误", "1003").XF_TICKET;
                decimal returndiscount = 0;
                // Evaluates the ticket-use rules with the current time, the member, the store
                // context and the sale total; only tickets that pass are returned.
                if (VIPCoreLibrary.FactoryManage.SceneFactory.GetUseTicketRuleTrans(new VIPCoreLibrary.RuleFlowManage.ParamData() { RangeDate = System.DateTime.Now, Vip = vip, Catalog = mcslevel.Catalog, Mall = mcslevel.Mall, Store = mcslevel.Store, RangeAmount = SalesData_Ticket.TotalAmount }, _ticket, ref returndiscount, false))
                {
                    returnlist.Add(item);
                }
            }

            // A member with candidates but none passing the rules gets the same failure as one
            // with no candidates.
            return Validation.ListNullorEmpty(returnlist, "该会员在此店铺下没有可用的电子券", "7029");
        }
        /// <summary>
        /// [Webservice]查询可用券
        /// 返回会员全部券集
        /// </summary>
        /// <param name="VipCode">会员编号</param>
        /// <returns></returns>
        public static List<VIPCoreLibrary.ComboModel.TicketInfo_WebService> SelectTicketInfo_Vip(string VipCode, string MallId = "", bool IsContainExpired = false)
        {
            // Lists the member's active ticket serials in a mall, with or without expired ones.
            DataAccess _dataaccess = DBHelper.dataaccess;
            List<VIPCoreLibrary.ComboModel.TicketInfo_WebService> returnlist = new List<ComboModel.TicketInfo_WebService>();

            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            // An empty MallId falls back to the web user's mall; without a web user it must be
            // passed.
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                MallId = string.IsNullOrEmpty(MallId) ? webuser.EB_MALLID : MallId;
            }

            string circleid = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
            // Loads the member's base data for the resolved mall and circle; the default branch
            // below binds the member code from this record.
            VIPCoreLibrary.ComboModel.Vip_BaseData vip = VIPCoreLibrary.MemberManage.VIPLogic.GetVipBaseInfo(VipCode, MallId, circleid, true);
            // {0} is a slot for the optional use-window filter. The inner join keeps only active
            // serials in both branches.
            string sql = @"select ts.XF_TICKETID TicketId,t.xf_desci TicketDesci, ts.eb_serialid SerialId,t.xf_type TicketType,t.xf_amount MinAmt,
                            0 IncreaseAmt,t.xf_amount MaxAmt,nvl(t.xf_discount,0) Discount,to_char(ts.EB_USE_EFFECTDATE,'yyyy-mm-dd hh24:mi:ss') EffectDate, to_char(ts.EB_USE_EXPIRATIONDATE,'yyyy-mm-dd hh24:mi:ss') ExpiryDate,t.XF_REMARK Remark 
                            from xf_ticketserial ts inner join xf_ticket t on t.xf_ticketid=ts.xf_ticketid and ts.xf_active='1'
                            where ts.xf_vipcode=? {0}";
            List<dsParams> dspara = new List<dsParams>();
            // By default only serials whose use window contains the current time are returned. The
            // member code and the current time twice fill the three ? marks in order.
            if (!IsContainExpired)
            {
                sql = string.Format(sql, " and ts.eb_use_effectdate<=? and ts.eb_use_expirationdate>=? ");
                dspara.Add(new dsParams("xf_vipcode", vip.XF_VIP.XF_VIPCODE)); dspara.Add(new dsParams("eb_use_effectdate", DateTime.Now)); dspara.Add(new dsParams("eb_use_expirationdate", DateTime.Now));
            }
            else
            {
                // With expired tickets included, the slot is emptied and only the member code is
                // bound.
                sql = string.Format(sql, "", "");
                dspara.Add(new dsParams("xf_vipcode", VipCode));
            }

            // An empty result fails with "no usable tickets" even when expired ones were
            // requested.
            returnlist = Validation.ListNullorEmpty(_dataaccess.GetTable(sql, dspara, null, CommandType.Text).ToList<VIPCoreLibrary.ComboModel.TicketInfo_WebService>(), "该会员在此项目下没有可用的电子券", "7054");
            return returnlist;
        }
        /// <summary>
        /// [Webservice]根据兑换码查询电子券信息
        /// </summary>
        /// <param name="SerialId"></param>
        /// <returns></returns> 
        public static VIPCoreLibrary.ComboModel.TicketValueData_WbeService SelectTicketInfo(string SerialId)
        {
            // Reports a ticket serial's state from its most recent ledger row.
            DataAccess _dataaccess = DBHelper.dataaccess;
            // CRC is "Ticket_CRC_" plus a fresh unique key, so each reply carries a different
            // value.
            VIPCoreLibrary.ComboModel.TicketValueData_WbeService returnticket = new VIPCoreLibrary.ComboModel.TicketValueData_WbeService() { CRC = "Ticket_CRC_" + Helper.GetSingleUniqueKey(false) };

            Validation.CheckExp(string.IsNullOrEmpty(SerialId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SerialId"), "1009");
            // A serial with no ledger rows fails as an invalid code.
            List<XF_TICKETLEDGER> lstledger = Validation.ListNullorEmpty(XF_TICKETLEDGER.GetList("eb_serialid=?", NH.getParam(new object[] { SerialId }), null), string.Format("兑换码 {0} 无效", SerialId));
            // Only the row with the latest XF_TXDATETIME decides the state; earlier rows are
            // ignored.
            XF_TICKETLEDGER ledger = lstledger.OrderByDescending(a => a.XF_TXDATETIME).ToList().FirstOrDefault();
            // If the latest action is "D" or "R", the call fails with the cancelled-code message.
            Validation.CheckExp(ledger.XF_ACTION == "D" || ledger.XF_ACTION == "R", string.Format("该兑换码：{0} 已经作废了", SerialId), "7050");
            // A latest action of "U" reports status "1" with its time and transaction id; any
            // other allowed action reports "0".
            if (ledger.XF_ACTION == "U")
            {
                //使用了
                returnticket.TicketStatus = "1";
                returnticket.TicketTxDateTime = ledger.XF_TXDATETIME.ToString();
                returnticket.TransactionId = ledger.XF_TRANSACTIONID;
            }
            else
            {
                returnticket.TicketStatus = "0";
            }
            // Amount, discount and store come from the latest ledger row.
            returnticket.CanUseAmount = ledger.XF_AMOUNT;
            returnticket.CanUseDiscount = ledger.XF_DISCOUNT;
            returnticket.Ticket_StoreId = ledger.EB_STOREID;
            return returnticket;
        }
        /// <summary>
        /// [Webservice]发送券给客户
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="TicketId"></param>
        /// <param name="MallId">项目号</param>
        /// <param name="User">操作员</param>
        /// <param name="Action">事件</param>
        /// <returns></returns>
        public static bool VipGetTicket(string VipCode, string TicketId, string MallId = "", string User = "", string Action = "")
        {
            // The web user replaces User and source id outright; MallId is replaced only when
            // empty.
            string sourceid = "";
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                User = webuser.EB_WEBUSER_ID;
                sourceid = webuser.XF_SOURCE_ID;
                MallId = string.IsNullOrEmpty(MallId) ? webuser.EB_MALLID : MallId;
            }

            // Issues one ticket through TicketLogic.System_GiveTicket and returns its result
            // directly.
            return TicketLogic.System_GiveTicket(VipCode, MallId, TicketId, User, Action, "", null, false, true, 1, sourceid);

        }
        /// <summary>
        /// [Webservice]客户绑定序列号兑换码获得对应的电子券
        /// 返回兑换码生成数量
        /// </summary>
        /// <param name="VipCode">会员编号</param>
        /// <param name="Serial_List">最终绑定的兑换码集合</param>
        /// <param name="Remark">备注</param>
        /// <returns></returns>
        public static string VipTicketBale_Serial_WebService(string VipCode, List<string> Serial_List, string Remark)
        {
            // Binds the listed serials to the member through TicketLogic.VipBale_Serial. An empty
            // result is treated as a system error.
            string re = TicketLogic.VipBale_Serial(VipCode, Serial_List);
            Validation.CheckExp(string.IsNullOrEmpty(re), "系统异常：{0}", "1001");
            return re;
        }
        /// <summary>
        /// [Webservice]根据兑换码使用电子券
        /// 判断是否可以使用兑换码的基础信息
        /// 判断是否满足使用条件
        /// </summary> 
        /// <param name="VipCode">会员编号</param>
        /// <param name="SerialId">兑换码</param>
        /// <param name="RedemptionAmount">本次使用该券金额</param>
        /// <param name="SalesData_Ticket">销售相关信息</param>
        /// <param name="IsWriteOff">是否核销兑换码</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.TicketValueData_WbeService TicketPay(string VipCode, List<string> SerialId, decimal RedemptionAmount, VIPCoreLibrary.ComboModel.SalesData_Ticket_WebService SalesData_Ticket, bool IsWriteOff = true)
        {
            // One timestamp is passed to CRMTicketPay and returned as TicketTxDateTime, so both
            // carry the same time.
            DateTime txdatetime = System.DateTime.Now;
            Validation.CheckExp(SalesData_Ticket == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SalesData_Ticket"), "1009");
            // A missing TransactionId is generated before validation so the empty check passes,
            // and it is echoed in the reply.
            SalesData_Ticket.TransactionId = string.IsNullOrEmpty(SalesData_Ticket.TransactionId) ? Helper.GetSingleUniqueKey(false) : SalesData_Ticket.TransactionId;

            Validation.CheckClassEmpty(SalesData_Ticket);

            string source_id = "";
            string webuser = "";
            if (common.CheckTHitem("WebUser"))
            {
                var user = common.GetTHitem<WebUser>("WebUser");
                webuser = user.EB_WEBUSER_ID;
                source_id = user.XF_SOURCE_ID;
            }
            // Pays by serial without a password (empty string). IsWriteOff and RedemptionAmount
            // are passed through to CRMTicketPay.
            VIPCoreLibrary.ComboModel.TicketValueData ticketvaluedata = TicketLogic.CRMTicketPay(VipCode, SalesData_Ticket.StoreId, SerialId, SalesData_Ticket.TotalAmount, SalesData_Ticket.TillId, txdatetime, SalesData_Ticket.TransactionId, "", IsWriteOff, RedemptionAmount, webuser, source_id);
            // TicketStatus reflects the requested IsWriteOff flag, "1" for write-off and "0"
            // otherwise, not a state read back from storage.
            VIPCoreLibrary.ComboModel.TicketValueData_WbeService returnticket = new ComboModel.TicketValueData_WbeService()
            {
                TransactionId = SalesData_Ticket.TransactionId,
                CanUseAmount = ticketvaluedata.CanUseAmount,
                CanUseDiscount = ticketvaluedata.CanUseDiscount,
                TicketStatus = IsWriteOff ? "1" : "0"
            };
            returnticket.TicketTxDateTime = txdatetime.ToString();
            returnticket.Ticket_StoreId = SalesData_Ticket.StoreId;
            return returnticket;
        }
        /// <summary>
        /// [Webservice]根据序列号密码使用电子券
        /// 判断是否可以使用兑换码的基础信息
        /// 判断是否满足使用条件
        /// </summary> 
        /// <param name="VipCode">会员编号</param>
        /// <param name="SerialId">兑换码</param>
        /// <param name="RedemptionAmount">本次使用该券金额</param>
        /// <param name="SalesData_Ticket">销售相关信息</param>
        /// <param name="S_PWD">序列号密码</param>
        /// <param name="IsWriteOff">是否核销兑换码</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.TicketValueData_WbeService TicketPay_BySerialPassword(string VipCode, List<string> SerialId, decimal RedemptionAmount, VIPCoreLibrary.ComboModel.SalesData_Ticket_WebService SalesData_Ticket, string S_PWD, bool IsWriteOff = true)
        {
            // Same as TicketPay but with a serial password.
            Validation.CheckExp(SalesData_Ticket == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SalesData_Ticket"), "1009");
            // The password is required here, whereas TicketPay passes an empty one.
            Validation.CheckExp(string.IsNullOrEmpty(S_PWD), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "S_PWD"), "1009");
            // No TransactionId is generated in this path, so the caller's value goes to validation
            // as given, and the reply takes its id from CRMTicketPay's result.
            Validation.CheckClassEmpty(SalesData_Ticket);

            string source_id = "";
            string webuser = "";
            if (common.CheckTHitem("WebUser"))
            {
                var user = common.GetTHitem<WebUser>("WebUser");
                webuser = user.EB_WEBUSER_ID;
                source_id = user.XF_SOURCE_ID;
            }
            DateTime txdatetime = System.DateTime.Now;
            VIPCoreLibrary.ComboModel.TicketValueData ticketvaluedata = TicketLogic.CRMTicketPay(VipCode, SalesData_Ticket.StoreId, SerialId, SalesData_Ticket.TotalAmount, SalesData_Ticket.TillId, txdatetime, SalesData_Ticket.TransactionId, S_PWD, IsWriteOff, RedemptionAmount, webuser, source_id);
            VIPCoreLibrary.ComboModel.TicketValueData_WbeService returnticket = new ComboModel.TicketValueData_WbeService()
            {
                TransactionId = ticketvaluedata.TransactionId,
                CanUseAmount = ticketvaluedata.CanUseAmount,
                CanUseDiscount = ticketvaluedata.CanUseDiscount,
                TicketStatus = IsWriteOff ? "1" : "0"
            };
            returnticket.TicketTxDateTime = txdatetime.ToString();
            returnticket.Ticket_StoreId = SalesData_Ticket.StoreId;
            return returnticket;
        }
        /// <summary>
        /// [Webservice]电子券退回
        /// </summary>
        /// <param name="Parent_TransactionId">母销售流水</param>
        /// <param name="StoreId">退货发生门店</param>
        /// <param name="TillId">退货发生POS机号</param>
        /// <param name="TransactionId">退货流水ID</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.TicketReturnData_WbeService TicketReturn(string Parent_TransactionId, string StoreId, string TillId, string TransactionId)
        {
            // Stays with default values if the send-back returns data without tenders.
            VIPCoreLibrary.ComboModel.TicketReturnData_WbeService ticketreturndata = new VIPCoreLibrary.ComboModel.TicketReturnData_WbeService();
            // All four identifiers are required because the send-back is keyed by the parent
            // transaction, store, till and return transaction.
            Validation.CheckExp(string.IsNullOrEmpty(Parent_TransactionId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Parent_TransactionId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "StoreId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(TillId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TillId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(TransactionId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TransactionId"), "1009");
            // The store must exist in master data, or the call fails before any send-back.
            string MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            string webuser = "";
            string source_id = "";
            if (common.CheckTHitem("WebUser"))
            {
                var user = common.GetTHitem<WebUser>("WebUser");
                webuser = user.EB_WEBUSER_ID;
                source_id = user.XF_SOURCE_ID;
            }

            // A null send-back result makes this method return null rather than fail.
            VIPCoreLibrary.ComboModel.SendBackCRMTenderReturn returnticket = TicketLogic.SendBackTicket_ByTransactionId(Parent_TransactionId, StoreId, TillId, TransactionId, webuser, source_id);
            if (returnticket != null)
            {
                ticketreturndata.TransactionId = returnticket.TransactionId;
                List<VIPCoreLibrary.ComboModel.TicketInfo_WebService> ticketlist = new List<ComboModel.TicketInfo_WebService>();
                if (returnticket.CRMTender_List != null && returnticket.CRMTender_List.Count > 0)
                {
                    // Copies matching properties, then renames tender fields onto ticket fields:
                    // TenderID to SerialId, TenderDesci to TicketDesci, Tender_TicketId to
                    // TicketId and TenderType to TicketType.
                    ticketlist = common.ObjValueClone<VIPCoreLibrary.ComboModel.TicketInfo_WebService, VIPCoreLibrary.ComboModel.CRMTender>(returnticket.CRMTender_List, (a, b) =>
                    {
                        a.SerialId = b.TenderID;
                        a.TicketDesci = b.TenderDesci;
                        a.TicketId = b.Tender_TicketId;
                        a.TicketType = b.TenderType;
                    });
                    ticketreturndata.TicketInfo_List = ticketlist;
                }
                return ticketreturndata;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// [Webservice]无会员[媒体商服务]发券
        /// </summary>
        /// <param name="TicketId"></param>
        /// <param name="MediaBusinessId">为了媒体商检测会员扫码情况哪个媒体商的媒体商自己在WS传入</param>
        /// <param name="Qty">数量</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.TicketByNoVipInfo_WebSerivce GetTicketByNoVip_WebService(string TicketId, string MediaBusinessId, int Qty)
        {
            // Issues a batch of tickets with no member attached, for a media business, and returns
            // their serials.
            DataAccess _dataaccess = DBHelper.dataaccess;
            List<TransParams> _translist = new List<TransParams>();
            VIPCoreLibrary.ComboModel.TicketByNoVipInfo_WebSerivce returnticket = new ComboModel.TicketByNoVipInfo_WebSerivce();
            Validation.CheckExp(string.IsNullOrEmpty(TicketId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketId"), "1009");
            // The media business id defaults to "WX" so ledger rows never store a null value.
            if (string.IsNullOrEmpty(MediaBusinessId)) { MediaBusinessId = "WX"; }
            // Qty must be at least 1.
            Validation.CheckExp(Qty <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", System.Reflection.MethodBase.GetCurrentMethod().Name, "Qty"), "1009");

            // The per-call limit comes from the system parameter "GetTicketByNoVip_MaxQty" and
            // defaults to 500. With the default, Qty 600 is rejected and Qty 500 passes.
            EB_PARAMS maxqqty = Public.Query_SysparamBySql(new List<MemoryCondition>() { new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.等于, Type = MType.字符串, value = "GetTicketByNoVip_MaxQty" } }).FirstOrDefault();
            int maxQty = 500;
            if (maxqqty != null) { maxQty = Convert.ToInt32(maxqqty.STR_VALUE); }
            Validation.CheckExp(maxQty < Qty, string.Format("超过一次过最大发电子券数量，一次过最多只能发{0}张", maxQty), "7037");

            // Locks per ticket id so the stock check and the issuing of this ticket do not
            // interleave within this process.
            lock (common.GetLocker("Ticket_GetTicketByNoVip_" + TicketId))
            {
                string source_id = "";
                string webuser = "";
                if (common.CheckTHitem("WebUser"))
                {
                    var user = common.GetTHitem<WebUser>("WebUser");
                    webuser = user.EB_WEBUSER_ID;
                    source_id = user.XF_SOURCE_ID;
                }

                VIPCoreLibrary.ComboModel.TicketCompleteData TicketInfo = Public.GetTicketCompleteData();
                //找到该券的数据信息
                XF_TICKET xf_ticket = Validation.ObjCheckNull(TicketInfo.TicketInfo.Where(a => a.XF_TICKET.XF_TICKETID == TicketId).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;
                // Remaining stock must cover the request. With 20 left, Qty 30 fails and the
                // message quotes 20.
                decimal qoh = TicketLogic.GetTicket_Batch_Qoh(TicketId).CANRECEIVE_QOH;
                Validation.CheckExp(qoh < (decimal)Qty, string.Format("超过该电子券剩余库存数量，一次过最多只能发{0}张", qoh), "7043");
                // Tickets marked XF_VIPOWN "1" cannot be issued through this member-less path.
                Validation.CheckExp(xf_ticket.XF_VIPOWN == "1", "不能派发对应会员的电子券", "7038");

                returnticket.TicketId = TicketId;
                returnticket.TicketType = xf_ticket.XF_TYPE;
                returnticket.TicketDesci = xf_ticket.XF_DESCI;
                returnticket.ExpiryDate = xf_ticket.EB_USE_EXPIRATIONDATE.ToString();
                returnticket.Discount = xf_ticket.XF_DISCOUNT;
                returnticket.MaxAmt = xf_ticket.XF_AMOUNT;
                // Min and max amount both equal the ticket amount, and IncreaseAmt is 0, matching
                // the shape returned by the ticket list queries.
                returnticket.MinAmt = xf_ticket.XF_AMOUNT;
                returnticket.IncreaseAmt = 0;

                List<TicketSerialResult> lstserialresult = new List<TicketSerialResult>();

                // Builds one ledger row per ticket with quantity 1 and action "I".
                // SendTicket_ReturnTransParams appends each issued serial to lstserialresult by
                // reference.
                for (int i = 0; i < Qty; i++)
                {
                    XF_TICKETLEDGER xfticketledger = new XF_TICKETLEDGER()
                    {
                        XF_AMOUNT = xf_ticket.XF_AMOUNT,
                        XF_BONUS = 0,
                        XF_ACTION = "I",
                        XF_DISCOUNT = returnticket.Discount,
                        XF_QTY = 1,
                        XF_SERIAL_TYPE = "0",
                        XF_REMARK = "批量派发非会员券（对应媒体商）",
                        XF_TICKETID = returnticket.TicketId,
                        XF_TXDATETIME = System.DateTime.Now,
                        EB_MALLID = xf_ticket.EB_MALLID,
                        EB_CIRCLEID = xf_ticket.EB_CIRCLEID,
                        EB_CREATEBY = string.IsNullOrEmpty(webuser) ? "admin" : webuser,
                        EB_LASTMODIFYBY = string.IsNullOrEmpty(webuser) ? "admin" : webuser,
                        EB_CREATE_DATETIME = System.DateTime.Now,
                        EB_LASTMODIFY_DATETIME = System.DateTime.Now,
                        XF_MEDIABUSINESSID = MediaBusinessId,
                        XF_SOURCE_ID = source_id
                    };
                    _translist.AddRange(VIPCoreLibrary.TicketManage.TicketLogic.SendTicket_ReturnTransParams(xfticketledger, ref lstserialresult, null));
                }

                // All issue statements run in one TransRunQuery. Serials are attached to the reply
                // only when it succeeds; otherwise the reply carries ticket data but no serial
                // list.
                if (_dataaccess.TransRunQuery(_translist, CommandType.Text))
                {
                    returnticket.SerialId_List = lstserialresult;
                }

                return returnticket;

            }
        }
        /// <summary>
        /// [Webservice]媒体商取消电子券
        /// 如果兑换码已经被使用了，则取消无效
        /// </summary>
        /// <param name="SerialId">兑换码</param>
        /// <param name="MediaBusinessId">为了媒体商检测会员扫码情况哪个媒体商的媒体商自己在WS传入</param>
        /// <returns></returns>
        public static bool TicketLedgerByMediaBusiness(string SerialId, string MediaBusinessId)
        {
            // Records that a media business handed out a ticket by adding an "E" ledger row to the
            // serial.
            DataAccess _dataaccess = DBHelper.dataaccess;
            List<TransParams> _translist = new List<TransParams>();
            string source_id = "";
            string webuser = "";
            if (common.CheckTHitem("WebUser"))
            {
                var user = common.GetTHitem<WebUser>("WebUser");
                webuser = user.EB_WEBUSER_ID;
                source_id = user.XF_SOURCE_ID;
            }

            Validation.CheckExp(string.IsNullOrEmpty(SerialId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SerialId"), "1009");
            if (string.IsNullOrEmpty(MediaBusinessId)) { MediaBusinessId = "WX"; }//防止出现null值
            // A serial with no ledger history fails.
            List<XF_TICKETLEDGER> lstledger = Validation.ListNullorEmpty(XF_TICKETLEDGER.GetList("EB_SERIALID=?", NH.getParam(new object[] { SerialId }), null), "查询不到此电子券之前的流水记录", "7039");

            // If any "E" row already exists the call succeeds without writing, so repeating it
            // adds no rows.
            if (lstledger.Count(a => a.XF_ACTION == "E") > 0)
            {
                return true;
            }
            else
            {
                // The latest row is the base for the new one; if its action is "U", the ticket has
                // been used and the call fails.
                XF_TICKETLEDGER ticket_ledger = lstledger.OrderByDescending(a => a.XF_TXDATETIME).ToList().FirstOrDefault();
                Validation.CheckExp(ticket_ledger.XF_ACTION == "U", "该兑换码已被使用", "7069");
                string action = "E";

                // The new row copies amount, bonus, discount, ticket, mall and circle from the
                // latest row. It gets a document number with prefix "K" followed by "E" and reason
                // code "E".
                XF_TICKETLEDGER ticketledger = new XF_TICKETLEDGER()
                {
                    EB_LEDGERID = Helper.GetSingleUniqueKey(false),
                    XF_DOCNO = Public.GetDocno("", "K" + action, 18, true, false),
                    EB_SERIALID = SerialId,
                    XF_REASONCODE = action,
                    XF_AMOUNT = ticket_ledger.XF_AMOUNT,
                    XF_BONUS = ticket_ledger.XF_BONUS,
                    XF_ACTION = action,
                    XF_DISCOUNT = ticket_ledger.XF_DISCOUNT,
                    XF_QTY = 1,
                    XF_SERIAL_TYPE = "0",
                    XF_REMARK = "媒体商将此券派送出去了",
                    XF_TICKETID = ticket_ledger.XF_TICKETID,
                    XF_TXDATETIME = System.DateTime.Now,
                    EB_MALLID = ticket_ledger.EB_MALLID,
                    EB_CIRCLEID = ticket_ledger.EB_CIRCLEID,
                    EB_CREATEBY = string.IsNullOrEmpty(webuser) ? "admin" : webuser,
                    EB_LASTMODIFYBY = string.IsNullOrEmpty(webuser) ? "admin" : webuser,
                    EB_CREATE_DATETIME = System.DateTime.Now,
                    EB_LASTMODIFY_DATETIME = System.DateTime.Now,
                    XF_MEDIABUSINESSID = MediaBusinessId,
                    XF_SOURCE_ID = source_id
                };
                _translist.Add(ticketledger.GetAddTransParam());
                // Writes the single row and returns the transaction result.
                return _dataaccess.TransRunQuery(_translist, CommandType.Text);
            }
        }
        #endregion
        #region 会员注册相关

        /// <summary>
        /// 建立会员,返回卡号
        /// </summary>
        /// <param name="VipCreateData">会员参数JSON</param>
        /// <returns></returns>
        public static string VipCreate_WebService(VipCreateData_WebSrevice VipCreateData)
        {
            // The payload must exist before the web-user override writes into it.
            Validation.CheckExp(VipCreateData == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCreateData"), "1009");

            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                VipCreateData.User = webuser.EB_WEBUSER_ID;
            }

            // Validation runs after the web user has filled User.
            Validation.CheckClassEmpty(VipCreateData);

            // MinValue means no birthday; a supplied one is parsed with time "000000" and must be
            // before today.
            DateTime birthday = DateTime.MinValue;
            if (!string.IsNullOrEmpty(VipCreateData.Birthday))
            {
                birthday = Public.CheckTimeFormat(VipCreateData.Birthday, "000000");

                Validation.CheckExp(birthday >= DateTime.Now.Date, "生日日期不能大于等于今日", "2041");


            }

            // If the mobile is already registered, its member code is reused for the new record,
            // so VipCreate receives a code instead of an empty string.
            XF_VIPMOBILELIST mobiles = SysbaseModel<XF_VIPMOBILELIST>.Get("EB_MOBILE=?", NH.getParam(new object[] { VipCreateData.Mobile }));
            string vip_code = "";

            if (mobiles != null)
            {
                //手机号存在，更新手机号与会员关系
                if (!string.IsNullOrEmpty(mobiles.XF_VIPCODE))
                {
                    vip_code = mobiles.XF_VIPCODE;
                }
            }

            // Builds the member from the payload, marked active and not special, with the birthday
            // parsed above or MinValue.
            XF_VIP xfvip = new XF_VIP()
            {
                XF_SURNAME = VipCreateData.SurName,
                XF_ADDRESS1 = VipCreateData.Address1,
                XF_ADDRESS2 = VipCreateData.Address2,
                XF_TELEPHONE = VipCreateData.Telephone,
                XF_VIPID = VipCreateData.VipId,
                XF_SEX = VipCreateData.Sex,
                XF_REMARK = VipCreateData.Remark,
                XF_POSTAL = VipCreateData.Postal,
                XF_VIPEMAIL = VipCreateData.VipEmail,
                EB_BIRTHDAY = birthday,
                EB_SHENG = VipCreateData.Sheng,
                EB_SHI = VipCreateData.Shi,
                EB_QU = VipCreateData.Qu,
                EB_CREATEBY = VipCreateData.User,
                EB_CARDTYPE = VipCreateData.CardType,
                EB_ISSPECIAL = "0",
                XF_ACTIVE = "1",
                XF_VIPCODE = vip_code

            };




            // Card data comes from the payload, not frozen, with source code "0". The extend code
            // falls back to MallId when none is given.
            XF_VIPCARDLIST cardinfo = new XF_VIPCARDLIST()
            {
                XF_GRADE = VipCreateData.Grade,
                XF_PASSWORD = VipCreateData.Password,
                XF_VIPCARDNO = VipCreateData.VipCardNo,
                EB_MALLID = VipCreateData.MallId,
                EB_ISFREEZE = "0",
                EB_CREATEBY = VipCreateData.User,
                EB_LASTMODIFYBY = VipCreateData.User,
                EB_SOURCE_CODE = "0",
                EB_EXTEND_VIPCODE = string.IsNullOrEmpty(VipCreateData.Extend_Vipcode) ? VipCreateData.MallId : VipCreateData.Extend_Vipcode,
            };


            // The payload's single mobile becomes the member's only mobile-list entry.
            Vip_SocialMediaData Combodata = new Vip_SocialMediaData()
            {
                XF_VIPCARDLIST = cardinfo,
                XF_VIPMOBILELIST = new List<XF_VIPMOBILELIST> { new XF_VIPMOBILELIST() { EB_CREATEBY = VipCreateData.User, EB_LASTMODIFYBY = VipCreateData.User, EB_MOBILE = VipCreateData.Mobile } }
            };

            // A media binding is added only when MediaId is given, with type defaulting to "WX".
            if (!string.IsNullOrEmpty(VipCreateData.MediaId))
            {
                Combodata.XF_VIPIDLIST = new XF_VIPMEDIALIST()
                {
                    EB_CREATEBY = VipCreateData.User,
                    EB_LASTMODIFYBY = VipCreateData.User,
                    EB_MEDIAID = VipCreateData.MediaId,
                    XF_TYPE = string.IsNullOrEmpty(VipCreateData.MediaType) ? "WX" : VipCreateData.MediaType,
                    XF_MEDIABUSINESSID = VipCreateData.MediaBusinessId
                };
            }

            // VIPLogic.VipCreate performs the creation, and its returned string is passed back
            // unchanged.
            return MemberManage.VIPLogic.VipCreate(xfvip, Combodata);
        }

        #endregion

        #region(礼赠)
        /// <summary>
        ///款台终端系统获取客户礼赠。
        /// </summary>
        /// <param name="VipCode">会员编号</param>
        /// <param name="GameId">游戏ID</param>
        /// <param name="GameBonus">游戏赠送积分</param>
        /// <param name="Remark">备注</param>
        /// <param name="MallId">项目ID</param>
        public static VIPCoreLibrary.ComboModel.GetVipGameResult_WebService VipGame_Play(string VipCode, string GameId, decimal GameBonus, string Remark, string MallId = "")
        {
            // The web user supplies user and source id; MallId is replaced only when empty.
            string sourceid = "";
            string user = "";
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                user = webuser.EB_WEBUSER_ID;
                sourceid = webuser.XF_SOURCE_ID;
                MallId = string.IsNullOrEmpty(MallId) ? webuser.EB_MALLID : MallId;
            }

            // VIPGameLogic.VIPGame_Play does the work; this method only reshapes its result into
            // service types.
            VIPCoreLibrary.ComboModel.GetVipGameResult vipgame = VIPGameLogic.VIPGame_Play(VipCode, MallId, GameId, GameBonus, user, Remark, sourceid);
            List<VIPCoreLibrary.ComboModel.TicketSerial_WebService> ticketlist = new List<ComboModel.TicketSerial_WebService>();
            List<VIPCoreLibrary.ComboModel.VipBonus_WebService> bonuslist = new List<ComboModel.VipBonus_WebService>();
            VIPCoreLibrary.ComboModel.VipGame_Gift_WebService gamegift = new ComboModel.VipGame_Gift_WebService();

            // Without a gift, VipGame_Gift stays an empty object rather than null.
            if (vipgame.XF_VIPGAME_GIFT != null)
            {
                // Maps each issued ticket serial to id, description and serial number.
                foreach (VIPCoreLibrary.ComboModel.TICKETSERIAL l in vipgame.XF_VIPGAME_GIFT.XF_SERIAL_LIST)
                {
                    VIPCoreLibrary.ComboModel.TicketSerial_WebService t = new ComboModel.TicketSerial_WebService();
                    t.TicketId = l.XF_TICKETID;
                    t.TicketDesci = l.XF_DESCI;
                    t.SerialId = l.EB_SERIALID;
                    ticketlist.Add(t);
                }

                // Maps each bonus entry to amount, reason code and expiry date.
                foreach (VIPCoreLibrary.ComboModel.VIPBONUS m in vipgame.XF_VIPGAME_GIFT.XF_BONUS_LIST)
                {
                    VIPCoreLibrary.ComboModel.VipBonus_WebService b = new ComboModel.VipBonus_WebService();
                    b.Bonus = m.XF_BONUS;
                    b.ReasonCode = m.XF_REASONCODE;
                    b.ExpiryDate = m.EB_EXPIRYDATE;
                    bonuslist.Add(b);
                }

                gamegift = new ComboModel.VipGame_Gift_WebService
                {
                    GameGiftId = vipgame.XF_VIPGAME_GIFT.XF_GAMEGIFTID,
                    GameGiftDesci = vipgame.XF_VIPGAME_GIFT.XF_DESCI,
                    Remark = vipgame.XF_VIPGAME_GIFT.XF_REMARK,
                    Bonus_List = bonuslist,
                    Serial_List = ticketlist
                };
            }



            // The reply carries the game ledger id and the caller's member code.
            VIPCoreLibrary.ComboModel.GetVipGameResult_WebService returnvipgame = new ComboModel.GetVipGameResult_WebService() { LedgerId = vipgame.EB_LEDGERID, VipCode = VipCode, VipGame_Gift = gamegift };
            return returnvipgame;
        }
        #endregion

        #region 积分价值变换(积分换去消费额)

        /// <summary>
        /// [Webservice]积分换消费额查询,通过KeyInfo[Select ALL Keyinfo to KeyInfo_List]
        /// </summary>
        /// <param name="StoreId">门店ID</param>
        /// <param name="VipCode">会员编号</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.Vip_BonusWorthResult_WebService BonusWorth_Query_WebService(string StoreId, string VipCode)
        {
            // The mall is derived from the store; an unknown store fails before the query.
            string MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID;
            VIPCoreLibrary.ComboModel.Vip_BonusWorthResult_WebService returnvipbonusworth = new ComboModel.Vip_BonusWorthResult_WebService();
            // BonusWorthLogic.BonusWorth_Query computes the conversion values, and the four fields
            // are copied one to one.
            VIPCoreLibrary.ComboModel.Vip_BonusWorthResult vipbonusworth = VIPCoreLibrary.IntegralManage.BonusWorthLogic.BonusWorth_Query(StoreId, VipCode, MallId);
            returnvipbonusworth.BaseBonus = vipbonusworth.EB_BASEBONUS;
            returnvipbonusworth.BaseBonus_SingleMAX_Amount = vipbonusworth.EB_BASEBONUS_SINGLEMAX_AMOUNT;
            returnvipbonusworth.BaseBonus_To_Amount = vipbonusworth.EB_BASEBONUS_TO_AMOUNT;
            returnvipbonusworth.Bonus_Incremental = vipbonusworth.EB_BONUS_INCREMENTAL;
            return returnvipbonusworth;
        }
        /// <summary>
        /// 积分换消费额支付[生成积分换消费额的流水]
        /// </summary>
        /// <param name="SalesData_BonusWorth_WebService"></param>
        ///  <returns></returns>
        public static VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService PayBonusWorth_WebService(VIPCoreLibrary.ComboModel.Vip_SalesData_BonusWorth_WebService SalesData_BonusWorth_WebService)
        {
            // Converts the request, calls BonusWorthLogic.PayBonusWorth_DocNo and clones its
            // result into the service shape.
            VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService ReturnValue = new VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService();
            #region 数据转换&验证
            Vip_SalesData_BonusWorth vipsalesdata = common.ObjValueClone<Vip_SalesData_BonusWorth, Vip_SalesData_BonusWorth_WebService>(SalesData_BonusWorth_WebService);
            string sourceid = "";
            // The web user overrides User and supplies the source id stored on the request.
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                vipsalesdata.User = webuser.EB_WEBUSER_ID;
                sourceid = webuser.XF_SOURCE_ID;
            }
            if (SalesData_BonusWorth_WebService.TenderList != null)
            {
                vipsalesdata.TenderList = common.ObjValueClone<Tender_SalesData_BonusWorth, Tender_SalesData_BonusWorth_WedService>(SalesData_BonusWorth_WebService.TenderList);
            }

            if (SalesData_BonusWorth_WebService.ItemList != null)
            {
                vipsalesdata.ItemList = common.ObjValueClone<Item_SalesData_BonusWorth, Item_SalesData_BonusWorth_WedService>(SalesData_BonusWorth_WebService.ItemList);
            }
            // TxDateTime uses the same 14-character layout as the sales methods.
            vipsalesdata.TxDateTime = Public.CheckTimeFormat(SalesData_BonusWorth_WebService.TxDateTime.Substring(0, 8), SalesData_BonusWorth_WebService.TxDateTime.Substring(8, 6));
            vipsalesdata.SourceId = sourceid;
            #endregion

            // BonusWorthLogic.PayBonusWorth_DocNo performs the payment; any failure inside it
            // propagates to the caller.
            VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult payresult = VIPCoreLibrary.IntegralManage.BonusWorthLogic.PayBonusWorth_DocNo(vipsalesdata);

            ReturnValue = common.ObjValueClone<VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService, VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult>(payresult);
            return ReturnValue;
        }
        /// <summary>
        /// 积分换消费额查询
        /// </summary>
        /// <param name="DocNo">单号</param>
        ///  <returns></returns>
        public static VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService CheckBonusWorth_WebService(string StoreId, string DocNo)
        {
            // Looks up a bonus-worth payment by store and document number and returns it in
            // service shape.
            VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService ReturnValue = new VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService();

            VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult checkbonusworth = VIPCoreLibrary.IntegralManage.BonusWorthLogic.CheckBonusWorth(StoreId, DocNo);
            ReturnValue = common.ObjValueClone<VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult_WebService, VIPCoreLibrary.ComboModel.Vip_PayBonusWorthResult>(checkbonusworth);
            return ReturnValue;
        }
        #endregion

        #region 旧SC1.0的MSMQ接口###


        /// <summary>
        /// 获取系统唯一码
        /// </summary>
        /// <returns></returns>
        public static string GetTransactionId_WebService()
        {
            // Returns a new unique key from Helper.GetSingleUniqueKey(false), the same generator
            // used for the TransactionId defaults in this class.
            return EB_CORE.Helper.GetSingleUniqueKey(false);
        }
        #endregion



        /// <summary>
        /// [Web请求]查询指定会员的积分流水
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="MallId"></param>
        /// <param name="CircleId"></param>
        /// <param name="StartTxDate"></param>
        /// <param name="EndTxDate"></param>
        /// <returns></returns>
        public static List<VIPCoreLibrary.ComboModel.BonusLedger_WebService> SelectBonusLedger_WebService(string VipCode, string MallId, string CircleId, string StartTxDate, string EndTxDate, List<string> Action = null, string PageNo = "", string PageSize = "")
        {

            // Only the member code is required; every other filter is optional.
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");

            DataAccess _dataaccess = DBHelper.dataaccess;
            List<VIPCoreLibrary.ComboModel.BonusLedger_WebService> retList = new List<ComboModel.BonusLedger_WebService>();

            // Left joins keep ledger rows whose action, reason or store has no matching record,
            // leaving the description columns empty for them.
            string sql = @"select 
                            b.XF_VIPCODE VipCode,
                            b.XF_TXDATETIME TxDateTime,
                            b.XF_TXDATE TxDate,
                            b.EB_STOREID StoreId,
                            b.XF_TILLID TillId,
                            b.XF_DOCNO DocNo,
                            b.XF_ACTION Action,
                            b.XF_AMOUNT Amount,
                            b.XF_REMARK Remark,
                            b.EB_MALLID MallId,
                            b.EB_CREATE_DATETIME CreateDateTime,
                            b.EB_CREATEBY CreateBy,
                            b.XF_BONUS Bonus,
                            b.XF_GRADE Grade,
                            b.XF_VIPCARDNO VipCardNo,
                            b.XF_REASONCODE ReasonCode,
                            b.XF_PARENT_TXDATE ParentTxDate,
                            b.XF_PARENT_STOREID ParentTxStoreId,
                            b.XF_PARENT_TILLID ParentTillId,
                            b.XF_PARENT_DOCNO ParentDocNo,
                            b.EB_CIRCLEID CircleId,
                            r.XF_DESCI ReasonDesci,   
                            ba.XF_ACTION_DESCI ActionDesci,
                            s.EB_NAME StoreName
                            from xf_bonusledger b left join XF_BONUSACTION ba on b.xf_action=ba.xf_action 
                            left join XF_REASON r on r.XF_REASONCODE=b.XF_REASONCODE 
                            left join eb_store s on s.EB_STOREID=b.EB_STOREID
                            where b.xf_vipcode=?";
            // Parameters bind positionally, so each optional filter adds its clause and its value
            // together.
            List<dsParams> dspara = new List<dsParams>() { new dsParams("xf_vipcode", VipCode) };
            if (!string.IsNullOrEmpty(MallId))
            {
                sql += " and b.EB_MALLID=?";
                dspara.Add(new dsParams("EB_MALLID", MallId));
            }
            if (!string.IsNullOrEmpty(CircleId))
            {
                sql += " and b.EB_CIRCLEID=?";
                dspara.Add(new dsParams("EB_MALLID", CircleId));
            }
            // Dates are parsed with time "000000" and compared inclusively against XF_TXDATE.
            if (!string.IsNullOrEmpty(StartTxDate))
            {
                sql += " and b.XF_TXDATE>=?";
                dspara.Add(new dsParams("StartTxDate", Public.CheckTimeFormat(StartTxDate, "000000")));
            }
            if (!string.IsNullOrEmpty(EndTxDate))
            {
                sql += " and b.XF_TXDATE<=?";
                dspara.Add(new dsParams("EndTxDate", Public.CheckTimeFormat(EndTxDate, "000000")));
            }

            if (Action != null)
            {
                if (Action.Count > 0)
                {
                    if (Action.Count == 1)
                    {
                        sql += " and b.XF_ACTION=?";
                        dspara.Add(new dsParams("XF_ACTION", Action.FirstOrDefault()));
                    }
                    else
                    {
                        sql += string.Format(" and b.XF_ACTION in ({0})", string.Join(",", Action.Select(x => "?").ToArray()));
                        foreach (var actionitem in Action)
                        {
                            dspara.Add(new dsParams("XF_ACTION", actionitem));
                        }
                    }
                }
            }
            // Paging applies only when both PageNo and PageSize are given; both must parse as
            // integers. The order clause is appended before NH.getPageSql wraps the statement.
            if (!string.IsNullOrEmpty(PageNo) && !string.IsNullOrEmpty(PageSize))
            {
                var pageno = Convert.ToInt32(PageNo);
                var pagesize = Convert.ToInt32(PageSize);
                sql += " order by b.xf_txdatetime desc";
                sql = NH.getPageSql(sql, pageno, pagesize);
            }
            else
            {
                // Without paging, all matching rows are returned, newest first.
                sql += " order by b.xf_txdatetime desc";
            }


            retList = _dataaccess.GetTable(sql, dspara, null, CommandType.Text).ToList<VIPCoreLibrary.ComboModel.BonusLedger_WebService>();

            return retList;
        }
        /// <summary>
        /// [Webservice]积分数额调整/直接调整/清空
        /// </summary>
        /// <param name="VipCode">会员编号</param>
        /// <param name="MallId">项目号</param>
        /// <param name="Bonus">积分数额</param>
        /// <param name="Action">操作方式(A:积分数额调整,I:直接调整,Q:积分清空)</param>
        /// <param name="User">操作人</param>
        /// <param name="Remark">积分备注</param>
        /// <param name="ExpDate">积分到期日(Yyyy-MM-dd日期格式)</param>
        /// <param name="ReasonCode">积分备注(如果是A[积分数额调整]的话这里必须输入)</param>
        /// <param name="Effectdate">积分有效日(Yyyy-MM-dd日期格式)</param> 
        public static VIPCoreLibrary.ComboModel.BonusChangeResult_WebService BonusChange_WebService(string VipCode, string MallId, decimal Bonus, string Action, string User, string Remark, string ExpDate = "", string ReasonCode = "", string Effectdate = "", string CircleId = "")
        {
            // Adjusts, directly sets or clears a member's points by writing one bonus ledger row
            // through BonusLogic.
            List<TransParams> _translist = new List<TransParams>();
            DataAccess _dataaccess = DBHelper.dataaccess;
            string source_id = "";
            // The web user replaces User before the empty check, so a call with a web user passes
            // even if no User was sent.
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                User = webuser.EB_WEBUSER_ID;
                source_id = webuser.XF_SOURCE_ID;
            }

            VIPCoreLibrary.ComboModel.BonusChangeResult_WebService returnvalue = new VIPCoreLibrary.ComboModel.BonusChangeResult_WebService();
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MallId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(Action), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Action"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "User"), "1009");
            // Zero is rejected; the sign of Bonus is passed through unchanged.
            Validation.CheckExp(Bonus == 0, string.Format("【{0}】传入参数：{1} 不能等于零", System.Reflection.MethodBase.GetCurrentMethod().Name, "Bonus"), "1011");

            string[] xf_action = { "A", "I", "Q" };
            Validation.CheckExp(!xf_action.Contains(Action), "接口不允许传入该积分操作类型", "3015");
            // Action "A" additionally requires a reason code.
            if (Action == "A")
            {
                Validation.CheckExp(string.IsNullOrEmpty(ReasonCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "ResonCode"), "1009");
            }


            // The document number prefix is "B" plus the action, so an "A" call uses "BA".
            string docno = Public.GetDocno("", "B" + Action, 18, true, false);
            // Without ExpDate the points never expire (DateTime.MaxValue). CircleId is stored as
            // given and may be empty.
            XF_BONUSLEDGER _xf_bonusledger = new XF_BONUSLEDGER()
            {
                XF_ACTION = Action,
                XF_REASONCODE = ReasonCode,
                XF_DOCNO = docno,
                EB_CREATEBY = User,
                EB_EXPIRYDATE = !string.IsNullOrEmpty(ExpDate) ? Public.CheckTimeFormat(ExpDate, "000000") : System.DateTime.MaxValue,
                EB_LASTMODIFYBY = User,
                EB_MALLID = MallId,
                XF_AMOUNT = 0,
                XF_BONUS = Bonus,
                XF_TXDATETIME = System.DateTime.Now,
                XF_TXDATE = System.DateTime.Today,
                XF_REMARK = Remark,
                XF_VIPCODE = VipCode,
                XF_SOURCE_ID = source_id,
                EB_CIRCLEID = CircleId


            };
            // BonusPool_Manage builds the statements using the same data access object that runs
            // them.
            _translist.AddRange(VIPCoreLibrary.IntegralManage.BonusLogic.BonusPool_Manage(_xf_bonusledger, null, _dataaccess));

            // The result is filled only when the transaction succeeds; otherwise it returns with
            // default values.
            if (_dataaccess.TransRunQuery(_translist, CommandType.Text))
            {
                // The balance is read after the write, so it includes this change.
                returnvalue.CurrentBonus = VIPCoreLibrary.MemberManage.VIPLogic.GetVipBonus(MallId, VipCode, CircleId);
                returnvalue.BonusEarn = Bonus;
                returnvalue.DocNo = docno;
            }

            return returnvalue;

        }

        /// <summary>
        /// [Webservice]获取微信会员的天赋信息
        /// </summary>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.GetVIPTalentInfoResult_WebService GetVIPTalentInfo_WebService(string OpenId)
        {
            // Replaced by the query result, so a media id with no member yields null rather than
            // this empty object.
            VIPCoreLibrary.ComboModel.GetVIPTalentInfoResult_WebService returndata = new VIPCoreLibrary.ComboModel.GetVIPTalentInfoResult_WebService();
            DataAccess _dataaccess = DBHelper.dataaccess;

            Validation.CheckExp(string.IsNullOrEmpty(OpenId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "OpenId"), "1009");

            // Finds the member through the media id and returns group columns 10 to 12 under
            // talent aliases; the first matching row is used.
            returndata = _dataaccess.GetTable(@"select a.XF_VIPCODE,a.EB_GROUP10 FOOD_TALENT,a.EB_GROUP11 FASHION_TALENT,a.EB_GROUP12 LIVE_TALENT from XF_VIP a 
                        left join XF_VIPMEDIALIST c on a.XF_VIPCODE=c.XF_VIPCODE
                        where c.EB_MEDIAID=?",
                new List<dsParams>() { new dsParams("openid", OpenId) }, null, CommandType.Text).ToList<VIPCoreLibrary.ComboModel.GetVIPTalentInfoResult_WebService>().FirstOrDefault();

            return returndata;
        }
        /// <summary>
        /// [Webservice]获取礼品列表
        /// </summary>
        /// <param name="ItemNo"></param>
        /// <param name="StoreId"></param>
        /// <returns></returns>
        public static List<VIPCoreLibrary.ComboModel.GetGiftListResult_WebService> GetGiftList_WebService(string StoreId, string ItemNo)
        {
            // Lists the gifts in stock at a store, optionally limited to one item number.
            DataAccess _dataaccess = DBHelper.dataaccess;
            List<VIPCoreLibrary.ComboModel.GetGiftListResult_WebService> ReturnArray = new List<VIPCoreLibrary.ComboModel.GetGiftListResult_WebService>();
            Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "StoreId"), "1009");

            // The union gives two views of the item library: points gifts typed "0" with amount 0,
            // and cash gifts typed "1" with their amount. An item with both a bonus of zero or
            // more and a positive amount appears once under each type. Only items with positive
            // stock at the store are listed.
            string sql = @"SELECT ebext1.xf_photopath PhotoPath, ebext1.XF_ITEMNO ItemNo, ebext1.XF_ITEMDESCI ItemDesci, ebext1.XF_BONUS Bonus, ebext1.XF_AMOUNT Amount, ebext2.XF_QOH QOH, ebext1.XF_TYPE Type, ebext1.EB_BARCODE BarCode,ebext1.XF_EFFECTDATE EffectDate,ebext1.XF_CUTOFFDATE CutoffDate from 
                (select xf_photopath, XF_ITEMNO, XF_ITEMDESCI,XF_BONUS,0 XF_AMOUNT,'0' XF_TYPE, EB_BARCODE,XF_EFFECTDATE,XF_CUTOFFDATE from eb_ITEM_library where xf_bonus >= 0 
                union select xf_photopath, XF_ITEMNO, XF_ITEMDESCI,EB_BONUS XF_BONUS,EB_AMOUNT XF_AMOUNT,'1' XF_TYPE, EB_BARCODE,XF_EFFECTDATE,XF_CUTOFFDATE from eb_ITEM_library where EB_AMOUNT > 0) ebext1 
                inner join xf_v_qoh ebext2 on ebext1.xf_itemno = ebext2.xf_plu where ebext2.xf_storecode = ? and ebext2.xf_qoh > 0";
            List<dsParams> dspara = new List<dsParams>() { new dsParams("xf_storecode", StoreId) };
            // The optional item filter is added after the stock condition and binds the second ?.
            if (!string.IsNullOrEmpty(ItemNo))
            {
                sql += " and ebext1.XF_ITEMNO=?";
                dspara.Add(new dsParams("xf_itemno", ItemNo));
            }
            ReturnArray = _dataaccess.GetTable(sql, dspara, null, CommandType.Text).ToList<VIPCoreLibrary.ComboModel.GetGiftListResult_WebService>();
            return ReturnArray;
        }
        /// <summary>
        /// [Webservice]兑换礼品
        /// </summary>
        /// <param name="VipGiftUsehData"></param>
        public static VIPCoreLibrary.ComboModel.GiftUsehResult_WebService GiftUseh_WebService(VIPCoreLibrary.ComboModel.VipGiftUsehData_WebService VipGiftUsehData)
        {
            // Redeems gifts for a member and returns the points charged and the document number.
            DataAccess _dataaccess = DBHelper.dataaccess;
            string source_id = "";
            Validation.CheckExp(VipGiftUsehData == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipGiftUsehData"), "1009");
            // The web user replaces User and supplies the source id.
            if (common.CheckTHitem("WebUser"))
            {
                var webuser = common.GetTHitem<WebUser>("WebUser");
                VipGiftUsehData.User = webuser.EB_WEBUSER_ID;
                source_id = webuser.XF_SOURCE_ID;
            }
            VIPCoreLibrary.ComboModel.GiftUsehResult_WebService Returnvalue = new VIPCoreLibrary.ComboModel.GiftUsehResult_WebService();
            Validation.CheckClassEmpty(VipGiftUsehData);
            // The header takes its mall from the store, and its date from the 14-character
            // TxDateTime.
            CRM3_0.Model.EB_ITEM_GIFTUSEH GiftUseHeader = new EB_ITEM_GIFTUSEH()
            {
                EB_CREATEBY = VipGiftUsehData.User,
                EB_LASTMODIFYBY = VipGiftUsehData.User,
                XF_VIPCODE = VipGiftUsehData.VipCode,
                XF_MALLID = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(a => a.EB_STOREID == VipGiftUsehData.StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001").EB_MALLID,
                XF_PARENTNO = VipGiftUsehData.ParentDocNo,
                XF_REMARKS = VipGiftUsehData.Remark,
                XF_STORECODE = VipGiftUsehData.StoreId,
                XF_TXDATE = Public.CheckTimeFormat(VipGiftUsehData.TxDateTime.Substring(0, 8), VipGiftUsehData.TxDateTime.Substring(8, 6))
            };
            List<EB_ITEM_GIFTUSEITEM> GiftUseItem = new List<EB_ITEM_GIFTUSEITEM>();
            // Each item line copies store and date from the header. Type is "1" when the amount is
            // positive and "0" otherwise, matching the type codes in GetGiftList_WebService.
            foreach (VIPCoreLibrary.ComboModel.VipGiftUsehItemData_WebService item in VipGiftUsehData.VipGiftUsehItem)
            {
                EB_ITEM_GIFTUSEITEM items = new EB_ITEM_GIFTUSEITEM();
                items.XF_STORECODE = GiftUseHeader.XF_STORECODE;
                items.XF_ITEMNO = item.ItemNo;
                items.XF_QTY = item.QTY;
                items.XF_BONUS = item.Bonus;
                items.XF_TXDATE = GiftUseHeader.XF_TXDATE;
                items.XF_AMOUNT = item.Amount;
                items.XF_TYPE = item.Amount > 0 ? "1" : "0";
                GiftUseItem.Add(items);
            }
            string Docno = "";
            string Parent_Docno = "";
            List<TransParams> _translist = new List<TransParams>();
            // Locks per member so two redemptions by the same member do not interleave within this
            // process.
            lock (common.GetLocker("Gift_" + VipGiftUsehData.VipCode))
            {
                // Gift_Operate fills the document numbers and the statement list by reference, and
                // its return value is negated for the reply, so a return of -200 is reported as
                // 200.
                decimal total_bonus = -VIPCoreLibrary.GiftManage.GiftLogic.Gift_Operate(GiftUseHeader, GiftUseItem, ref Docno, ref Parent_Docno, ref _translist, "*", false, "S1");
                // A failed transaction fails the call; the result fields are only set after a
                // successful run.
                Validation.CheckExp(!_dataaccess.TransRunQuery(_translist, CommandType.Text), "兑换失败", "110116");
                Returnvalue.GiftUseh_Bonus = total_bonus;
                Returnvalue.GiftUseh_DocNo = Docno;
            }

            return Returnvalue;
        }
        #region 条码验证
        /// <summary>
        /// 获取会员条码验证码
        /// </summary>
        /// <param name="VipCode">会员号</param>
        /// <returns></returns>
        public static string GetBarCodeVerification(string VipCode)
        {
            // Issues a short-lived numeric code for a member's barcode check.
            var _dataaccess = DBHelper.dataaccess;
            // The member must be active and have a card that is not frozen; an empty query result
            // means neither condition holds.
            Validation.CheckExp(string.IsNullOrEmpty(_dataaccess.GetStringValue(@"select 1 from xf_vip v inner join xf_vipcardlist c on v.xf_vipcode=c.xf_vipcode where v.xf_vipcode=? and v.XF_ACTIVE='1' and c.EB_ISFREEZE='0'"
                , new List<dsParams>() { new dsParams("xf_vipcode", VipCode) }, CommandType.Text)), "不是有效会员", "2001");

            // The code is 16 characters drawn from the digits 0 to 9, and one code is requested
            // per call.
            string code = Convert.ToString(Helper.GetUniqueKey("0123456789", 16, 1).First());
            // Validity in minutes comes from the system parameter "VIP_VipCode_Minute" and
            // defaults to 60.
            EB_PARAMS xf_Params = Public.Query_SysparamBySql(new List<MemoryCondition>() { 
                            new MemoryCondition() { Field = "STR_KEY", Logic = MLogic.and, Operator = MOperator.等于, Type = MType.字符串, value = "VIP_VipCode_Minute" } }).FirstOrDefault();
            int minute = 60;//设置验证码生效值的分钟数
            if (xf_Params != null)
            { minute = Convert.ToInt32(xf_Params.STR_VALUE); }
            // Each call inserts a new row with its own expiry, so earlier codes for the member
            // remain stored.
            _dataaccess.RunQuery("insert into eb_weixin_Verification (eb_code,eb_expirydate,xf_vipcode) values (?,?,?)", new List<dsParams>() { new dsParams("", code), new dsParams("", System.DateTime.Now.AddMinutes(minute)), new dsParams("", VipCode) }, CommandType.Text);
            return code;
        }
        #endregion
    }
}
