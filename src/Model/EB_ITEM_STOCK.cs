/*
 * Data contracts for item stock documents and balances: cost adjustment, quantity adjustment,
 * stocktake and transfer-out headers, plus a cost balance and a per-store status record. Each
 * header derives from SysbaseModel<T> and is keyed by its own document number, with a creator, a
 * last modifier, their times and a string XF_STATUS. The balance and status classes mark no key.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 成本调整单表头 (EB_ITEM_COSTADJH). 键 XF_COSTADJNO.
    /// </summary>
    [DataContract]
    public class EB_ITEM_COSTADJH : SysbaseModel<EB_ITEM_COSTADJH>
    {
        /// <summary>
        /// The header is keyed on XF_COSTADJNO alone.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_COSTADJNO { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        /// <summary>
        /// XF_ADJTYPE and XF_STATUS are strings with no constraint in this class.
        /// </summary>
        [DataMember]
        public string XF_ADJTYPE { get; set; }
        /// <summary>
        /// This header names its store XF_LOCALSTORECODE, while the other headers use XF_STORECODE.
        /// </summary>
        [DataMember]
        public string XF_LOCALSTORECODE { get; set; }
        [DataMember]
        public string XF_STATUS { get; set; }
    }

    /// <summary>
    /// 物品成本结余 (EB_ITEM_COSTBAL).
    /// </summary>
    [DataContract]
    public class EB_ITEM_COSTBAL : SysbaseModel<EB_ITEM_COSTBAL>
    {
        /// <summary>
        /// No property is marked [PK]; the class holds only XF_AUCOST and a quantity.
        /// </summary>
        [DataMember]
        public decimal XF_AUCOST { get; set; }
        [DataMember]
        public decimal XF_QTY { get; set; }
    }

    /// <summary>
    /// 门店库存结转状态 (EB_ITEM_MOVSTATLOC).
    /// </summary>
    [DataContract]
    public class EB_ITEM_MOVSTATLOC : SysbaseModel<EB_ITEM_MOVSTATLOC>
    {
        /// <summary>
        /// The class holds two non-nullable DateTime values and no key; unset values hold
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime XF_COSTBALLASTMODIFY { get; set; }
        [DataMember]
        public DateTime XF_QOHBALLASTUPDATE { get; set; }
    }

    /// <summary>
    /// 库存调整单表头 (EB_ITEM_QTYADJH). 键 XF_QTYADJNO.
    /// </summary>
    [DataContract]
    public class EB_ITEM_QTYADJH : SysbaseModel<EB_ITEM_QTYADJH>
    {
        /// <summary>
        /// The header is keyed on XF_QTYADJNO alone and, like the cost adjustment header, has
        /// XF_ADJTYPE and XF_STATUS.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_QTYADJNO { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_ADJTYPE { get; set; }
        [DataMember]
        public string XF_STATUS { get; set; }
        [DataMember]
        public string XF_STORECODE { get; set; }
    }

    /// <summary>
    /// 盘点单表头 (EB_ITEM_STKIMGH). 键 XF_STKNO.
    /// </summary>
    [DataContract]
    public class EB_ITEM_STKIMGH : SysbaseModel<EB_ITEM_STKIMGH>
    {
        /// <summary>
        /// The header is keyed on XF_STKNO; XF_STKDATE and XF_STORECODE give the stocktake's date
        /// and store.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_STKNO { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_STATUS { get; set; }
        [DataMember]
        public DateTime XF_STKDATE { get; set; }
        [DataMember]
        public string XF_STORECODE { get; set; }
    }

    /// <summary>
    /// 调拨出库单表头 (EB_ITEM_TRFOUTH). 键 XF_TRFOUTNO.
    /// </summary>
    [DataContract]
    public class EB_ITEM_TRFOUTH : SysbaseModel<EB_ITEM_TRFOUTH>
    {
        /// <summary>
        /// The header is keyed on XF_TRFOUTNO and names both XF_TRFOUTSTORE and XF_TRFINSTORE.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_TRFOUTNO { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string XF_STATUS { get; set; }
        /// <summary>
        /// Confirmation keeps its own user and DateTime, apart from the create and modify stamps.
        /// </summary>
        [DataMember]
        public string XF_TRFCONFIRMBY { get; set; }
        [DataMember]
        public DateTime XF_TRFCONFIRMDATE { get; set; }
        [DataMember]
        public string XF_TRFINSTORE { get; set; }
        [DataMember]
        public DateTime XF_TRFOUTDATE { get; set; }
        [DataMember]
        public string XF_TRFOUTSTORE { get; set; }
        /// <summary>
        /// XF_VERSION is held as a string, not a number.
        /// </summary>
        [DataMember]
        public string XF_VERSION { get; set; }
    }
}
