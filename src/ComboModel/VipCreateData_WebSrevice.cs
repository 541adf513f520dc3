using System;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// [Webservice]建立会员入参
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class VipCreateData_WebSrevice
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipCardNo { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string SurName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Sex { get; set; }

        /// <summary>
        /// 生日 yyyyMMdd
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Birthday { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Mobile { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Telephone { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipEmail { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CardType { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipId { get; set; }

        /// <summary>
        /// 地址1
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Address1 { get; set; }

        /// <summary>
        /// 地址2
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Address2 { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Postal { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Sheng { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Shi { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Qu { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Grade { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Password { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 开卡项目号(为空时取MallId)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Extend_Vipcode { get; set; }

        /// <summary>
        /// 媒介ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MediaId { get; set; }

        /// <summary>
        /// 媒介类型(为空时为WX)
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MediaType { get; set; }

        /// <summary>
        /// 媒介系统
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MediaBusinessId { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string User { get; set; }
    }

    /// <summary>
    /// [Webservice]更新会员资料入参
    /// Only the members given (not null or empty) are written; VipCode names the member.
    /// </summary>
    [Serializable] //不要删除标记 不能跨webService
    [System.Runtime.Serialization.DataContract] //不要删除标记
    public class VipUpdateData_WebSrevice
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string VipCode { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string SurName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Sex { get; set; }

        /// <summary>
        /// 生日 yyyyMMdd
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Birthday { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Telephone { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipEmail { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CardType { get; set; }

        /// <summary>
        /// 证件号码
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VipId { get; set; }

        /// <summary>
        /// 地址1
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Address1 { get; set; }

        /// <summary>
        /// 地址2
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Address2 { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Postal { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CarNumber { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Sheng { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Shi { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Qu { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 项目号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [EBLibrary.PropertyConfig(false)]
        [System.Runtime.Serialization.DataMember]
        public string User { get; set; }
    }
}
