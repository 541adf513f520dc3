// Stand-in for EBLibrary's CommonUtils (maker's framework library, not available): rule enums.
namespace EBLibrary
{
    /// <summary>
    /// 规则相关的常量
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// 规则集合类型（XF_RULECOLLECTION.XF_COLLECTTYPE）
        /// </summary>
        public enum CollectType
        {
            Mall,
            Item
        }

        /// <summary>
        /// 规则执行类型（XF_RULEMAIN.EB_PERFORMTYPE）
        /// </summary>
        public enum RulePerFormType
        {
            /// <summary>
            /// 礼品兑换规则
            /// </summary>
            IT
        }

        /// <summary>
        /// 条件逻辑（EB_LOGIC）
        /// </summary>
        public enum Logic
        {
            And
        }
    }
}
