namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// Not a data contract, so this type is never sent through the service serializer as a contract
    /// type.
    /// </summary>
    public class Vip_GradeConfig
    {
        /// <summary>
        /// 等级类型
        /// </summary>
        public string GradeType { get; set; }

        /// <summary>
        /// 等级类型ID
        /// </summary>
        public string GradeTypeID { get; set; }

        /// <summary>
        /// 满多少金额
        /// </summary>
        public decimal GradeAmount { get; set; }
        /// <summary>
        /// 奖励积分数量
        /// </summary>
        public decimal GradeBonus { get; set; }
    }
}
