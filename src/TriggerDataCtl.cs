/*
 * Static methods return member data by trigger point. GetVipBasicData forwards to
 * VIPLogic.GetVipBaseInfo, while GetWIFIVipData and GetFullData ignore their parameter. Those two
 * return new instances of the empty classes declared below.
 */
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary
{
    /// <summary>
    /// 根据触发点获取不同VIP数据
    /// 由DataSet转变到BaseEntity
    /// </summary>
    public class TriggerDataCtl
    {
        /// <summary>
        /// 获取会员信息基础数据
        /// </summary>
        /// <param name="vipcode"></param>
        /// <param name="mallid"></param>
        /// <param name="isQRCode">是否为二维码扫描识别，二维码扫描识别需要验证安装密码，模组上送，但是需要二维码识别标记</param>
        /// <returns></returns>
        public static VIPCoreLibrary.ComboModel.Vip_BaseData GetVipBasicData(string vipcode, string mallid,bool isQRCode=false)
        {
            // An empty string fills the third argument. isQRCode passes through unchanged and is
            // false when callers omit it.
            return VIPLogic.GetVipBaseInfo(vipcode, mallid, "", isQRCode);
        }

        /// <summary>
        ///  作为门店APP监听抛出用数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static WIFIVipData GetWIFIVipData(object param)
        {
            // param is never read, so every call returns a fresh instance with no members.
            return new WIFIVipData();
        }

        public static BaseVipData GetFullData(object param)
        {
            return new BaseVipData();
        }
    }

    /// <summary>
    /// Declares no members, so an instance carries no data.
    /// </summary>
    public class BaseVipData
    {

    }

    public class WIFIVipData
    {

    }

    public class WIFIVipData_
    {
    }
}
