/*
 * Backs two WeChat-facing member operations: storing a member's buffet voucher images, and signing
 * a member up for an activity. Each public method first runs Validation.CheckExp on its required
 * parameters, passing a message and code, then finds the member through the XF_VIPMEDIALIST
 * binding keyed by OpenId and AppId. The voucher path builds a single EB_VIPBUFFETBONUS insert and
 * runs it through DataAccess.TransRunQuery. The activity path chains lookups (binding, active
 * member, mobile, not-yet-started activity, no earlier sign-up) and then hands off to
 * ActiveLogic.VipActiveApply. IfExistsImage maps a virtual image path to disk and deletes files no
 * larger than 1 KB.
 */
using CRM3_0.Model;
using EB_CORE;
using EBLibrary.Validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using VIPCoreLibrary.ActiveManage;

namespace VIPCoreLibrary.WebServiceManage
{
    public static class WxServiceLogic
    {
        /// <summary>
        /// 会员上传自助餐抵用券图片
        /// </summary>
        public static bool VipBuffetBonus(string Mallid, string OpenId, string AppId,
            string Images1, string Images2, string Images3, string Old_Images1,
            string Old_Images2, string Old_Images3, string CreateBy)
        {
            bool IfSuccess = false;
            DataAccess dataAccess = DBHelper.dataaccess;
            Validation.CheckExp(string.IsNullOrEmpty(Mallid), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "Mallid"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(OpenId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "OpenId"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(AppId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "AppId"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(CreateBy), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "CreateBy"), "1009", null);
            // Only Images1 is checked; Images2, Images3 and the three old-image values are stored
            // exactly as given, empty or not.
            Validation.CheckExp(string.IsNullOrEmpty(Images1), "上传图片失败，请检查网络是否顺畅再试.", "2051", null);
            List<TransParams> ltran = new List<TransParams>();
            EB_VIPBUFFETBONUS buffetbonus = new EB_VIPBUFFETBONUS();
            // This binding lookup does not filter on XF_TYPE, unlike the one in VipActiveApplyWx;
            // the record that ObjCheckNull returns supplies the member code.
            XF_VIPMEDIALIST vipmedia = Validation.ObjCheckNull(SysbaseModel<XF_VIPMEDIALIST>.Get(" EB_MEDIAID = ? AND XF_MEDIABUSINESSID = ?", NH.getParam(OpenId, AppId)), "不是有效会员", "2001", null);
            // Each call generates a new key, so a repeated upload creates another row rather than
            // updating an existing one.
            buffetbonus.BUFFETCODE = Helper.GetSingleUniqueKey();
            buffetbonus.XF_VIPCODE = vipmedia.XF_VIPCODE;
            buffetbonus.EB_MALLID = Mallid;
            // New records start with status "0" and show flag "1".
            buffetbonus.EB_STATUS = "0";
            buffetbonus.EB_IMAGE1 = Images1;
            buffetbonus.EB_IMAGE2 = Images2;
            buffetbonus.EB_IMAGE3 = Images3;
            buffetbonus.EB_OLDIMAGE1 = Old_Images1;
            buffetbonus.EB_OLDIMAGE2 = Old_Images2;
            buffetbonus.EB_SHOW = "1";
            buffetbonus.EB_OLDIMAGE3 = Old_Images3;
            buffetbonus.EB_CREATEBY = CreateBy;
            buffetbonus.EB_CREATE_DATETIME = DateTime.Now;
            ltran.Add(buffetbonus.GetAddTransParam());
            // The one-element list goes through the transactional runner, and its boolean result
            // is what the method returns.
            IfSuccess = dataAccess.TransRunQuery(ltran, CommandType.Text);
            return IfSuccess;
        }

        private static bool IfExistsImage(string Images1)
        {
            bool Ifexists = false;
            Validation.CheckExp(string.IsNullOrEmpty(Images1), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "Images1"), "1009", null);
            // MapPath resolves the path against the current request, so this needs a live
            // HttpContext.
            string Images1Path = HttpContext.Current.Request.MapPath(Images1);
            if (File.Exists(Images1Path) == true)
            {
                FileInfo fileInfo = new FileInfo(Images1Path);
                // Ceiling of size/1024 equals 1 for files of 1 to 1024 bytes. For example, 500
                // bytes gives 0.49, which rounds up to 1, so the file is deleted and false is
                // returned. 2048 bytes gives 2, so true is returned. A zero-byte file gives 0, so
                // it is kept and reported as existing.
                if (Math.Ceiling(fileInfo.Length / 1024.00) == 1)
                {
                    File.Delete(Images1Path);
                }
                else
                {
                    Ifexists = true;
                }
            }
            return Ifexists;
        }

        /// <summary>
        /// 活动报名接口
        /// </summary>
        public static bool VipActiveApplyWx(string Activecode, string Mallid, string Mobile, string OpenId, string AppId,
            string CreateBy)
        {
            bool IfSuccess = false;
            Validation.CheckExp(string.IsNullOrEmpty(Activecode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "Activecode"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(Mobile), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "Mobile"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(OpenId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "OpenId"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(AppId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "AppId"), "1009", null);
            Validation.CheckExp(string.IsNullOrEmpty(CreateBy), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodInfo.GetCurrentMethod().Name, "CreateBy"), "1009", null);
            // Only bindings of type 'WX' qualify here.
            string wherein = "EB_MEDIAID = ? and  XF_MEDIABUSINESSID = ? AND XF_TYPE = 'WX' ";
            XF_VIPMEDIALIST vipmedia = Validation.ObjCheckNull<XF_VIPMEDIALIST>(SysbaseModel<XF_VIPMEDIALIST>.Get(wherein, NH.getParam(OpenId, AppId)), "找不到该会员的绑定信息", "2045", null);

            string where = "XF_VIPCODE = ? and XF_ACTIVE = '1' ";
            // The member must also have XF_ACTIVE = '1'; an inactive member fails with code 2001.
            XF_VIP vip = Validation.ObjCheckNull<XF_VIP>(SysbaseModel<XF_VIP>.Get(where, NH.getParam(vipmedia.XF_VIPCODE)), "不是有效会员", "2001", null);

            string wherem = "XF_VIPCODE = ? AND EB_MOBILE = ? ";
            // The given mobile must be registered to this same member.
            XF_VIPMOBILELIST mobiles = Validation.ObjCheckNull<XF_VIPMOBILELIST>(SysbaseModel<XF_VIPMOBILELIST>.Get(wherem, NH.getParam(vip.XF_VIPCODE, Mobile)), "不是有效会员手机号", "2005", null);

            // The activity matches only while the current time is before EB_STARTTIME; once the
            // activity has started, the lookup fails with code 2046.
            string where1 = "EB_ACTIVEID = ? AND ? < EB_STARTTIME ";
            EB_ACTIVE active = Validation.ObjCheckNull<EB_ACTIVE>(SysbaseModel<EB_ACTIVE>.Get(where1, NH.getParam(Activecode, System.DateTime.Now)), "该活动已结束", "2046", null);

            string where2 = "EB_ACTIVEID = ? AND EB_MOBILE = ? ";
            // Earlier sign-ups are counted per activity and mobile number, so any existing row for
            // that pair is rejected with 2049.
            Validation.CheckExp(SysbaseModel<EB_ACTIVEAPPLY>.GetCount(where2, NH.getParam(active.EB_ACTIVEID, Mobile)) > 0, "您已报名", "2049", null);
            // The outcome of the sign-up comes entirely from ActiveLogic.VipActiveApply.
            IfSuccess = ActiveLogic.VipActiveApply(active, vip.XF_VIPCODE, Mobile, CreateBy);

            return IfSuccess;
        }
    }
}
