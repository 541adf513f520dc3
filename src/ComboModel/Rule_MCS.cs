using System;
using System.Runtime.Serialization;
using CRM3_0.Model;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 门店所属的项目、专区、专柜(规则计算范围)
    /// Store is always set by Public.GetRule_MCS; Mall, Catalog and Category stay null when the
    /// store names none.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Rule_MCS
    {
        /// <summary>
        /// 项目
        /// </summary>
        [DataMember]
        public EB_MALL Mall { get; set; }

        /// <summary>
        /// 专区
        /// </summary>
        [DataMember]
        public EB_CATALOG Catalog { get; set; }

        /// <summary>
        /// 专柜
        /// </summary>
        [DataMember]
        public EB_CATEGORY Category { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [DataMember]
        public EB_STORE Store { get; set; }
    }

    /// <summary>
    /// 默认项目信息
    /// </summary>
    [Serializable, DataContract]
    public class DefaultMallIdData
    {
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string MallId { get; set; }

        /// <summary>
        /// 圈号
        /// </summary>
        [DataMember]
        public string CircleId { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [DataMember]
        public string MallDesci { get; set; }
    }
}
