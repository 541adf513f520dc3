// Stand-in for EBLibrary's PropertyConfig attribute (maker's framework library, not available).
using System;

namespace EBLibrary
{
    /// <summary>
    /// 属性配置。PropertyConfig(false) 标记不可为空的属性，Validation.CheckClassEmpty 检查它们。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyConfig : Attribute
    {
        public PropertyConfig(bool isNullable)
        {
            IsNullable = isNullable;
        }

        /// <summary>
        /// 是否可为空
        /// </summary>
        public bool IsNullable { get; private set; }
    }
}
