/*
 * Carries one item line of a sale: item code, quantity, paid subtotal and discount subtotal.
 * IsReference makes the data-contract serializer keep object identity, so an instance shared in a
 * graph is written once and then referenced.
 */
using EBLibrary;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [DataContract(IsReference = true)]
    public class Item_SalesData_BonusWorth
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [DataMember]
        public string ItemNo { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int ItemQty { get; set; }
        /// <summary>
        /// 支付额小计
        /// </summary>
        [DataMember]
        public decimal ItemPayAmount { get; set; }
        /// <summary>
        /// 折扣额小计
        /// </summary>
        [DataMember]
        public decimal ItemDiscountAmount { get; set; }
    }
}
