// Stand-in for EB_CORE's query conditions (maker's framework library, not available): MemoryCondition, MLogic, MOperator, MType, SortParam.
using System;
using System.Runtime.Serialization;

namespace EB_CORE
{
    /// <summary>
    /// 一个查询条件：Field Operator value，与前一个条件用 Logic 连接
    /// </summary>
    [Serializable, DataContract]
    public class MemoryCondition
    {
        /// <summary>
        /// 字段
        /// </summary>
        [DataMember]
        public string Field { get; set; }

        /// <summary>
        /// 与前一个条件的连接
        /// </summary>
        [DataMember]
        public MLogic Logic { get; set; }

        /// <summary>
        /// 比较方式
        /// </summary>
        [DataMember]
        public MOperator Operator { get; set; }

        /// <summary>
        /// 值的类型
        /// </summary>
        [DataMember]
        public MType Type { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [DataMember]
        public string value { get; set; }
    }

    /// <summary>
    /// 条件连接（调用方写作 and / And / AND）
    /// </summary>
    public enum MLogic
    {
        and = 0,
        And = and,
        AND = and
    }

    /// <summary>
    /// 比较方式（调用方用到的都是等于）
    /// </summary>
    public enum MOperator
    {
        Equal = 0,
        equal = Equal,
        等于 = Equal,
        StrEqual = Equal
    }

    /// <summary>
    /// 值类型（调用方用到的都是字符串）
    /// </summary>
    public enum MType
    {
        String = 0,
        Nvarchar = String,
        Text = String,
        字符串 = String
    }

    /// <summary>
    /// 排序
    /// </summary>
    [Serializable, DataContract]
    public class SortParam
    {
        /// <summary>
        /// 排序字段
        /// </summary>
        [DataMember]
        public string Field { get; set; }

        /// <summary>
        /// 是否倒序
        /// </summary>
        [DataMember]
        public bool Desc { get; set; }
    }
}
