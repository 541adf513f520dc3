/*
 * Two entities on the SysbaseModel base: EB_USERINFO rows are keyed by STR_USER_CODE, while
 * EB_DATA_ROLE_DETAIL declares no [PK] property, so its key-based calls have no key column and it
 * is read through condition strings.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 用户
    /// </summary>
    [DataContract]
    public class EB_USERINFO : SysbaseModel<EB_USERINFO>
    {
        /// <summary>
        /// GetByPK and GetDeleteTransParam match on this column alone.
        /// </summary>
        [PK]
        [DataMember]
        public string STR_USER_CODE { get; set; }
        [DataMember]
        public string EB_DATAPERMIT { get; set; }
        [DataMember]
        public int INT_LEVEL { get; set; }
        [DataMember]
        public string STR_LOGIN_NAME { get; set; }
    }

    /// <summary>
    /// 数据权限明细
    /// </summary>
    [DataContract]
    public class EB_DATA_ROLE_DETAIL : SysbaseModel<EB_DATA_ROLE_DETAIL>
    {
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string EB_ROLE_CODE { get; set; }
    }
}
