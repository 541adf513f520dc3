/*
 * Member (VIP) business logic over the database: format and uniqueness checks, card opening,
 * profile and status edits, merging, lookups and shopping statistics. Write methods validate first
 * through Validation.CheckExp, which takes the failure condition and an error code. They then
 * collect their INSERT and UPDATE statements as TransParams in one list and commit it with a
 * single dataaccess.TransRunQuery call. Gift rules from LargessLogic add bonus and ticket
 * statements to the same batch, inside try/catch blocks that log failures. Cards, grades and bonus
 * pools are kept per circle, so most methods first resolve a mall id to its circle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using VIPCoreLibrary.Enum;
using EB_CORE;
using VIPCoreLibrary.GiftManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.TicketManage;
using CRM3_0.Model;
using EB_CORE.Transform;
using EBLibrary;
using EBLibrary.Validation;
using EBLibrary.SqlParse;

namespace VIPCoreLibrary.MemberManage
{
    /// <summary>
    /// 类描述：会员管理逻辑层
    /// </summary>
    public static class VIPLogic
    {
        /// <summary>
        /// 验证XF_VIP数据格式是否合法(会员号系统生成，故不验证)
        /// </summary>
        /// <param name="Vip"></param>
        public static void CheckVIPFormat(this XF_VIP Vip)
        {
            // A null Vip passes without any check. Only the identity number (when the card type is
            // "0") and the e-mail are validated here; XF_VIPCODE is not examined.
            if (Vip != null)
            {
                //检查身份是否为空
                if (!string.IsNullOrEmpty(Vip.EB_CARDTYPE) && !string.IsNullOrEmpty(Vip.XF_VIPID))
                {
                    // Only card type "0" is tested against the ID patterns. Any other type, or an
                    // empty type or ID, accepts XF_VIPID as given.
                    if (Vip.EB_CARDTYPE == "0")
                    {
                        bool isIdNumber = false;
                        // A value of one letter followed by nine digits is accepted outright and
                        // skips the numeric checks. Every other value must match either the
                        // 15-character or the 18-character pattern below.
                        if (!Regex.IsMatch(Vip.XF_VIPID, @"^[a-zA-Z][0-9]{9}$")) //台湾
                        {
                            // Length picks the pattern. Exactly 15 characters uses the short
                            // all-digit form, and any other length is tried against the
                            // 18-character form, so a 16-character value fails that match.
                            if (Vip.XF_VIPID.Length == 15)
                            {
                                //15位身份证
                                if (Regex.IsMatch(Vip.XF_VIPID, @"^[1-9]\d{7}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}$"))
                                {
                                    // The 15-character form is a non-zero digit, seven more
                                    // digits, a two-digit month (0 followed by a digit, or 10 to
                                    // 12), a two-digit day, and three digits.
                                    isIdNumber = true;
                                }
                            }
                            else
                            {
                                //18位身份证
                                if (Regex.IsMatch(Vip.XF_VIPID, @"^[1-9]\d{5}[1-9]\d{3}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}([0-9]|X)$"))
                                {
                                    // The 18-character form is six digits led by a non-zero digit,
                                    // a four-digit year starting 1-9, month, day, three digits,
                                    // and a final digit or upper-case X. A lower-case x does not
                                    // match.
                                    isIdNumber = true;
                                }
                            }

                             
                             // CheckExp receives the failure condition, so error 2011 is raised
                             // when neither numeric pattern matched.
                             Validation.CheckExp( !isIdNumber, "身份证号格式有误", "2011");
                             
                        }

                    }
                }
                if (!string.IsNullOrEmpty(Vip.XF_VIPEMAIL))
                {
                    Validation.CheckExp(!Regex.IsMatch(Vip.XF_VIPEMAIL, @"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$"), "电子邮箱格式有误", "2012");
                }
            }
        }

        /// <summary>
        /// 验证XF_VIPMOBILELIST数据格式是否合法
        /// </summary>
        /// <param name="VipMobile"></param>
        public static void CheckVIPMobileFormat(this XF_VIPMOBILELIST VipMobile)
        {
            // Null input or an empty EB_MOBILE passes without any check.
            if (VipMobile != null)
            {
                if (!string.IsNullOrEmpty(VipMobile.EB_MOBILE))
                {
                    // Numbers starting with "09" skip validation entirely. All others must be 11
                    // digits made of a 1, a second digit from 3 to 9, and nine more digits, so a
                    // number whose second digit is 2 fails with 2010.
                    if (!VipMobile.EB_MOBILE.StartsWith("09"))
                    {
                        Validation.CheckExp(!Regex.IsMatch(VipMobile.EB_MOBILE, @"^1[3456789]\d{9}$"), "手机号格式有误", "2010");
                    }
                    
                }
            }
        }

        /// <summary>
        /// 验证XF_VIPMOBILELIST数据格式是否合法
        /// </summary>
        /// <param name="VipMobileList"></param>
        public static void CheckVIPMobileListFormat(List<string> VipMobileList)
        {
            // No format is checked here. Each non-empty number is looked up through
            // CheckVIPMobileExists, and any number already stored raises 2013. Null or empty lists
            // and blank entries pass.
            if (VipMobileList != null && VipMobileList.Count > 0)
            {
                foreach (string item in VipMobileList)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        Validation.CheckExp(CheckVIPMobileExists(new XF_VIPMOBILELIST() { EB_MOBILE = item }), string.Format("手机号:{0}已存在", item), "2013");
                    }
                }
            }
        }

        
        /// <summary>
        /// 验证XF_VIP信息验证
        /// </summary>
        /// <param name="Vip"></param>
        /// <param name="VipFilters">验证XF_VIP（XF_VIPCODE,XF_VIPID是否存在）VipFiltersEnum:Check_VIPCode验证XF_VIPCODE,Check_VIPID 验证XF_VIPID</param>
        /// <returns></returns>
        public static bool CheckVIPExists(this XF_VIP Vip, params VipFiltersEnum[] VipFilters)
        {
            // A null Vip returns false without querying.
            if (Vip != null)
            {
                DataAccess dataaccess=DBHelper.dataaccess;
                // With no filters, the check falls back to matching XF_VIPCODE alone.
                VipFilters = VipFilters.Count() == 0 ? new List<VipFiltersEnum>() { VipFiltersEnum.Check_VIPCode }.ToArray() : VipFilters;
                // The "1=1" start lets each filter append an "and" clause without tracking which
                // one is first. Filters combine with AND, so Check_NotEqualVIPCode plus
                // Check_VIPID yields "xf_vipcode <> ? and xf_vipid=?", meaning another member
                // holds the same ID.
                var sql = "select 1 from xf_vip where 1=1 ";
                var plist = new List<dsParams>();
                foreach (VipFiltersEnum vipfilter in VipFilters)
                {
                    if (vipfilter == VipFiltersEnum.Check_VIPCode || vipfilter == VipFiltersEnum.Check_NotEqualVIPCode)
                    {
                        // Check_NotEqualVIPCode reuses the same column with "<>". VipUpdate relies
                        // on this to exclude the member being edited from the ID uniqueness test.
                        sql += " and xf_vipcode" + (vipfilter == VipFiltersEnum.Check_VIPCode ? " = " : " <> ") + "? ";
                        plist.Add(new dsParams("xf_vipcode", Vip.XF_VIPCODE));
                    }
                    if (vipfilter == VipFiltersEnum.Check_VIPID)
                    {
                        sql += " and xf_vipid=? ";
                        plist.Add(new dsParams("xf_vipid", Vip.XF_VIPID));
                    }
                    if (vipfilter == VipFiltersEnum.Check_VIPEmail)
                    {
                        sql += " and XF_VIPEMAIL=? ";
                        plist.Add(new dsParams("XF_VIPEMAIL", Vip.XF_VIPEMAIL));
                    }
                }

                // The query selects the constant 1, so any non-empty returned value means at least
                // one row matched. The "?" placeholders bind in the order the parameters were
                // added to plist.
                return !string.IsNullOrEmpty(dataaccess.GetStringValue(sql, plist));

            }
            return false;
        }

        /// <summary>
        /// 验证XF_VIPMOBILELIST信息验证
        /// </summary>
        /// <param name="VipMobile"></param>
        /// <returns></returns>
        public static bool CheckVIPMobileExists(this XF_VIPMOBILELIST VipMobile)
        {
            if (VipMobile != null)
            {
                DataAccess dataaccess=DBHelper.dataaccess;
                // The match is on the number alone, across all members. Callers use this to keep a
                // mobile number from being registered to two members.
                var sql = "select 1 from xf_vipmobilelist where eb_mobile=?";
                var plist = new List<dsParams>();
                plist.Add(new dsParams("eb_mobile", VipMobile.EB_MOBILE));

                return !string.IsNullOrEmpty(dataaccess.GetStringValue(sql, plist));

            }
            return false;
        }


        /// <summary>
        /// 验证XF_VIPMEDIALIST信息验证
        /// </summary>
        /// <param name="VipId">验证XF_VIPMEDIALIST（EB_MEDIAID是否存在）</param>
        /// <returns></returns>
        public static bool CheckVIPMediaExists(this XF_VIPMEDIALIST VipId)
        {

            if (VipId != null)
            {
                DataAccess dataaccess=DBHelper.dataaccess;
                // Both the media id and XF_TYPE must match, so the same id stored under a
                // different type does not count as existing.
                var sql = "select 1 from XF_VIPMEDIALIST where EB_MEDIAID=? and xf_type=?";
                var plist = new List<dsParams>();
                plist.Add(new dsParams("EB_MEDIAID", VipId.EB_MEDIAID));
                plist.Add(new dsParams("xf_type", VipId.XF_TYPE));
                return !string.IsNullOrEmpty(dataaccess.GetStringValue(sql, plist));

            }
            return false;
        }


        /// <summary>
        /// 验证XF_VIP信息是否已经存在
        /// </summary>
        /// <param name="VipCardList"></param>
        /// <param name="VipCardListFilters">验证XF_VIPCARDLIST（XF_VIPCARDNO是否存在）VipCardListFiltersEnum:Check_VIPCardno验证XF_VIPCARDNO</param>
        /// <returns></returns>
        public static bool CheckVIPCardListExists(this XF_VIPCARDLIST VipCardList, params VipCardListFiltersEnum[] VipCardListFilters)
        {
            if (VipCardList != null)
            {
                DataAccess dataaccess=DBHelper.dataaccess;
                // With no filters, only the card number is matched. Check_VIPCode adds the member
                // code as a further AND condition.
                VipCardListFilters = VipCardListFilters.Count() == 0 ? new List<VipCardListFiltersEnum>() { VipCardListFiltersEnum.Check_VIPCardno }.ToArray() : VipCardListFilters;
                var sql = "select 1 from XF_VIPCARDLIST where 1=1 ";
                var plist = new List<dsParams>();
                foreach (VipCardListFiltersEnum vipcardlistfilter in VipCardListFilters)
                {

                    if (vipcardlistfilter == VipCardListFiltersEnum.Check_VIPCardno)
                    {
                        sql += " and XF_VIPCARDNO=? ";
                        plist.Add(new dsParams("XF_VIPCARDNO", VipCardList.XF_VIPCARDNO));
                    }
                    if (vipcardlistfilter == VipCardListFiltersEnum.Check_VIPCode)
                    {
                        sql += " and XF_VIPCODE = ? ";
                        plist.Add(new dsParams("XF_VIPCODE", VipCardList.XF_VIPCODE));
                    }

                }

                return !string.IsNullOrEmpty(dataaccess.GetStringValue(sql, plist));

            }
            return false;
        }

        /// <summary>
        /// 会员办卡
        /// </summary>
        /// <param name="NewVip"></param>
        /// <param name="ExData">会员扩展数据</param>
        /// <returns></returns>
        public static string VipCreate(this XF_VIP NewVip, Vip_SocialMediaData ExData)
        {
            // Both arguments are required. The error text carries the method name obtained through
            // reflection, with code 1009.
            Validation.CheckExp(NewVip == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "NewVip"), "1009");
            Validation.CheckExp(ExData == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "ExData"), "1009");
            DataAccess dataaccess=DBHelper.dataaccess;
            List<TransParams> TransParams_List = new List<TransParams>();
            // An empty XF_VIPCODE means a brand-new member: the data is validated, a code is
            // generated and the member rows are queued. A non-empty code means an existing member
            // opening a card, which is handled in the else branch.
            if (string.IsNullOrEmpty(NewVip.XF_VIPCODE))
            {
                //检查格式
                CheckVIPFormat(NewVip);
                
                if (!string.IsNullOrEmpty(NewVip.XF_VIPID))
                {
                    // The ID must be unique across all members (2014). The card number (2017) and
                    // the media id (2018) are checked the same way before any code is generated.
                    Validation.CheckExp(CheckVIPExists(NewVip, VipFiltersEnum.Check_VIPID), "身份证号已存在", "2014");
                }
                if (!string.IsNullOrEmpty(ExData.XF_VIPCARDLIST.XF_VIPCARDNO))
                {
                    Validation.CheckExp( CheckVIPCardListExists(ExData.XF_VIPCARDLIST), "卡面编号已存在", "2017");
                }
                if (ExData.XF_VIPIDLIST != null)
                {
                    Validation.CheckExp(CheckVIPMediaExists(ExData.XF_VIPIDLIST), "多媒体信息已存在", "2018");
                }
                //会员号另外计算
                NewVip.XF_VIPCODE = Public.GetNextVipCode(ExData.XF_VIPCARDLIST.EB_EXTEND_VIPCODE, 6, ref TransParams_List);
                NewVip.XF_ACTIVE = "1";
                // On input, EB_SOURCE holds the referrer's mobile number. It is replaced by the
                // member code that owns that number, or cleared when no member owns it; the
                // referral gift further down depends on this value.
                if (!string.IsNullOrEmpty(NewVip.EB_SOURCE))
                {
                    var mobile = SysbaseModel<XF_VIPMOBILELIST>.Get("EB_MOBILE=?", NH.getParam(NewVip.EB_SOURCE));
                    if (mobile != null)
                    {
                        NewVip.EB_SOURCE = mobile.XF_VIPCODE;
                    }
                    else
                    {
                        NewVip.EB_SOURCE = "";
                    }
                }
                // DateTime.MinValue means no birthday was given. Otherwise the date is split into
                // MMdd text and numeric day, month and year; month 3, day 5 gives "0305", 5, 3 and
                // the year.
                if (NewVip.EB_BIRTHDAY != DateTime.MinValue)
                {
                    NewVip.EB_BIRTHMMDD = NewVip.EB_BIRTHDAY.ToString("MMdd");
                    NewVip.XF_BIRTHDAYDD = Convert.ToDecimal(NewVip.EB_BIRTHDAY.ToString("dd"));
                    NewVip.XF_BIRTHDAYMM = Convert.ToDecimal(NewVip.EB_BIRTHDAY.ToString("MM"));
                    NewVip.XF_BIRTHDAYYYYY = Convert.ToDecimal(NewVip.EB_BIRTHDAY.ToString("yyyy"));
                    // The constellation lookup is not guarded, but the zodiac lookup is, so a
                    // failing zodiac lookup still creates the member with an empty XF_ZODIAC. Only
                    // the date part is passed, because the zodiac table is matched by exact
                    // equality.
                    NewVip.XF_CONSTELLATION = GetConstellationZodiac(NewVip.EB_BIRTHDAY.Date, VipConstellationZodiac.Constellation);

                    try
                    {
                        NewVip.XF_ZODIAC = GetConstellationZodiac(NewVip.EB_BIRTHDAY.Date, VipConstellationZodiac.Zodiac);
                    }
                    catch (Exception)
                    {
                        NewVip.XF_ZODIAC = "";
                    }
                }
                // Each mobile is format-checked, must be new (2013) and is tied to the generated
                // code. EB_DEFAULTMOBILE ends up as the last number in the list. The rows are
                // queued after the loop, so one bad number rejects the request before any of them
                // is added.
                if (ExData.XF_VIPMOBILELIST != null && ExData.XF_VIPMOBILELIST.Count > 0)
                {
                    foreach (var vipmobile in ExData.XF_VIPMOBILELIST)
                    {
                        //验证手机号是否有效
                        CheckVIPMobileFormat(vipmobile);
                        Validation.CheckExp(CheckVIPMobileExists(vipmobile), string.Format("手机号:{0}已存在", vipmobile.EB_MOBILE), "2013");
                        vipmobile.XF_VIPCODE = NewVip.XF_VIPCODE;
                        NewVip.EB_DEFAULTMOBILE = vipmobile.EB_MOBILE;

                    }
                    TransParams_List.AddRange(ExData.XF_VIPMOBILELIST.GetAddTransParams());
                }


                // The member insert is queued after the mobiles. Everything in the list commits
                // together at the end of the method.
                TransParams_List.AddRange(CRMCommon.OperationSQLTrans(NewVip, OperationEnum.添加));
                // A media row is attached only when it carries a media id; an XF_VIPIDLIST with an
                // empty EB_MEDIAID adds nothing.
                if (ExData.XF_VIPIDLIST != null)
                {
                    if (!string.IsNullOrEmpty(ExData.XF_VIPIDLIST.EB_MEDIAID))
                    {
                        Validation.CheckExp(CheckVIPMediaExists(ExData.XF_VIPIDLIST), "多媒体信息已存在", "2018");
                        ExData.XF_VIPIDLIST.XF_VIPCODE = NewVip.XF_VIPCODE;
                        TransParams_List.Add(ExData.XF_VIPIDLIST.GetAddTransParam());
                    }
                }
                // A group row is inserted in every new-member case. An empty one is created when
                // the caller sent none.
                if (ExData.XF_VIPGROUP == null) ExData.XF_VIPGROUP = new XF_VIPGROUP();
                ExData.XF_VIPGROUP.XF_VIPCODE = NewVip.XF_VIPCODE;
                TransParams_List.AddRange(CRMCommon.OperationSQLTrans(ExData.XF_VIPGROUP, OperationEnum.添加));//群句操作
            }
            else
            {
                // Existing-member path: the code must belong to a member whose XF_ACTIVE is "1",
                // or 2001 is raised. The loaded record replaces the incoming object, so the rest
                // of the method works with the stored values.
                NewVip = Validation.ObjCheckNull(SysbaseModel<XF_VIP>.Get("XF_VIPCODE=? and XF_ACTIVE='1'", NH.getParam(NewVip.XF_VIPCODE)),"不是有效会员", "2001");
            }
            //检查项目号是否有效
            var CheckMall = Validation.ObjCheckNull(SysbaseModel<EB_MALL>.Get("EB_MALLID=?", NH.getParam(ExData.XF_VIPCARDLIST.EB_MALLID)), "不是有效的项目号", "10001");
            // Both paths continue here. The mall id must exist (10001), and its circle becomes the
            // card's circle, because cards are kept per circle.
            ExData.XF_VIPCARDLIST.EB_CIRCLEID = CheckMall.EB_CIRCLEID;
            // A member may hold only one card per circle; opening a second card in the same circle
            // raises 2039.
            Validation.CheckExp(new XF_VIPCARDLIST { XF_VIPCODE = NewVip.XF_VIPCODE, EB_CIRCLEID = ExData.XF_VIPCARDLIST.EB_CIRCLEID }.Exist(), "该会员已经在本商圈下已经开过卡了", "2039");
            // An empty password is replaced with a fixed default, and every new card starts
            // unfrozen.
            ExData.XF_VIPCARDLIST.XF_PASSWORD = !string.IsNullOrEmpty(ExData.XF_VIPCARDLIST.XF_PASSWORD) ? ExData.XF_VIPCARDLIST.XF_PASSWORD : "123";
            ExData.XF_VIPCARDLIST.EB_ISFREEZE = "0";
            ExData.XF_VIPCARDLIST.XF_VIPCODE = NewVip.XF_VIPCODE;
            // When no card type is given, it is derived: "1" if a card number was supplied, "0" if
            // not.
            ExData.XF_VIPCARDLIST.XF_VIPCARDTYPE = string.IsNullOrEmpty(ExData.XF_VIPCARDLIST.XF_VIPCARDTYPE) ? (!string.IsNullOrEmpty(ExData.XF_VIPCARDLIST.XF_VIPCARDNO) ? "1" : "0") : ExData.XF_VIPCARDLIST.XF_VIPCARDTYPE;
            // Without a card number, one is composed from the circle id plus the member code;
            // circle "C1" and code "000123" give "C1000123".
            ExData.XF_VIPCARDLIST.XF_VIPCARDNO = !string.IsNullOrEmpty(ExData.XF_VIPCARDLIST.XF_VIPCARDNO) ? ExData.XF_VIPCARDLIST.XF_VIPCARDNO : ExData.XF_VIPCARDLIST.EB_CIRCLEID + NewVip.XF_VIPCODE;
            // If that number is already taken, the current time is appended to it. The time is
            // formatted as year, unpadded month, day, hour, minute and second, plus two fraction
            // digits. The extended number is not checked again.
            if (CheckVIPCardListExists(ExData.XF_VIPCARDLIST))
            {
                //强制生成卡号
                ExData.XF_VIPCARDLIST.XF_VIPCARDNO = ExData.XF_VIPCARDLIST.XF_VIPCARDNO + DateTime.Now.ToString("yyyyMdHmsff");
            }
            XF_VIPGRADE vipGrade = null;
            // A requested grade must exist in this circle (1003). With no grade requested, the
            // circle's first grade by XF_SEQ is used. If the circle has no grades at all, 2020 is
            // raised just below.
            if (!string.IsNullOrEmpty(ExData.XF_VIPCARDLIST.XF_GRADE))
            {
                vipGrade = Validation.ObjCheckNull(dataaccess.GetTable("select XF_GRADE,XF_PERIOD from XF_VIPGRADE where XF_GRADE=? and EB_CIRCLEID=?", new List<dsParams> { 
                new dsParams("XF_GRADE", ExData.XF_VIPCARDLIST.XF_GRADE), new dsParams("EB_CIRCLEID", ExData.XF_VIPCARDLIST.EB_CIRCLEID) 
            }).ToList<XF_VIPGRADE>().FirstOrDefault(), "传入参数有误","1003");
            }
            else
            {
                vipGrade = dataaccess.GetTable("select XF_GRADE,XF_PERIOD from XF_VIPGRADE where EB_CIRCLEID=? order by xf_seq", new List<dsParams> { 
                new dsParams("EB_CIRCLEID", ExData.XF_VIPCARDLIST.EB_CIRCLEID) 
                }).ToList<XF_VIPGRADE>().FirstOrDefault();
            }
            Validation.CheckExp(vipGrade == null, string.Format("找不到{0}会员等级", ExData.XF_VIPCARDLIST.XF_GRADE), "2020");
            ExData.XF_VIPCARDLIST.XF_GRADE = vipGrade.XF_GRADE;
            var datetime = DateTime.Now;
            // The effect, join and expiry dates share one timestamp. The expiry comes from
            // Public.GetExpirydate applied to that moment and the grade's XF_PERIOD.
            ExData.XF_VIPCARDLIST.XF_EXPIRYDATE = Public.GetExpirydate(datetime, vipGrade.XF_PERIOD);
            ExData.XF_VIPCARDLIST.XF_EFFECTDATE = datetime;
            ExData.XF_VIPCARDLIST.XF_JOINTDATE = datetime;

            TransParams_List.Add(ExData.XF_VIPCARDLIST.GetAddTransParam());

            // The opening ledger records the grade as both original and target, together with the
            // card's effective and expiry dates.
            XF_VIPLEDGER NewVipLedger = new XF_VIPLEDGER();
            NewVipLedger.XF_TXTYPE = Convert.ToString((int)TransType.会员开卡);
            NewVipLedger.XF_VIPCODE = NewVip.XF_VIPCODE;
            NewVipLedger.EB_CREATEBY = NewVip.EB_CREATEBY;
            NewVipLedger.XF_TARGET = ExData.XF_VIPCARDLIST.XF_GRADE;
            NewVipLedger.XF_ORIGINAL = ExData.XF_VIPCARDLIST.XF_GRADE;
            NewVipLedger.EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID;
            NewVipLedger.XF_GRADE = ExData.XF_VIPCARDLIST.XF_GRADE;
            NewVipLedger.XF_ORIGINAL_EFFECTDATE = ExData.XF_VIPCARDLIST.XF_EFFECTDATE;
            NewVipLedger.XF_TARGET_EXPIRYDATE = ExData.XF_VIPCARDLIST.XF_EXPIRYDATE;
            NewVipLedger.EB_CREATE_DATETIME = datetime;
            TransParams_List.Add(NewVipLedger.GetAddTransParam());

            //开会员卡赠送起始积分
            string TxType = "O";
            // Gift rules for the card's circle and mall are loaded once and filtered by
            // XF_LARGESSTYPE: "0" is the opening gift (action "O"), "1" the completed-profile gift
            // ("W"), and "3" the referral gift ("V"). Only the first rule of each type is used.
            var arrVipLargess = LargessLogic.GetVIPLargess(ExData.XF_VIPCARDLIST.EB_CIRCLEID, ExData.XF_VIPCARDLIST.EB_MALLID);
            var vipBonusLargess = arrVipLargess.Where(a => a.XF_LARGESSTYPE == "0").ToList().FirstOrDefault();
            if (vipBonusLargess != null)
            {
                // A rule may grant bonus points, a ticket, or both, and each part is handled
                // separately. An exception in either is written to the DB log, and the card
                // opening still commits without that gift.
                if (vipBonusLargess.XF_BONUS > 0)
                {
                    try
                    {
                        // The document number is generated with the prefix "B" plus the action
                        // code, so "BO" for the opening gift. BonusPool_Manage turns the ledger
                        // into pool statements that join the same batch.
                        XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER()
                        {
                            XF_ACTION = TxType,
                            XF_DOCNO = Public.GetDocno("", "B" + TxType, 18, true),
                            EB_CREATEBY = "admin",
                            EB_LASTMODIFYBY = "admin",
                            EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID,
                            XF_AMOUNT = 0,
                            XF_BONUS = vipBonusLargess.XF_BONUS,
                            XF_TXDATETIME = DateTime.Now,
                            XF_TXDATE = DateTime.Today,
                            XF_VIPCODE = NewVip.XF_VIPCODE,
                            XF_LARGESSID = vipBonusLargess.XF_LARGESSID
                        };

                        TransParams_List.AddRange(BonusLogic.BonusPool_Manage(BonusLedger, new Vip_BaseData { XF_VIPCARD = ExData.XF_VIPCARDLIST },dataaccess));
                    }
                    catch (Exception ex)
                    {
                        common.WriteDBLog(NewVip.EB_CREATEBY, NewVip.XF_VIPCODE, "礼赠_开卡送积分" + ex.Message, "VipCreate", ExData.XF_VIPCARDLIST.EB_CIRCLEID);
                    }
                }
                if (!string.IsNullOrEmpty(vipBonusLargess.XF_TICKETID))
                {
                    try
                    {
                        XF_TICKETLEDGER ticketLedger = new XF_TICKETLEDGER
                        {
                            EB_CREATE_DATETIME = DateTime.Now,
                            XF_ACTION = TxType,
                            EB_LASTMODIFY_DATETIME = DateTime.Now,
                            EB_CREATEBY = "admin",
                            EB_LASTMODIFYBY = "admin",
                            EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID,
                            XF_TICKETID = vipBonusLargess.XF_TICKETID,
                            XF_TXDATETIME = DateTime.Now,
                            XF_VIPCODE = NewVip.XF_VIPCODE,
                            EB_CIRCLEID = ExData.XF_VIPCARDLIST.EB_CIRCLEID,
                            XF_LARGESSID = vipBonusLargess.XF_LARGESSID,
                            XF_VIPCARDNO = ExData.XF_VIPCARDLIST.XF_VIPCARDNO,
                            XF_GRADE = ExData.XF_VIPCARDLIST.XF_GRADE,
                        };
                        // tkserial is needed for the ref parameter of
                        // SendTicket_ReturnTransParams; whatever it receives is not read
                        // afterwards.
                        var tkserial = new List<TicketSerialResult>();
                        //赠送送电子券,并产生电子券类型对应的积分流水记录
                        TransParams_List.AddRange(TicketLogic.SendTicket_ReturnTransParams(ticketLedger, ref tkserial, new Vip_BaseData { XF_VIPCARD = ExData.XF_VIPCARDLIST }));
                    }
                    catch (Exception ex)
                    {
                        common.WriteDBLog(NewVip.EB_CREATEBY, NewVip.XF_VIPCODE, "礼赠_开卡送电子券" + ex.Message, "VipCreate", ExData.XF_VIPCARDLIST.EB_CIRCLEID);
                    }
                }
            }

            //完善资料送
            TxType = "W";
            // The completed-profile gift is granted at opening only if
            // LargessLogic.CheckVIPDataByLargess accepts the new member's data. VipUpdate can
            // grant the same gift later if no earlier "W" ledger row exists.
            var vipDataLargess = arrVipLargess.Where(a => a.XF_LARGESSTYPE == "1").ToList().FirstOrDefault();
            if (vipDataLargess != null)
            {
                if (LargessLogic.CheckVIPDataByLargess(NewVip))
                {
                    if (vipDataLargess.XF_BONUS > 0)
                    {
                        try
                        {
                            XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER()
                            {
                                XF_ACTION = TxType,
                                XF_DOCNO = Public.GetDocno("", "B" + TxType, 18, true),
                                EB_CREATEBY = "admin",
                                EB_LASTMODIFYBY = "admin",
                                EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID,
                                XF_AMOUNT = 0,
                                XF_BONUS = vipDataLargess.XF_BONUS,
                                XF_TXDATETIME = DateTime.Now,
                                XF_TXDATE = DateTime.Today,
                                XF_VIPCODE = NewVip.XF_VIPCODE,
                                XF_LARGESSID = vipDataLargess.XF_LARGESSID
                            };

                            TransParams_List.AddRange(BonusLogic.BonusPool_Manage(BonusLedger, new Vip_BaseData { XF_VIPCARD = ExData.XF_VIPCARDLIST },dataaccess));
                        }
                        catch (Exception ex)
                        {
                            common.WriteDBLog(NewVip.EB_LASTMODIFYBY, NewVip.XF_VIPCODE, "礼赠_完善资料送积分" + ex.Message, "VipCreate", ExData.XF_VIPCARDLIST.EB_CIRCLEID);
                        }
                    }
                    if (!string.IsNullOrEmpty(vipDataLargess.XF_TICKETID))
                    {
                        try
                        {
                            XF_TICKETLEDGER ticketLedger = new XF_TICKETLEDGER
                            {
                                EB_CREATE_DATETIME = DateTime.Now,
                                XF_ACTION = TxType,
                                EB_LASTMODIFY_DATETIME = DateTime.Now,
                                EB_CREATEBY = "admin",
                                EB_LASTMODIFYBY = "admin",
                                EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID,
                                XF_TICKETID = vipDataLargess.XF_TICKETID,
                                XF_TXDATETIME = DateTime.Now,
                                XF_VIPCODE = NewVip.XF_VIPCODE,
                                EB_CIRCLEID = ExData.XF_VIPCARDLIST.EB_CIRCLEID,
                                XF_LARGESSID = vipDataLargess.XF_LARGESSID
                            };
                            var tkserial = new List<TicketSerialResult>();
                            //赠送送电子券,并产生电子券类型对应的积分流水记录
                            TransParams_List.AddRange(TicketLogic.SendTicket_ReturnTransParams(ticketLedger, ref tkserial, new Vip_BaseData { XF_VIPCARD = ExData.XF_VIPCARDLIST }));
                        }
                        catch (Exception ex)
                        {
                            common.WriteDBLog(NewVip.EB_LASTMODIFYBY, NewVip.XF_VIPCODE, "礼赠_完善资料送电子券" + ex.Message, "VipCreate", ExData.XF_VIPCARDLIST.EB_CIRCLEID);
                        }
                    }
                }
            }

            //会员推荐送
            TxType = "V";
            // The referral gift goes to the referrer, whose code is the mapped EB_SOURCE, and
            // never to the new member.
            var vipRecommend = arrVipLargess.Where(a => a.XF_LARGESSTYPE == "3").ToList().FirstOrDefault();
            if (vipRecommend != null)
            {
                if (!string.IsNullOrEmpty(NewVip.EB_SOURCE))
                {
                    // The referrer may collect at most EB_COUNT referral bonuses in this circle
                    // within the rule's effective window. With EB_COUNT 3 and three "V" bonus rows
                    // already dated in range, 3 > 3 is false and nothing is granted. Only bonus
                    // ledger rows are counted, and the parameters bind by position.
                    if (vipRecommend.EB_COUNT > Convert.ToInt32(dataaccess.GetStringValue(
                            "select count(*) from XF_BONUSLEDGER where XF_VIPCODE=? and XF_ACTION='V' and eb_circleid=? and XF_TXDATE>=? and XF_TXDATE<=?"
                            , new List<dsParams>() { 
                                                  new dsParams("EB_SOURCE",NewVip.EB_SOURCE)
                                                  ,new dsParams("eb_circleid",ExData.XF_VIPCARDLIST.EB_CIRCLEID)
                                                  ,new dsParams("XF_TXDATE",vipRecommend.EB_EFFECTDATE)
                                                  ,new dsParams("XF_TXDATE",vipRecommend.EB_EXPIRATIONDATE)}, System.Data.CommandType.Text)))
                    {
                        // The referrer's card in this mall's circle is loaded with IsActive true.
                        // Both the bonus and the ticket are booked against that card rather than
                        // the new one.
                        var vipsource = GetVipBaseInfo(NewVip.EB_SOURCE, ExData.XF_VIPCARDLIST.EB_MALLID, "", true);
                        if (vipsource != null)
                        {
                            if (vipRecommend.XF_BONUS > 0)
                            {
                                try
                                {
                                    XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER()
                                    {
                                        XF_ACTION = TxType,
                                        XF_DOCNO = Public.GetDocno("", "B" + TxType, 18, true),
                                        EB_CREATEBY = "admin",
                                        EB_LASTMODIFYBY = "admin",
                                        EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID,
                                        XF_AMOUNT = 0,
                                        XF_BONUS = vipRecommend.XF_BONUS,
                                        XF_TXDATETIME = DateTime.Now,
                                        XF_TXDATE = DateTime.Today,
                                        XF_VIPCODE = NewVip.EB_SOURCE,
                                        XF_LARGESSID = vipRecommend.XF_LARGESSID
                                    };

                                    TransParams_List.AddRange(BonusLogic.BonusPool_Manage(BonusLedger, new Vip_BaseData { XF_VIPCARD = vipsource.XF_VIPCARD },dataaccess));
                                }
                                catch (Exception ex)
                                {
                                    common.WriteDBLog(NewVip.EB_CREATEBY, NewVip.EB_SOURCE, "礼赠_推荐送积分" + ex.Message, "VipCreate", ExData.XF_VIPCARDLIST.EB_CIRCLEID);
                                }
                            }
                            if (!string.IsNullOrEmpty(vipRecommend.XF_TICKETID))
                            {
                                try
                                {
                                    XF_TICKETLEDGER ticketLedger = new XF_TICKETLEDGER
                                    {
                                        EB_CREATE_DATETIME = DateTime.Now,
                                        XF_ACTION = TxType,
                                        EB_LASTMODIFY_DATETIME = DateTime.Now,
                                        EB_CREATEBY = "admin",
                                        EB_LASTMODIFYBY = "admin",
                                        EB_MALLID = ExData.XF_VIPCARDLIST.EB_MALLID,
                                        XF_TICKETID = vipRecommend.XF_TICKETID,
                                        XF_TXDATETIME = DateTime.Now,
                                        XF_VIPCODE = NewVip.EB_SOURCE,
                                        EB_CIRCLEID = ExData.XF_VIPCARDLIST.EB_CIRCLEID,
                                        XF_LARGESSID = vipRecommend.XF_LARGESSID
                                    };
                                    var tkserial = new List<TicketSerialResult>();
                                    //赠送送电子券,并产生电子券类型对应的积分流水记录
                                    TransParams_List.AddRange(TicketLogic.SendTicket_ReturnTransParams(ticketLedger, ref tkserial, new Vip_BaseData { XF_VIPCARD = vipsource.XF_VIPCARD }));
                                }
                                catch (Exception ex)
                                {
                                    common.WriteDBLog(NewVip.EB_CREATEBY, NewVip.EB_SOURCE, "礼赠_推荐送电子券" + ex.Message, "VipCreate", ExData.XF_VIPCARDLIST.EB_CIRCLEID);
                                }
                            }
                        }
                    }
                }
            }
            string Str = "";
            // Every queued statement runs in one transaction. The method returns the new or
            // existing member code on success and null when the transaction reports failure.
            if (dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text))
                Str = NewVip.XF_VIPCODE;
            else
                Str = null;
            return Str;
        }

        /// <summary>
        /// 更改默认联系手机
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="NewMobile"></param>
        /// <returns></returns>
        public static TransParams UpdateDefaultMobile(string VipCode, string NewMobile)
        {
            // Builds, but does not execute, the statement that sets a member's default mobile;
            // callers add it to their own batch. Both arguments are required (1009).
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(NewMobile), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "NewMobile"), "1009");
            DataAccess dataaccess=DBHelper.dataaccess;
            return new TransParams("Update XF_VIP set EB_DEFAULTMOBILE=? where XF_VIPCODE=?",
                                        new List<dsParams>{
                                                  new dsParams("EB_DEFAULTMOBILE",NewMobile)
                                                  ,new dsParams("XF_VIPCODE",VipCode)}
                                        , false, "数据已在其它操作员处编辑，请刷新数据后重试");
        }

        /// <summary>
        /// 修改会员基本信息
        /// </summary>
        /// <param name="Vip"></param>
        /// <param name="CardList"></param>
        /// <param name="VipMediaList"></param>
        /// <returns></returns>
        public static bool VipUpdate(this XF_VIP Vip, XF_VIPCARDLIST CardList, XF_VIPMEDIALIST VipMediaList = null, XF_VIPGROUP VipGroup = null)
        {
            // A lock keyed by the member code makes concurrent updates of the same member run one
            // at a time within this process, while different members do not block each other.
            lock (common.GetLocker("Ticket_VipUpdate_" + Vip.XF_VIPCODE))
            {
                var flag=false;
                if (Vip != null)
                {
                    List<TransParams> TransParams_List = new List<TransParams>();
                    DataAccess dataaccess=DBHelper.dataaccess;
                    //检查会员基本信息和卡表数据格式
                    var dt = dataaccess.GetTable("select a.*,b.xf_vipid,b.xf_active,b.eb_defaultmobile,b.XF_SURNAME,b.XF_TELEPHONE,b.XF_ADDRESS1,b.XF_ADDRESS2,b.EB_SHENG,b.EB_SHI,EB_QU,b.XF_TELEPHONE,b.XF_SEX,b.XF_POSTAL,b.XF_VIPEMAIL,b.EB_BIRTHDAY from XF_VIPCARDLIST a inner join  xf_vip b  on b.xf_vipcode=a.xf_vipcode  where a.xf_vipcode = ?  and  a.EB_CIRCLEID=?",
                    new List<dsParams> { 
                new dsParams("XF_VIPCODE", Vip.XF_VIPCODE) , new dsParams("EB_CIRCLEID", CardList.EB_CIRCLEID)
            });
                    // One joined row is read, holding the card for CardList's circle plus the
                    // member's columns. The same table is then mapped twice, once as XF_VIP and
                    // once as XF_VIPCARDLIST. No row means the member has no card in that circle,
                    // reported as 1003.
                    var OldVip = Validation.ObjCheckNull(dt.ToList<XF_VIP>().FirstOrDefault(), "传入参数有误", "1003");
                    var OldCard = Validation.ObjCheckNull(dt.ToList<XF_VIPCARDLIST>().FirstOrDefault(), "传入参数有误", "1003");
                    if (OldVip != null && OldCard != null)
                    {
                        // The edited data is validated like a new member's, and the
                        // birthday-derived fields are recomputed from EB_BIRTHDAY.
                        CheckVIPFormat(Vip);
                        if (Vip.EB_BIRTHDAY != DateTime.MinValue)
                        {
                            Vip.EB_BIRTHMMDD = Vip.EB_BIRTHDAY.ToString("MMdd");
                            Vip.XF_BIRTHDAYDD = Convert.ToDecimal(Vip.EB_BIRTHDAY.ToString("dd"));
                            Vip.XF_BIRTHDAYMM = Convert.ToDecimal(Vip.EB_BIRTHDAY.ToString("MM"));
                            Vip.XF_BIRTHDAYYYYY = Convert.ToDecimal(Vip.EB_BIRTHDAY.ToString("yyyy"));
                            Vip.XF_CONSTELLATION = GetConstellationZodiac(Vip.EB_BIRTHDAY, VipConstellationZodiac.Constellation);
                            // Here the full DateTime is passed to the zodiac lookup, with no try
                            // block around it, unlike in VipCreate.
                            Vip.XF_ZODIAC = GetConstellationZodiac(Vip.EB_BIRTHDAY, VipConstellationZodiac.Zodiac);
                        }
                        // The default mobile cannot be changed through this method; it is copied
                        // from the stored row, and VipDataModify handles mobile changes.
                        Vip.EB_DEFAULTMOBILE = OldVip.EB_DEFAULTMOBILE;
                        if (!string.IsNullOrEmpty(Vip.XF_VIPID))
                        {
                            // Uniqueness is checked only when the ID actually changes. It excludes
                            // this member by pairing Check_NotEqualVIPCode with Check_VIPID.
                            if (OldVip.XF_VIPID != Vip.XF_VIPID)
                            {
                                Validation.CheckExp(CheckVIPExists(Vip, VipFiltersEnum.Check_NotEqualVIPCode, VipFiltersEnum.Check_VIPID), "身份证号已存在", "2014");
                            }

                        }
                        // Grade, card number, active flag and freeze flag must all equal the
                        // stored values; VipDataModify provides the operations that change the
                        // card number, active flag and freeze flag. The card-number check passes
                        // no error code.
                        Validation.CheckExp(OldCard.XF_GRADE != CardList.XF_GRADE, "不可以修改会员等级", "2022");
                        Validation.CheckExp(OldCard.XF_VIPCARDNO != CardList.XF_VIPCARDNO, "不可以修改会员卡面编号");
                        Validation.CheckExp(OldVip.XF_ACTIVE != Vip.XF_ACTIVE, "不可以修改会员无效化状态", "2025");
                        Validation.CheckExp(OldCard.EB_ISFREEZE != CardList.EB_ISFREEZE, "不可以修改会员冻结状态", "2026");
                        //修改基本信息
                        if (VipMediaList != null)
                        {
                            // Media data is processed only when the code, media id and type are
                            // all present; otherwise it is ignored.
                            if (!string.IsNullOrEmpty(VipMediaList.XF_VIPCODE) && !string.IsNullOrEmpty(VipMediaList.EB_MEDIAID) && !string.IsNullOrEmpty(VipMediaList.XF_TYPE))//检查有效
                            {
                                // An existing media row is found by code, business id and type.
                                // The update repeats that row's EB_LASTMODIFY_DATETIME in its
                                // WHERE clause, so a change made in between leaves no row matching
                                // and the statement carries the concurrency message. With no
                                // existing row, a new one is inserted instead.
                                var CheckData = SysbaseModel<XF_VIPMEDIALIST>.Get("XF_VIPCODE=? and XF_MEDIABUSINESSID=? and XF_TYPE=?", NH.getParam(VipMediaList.XF_VIPCODE, VipMediaList.XF_MEDIABUSINESSID, VipMediaList.XF_TYPE));
                                if (CheckData != null)
                                {
                                    TransParams_List.Add(new TransParams(@"update XF_VIPMEDIALIST set
                                    EB_MEDIAID=?,
                                    XF_REMARK=?,
                                    EB_LASTMODIFYBY=?,
                                    EB_LASTMODIFY_DATETIME=?,
                                    EB_GROUP1=?,
                                    EB_GROUP2=?,
                                    EB_GROUP3=?,
                                    EB_GROUP4=?,
                                    EB_GROUP5=?,
                                    EB_GROUP6=?,
                                    EB_GROUP7=?,
                                    EB_GROUP8=?,
                                    EB_GROUP9=?,
                                    EB_GROUP10=? 
                                    where XF_VIPCODE=? and XF_MEDIABUSINESSID=? and XF_TYPE=? and EB_LASTMODIFY_DATETIME=?",
                                     new List<dsParams>{
                                        new dsParams("EB_MEDIAID",VipMediaList.EB_MEDIAID)
                                      , new dsParams("XF_REMARK",VipMediaList.XF_REMARK)
                                      , new dsParams("EB_LASTMODIFYBY",VipMediaList.EB_LASTMODIFYBY)
                                      , new dsParams("EB_LASTMODIFY_DATETIME",DateTime.Now)
                                      , new dsParams("EB_GROUP1",VipMediaList.EB_GROUP1)
                                      , new dsParams("EB_GROUP2",VipMediaList.EB_GROUP2)
                                      , new dsParams("EB_GROUP3",VipMediaList.EB_GROUP3)
                                      , new dsParams("EB_GROUP4",VipMediaList.EB_GROUP4)
                                      , new dsParams("EB_GROUP5",VipMediaList.EB_GROUP5)
                                      , new dsParams("EB_GROUP6",VipMediaList.EB_GROUP6)
                                      , new dsParams("EB_GROUP7",VipMediaList.EB_GROUP7)
                                      , new dsParams("EB_GROUP8",VipMediaList.EB_GROUP8)
                                      , new dsParams("EB_GROUP9",VipMediaList.EB_GROUP9)
                                      , new dsParams("EB_GROUP10",VipMediaList.EB_GROUP10)
                                      , new dsParams("XF_VIPCODE",VipMediaList.XF_VIPCODE)
                                      , new dsParams("XF_MEDIABUSINESSID",VipMediaList.XF_MEDIABUSINESSID)
                                      , new dsParams("XF_TYPE",VipMediaList.XF_TYPE)
                                      , new dsParams("EB_LASTMODIFY_DATETIME",CheckData.EB_LASTMODIFY_DATETIME)
                                     }
                                    , false, "最后更新时间验证失败，该记录可能已被其他用户编辑"));
                                }
                                else
                                {
                                    TransParams_List.Add(VipMediaList.GetAddTransParam());
                                }
                            }
                        }
                        // The member update and its audit rows are queued before the card update,
                        // and all of them wait for the single commit below.
                        TransParams_List.Add(Vip.GetUpdateTransParam());

                        //Vip修改日志
                        var arrdiff = common.GetDifference(OldVip, Vip).Where(o => new string[] { "XF_SURNAME", "XF_ADDRESS1", "XF_ADDRESS2", "XF_TELEPHONE", "XF_VIPID", "XF_SEX", "XF_POSTAL", "XF_VIPEMAIL", "EB_BIRTHDAY", "EB_SHENG", "EB_SHI", "EB_QU" }.Contains(o.DF_Field)).ToList();
                        // Only differences in XF_SURNAME, both addresses, XF_TELEPHONE, XF_VIPID,
                        // XF_SEX, XF_POSTAL, XF_VIPEMAIL, EB_BIRTHDAY, EB_SHENG, EB_SHI and EB_QU
                        // are audited. All audit rows from one update share a single ledger id,
                        // with one row per changed field and double quotes stripped from the old
                        // and new values.
                        var SigleUnikey = Helper.GetSingleUniqueKey(true);
                        List<XF_VIP_UPDATALEDGER> VipUpdataLedgerList = new List<XF_VIP_UPDATALEDGER>();
                        if (arrdiff.Count > 0)
                        {
                            foreach (var diff in arrdiff)
                            {
                                XF_VIP_UPDATALEDGER updatedata = new XF_VIP_UPDATALEDGER()
                                {
                                    XF_LEDGERID = SigleUnikey,
                                    XF_TXTYPE = diff.DF_Field,
                                    XF_ORIGINAL = string.IsNullOrEmpty(diff.OldValue) ? "" : diff.OldValue.Replace("\"", ""),
                                    XF_TARGET = string.IsNullOrEmpty(diff.NewValue) ? "" : diff.NewValue.Replace("\"", ""),
                                    EB_CREATE_DATETIME = DateTime.Now,
                                    EB_CREATEBY = Vip.EB_LASTMODIFYBY
                                };
                                VipUpdataLedgerList.Add(updatedata);
                            }
                            TransParams_List.AddRange(VipUpdataLedgerList.GetAddTransParams());
                        }
                        TransParams_List.Add(CardList.GetUpdateTransParam(null, CRM3_0.Model.XF_VIPCARDLIST.PropertiesEnum.XF_VIPCARDID));
                        // The group row is updated only when the caller supplies one.
                        if (VipGroup != null)//群句操作，检查XF_CARDLISTID有效
                        {
                            TransParams_List.AddRange(CRMCommon.OperationSQLTrans(VipGroup, OperationEnum.修改));
                        }

                    }
                    #region 完善资料赠送

                    // The completed-profile gift is given at most once per member. An earlier "W"
                    // bonus ledger or ticket ledger entry for the code blocks it; these existence
                    // probes filter only on action and member code. CheckVIPDataByLargess must
                    // also accept the edited data.
                    string TxType = "W";
                    var vipDataLargess = LargessLogic.GetVIPLargess(CardList.EB_CIRCLEID, CardList.EB_MALLID).Where(a => a.XF_LARGESSTYPE == "1").ToList().FirstOrDefault();
                    if (vipDataLargess != null)
                    {
                        var BonusLedger = new XF_BONUSLEDGER();
                        BonusLedger.XF_ACTION = TxType;
                        BonusLedger.XF_VIPCODE = Vip.XF_VIPCODE;
                        if (!BonusLedger.Exist() && !new XF_TICKETLEDGER { XF_ACTION = TxType, XF_VIPCODE = Vip.XF_VIPCODE }.Exist())
                        {
                            if (LargessLogic.CheckVIPDataByLargess(Vip))
                            {
                                if (vipDataLargess.XF_BONUS > 0)
                                {
                                    try
                                    {
                                        XF_BONUSLEDGER BonusLedger1 = new XF_BONUSLEDGER()
                                        {
                                            XF_ACTION = TxType,
                                            XF_DOCNO = Public.GetDocno("", "B" + TxType, 18, true),
                                            EB_CREATEBY = "admin",
                                            EB_LASTMODIFYBY = "admin",
                                            EB_MALLID = CardList.EB_MALLID,
                                            XF_AMOUNT = 0,
                                            XF_BONUS = vipDataLargess.XF_BONUS,
                                            XF_TXDATETIME = DateTime.Now,
                                            XF_TXDATE = DateTime.Today,
                                            XF_VIPCODE = Vip.XF_VIPCODE,
                                            XF_LARGESSID = vipDataLargess.XF_LARGESSID
                                        };

                                        TransParams_List.AddRange(BonusLogic.BonusPool_Manage(BonusLedger1, new Vip_BaseData { XF_VIPCARD = CardList },dataaccess));
                                    }
                                    catch (Exception ex)
                                    {
                                        common.WriteDBLog(Vip.EB_LASTMODIFYBY, Vip.XF_VIPCODE, "礼赠_完善资料送积分" + ex.Message, "VipUpdate", CardList.EB_CIRCLEID);
                                    }
                                }
                                if (!string.IsNullOrEmpty(vipDataLargess.XF_TICKETID))
                                {
                                    try
                                    {
                                        XF_TICKETLEDGER ticketLedger = new XF_TICKETLEDGER
                                        {
                                            EB_CREATE_DATETIME = DateTime.Now,
                                            XF_ACTION = TxType,
                                            EB_LASTMODIFY_DATETIME = DateTime.Now,
                                            EB_CREATEBY = "admin",
                                            EB_LASTMODIFYBY = "admin",
                                            EB_MALLID = CardList.EB_MALLID,
                                            XF_TICKETID = vipDataLargess.XF_TICKETID,
                                            XF_TXDATETIME = DateTime.Now,
                                            XF_VIPCODE = Vip.XF_VIPCODE,
                                            EB_CIRCLEID = CardList.EB_CIRCLEID,
                                            XF_LARGESSID = vipDataLargess.XF_LARGESSID
                                        };
                                        var tkserial = new List<TicketSerialResult>();
                                        //赠送送电子券,并产生电子券类型对应的积分流水记录
                                        TransParams_List.AddRange(TicketLogic.SendTicket_ReturnTransParams(ticketLedger, ref tkserial, new Vip_BaseData { XF_VIPCARD = CardList }));
                                    }
                                    catch (Exception ex)
                                    {
                                        common.WriteDBLog(Vip.EB_LASTMODIFYBY, Vip.XF_VIPCODE, "礼赠_完善资料送电子券" + ex.Message, "VipUpdate", CardList.EB_CIRCLEID);
                                    }
                                }
                            }
                        }
                    }

                    #endregion

                    // Profile, media, audit, card, group and gift statements commit in one
                    // transaction. The flag stays false when Vip is null or when the transaction
                    // fails.
                    flag= dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text);

                }
                return flag;
            }
        }

        /// <summary>
        /// 添加手机号
        /// </summary>
        /// <param name="NewMobileList"></param>
        /// <returns></returns>
        public static bool AddVipMobile(List<XF_VIPMOBILELIST> NewMobileList)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            List<TransParams> TransParams_List = new List<TransParams>();
            // Duplicate numbers inside the request are rejected as a whole (1003) before any
            // lookup. The per-number database check below could not detect two new entries that
            // collide with each other.
            Validation.CheckExp(NewMobileList.GroupBy(a => a.EB_MOBILE).Where(g => g.Count() > 1).Count() > 0, "传入参数有误", "1003");//添加的数据中，若存在相同的数据标记传入参数有误
            for (int i = 0; i < NewMobileList.Count; i++)
            {
                // Each entry needs a member code, a number, a creator and a modifier, must pass
                // the format check, and must use a number not yet stored (2013).
                Validation.CheckExp(string.IsNullOrEmpty(NewMobileList[i].XF_VIPCODE), "会员号不能为空", "2007");
                Validation.CheckExp(string.IsNullOrEmpty(NewMobileList[i].EB_MOBILE), "手机号不能为空", "2008");
                Validation.CheckExp(string.IsNullOrEmpty(NewMobileList[i].EB_CREATEBY), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "newmobilelist.EB_CREATEBY"), "1009");
                Validation.CheckExp(string.IsNullOrEmpty(NewMobileList[i].EB_LASTMODIFYBY), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "newmobilelist.EB_LASTMODIFYBY"), "1009");
                CheckVIPMobileFormat(NewMobileList[i]);
                Validation.CheckExp(new XF_VIPMOBILELIST { EB_MOBILE = NewMobileList[i].EB_MOBILE }.Exist(), string.Format("手机号:{0}已存在", NewMobileList[i].EB_MOBILE), "2013");
                TransParams_List.Add(NewMobileList[i].GetAddTransParam());

                // The last entry's number becomes the default mobile of that entry's member,
                // queued in the same batch as the inserts.
                if (i == NewMobileList.Count - 1)
                {
                    TransParams_List.Add(UpdateDefaultMobile(NewMobileList[i].XF_VIPCODE, NewMobileList[i].EB_MOBILE));
                }
            }
            // An empty list passes every check and reaches TransRunQuery with no statements.
            return dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text);
        }


        /// <summary>
        /// 统一修改会员资料
        /// 修改手机号；有效无效状态都可修改。Modify_Mobile
        /// 修改为有效；会员状态是无效时才能修改。Modify_Action_ON
        /// 修改为无效；会员状态是有效时才能修改。Modify_Action_OFF
        /// 修改冻结；会员卡状态是未冻结时才能修改。Modify_FREEZE_ON
        /// 取消冻结；会员卡状态是冻结时才能修改。Modify_FREEZE_OFF
        /// 更改卡面编号；会员卡状态是任意时才能修改。Modify_VIPCardNo
        /// 更换开卡项目号；会员卡状态是任意时才能修改。Modify_OpenCardMallId
        /// </summary>
        /// <param name="Request"></param>
        /// <param name="VipDataModify"></param>
        /// <returns></returns>
        public static bool VipDataModify(VipDataModifyRequest Request, VipDataModifyEnum VipDataModify)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            List<TransParams> TransParams_List = new List<TransParams>();
            Validation.CheckExp(Request == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Request"), "1009");
            // Member code, user, mall id and the client's last-modified timestamp are required for
            // every mode. If any of them is empty, 1003 is thrown from the else branch.
            if (!string.IsNullOrEmpty(Request.vipcode) && !string.IsNullOrEmpty(Request.user) && !string.IsNullOrEmpty(Request.mallid) && !string.IsNullOrEmpty(Request.LastModify_Datetime))
            {
                //验证会员号是否有效
                var CheckVip = SysbaseModel<XF_VIP>.GetByPK(Request.vipcode);
                // The member must exist, whatever its active state. The mall id must be in the
                // complete mall list so that its circle is known.
                Validation.CheckExp(CheckVip == null, "不是有效会员", "2001");
                XF_VIPLEDGER vipledger = new XF_VIPLEDGER();

                //验证开卡项目号是否有效
                XF_VIPCARDLIST vipcard = new XF_VIPCARDLIST();
                var arrCheckMall = Public.GetMallCompleteData();
                var CheckMall = Validation.ObjCheckNull(arrCheckMall.Where(a => a.EB_MALLID == Request.mallid).FirstOrDefault(), "不是有效的项目号", "10001");

                // Each mode queues its own update and fills the ledger's type, original and target
                // values. A mode outside the listed cases returns false before anything is
                // written.
                switch (VipDataModify)
                {
                    //修改手机号
                    case VipDataModifyEnum.Modify_Mobile:
                        Validation.CheckExp(string.IsNullOrEmpty(Request.newmobile), "手机号不能为空", "2008");
                        // Only EB_MOBILE and EB_LASTMODIFY_DATETIME are loaded for the old number.
                        // The client's timestamp must equal the stored one (1007), and the new
                        // number must differ from the old one, pass the format check and be
                        // unused.
                        var CheckcardData = SysbaseModel<XF_VIPMOBILELIST>.Get("EB_MOBILE=?", NH.getParam(Request.oldmobile), XF_VIPMOBILELIST.PropertiesEnum.EB_MOBILE | XF_VIPMOBILELIST.PropertiesEnum.EB_LASTMODIFY_DATETIME);
                        Validation.CheckExp(CheckcardData == null || Request.oldmobile != CheckcardData.EB_MOBILE, "不是有效会员手机号", "2005");
                        Validation.CheckExp(Convert.ToDateTime(Request.LastModify_Datetime) != CheckcardData.EB_LASTMODIFY_DATETIME, "最后更新时间验证失败，该记录可能已被其他用户编辑", "1007");
                        Validation.CheckExp(Request.oldmobile == Request.newmobile, "该会员已是要修改的手机号", "2027");
                        CheckcardData.EB_MOBILE = Request.newmobile;
                        CheckVIPMobileFormat(CheckcardData);
                        Validation.CheckExp(CheckVIPMobileExists(CheckcardData), string.Format("手机号:{0}已存在", Request.newmobile), "2013");
                        // Both the member's default mobile and the mobile row are rewritten. The
                        // row update filters on the old timestamp again, so an edit committed
                        // after the check makes it match nothing.
                        TransParams_List.Add(UpdateDefaultMobile(Request.vipcode, Request.newmobile));
                        TransParams_List.Add(new TransParams("Update XF_VIPMOBILELIST " +
                                                    "set EB_MOBILE=?," +
                                                    "EB_LASTMODIFY_DATETIME=?," +
                                                    "EB_LASTMODIFYBY=? " +
                                                    "where EB_MOBILE=? and EB_LASTMODIFY_DATETIME=?",
                                                    new List<dsParams>{
                                                  new dsParams("EB_MOBILE",Request.newmobile)
                                                  , new dsParams("EB_LASTMODIFY_DATETIME",DateTime.Now)
                                                  , new dsParams("EB_LASTMODIFYBY",Request.user)
                                                  ,new dsParams("EB_MOBILE",Request.oldmobile)
                                                  , new dsParams("EB_LASTMODIFY_DATETIME",Convert.ToDateTime(Request.LastModify_Datetime))
                                                }
                                                    , false, "最后更新时间验证失败，该记录可能已被其他用户编辑"));
                        vipledger.XF_TXTYPE = Convert.ToString((int)TransType.修改手机号);
                        vipledger.XF_ORIGINAL = Request.oldmobile;
                        vipledger.XF_TARGET = Request.newmobile;
                        break;
                    //修改有效无效状态，修改会员表（XF_VIP）的有效无效状态（XF_ACTIVE）。（修改有效Modify_Action_ON;修改无效Modify_Action_OFF）
                    case VipDataModifyEnum.Modify_Action_ON:
                    case VipDataModifyEnum.Modify_Action_OFF:
                        // The target flag comes from the mode: "1" for ON, "0" for OFF. Asking for
                        // the state the member already has raises 2028. The client's timestamp,
                        // not the current time, goes into EB_LASTMODIFY_DATETIME before
                        // OperationSQLTrans builds the update.
                        var Action = CheckVip.XF_ACTIVE;
                        var Action_Type = VipDataModify == VipDataModifyEnum.Modify_Action_ON ? "1" : "0";
                        Validation.CheckExp(Action == Action_Type, "该会员已是要修改的是否有效化状态", "2028");
                        CheckVip.XF_ACTIVE = Action_Type;
                        CheckVip.EB_LASTMODIFY_DATETIME = Convert.ToDateTime(Request.LastModify_Datetime);
                        CheckVip.EB_LASTMODIFYBY = Request.user;
                        TransParams_List.AddRange(CRMCommon.OperationSQLTrans(CheckVip, OperationEnum.修改));
                        vipledger.XF_TXTYPE = Convert.ToString((int)TransType.修改有效无效状态);
                        // The ledger values follow from the mode alone; Modify_Action_OFF records
                        // "1" changing to "0".
                        vipledger.XF_ORIGINAL = VipDataModify == VipDataModifyEnum.Modify_Action_ON ? "0" : "1";
                        vipledger.XF_TARGET = VipDataModify == VipDataModifyEnum.Modify_Action_ON ? "1" : "0";
                        break;

                    //修改冻结会员卡的冻结状态（EB_ISFREEZE）。（修改冻结Modify_FREEZE_ON；取消冻结Modify_FREEZE_OFF）
                    case VipDataModifyEnum.Modify_FREEZE_ON:
                    case VipDataModifyEnum.Modify_FREEZE_OFF:
                        Validation.CheckExp(string.IsNullOrEmpty(Request.cardno), "卡面编号不能为空", "2016");
                        // The card is found by card number alone, not by member code, and only the
                        // fields needed for the freeze update are loaded. Freezing an already
                        // frozen card raises 2029.
                        var vipcardlist1 = SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCARDNO=?", NH.getParam(Request.cardno),
                                                                                                    XF_VIPCARDLIST.PropertiesEnum.XF_VIPCARDNO | XF_VIPCARDLIST.PropertiesEnum.EB_ISFREEZE
                                                                                                    | XF_VIPCARDLIST.PropertiesEnum.EB_LASTMODIFY_DATETIME | XF_VIPCARDLIST.PropertiesEnum.EB_LASTMODIFYBY);
                        Validation.CheckExp(vipcardlist1 == null, "不是有效会员卡面编号", "2004");
                        var Freeze = vipcardlist1.EB_ISFREEZE;
                        var Freeze_Type = VipDataModify == VipDataModifyEnum.Modify_FREEZE_ON ? "1" : "0";
                        Validation.CheckExp(Freeze == Freeze_Type, "该会员已是要修改的冻结状态", "2029");
                        vipcardlist1.EB_ISFREEZE = Freeze_Type;
                        vipcardlist1.EB_LASTMODIFY_DATETIME = Convert.ToDateTime(Request.LastModify_Datetime);
                        vipcardlist1.EB_LASTMODIFYBY = Request.user;
                        TransParams_List.AddRange(CRMCommon.OperationSQLTrans(vipcardlist1, OperationEnum.修改));
                        vipledger.XF_TXTYPE = Convert.ToString((int)TransType.修改冻结状态);
                        vipledger.XF_ORIGINAL = VipDataModify == VipDataModifyEnum.Modify_FREEZE_ON ? "0" : "1";
                        vipledger.XF_TARGET = VipDataModify == VipDataModifyEnum.Modify_FREEZE_ON ? "1" : "0";
                        break;
                    //更换会员卡号，修改会员卡表（XF_VIPCARDLIST）的XF_VIPCARDNO
                    case VipDataModifyEnum.Modify_VIPCardNo:
                        // Both the current and the new card number are required. The new one must
                        // differ from the current one and must not exist on any card (2017). The
                        // ledger keeps both numbers in its general columns and in its card-number
                        // columns.
                        Validation.CheckExp(string.IsNullOrEmpty(Request.cardno) || string.IsNullOrEmpty(Request.newcardno), "卡面编号不能为空", "2016");
                        var vipcardlist2 = SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCARDNO=?", NH.getParam(Request.cardno),
                                                                                                    XF_VIPCARDLIST.PropertiesEnum.XF_VIPCARDNO | CRM3_0.Model.XF_VIPCARDLIST.PropertiesEnum.EB_LASTMODIFY_DATETIME
                                                                                                    | XF_VIPCARDLIST.PropertiesEnum.EB_LASTMODIFYBY);
                        Validation.CheckExp(vipcardlist2 == null, "不是有效会员卡面编号", "2004");
                        var cardno = vipcardlist2.XF_VIPCARDNO;
                        Validation.CheckExp(cardno == Request.newcardno, "该会员已是要修改的卡面编号", "2030");
                        Validation.CheckExp(new XF_VIPCARDLIST { XF_VIPCARDNO = Request.newcardno }.Exist(), "卡面编号已存在", "2017");
                        vipcardlist2.XF_VIPCARDNO = Request.newcardno;
                        vipcardlist2.EB_LASTMODIFY_DATETIME = Convert.ToDateTime(Request.LastModify_Datetime);
                        vipcardlist2.EB_LASTMODIFYBY = Request.user;
                        TransParams_List.AddRange(CRMCommon.OperationSQLTrans(vipcardlist2, OperationEnum.修改));
                        vipledger.XF_TXTYPE = Convert.ToString((int)TransType.修改会员卡面编);
                        vipledger.XF_ORIGINAL = cardno;
                        vipledger.XF_TARGET = Request.newcardno;
                        vipledger.XF_ORIGINAL_CARDNO = cardno;
                        vipledger.XF_TARGET_CARDNO = Request.newcardno;
                        break;
                    // Changing the opening mall rewrites only EB_MALLID. The card number stays, so
                    // the ledger's original and target card numbers are the same.
                    case VipDataModifyEnum.Modify_OpenCardMallId:
                        Validation.CheckExp(string.IsNullOrEmpty(Request.cardno), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "request.cardno"), "1009");
                        Validation.CheckExp(string.IsNullOrEmpty(Request.newmallid), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "request.newmallid"), "1009");
                        var vipcardlist3 = SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCARDNO=?", NH.getParam(Request.cardno),
                                                                                                    XF_VIPCARDLIST.PropertiesEnum.XF_VIPCARDNO | CRM3_0.Model.XF_VIPCARDLIST.PropertiesEnum.EB_LASTMODIFY_DATETIME
                                                                                                    | XF_VIPCARDLIST.PropertiesEnum.EB_LASTMODIFYBY | XF_VIPCARDLIST.PropertiesEnum.EB_MALLID);
                        Validation.CheckExp(vipcardlist3 == null, "不是有效会员卡面编号", "2004");
                        var oldmallid = vipcardlist3.EB_MALLID;
                        Validation.CheckExp(oldmallid == Request.newmallid, "该项目号已是要修改的开卡项目号", "2031");

                        vipcardlist3.EB_MALLID = Request.newmallid;
                        vipcardlist3.EB_LASTMODIFY_DATETIME = Convert.ToDateTime(Request.LastModify_Datetime);
                        vipcardlist3.EB_LASTMODIFYBY = Request.user;
                        TransParams_List.AddRange(CRMCommon.OperationSQLTrans(vipcardlist3, OperationEnum.修改));
                        vipledger.XF_TXTYPE = Convert.ToString((int)TransType.修改开卡项目号);
                        vipledger.XF_ORIGINAL = oldmallid;
                        vipledger.XF_TARGET = Request.newmallid;
                        vipledger.XF_ORIGINAL_CARDNO = vipcardlist3.XF_VIPCARDNO;
                        vipledger.XF_TARGET_CARDNO = vipcardlist3.XF_VIPCARDNO;
                        break;
                    default:
                        return false;
                }
                // For the mobile, active and freeze modes, the member's card in the request mall's
                // circle is loaded to fill the ledger's card numbers. If no such card exists, 2001
                // is raised.
                if (VipDataModify != VipDataModifyEnum.Modify_VIPCardNo && VipDataModify != VipDataModifyEnum.Modify_OpenCardMallId)
                {
                    vipcard = Validation.ObjCheckNull(SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCODE=? and EB_CIRCLEID=?", NH.getParam(Request.vipcode, CheckMall.EB_CIRCLEID)), "不是有效会员", "2001");
                    vipledger.XF_ORIGINAL_CARDNO = vipcard.XF_VIPCARDNO;
                    vipledger.XF_TARGET_CARDNO = vipcard.XF_VIPCARDNO;
                }
                // The common ledger fields are filled last, and the ledger insert joins the same
                // transaction as the mode's update.
                vipledger.XF_VIPCODE = CheckVip.XF_VIPCODE;
                vipledger.EB_MALLID = Request.mallid;
                vipledger.EB_CREATEBY = Request.user;
                vipledger.EB_CREATE_DATETIME = DateTime.Now;
                vipledger.EB_REMARK = Request.remarks;
                vipledger.XF_GRADE = vipcard.XF_GRADE;
                TransParams_List.Add(vipledger.GetAddTransParam());
                return dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text);
            }
            else
            {
                throw common.SetErrCode(new Exception("传入参数有误"), "1003");
            }
        }


        /// <summary>
        /// 获取会员基本信息
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="MallId"></param>
        /// <param name="CircleId">商圈Id，不是执行会员商圈操作的时候传入项目号</param>
        /// <param name="IsActive"></param>
        /// <returns></returns>
        public static Vip_BaseData GetVipBaseInfo(string VipCode, string MallId, string CircleId = "", bool IsActive = true)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            // The member must exist. XF_ACTIVE "0" is rejected only when IsActive is true, while
            // "2" is rejected in every case (2003).
            var CheckVip = Validation.ObjCheckNull(SysbaseModel<XF_VIP>.GetByPK(VipCode), "不是有效会员", "2001");
            if (IsActive)
            {
                Validation.CheckExp(CheckVip.XF_ACTIVE == "0", "该会员是黑名单", "2002");
            }
            Validation.CheckExp(CheckVip.XF_ACTIVE == "2", "该会员是被合并的会员", "2003");

            XF_VIPCARDLIST vipcard = new XF_VIPCARDLIST();
            // With no CircleId, the circle is taken from the mall. A supplied CircleId skips the
            // mall check, so MallId is not used in that case.
            if (string.IsNullOrEmpty(CircleId))
            {
                //检查项目号是否有效
                var arrCheckMall = Public.GetMallCompleteData();
                var CheckMall = Validation.ObjCheckNull(arrCheckMall.Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001");
                vipcard = SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCODE=? and EB_CIRCLEID=?", NH.getParam(VipCode, CheckMall.EB_CIRCLEID));
            }
            else
            {
                vipcard = SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCODE=? and EB_CIRCLEID=?", NH.getParam(VipCode, CircleId));
            }


            Validation.CheckExp(vipcard == null, "不是有效会员", "2001");
            // IsActive also rejects frozen cards and expired grades. Expiry is compared with
            // today's date, so a card whose XF_EXPIRYDATE is today at midnight still passes.
            if (IsActive)
            {
                Validation.CheckExp(vipcard.EB_ISFREEZE == "1", "该会员卡已经被冻结了", "2034");
                //是否过期
                Validation.CheckExp(vipcard.XF_EXPIRYDATE < DateTime.Now.Date, "该会员等级已过期", "2032");
            }




            // The merge list holds the rows whose XF_MERGEVIPCODE is this code, and the group row
            // comes from a primary-key lookup on the same code.
            var mergeVipList = SysbaseModel<XF_VIPMERGELIST>.GetList("XF_MERGEVIPCODE=?", NH.getParam(VipCode));
            XF_VIPGROUP vipgroup = SysbaseModel<XF_VIPGROUP>.GetByPK(VipCode);
            return new Vip_BaseData
            {
                XF_VIP = CheckVip,
                XF_VIPCARD = vipcard,
                XF_VIPMERGE_LIST = mergeVipList,
                XF_VIPGROUP = vipgroup
            };
        }

        /// <summary>
        /// 获取会员完整数据
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="MallId"></param>
        /// <param name="CircleId">商圈Id，不是执行会员商圈操作的时候传入项目号</param>
        /// <returns></returns>
        public static Vip_CompleteDataByCircle GetVipCompleteInfo(string VipCode, string MallId, string CircleId = "")
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            // IsActive is false here, so inactive, frozen or expired members are returned; only
            // merged members are refused.
            var Vipdata = GetVipBaseInfo(VipCode, MallId, CircleId, false);
            //计算有效积分
            var sqlEB_EFFECTBONUS = "select sum(xf_bonus) from XF_BONUSPOOL where  eb_expirydate >= ? and EB_EFFECTDATE<=? and xf_vipcode=? and EB_CIRCLEID=?";
            // The effective bonus is the sum of this member's pool rows in the card's circle whose
            // effective window contains the current time. An empty sum becomes 0. The value is
            // written onto the returned card object.
            var bonus = dataaccess.GetStringValue(sqlEB_EFFECTBONUS
                                                                , new List<dsParams> {                                                              
                                                              
                                                              new dsParams("eb_expirydate", DateTime.Now),   
                                                              new dsParams("EB_EFFECTDATE", DateTime.Now),                                                       

                                                              new dsParams("xf_vipcode", Vipdata.XF_VIP.XF_VIPCODE),
                                                              new dsParams("EB_CIRCLEID", Vipdata.XF_VIPCARD.EB_CIRCLEID)}, System.Data.CommandType.Text);
            if (string.IsNullOrEmpty(bonus)) Vipdata.XF_VIPCARD.EB_EFFECTBONUS = 0;
            else Vipdata.XF_VIPCARD.EB_EFFECTBONUS = Convert.ToDecimal(bonus);
            //手机号资料
            var sqlXF_VIPMOBILELIST = "XF_VIPCODE=?";
            // Mobiles and media rows are filtered only by member code, so they are not limited to
            // the circle.
            var vipMobileList = SysbaseModel<XF_VIPMOBILELIST>.GetList(sqlXF_VIPMOBILELIST, NH.getParam(VipCode));
            //会员媒体信息（微信）
            var sqlXF_VIPMEDIALIST = "XF_VIPCODE=?";
            var vipMediaList = SysbaseModel<XF_VIPMEDIALIST>.GetList(sqlXF_VIPMEDIALIST, NH.getParam(VipCode));
            //会员群
            XF_VIPGROUP vipgroup = SysbaseModel<XF_VIPGROUP>.GetByPK(VipCode);

            return new Vip_CompleteDataByCircle
            {
                XF_VIP = Vipdata.XF_VIP,
                XF_VIPCARD = Vipdata.XF_VIPCARD,
                XF_VIPMERGE_LIST = Vipdata.XF_VIPMERGE_LIST,
                XF_VIPMEDIA_LIST = vipMediaList,
                XF_VIPMOBILE_LIST = vipMobileList,
                XF_VIPGROUP = Vipdata.XF_VIPGROUP
            };
        }

        /// <summary>
        /// 获取会员精准营销基础数据
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="CircleId"></param>
        /// <returns></returns>
        public static List<Vip_PrecisionData> GetVipPrecisionData(IList<MemoryCondition> Condition, string CircleId)
        {
            // A circle id and a non-empty condition list, with every condition value filled in,
            // are required; each failure is reported as 1009.
            Validation.CheckExp(string.IsNullOrEmpty(CircleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "CircleId"), "1009");
            Validation.CheckExp(Condition == null || !(Condition.Count > 0), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Condition"), "1009");
            Validation.CheckExp(Condition.Where(a => string.IsNullOrEmpty(a.value)).Count() > 0, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Condition"), "1009");
            DataAccess dataaccess=DBHelper.dataaccess;
            // Rows come from the predefined GetVipBaseData query with the conditions applied. A
            // member with cards in several circles can appear more than once.
            System.Data.DataTable dt = Public.Query(VIPCoreLibrary.Enum.QueryModel.GetVipBaseData, Condition).result;

            var list = dt.ToList<Vip_PrecisionData>();


            // Rows are grouped by member code, and each group yields one row: the row in CircleId
            // if there is one, otherwise the first row. Rows for circles A and B with CircleId B
            // return the B row.
            return list.GroupBy(o => o.XF_VIPCODE).Select(r =>
            {
                var item = r.Where(n => n.EB_CIRCLEID == CircleId).FirstOrDefault();
                if (item != null)
                {
                    return item;
                }
                else
                {
                    return r.FirstOrDefault();
                }

            }).ToList();


        }

        /// <summary>
        /// 会员合并
        /// </summary>
        /// <param name="MergeVipCode"></param>
        /// <param name="BemergeVipCode_List"></param>
        /// <param name="User"></param>
        /// <returns></returns>
        public static bool MergeVip(string MergeVipCode, List<string> BemergeVipCode_List, string User, string MallId, string Remark)
        {
            Validation.CheckExp(string.IsNullOrEmpty(MergeVipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MergeVipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(User), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "User"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(MallId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "MallId"), "1009");
            Validation.CheckExp(BemergeVipCode_List == null || BemergeVipCode_List.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BemergeVipCode_List"), "1009");
            // The surviving member may not appear in its own merge list (1003).
            Validation.CheckExp(BemergeVipCode_List.Count(a => a == MergeVipCode) > 0, "传入参数有误", "1003");
            var arrCheckMall = Public.GetMallCompleteData();
            var CheckMall = Validation.ObjCheckNull(arrCheckMall.Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001");
            // The surviving member must not be inactive (2035) and must have no frozen card
            // (2036). The same rules apply to each merged member, with codes 2037 and 2038.
            Validation.CheckExp(new XF_VIP { XF_VIPCODE = MergeVipCode, XF_ACTIVE = "0" }.Exist(), string.Format("合并会员号：{0}是无效化状态", MergeVipCode), "2035");
            Validation.CheckExp(new XF_VIPCARDLIST { XF_VIPCODE = MergeVipCode, EB_ISFREEZE = "1" }.Exist(), string.Format("合并会员号：{0}是有卡被冻结", MergeVipCode), "2036");
            List<TransParams> TransParams_List = new List<TransParams>();
            DataAccess dataaccess=DBHelper.dataaccess;
            // The survivor's grade in the mall's circle is read once and written into every merge
            // ledger row.
            var mergeVipGrade = dataaccess.GetStringValue("select xf_grade from XF_VIPCARDLIST where XF_VIPCODE=? and EB_CIRCLEID=?",
                                           new List<dsParams> {                                          
                                  new dsParams("XF_VIPCODE", MergeVipCode) ,
                                  new dsParams("EB_CIRCLEID", CheckMall.EB_CIRCLEID) },System.Data.CommandType.Text);
            foreach (string vip in BemergeVipCode_List)
            {
                Validation.CheckExp(new XF_VIP { XF_VIPCODE = vip, XF_ACTIVE = "0" }.Exist(), string.Format("被合并会员号：{0}是无效化状态", vip), "2037");
                Validation.CheckExp(new XF_VIPCARDLIST { XF_VIPCODE = vip, EB_ISFREEZE = "1" }.Exist(), string.Format("被合并会员号：{0}是卡被冻结", vip), "2038");
                // An empty entry gets no merge-list row, but it still produces a ledger row,
                // because the ledger is queued outside this check.
                if (!string.IsNullOrEmpty(vip))
                {
                    XF_VIPMERGELIST vipmergelist = new XF_VIPMERGELIST
                    {
                        EB_CREATEBY = User,
                        XF_REMARK = Remark,
                        XF_MERGEVIPCODE = MergeVipCode,
                        XF_BEMERGEVIPCODE = vip
                    };
                    TransParams_List.Add(vipmergelist.GetAddTransParam());
                }

                //发出业务台账
                var vipledger = new XF_VIPLEDGER();
                vipledger.XF_TXTYPE = Convert.ToString((int)TransType.修改会员合并);
                vipledger.XF_VIPCODE = MergeVipCode;
                vipledger.EB_CREATEBY = User;
                vipledger.XF_TARGET = MergeVipCode;
                vipledger.XF_ORIGINAL = vip;
                vipledger.EB_MALLID = MallId;
                vipledger.XF_GRADE = mergeVipGrade;
                vipledger.EB_CREATE_DATETIME = DateTime.Now;
                vipledger.EB_REMARK = Remark;
                TransParams_List.Add(vipledger.GetAddTransParam());
            }

            // All merge-list rows and ledgers commit together; this method does not update
            // XF_ACTIVE of the merged members.
            return dataaccess.TransRunQuery(TransParams_List, System.Data.CommandType.Text);
        }


        /// <summary>
        /// 获取会员等级过期的会员数据
        /// </summary>
        /// <param name="VipCode">如果为空，表示获取全部符合过期条件的会员</param>
        /// <returns></returns>
        public static List<Vip_CompleteData> GetExpiredVip(string VipCode = "", string MallId = "")
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            List<Vip_CompleteData> list = new List<Vip_CompleteData>();
            var carkList = new List<XF_VIPCARDLIST>();
            // With a member code, that member's card in the mall's circle must have expired before
            // now (2033 otherwise) and must not be frozen (2034).
            if (!string.IsNullOrEmpty(VipCode))//判断VipCode是否为空，不为空表示找制定会员
            {
                var arrCheckMall = Public.GetMallCompleteData();
                var CheckMall = Validation.ObjCheckNull(arrCheckMall.Where(a => a.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001");
                var vipcardlist = Validation.ObjCheckNull(SysbaseModel<XF_VIPCARDLIST>.Get("XF_VIPCODE=? and XF_EXPIRYDATE<? and EB_CIRCLEID=?", NH.getParam(VipCode, DateTime.Now, CheckMall.EB_CIRCLEID)), "该会员等级未过期", "2033");
                Validation.CheckExp(vipcardlist.EB_ISFREEZE == "1", "该会员卡已经被冻结了", "2034");
                carkList.Add(vipcardlist);
            }
            else
            {
                // Without a code, every unfrozen card with a past expiry, in any circle, is
                // returned, and MallId is not used.
                carkList = SysbaseModel<XF_VIPCARDLIST>.GetList("XF_EXPIRYDATE<? and EB_ISFREEZE='0'", NH.getParam(DateTime.Now));
            }
            if (carkList != null && carkList.Count > 0)
            {
                foreach (var item in carkList)
                {
                    //根据会员卡列表中Vip_code得到会员信息
                    var vip = Validation.ObjCheckNull(SysbaseModel<XF_VIP>.GetByPK(item.XF_VIPCODE), "系统参数异常", "1002");
                    if (vip.XF_ACTIVE == "1")
                    {
                        Vip_CompleteData vipdata = new Vip_CompleteData();
                        vipdata.XF_VIP = vip;
                        vipdata.XF_VIPCARD_LIST = new List<XF_VIPCARDLIST> { item };
                        vipdata.XF_VIPMERGE_LIST = SysbaseModel<XF_VIPMERGELIST>.GetList("XF_MERGEVIPCODE=?", NH.getParam(item.XF_VIPCODE));
                        list.Add(vipdata);
                    }
                }
            }
            return list;


        }
        /// <summary>
        /// Derives the constellation or zodiac text for a birthday. DateTime.MinValue counts as no
        /// birthday and raises 1009; any other enum value returns the empty string.
        /// </summary>
        public static string GetConstellationZodiac(DateTime Birthday, CRM3_0.Model.VipConstellationZodiac VipConstellationZodiac)
        {
            string str = "";
            Validation.CheckExp(Birthday == DateTime.MinValue
                                                                          , string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "Birthday")
                                                                          , "1009");
            switch (VipConstellationZodiac)
            {
                case CRM3_0.Model.VipConstellationZodiac.Constellation:
                    // Month and day form an integer MMdd, so month 3, day 5 gives 305. Values of
                    // 119 or less, from 1 to 19 January, are replaced with 2000 before the xingzuo
                    // table lookup.
                    int number = Convert.ToInt32(Birthday.ToString("MM") + Birthday.ToString("dd"));
                    if (!(number > 119))//判断生日日期是否在1月19日及之前
                    {
                        number = 2000;
                    }
                    str = Public.GetDmtable("xingzuo", number);
                    break;
                case CRM3_0.Model.VipConstellationZodiac.Zodiac:
                    // The zodiac row is read from EB_DMTABLE_DATE by exact match of EB_FROM with
                    // the birthday, so a time part on the value changes the match.
                    var Zodiac = CRM3_0.Model.SysbaseModel<CRM3_0.Model.EB_DMTABLE_DATE>.Get("EB_FROM=?", NH.getParam(Birthday));
                    str = Zodiac.EB_ZODIAC;
                    break;
                default:
                    break;
            }
            return str;

        }
        /// <summary>
        /// Builds one member's portrait within a circle: profile and card totals, the favourite
        /// catalog and brand, the average purchase amount, and three breakdown tables from the
        /// methods below.
        /// </summary>
        public static Vip_EcologicalPortraitData_GetTable GetVip_EcologicalPortraitData(string VipCode, string CircleId)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(CircleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "CircleId"), "1009");
            // Age is computed in SQL by database type. Oracle divides whole months by 12; MySQL
            // takes the year difference minus 1 and adds 1 once this year's birthday has passed
            // (June birthday: 29 in March, 30 in July, 30 years on); other types use datediff in
            // years. A null or min-date birthday gives 0.
            var data = Validation.ObjCheckNull(dataaccess.GetTable(string.Format(@"select v.XF_VIPCODE,c.XF_VIPCARDNO,v.XF_SURNAME,v.XF_SEX,v.EB_BIRTHDAY,(case when (v.EB_BIRTHDAY=? or v.EB_BIRTHDAY is null) then 0 else {0} end) XF_AGE,
                v.XF_EDUCATIONLEVEL,v.XF_JOB,v.XF_INCOMERANGE,v.EB_SHENG,v.EB_SHI,v.EB_QU,v.XF_VIPEMAIL,v.EB_DEFAULTMOBILE,v.XF_CONSTELLATION,v.XF_ZODIAC,c.EB_COUNT,c.EB_AMOUNT,(select sum(xf_bonus) from xf_bonuspool b 
                where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=? and b.EB_EFFECTDATE<=? and b.eb_circleid=c.eb_circleid) as EB_EFFECTBONUS from xf_vip v,xf_vipcardlist c where v.xf_vipcode=c.xf_vipcode and c.xf_vipcode=? and c.eb_circleid=?"
                , dataaccess.DBType == "ORACLE" ? "floor(months_between(SYSDATE, v.EB_BIRTHDAY) / 12)" :
               (dataaccess.DBType == "MYSQL" ? "(year(now())-year(v.EB_BIRTHDAY)-1) + (DATE_FORMAT(v.EB_BIRTHDAY, '%m%d') <= DATE_FORMAT(NOW(), '%m%d'))" : "datediff(year,v.EB_Birthday,getdate())"))
                , new List<dsParams> { 
                                                               new dsParams("", dataaccess.IsDateless1753(DateTime.MinValue))
                                                              , new dsParams("", DateTime.Now)
                                                              , new dsParams("", DateTime.Now)
                                                              , new dsParams("xf_vipcode", VipCode)
                                                              , new dsParams("eb_circleid", CircleId)
                                                              }, System.Data.CommandType.Text).ToList<Vip_EcologicalPortraitData_GetTable>().FirstOrDefault(), "传入参数有误", "1003");

            //计算会员消费偏好目录
            data.XF_SHOPPINGCATALOGDESC = dataaccess.GetStringValue(@"select ca.eb_desc XF_SHOPPINGCATALOGDESC from (select bl.xf_vipcode,s.eb_catalogid,count(s.eb_catalogid) c from xf_bonusledger bl,eb_store s where bl.eb_storeid=s.eb_storeid and bl.xf_action in ('S','E') and bl.xf_vipcode=? and bl.eb_circleid=? group by bl.xf_vipcode,s.eb_catalogid) a,EB_CATALOG ca where ca.eb_catalogid=a.eb_catalogid order by a.c desc", new List<dsParams> { new dsParams("xf_vipcode", VipCode), new dsParams("eb_circleid", CircleId) }, System.Data.CommandType.Text);

            //查询会员消费偏好品牌
            data.XF_SHOPPINGBRANDNAME = dataaccess.GetStringValue(@"select br.eb_name XF_SHOPPINGBRANDNAME from (select bl.xf_vipcode,s.eb_brandid,count(s.eb_brandid) b from xf_bonusledger bl,eb_store s where bl.eb_storeid=s.eb_storeid and bl.xf_action in ('S','E') and bl.xf_vipcode=? and bl.eb_circleid=? group by bl.xf_vipcode,s.eb_brandid) a,EB_BRAND br where br.eb_brandid=a.eb_brandid order by a.b desc", new List<dsParams> { new dsParams("xf_vipcode", VipCode), new dsParams("eb_circleid", CircleId) }, System.Data.CommandType.Text);

            // The catalog and brand preferences count this member's "S" or "E" ledger rows per
            // store catalog or brand, ordered by count descending so that the top row is the most
            // frequent. The average purchase is EB_AMOUNT / EB_COUNT rounded to 2 places (1000
            // over 3 gives 333.33), and a zero count gives 0 instead of dividing.
            if (data.EB_COUNT != 0)
            {
                data.XF_PURCHASINGPOWER = Math.Round((data.EB_AMOUNT / data.EB_COUNT), 2);
            }
            else
            {
                data.XF_PURCHASINGPOWER = 0;
            }
            data.Vip_ShoppingCatalogAmount = GetVip_ShoppingCatalogAmount(VipCode, CircleId);
            data.Vip_ShoppingCatalogCount = GetVip_ShoppingCatalogCount(VipCode, CircleId);
            data.Vip_ShoppingTimeCount = GetVip_ShoppingTimeCount(VipCode, CircleId);
            return data;
        }
        /// <summary>
        /// Returns the summed XF_AMOUNT of this member's "S" and "E" ledger rows in the circle, per
        /// catalog description, largest amount first.
        /// </summary>
        public static System.Data.DataTable GetVip_ShoppingCatalogAmount(string VipCode, string CircleId)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(CircleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "CircleId"), "1009");
            System.Data.DataTable dt = dataaccess.GetTable(@"select ca.eb_desc,sum(bl.xf_amount) xf_amount from xf_bonusledger bl,eb_store s,EB_CATALOG ca where ca.eb_catalogid=s.eb_catalogid and bl.eb_storeid=s.eb_storeid and bl.xf_action in ('S','E') and bl.xf_vipcode=? and bl.eb_circleid=? group by ca.eb_desc order by xf_amount desc", new List<dsParams> { new dsParams("xf_vipcode", VipCode), new dsParams("eb_circleid", CircleId) }, System.Data.CommandType.Text);

            return dt;

        }

        /// <summary>
        /// 品类购物频次（数量）
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="CircleId"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetVip_ShoppingCatalogCount(string VipCode, string CircleId)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(CircleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "CircleId"), "1009");
            // Uses the same joins as the amount breakdown, but counts rows per catalog description
            // instead of summing amounts.
            System.Data.DataTable dt = dataaccess.GetTable(@"select ca.eb_desc,count(s.eb_catalogid) xf_count from xf_bonusledger bl,eb_store s,EB_CATALOG ca where ca.eb_catalogid=s.eb_catalogid and bl.eb_storeid=s.eb_storeid and bl.xf_action in ('S','E') and bl.xf_vipcode=? and bl.eb_circleid=? group by ca.eb_desc order by xf_count desc", new List<dsParams> { new dsParams("xf_vipcode", VipCode), new dsParams("eb_circleid", CircleId) }, System.Data.CommandType.Text);

            return dt;

        }

        /// <summary>
        /// 营业时段分布
        /// sqlserver数据类型datetime;
        /// oracle数据类型DATE;
        /// mysql数据类型DATETIME
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="CircleId"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetVip_ShoppingTimeCount(string VipCode, string CircleId)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(CircleId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "CircleId"), "1009");
            // The time of day becomes an hhmmss value by database type (ORACLE, SQL, otherwise
            // MySQL style), so 14:30:05 becomes 143005, and is matched against each BusinessHours
            // band's eb_from and eb_to. The right join keeps every band, and the filters sit in
            // the ON clause, so bands without purchases show 0.
            System.Data.DataTable dt = dataaccess.GetTable(string.Format(@"select dn.eb_desci,dn.eb_seq,count(bl.xf_vipcode) xf_timecount from xf_bonusledger bl 
                right join (select * from EB_DMTABLE_NUMBER where eb_group = 'BusinessHours') dn on {0} >= dn.eb_from and {0} <= dn.eb_to and bl.xf_vipcode=? and bl.eb_circleid=? and bl.xf_action in ('S','E') group by dn.eb_desci,dn.eb_seq order by dn.eb_seq"
                , dataaccess.DBType == "ORACLE" ? "to_number(to_char(bl.xf_txdatetime,'hh24miss'))" :
                (dataaccess.DBType == "SQL" ? "replace(CONVERT(varchar(12) , bl.xf_txdatetime, 108),':','')" : "date_format(bl.xf_txdatetime,'%H%i%s')"))
                , new List<dsParams> { new dsParams("xf_vipcode", VipCode), new dsParams("eb_circleid", CircleId) }, System.Data.CommandType.Text);
            return dt;
        }
        /// <summary>
        /// Searches members of one mall's circle by any combination of card number, code, name,
        /// phone and ID. The mall (10002) and at least one criterion (1003) are required.
        /// </summary>
        public static List<Vip_ServiceData> GetVipDis(string MallId,string CardNo, string VipCode, string SurName, string Telphone, string VipId)
        {
            List<Vip_ServiceData> vipdis = new List<Vip_ServiceData>();

            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(MallId),"项目号不能为空","10002");
            
            Validation.CheckExp(string.IsNullOrEmpty(CardNo) && string.IsNullOrEmpty(VipCode) && string.IsNullOrEmpty(SurName)
                                       && string.IsNullOrEmpty(Telphone) && string.IsNullOrEmpty(VipId), "传入参数有误", "1003");
            //检查开卡项目号是否有效
            var CircleId = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(x=>x.EB_MALLID==MallId).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;

            // The bonus subquery inlines SqlParse.GetToday() as the date. The inner join on
            // XF_VIPMOBILELIST leaves out members without a mobile row, and distinct folds the
            // duplicates caused by several mobiles. The circle filter on c keeps only cards in
            // this circle.
            string sql = @"select distinct c.EB_EXTEND_VIPCODE,c.EB_SOURCE_CODE,v.XF_VIPCODE,v.XF_SURNAME,v.XF_ADDRESS1,v.XF_ADDRESS2,v.EB_DEFAULTMOBILE EB_MOBILE,v.XF_TELEPHONE,v.XF_BIRTHDAYYYYY,v.XF_BIRTHDAYMM,v.XF_BIRTHDAYDD,v.XF_SEX,c.XF_JOINTDATE,c.XF_EXPIRYDATE,c.XF_GRADE,v.XF_ACTIVE,v.XF_POSTAL,v.XF_VIPEMAIL,v.XF_VIPID,v.XF_REMARK,v.EB_CARDTYPE XF_IDCARDTYPE,c.EB_ISFREEZE,c.XF_VIPCARDNO,g.XF_DISCOUNT,
                            (select nvl(sum(xf_bonus),0) from xf_bonuspool b where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=" + SqlParse.GetToday() + "  and b.EB_EFFECTDATE<=" + SqlParse.GetToday() + " and b.eb_circleid=c.eb_circleid) as XF_BONUS,\r\n                            vm.EB_MEDIAID as XF_WEIXIN \r\n                            from XF_VIP v left join XF_VIPCARDLIST c on c.XF_VIPCODE=v.XF_VIPCODE inner join XF_VIPMOBILELIST m on v.xf_vipcode=m.xf_vipcode  left join XF_VIPGRADE g on g.XF_GRADE=c.XF_GRADE\r\n                            left join XF_VIPMEDIALIST vm on vm.XF_VIPCODE=v.XF_VIPCODE and vm.XF_TYPE='WX' \r\n                            where c.eb_circleid = ? ";
            List<dsParams> dsParams = new List<dsParams>();
            dsParams.Add(new dsParams("eb_circleid", CircleId));
            if (!string.IsNullOrEmpty(CardNo))
            {
                // A "%" anywhere in the input switches the match to LIKE and wraps the value in
                // more "%", so "13%" becomes "%13%%"; without "%", the match is exact. Name, phone
                // and ID follow the same rule, and each parameter is added right after its clause
                // to keep the binding order.
                sql += " and c.XF_VIPCARDNO " + (CardNo.Contains("%") ? " like ? " : " = ? ");
                if (CardNo.Contains("%"))
                {
                    dsParams.Add(new dsParams("cardno", "%" + CardNo + "%"));
                }
                else
                {
                    dsParams.Add(new dsParams("cardno", CardNo));
                }

            }
            if (!string.IsNullOrEmpty(VipCode))
            {
                sql += " and v.XF_VIPCODE " + (VipCode.Contains("%") ? " like ? " : " = ? ");
                if (VipCode.Contains("%"))
                {
                    dsParams.Add(new dsParams("vipcode", "%" + VipCode + "%"));
                }
                else
                {
                    dsParams.Add(new dsParams("vipcode", VipCode));
                }

            }
            if (!string.IsNullOrEmpty(SurName))
            {
                sql += " and v.XF_SURNAME " + (SurName.Contains("%") ? " like ? " : " = ? ");
                if (SurName.Contains("%"))
                {
                    dsParams.Add(new dsParams("surname", "%" + SurName + "%"));
                }
                else
                {
                    dsParams.Add(new dsParams("surname", SurName));
                }

            }
            if (!string.IsNullOrEmpty(Telphone))
            {
                // The phone text is first tried as a verification code. If it resolves to a
                // member, the search filters by that member code instead of by mobile number.
                var vipcode = UseBarCodeVerification(Telphone);
                if (!string.IsNullOrEmpty(vipcode))
                {
                    sql += " and v.XF_VIPCODE = ? ";
                    dsParams.Add(new dsParams("vipcode", vipcode));
                }
                else
                {
                    sql += " and m.EB_MOBILE " + (Telphone.Contains("%") ? " like ? " : " = ? ");
                    if (Telphone.Contains("%"))
                    {
                        dsParams.Add(new dsParams("telphone", "%" + Telphone + "%"));
                    }
                    else
                    {
                        dsParams.Add(new dsParams("telphone", Telphone));
                    }
                }

            }
            if (!string.IsNullOrEmpty(VipId))
            {
                sql += " and v.XF_VIPID " + (VipId.Contains("%") ? " like ? " : " = ? ");
                if (VipId.Contains("%"))
                {
                    dsParams.Add(new dsParams("vipid", "%" + VipId + "%"));
                }
                else
                {
                    dsParams.Add(new dsParams("vipid", VipId));
                }

            }
            vipdis = dataaccess.GetTable(sql, dsParams).ToList<Vip_ServiceData>();



            var vipdisList = dataaccess.GetTable(sql, dsParams).ToList<Vip_ServiceData>();
            if (vipdisList == null || vipdisList.Count < 1)
            {
                if (vipdis == null || vipdis.Count < 1)
                    throw new Exception("找不到该条件下的会员信息");
                var v = vipdis.FirstOrDefault();
                var vip = new XF_VIP { XF_VIPCODE = v.XF_VIPCODE };
                var vipcard = new XF_VIPCARDLIST { EB_MALLID = MallId, EB_EXTEND_VIPCODE = v.EB_EXTEND_VIPCODE, EB_SOURCE_CODE = v.EB_SOURCE_CODE };
                VipCreate(vip, new Vip_SocialMediaData { XF_VIPCARDLIST = vipcard });//建立会员系统信息
                vipdisList = GetVipDis(MallId, CardNo, VipCode, SurName, Telphone, VipId);
            }
            return vipdisList;
        }
        /// <summary>
        /// 已有会员获取会员积分
        /// </summary>
        /// <param name="Mallid"></param>
        /// <param name="VipCode"></param>
        /// <param name="CircleId"></param>
        /// <returns></returns>
        public static decimal GetVipBonus(string Mallid, string VipCode, string CircleId = "")
        {
            DataAccess dataaccess=DBHelper.dataaccess;

            // Either a mall or a circle id is needed. A supplied circle id is used as is;
            // otherwise it is derived from the mall, with 10001 for an unknown mall.
            Validation.CheckExp(string.IsNullOrEmpty(Mallid)&&string.IsNullOrEmpty(CircleId),"项目号不能为空", "10002");
            if (string.IsNullOrEmpty(CircleId))
            {
                //检查开卡项目号是否有效
                CircleId = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(x => x.EB_MALLID == Mallid).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
            }
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), "会员号不能为空", "2007");
            // Sums the pool rows whose effective window contains the current time; an empty result
            // gives 0.
            var BonusStr = dataaccess.GetStringValue("select sum(xf_bonus) from xf_bonuspool b where b.xf_vipcode=? and b.eb_expirydate>=? and b.EB_EFFECTDATE<=? and b.eb_circleid=?", new List<dsParams> { 
                        new dsParams("xf_vipcode", VipCode) ,new dsParams("",DateTime.Now) , new dsParams("",DateTime.Now), new dsParams("eb_circleid", CircleId) }, System.Data.CommandType.Text); 
            if (!string.IsNullOrEmpty(BonusStr))
                return Convert.ToDecimal(BonusStr);
            else
                return 0;
        }

        /// <summary>
        /// 营销管理平台获取会员信息概要（旧webservice引用，项目完成后删除）
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="Mobile"></param>
        /// <param name="OpenId"></param>
        /// <returns></returns>
        public static List<Vip_ServiceData> GetVipInfoByMobileOpenID_OldWebService(string VipCode, string Mobile, string OpenId)
        {
            List<Vip_ServiceData> vipdis = new List<Vip_ServiceData>();

            DataAccess dataaccess=DBHelper.dataaccess;
            // These lookups use the default mall's circle instead of a mall supplied by the
            // caller.
            var mall=Public.GetDefaultMall();
            Validation.CheckExp(string.IsNullOrEmpty(VipCode) && string.IsNullOrEmpty(Mobile) && string.IsNullOrEmpty(OpenId), "传入参数有误", "1003");
            string sql = @"select distinct v.XF_VIPCODE,v.XF_SURNAME,v.XF_ADDRESS1,v.XF_ADDRESS2,v.EB_DEFAULTMOBILE EB_MOBILE,v.XF_TELEPHONE,v.XF_BIRTHDAYYYYY,v.XF_BIRTHDAYMM,v.XF_BIRTHDAYDD,v.XF_SEX,c.XF_JOINTDATE,c.XF_EXPIRYDATE,c.XF_GRADE,v.XF_ACTIVE,v.XF_POSTAL,v.XF_VIPEMAIL,v.XF_VIPID,v.XF_REMARK,v.EB_CARDTYPE XF_IDCARDTYPE,c.EB_ISFREEZE,c.XF_VIPCARDNO,
                            (select nvl(sum(xf_bonus),0) from xf_bonuspool b where b.xf_vipcode=v.xf_vipcode and b.eb_expirydate>=? and b.EB_EFFECTDATE<=? and b.eb_circleid=c.eb_circleid) as XF_BONUS,
                            vm.EB_MEDIAID as XF_WEIXIN 
                            from XF_VIP v inner join XF_VIPCARDLIST c on c.XF_VIPCODE=v.XF_VIPCODE inner join XF_VIPMOBILELIST m on v.xf_vipcode=m.xf_vipcode 
                            left join XF_VIPMEDIALIST vm on vm.XF_VIPCODE=v.XF_VIPCODE and vm.XF_TYPE='WX' 
                            where c.eb_circleid = ?";
            // The two current-time parameters go first because the bonus subquery's placeholders
            // come before the circle filter. All filters are exact matches combined with AND.
            List<dsParams> dsParams = new List<dsParams>();
            dsParams.Add(new dsParams("", DateTime.Now));
            dsParams.Add(new dsParams("", DateTime.Now));
            dsParams.Add(new dsParams("eb_circleid", mall.CircleId));
            if (!string.IsNullOrEmpty(VipCode))
            {
                sql += " and v.XF_VIPCODE = ? ";
                dsParams.Add(new dsParams("vipcode", VipCode));
            }
            if (!string.IsNullOrEmpty(Mobile))
            {
                sql += " and m.EB_MOBILE  = ? ";
                dsParams.Add(new dsParams("mobile", Mobile));
            }
            if (!string.IsNullOrEmpty(OpenId))
            {
                sql += " and vm.EB_MEDIAID = ? ";
                dsParams.Add(new dsParams("EB_MEDIAID", OpenId));
            }
            vipdis = dataaccess.GetTable(sql, dsParams).ToList<Vip_ServiceData>();
            // No match raises 2040 rather than returning an empty list.
            Validation.CheckExp(vipdis == null || vipdis.Count < 1, "找不到该条件下的会员信息", "2040");
            return vipdis;
        }

        /// <summary>
        ///  绑定会员OPENID(电子券二维码使用)（旧webservice引用，项目完成后删除）
        /// </summary>
        /// <param name="VipCode"></param>
        /// <param name="Mobile"></param>
        /// <param name="OpenId"></param>
        /// <returns></returns>
        public static bool BindOpenID_OldWebService(string VipCode, string Mobile, string OpenId)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(OpenId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "OpenId"), "1009");
            Validation.CheckExp(string.IsNullOrEmpty(VipCode) && string.IsNullOrEmpty(Mobile), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode或Mobile"), "1009");
            // Finds an active member that matches the code and/or the mobile by joining the mobile
            // list; when both are given, both must match.
            var sql = "select v.* from xf_vip v,xf_vipmobilelist m where v.xf_vipcode=m.xf_vipcode and v.XF_ACTIVE='1'";
            var plist = new List<dsParams>();
            if (!string.IsNullOrEmpty(VipCode))
            {
                sql += " and v.xf_vipcode=? ";
                plist.Add(new dsParams("xf_vipcode", VipCode));
            }
            if (!string.IsNullOrEmpty(Mobile))
            {
                sql += " and m.eb_mobile=? ";
                plist.Add(new dsParams("xf_vipcode", Mobile));
            }
            // ListNullorEmpty raises 2001 when nothing is found. With several rows, one per
            // mobile, the first row is taken.
            var vip = dataaccess.GetTable(sql, plist).ToList<XF_VIP>().ListNullorEmpty("不是有效会员","2001").FirstOrDefault();

            // The OpenId is stored as the EB_MEDIAID of a new "WX" media row for that member,
            // committed as a one-statement transaction.
            XF_VIPMEDIALIST vipmedia = new XF_VIPMEDIALIST
            {
                XF_VIPCODE = vip.XF_VIPCODE,
                EB_CREATEBY = "admin",
                EB_CREATE_DATETIME = DateTime.Now,
                EB_LASTMODIFY_DATETIME = DateTime.Now,
                EB_LASTMODIFYBY = "admin",
                EB_MEDIAID = OpenId,
                XF_TYPE = "WX"
            };
            return dataaccess.TransRunQuery(new List<TransParams> { vipmedia.GetAddTransParam() }, System.Data.CommandType.Text);
        }


        /// <summary>
        ///  使用条码生成的卡号登录
        /// </summary>
        /// <param name="BarCode"></param>
        /// <returns></returns>
        public static string UseBarCodeVerification(string BarCode)
        {
            DataAccess dataaccess=DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(BarCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "BarCode"), "1009");
            // Returns the member code bound to a code in eb_weixin_Verification whose expiry is
            // later than the database's sysdate. An unknown or expired code returns no code, and
            // GetVipDis then falls back to searching by mobile number.
            var sql = "select xf_vipcode from eb_weixin_Verification where eb_code = ? and eb_expirydate > sysdate";
            var plist = new List<dsParams>();
            plist.Add(new dsParams("",BarCode));
            return dataaccess.GetStringValue(sql,plist);
        }

        /// <summary>
        /// 检查会员是否有效
        /// </summary>
        /// <param name="VipCode"></param>
        /// <returns></returns>
        public static string CheckVip_IsEffective(string VipCode)
        {
            Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode或Mobile"), "1009");
            DataAccess dataaccess=DBHelper.dataaccess;
            // Returns the code only when the member is active and has at least one unfrozen card;
            // in any other case the query finds no row.
            return dataaccess.GetStringValue("select v.xf_vipcode from xf_vip v inner join xf_vipcardlist l on l.xf_vipcode=v.xf_vipcode where v.xf_vipcode = ? and v.xf_active = '1' and l.eb_isfreeze = '0'", new List<dsParams>{
                                            new dsParams("XF_VIPCODE", VipCode)});
        }
    }
}
