/*
 * Records a member's sign-up for an activity. It builds one apply row from the activity's id, the
 * member code, the mobile number and the creator, and stamps it with the current time. It then
 * inserts the row through the shared data access as a one-statement transaction.
 */
using CRM3_0.Model;
using EB_CORE;
using System;
using System.Collections.Generic;
using System.Data;

namespace VIPCoreLibrary.ActiveManage
{
    /// <summary>
    /// 活动
    /// </summary>
    public static class ActiveLogic
    {
        /// <summary>
        /// 会员活动报名：写入一条报名记录
        /// </summary>
        public static bool VipActiveApply(EB_ACTIVE Active, string VipCode, string Mobile, string CreateBy)
        {
            EB_ACTIVEAPPLY Apply = new EB_ACTIVEAPPLY
            {
                EB_ACTIVEID = Active.EB_ACTIVEID,
                XF_VIPCODE = VipCode,
                EB_MOBILE = Mobile,
                EB_CREATEBY = CreateBy,
                EB_CREATE_DATETIME = DateTime.Now
            };
            // The insert statement comes from the entity itself. The method returns the
            // transaction call's result flag unchanged.
            return DBHelper.dataaccess.TransRunQuery(new List<TransParams> { Apply.GetAddTransParam() }, CommandType.Text);
        }
    }
}
