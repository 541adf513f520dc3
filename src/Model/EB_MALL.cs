/*
 * Data contracts for malls, stores, catalogs, categories and suppliers, each derived from
 * SysbaseModel<T> with a single-column key. A store points to its mall, catalog and category by
 * code, and a mall carries an EB_CIRCLEID.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 项目
    /// </summary>
    [DataContract]
    public class EB_MALL : SysbaseModel<EB_MALL>
    {
        /// <summary>
        /// 项目号
        /// </summary>
        [PK]
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// 商圈
        /// </summary>
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_NAME { get; set; }
    }

    /// <summary>
    /// 店铺
    /// </summary>
    [DataContract]
    public class EB_STORE : SysbaseModel<EB_STORE>
    {
        /// <summary>
        /// 店铺
        /// </summary>
        [PK]
        [DataMember]
        public string EB_STOREID { get; set; }
        /// <summary>
        /// The catalog and category codes share their names with the keys of EB_CATALOG and
        /// EB_CATEGORY.
        /// </summary>
        [DataMember]
        public string EB_CATALOGID { get; set; }
        /// <summary>
        /// 项目号
        /// </summary>
        [DataMember]
        public string EB_MALLID { get; set; }
        /// <summary>
        /// IS_WAREHOUSE is a string flag, not a bool.
        /// </summary>
        [DataMember]
        public string IS_WAREHOUSE { get; set; }
        [DataMember]
        public string EB_NAME { get; set; }
        [DataMember]
        public string EB_CATEGORYID { get; set; }
        [DataMember]
        public string EB_FLOORID { get; set; }
    }

    /// <summary>
    /// 业态
    /// </summary>
    [DataContract]
    public class EB_CATALOG : SysbaseModel<EB_CATALOG>
    {
        [PK]
        [DataMember]
        public string EB_CATALOGID { get; set; }
        [DataMember]
        public string EB_DESC { get; set; }
    }

    /// <summary>
    /// 品类
    /// </summary>
    [DataContract]
    public class EB_CATEGORY : SysbaseModel<EB_CATEGORY>
    {
        [PK]
        [DataMember]
        public string EB_CATEGORYID { get; set; }
        [DataMember]
        public string EB_DESC { get; set; }
    }

    /// <summary>
    /// 供应商
    /// </summary>
    [DataContract]
    public class EB_SUPPLIER : SysbaseModel<EB_SUPPLIER>
    {
        /// <summary>
        /// The supplier key is EB_SUPPLIER_ID, with an underscore unlike the other keys here.
        /// </summary>
        [PK]
        [DataMember]
        public string EB_SUPPLIER_ID { get; set; }
        [DataMember]
        public string EB_NAME { get; set; }
    }
}
