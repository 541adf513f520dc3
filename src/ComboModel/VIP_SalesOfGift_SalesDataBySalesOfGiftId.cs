/*
 * Describes one sales document header as a flat data-contract object: sale time, store code and
 * name, till, document number, amount, invoice number and a linked ticket code. Marked both
 * Serializable and DataContract, it works with field-based serializers, which write the private
 * fields, and with DataContractSerializer, which writes only the DataMember properties. Unlike the
 * other models here, its DataContract has no IsReference, so an instance referenced twice in a
 * graph is written twice.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// 通过礼品劵Id 查询售卖赠品销售单（EB_SALESHEAD）
    /// </summary>
    [Serializable]
    [DataContract]
    public class VIP_SalesOfGift_SalesDataBySalesOfGiftId
    {
        /// <summary>
        /// 销售时间
        /// </summary>
        private DateTime _XF_TXDATETIME;
        /// <summary>
        /// DateTime is a value type, so an unset sale time is DateTime.MinValue rather than null,
        /// and it serializes as that value.
        /// </summary>
        [DataMember]
        public DateTime XF_TXDATETIME
        {
            get { return _XF_TXDATETIME; }
            set { this._XF_TXDATETIME = value; }
        }

        /// <summary>
        /// 门店编码
        /// </summary>
        private string _EB_STOREID;
        [DataMember]
        public string EB_STOREID
        {
            get { return _EB_STOREID; }
            set { this._EB_STOREID = value; }
        }

        /// <summary>
        /// 门店名称
        /// </summary>
        private string _EB_STORENAME;
        [DataMember]
        public string EB_STORENAME
        {
            get { return _EB_STORENAME; }
            set { this._EB_STORENAME = value; }
        }

        /// <summary>
        /// 柜台ID
        /// </summary>
        private string _XF_TILLID;
        [DataMember]
        public string XF_TILLID
        {
            get { return _XF_TILLID; }
            set { this._XF_TILLID = value; }
        }

        /// <summary>
        /// 单号
        /// </summary>
        private string _XF_DOCNO;
        [DataMember]
        public string XF_DOCNO
        {
            get { return _XF_DOCNO; }
            set { this._XF_DOCNO = value; }
        }

        /// <summary>
        /// 退货金额
        /// </summary>
        private decimal _XF_AMOUNT;
        /// <summary>
        /// Decimal defaults to 0, so an amount that was never assigned cannot be told apart from an
        /// explicit zero.
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT
        {
            get { return _XF_AMOUNT; }
            set { this._XF_AMOUNT = value; }
        }

        /// <summary>
        /// 发票号
        /// </summary>
        private string _XF_INVOICEID;
        [DataMember]
        public string XF_INVOICEID
        {
            get { return _XF_INVOICEID; }
            set { this._XF_INVOICEID = value; }
        }

        /// <summary>
        /// 关联单号
        /// </summary>
        private string _RefTicketCode;
        /// <summary>
        /// Stays null unless assigned; nothing here ties this value to XF_DOCNO or checks it in any
        /// way.
        /// </summary>
        [DataMember]
        public string RefTicketCode
        {
            get { return _RefTicketCode; }
            set { this._RefTicketCode = value; }
        }



    }
}
