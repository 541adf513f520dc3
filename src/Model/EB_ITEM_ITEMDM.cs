/*
 * Data contracts for item stock: movement rows, per-store stock and its download status, the item
 * master and item groups. Store-level classes key on XF_STORECODE plus XF_PLU, the master keys on
 * XF_ITEMNO, and groups key on XF_GROUP; the movement class marks no key at all. Money, points,
 * cost and quantity are decimal throughout, while codes and flags are strings.
 */
using System;
using System.Runtime.Serialization;

namespace CRM3_0.Model
{
    /// <summary>
    /// 物品库存流水 (EB_ITEM_ITEMDM), 每次出入库一行.
    /// </summary>
    [DataContract]
    public class EB_ITEM_ITEMDM : SysbaseModel<EB_ITEM_ITEMDM>
    {
        /// <summary>
        /// No property is marked [PK], so a movement row has no declared key here.
        /// </summary>
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        /// <summary>
        /// Each movement row carries its own quantity alongside its amount, bonus and cost values.
        /// </summary>
        [DataMember]
        public decimal XF_AMT { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public decimal XF_COST { get; set; }
        [DataMember]
        public string XF_COSTCENTER { get; set; }
        [DataMember]
        public string XF_DOCNO { get; set; }
        [DataMember]
        public string XF_ITEMLOTNUM { get; set; }
        [DataMember]
        public string XF_PLU { get; set; }
        /// <summary>
        /// A movement has both a posting date and a transaction date, and each is a non-nullable
        /// DateTime.
        /// </summary>
        [DataMember]
        public DateTime XF_POSTDATE { get; set; }
        [DataMember]
        public decimal XF_QTY { get; set; }
        [DataMember]
        public string XF_STORECODE { get; set; }
        [DataMember]
        public string XF_STYLE { get; set; }
        [DataMember]
        public string XF_SUPPCODE { get; set; }
        [DataMember]
        public DateTime XF_TXDATE { get; set; }
        [DataMember]
        public string XF_TXTYPE { get; set; }
        [DataMember]
        public string XF_USERID { get; set; }
    }

    /// <summary>
    /// 物品门店库存 (EB_ITEM_ITEMEXT). 键 XF_STORECODE + XF_PLU.
    /// </summary>
    [DataContract]
    public class EB_ITEM_ITEMEXT : SysbaseModel<EB_ITEM_ITEMEXT>
    {
        /// <summary>
        /// XF_STORECODE and XF_PLU together form the key, which allows one stock row per PLU per
        /// store.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_STORECODE { get; set; }
        [DataMember]
        [PK]
        public string XF_PLU { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public decimal XF_AUCOST { get; set; }
        [DataMember]
        public string XF_COSTCENTER { get; set; }
        [DataMember]
        public string XF_DLFLAG { get; set; }
        [DataMember]
        public string XF_ITEMLOTNUM { get; set; }
        /// <summary>
        /// XF_QOH is decimal and is 0 when unset.
        /// </summary>
        [DataMember]
        public decimal XF_QOH { get; set; }
        [DataMember]
        public string XF_STYLE { get; set; }
    }

    /// <summary>
    /// 物品门店库存下载状态 (EB_ITEM_ITEMEXTSTAT). 键 XF_STORECODE + XF_PLU.
    /// </summary>
    [DataContract]
    public class EB_ITEM_ITEMEXTSTAT : SysbaseModel<EB_ITEM_ITEMEXTSTAT>
    {
        /// <summary>
        /// This class uses the same two-part key as EB_ITEM_ITEMEXT, so each stock row can have one
        /// matching status row.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_STORECODE { get; set; }
        [DataMember]
        [PK]
        public string XF_PLU { get; set; }
        /// <summary>
        /// XF_DLFLAG also appears on EB_ITEM_ITEMEXT.
        /// </summary>
        [DataMember]
        public string XF_DLFLAG { get; set; }
        [DataMember]
        public string XF_LASTMODBY { get; set; }
        [DataMember]
        public string XF_STYLE { get; set; }
    }

    /// <summary>
    /// 物品主档 (EB_ITEM_LIBRARY). 键 XF_ITEMNO.
    /// </summary>
    [DataContract]
    public class EB_ITEM_LIBRARY : SysbaseModel<EB_ITEM_LIBRARY>
    {
        /// <summary>
        /// The master key is XF_ITEMNO, the same name used by the gift detail rows and the rule
        /// item rows.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_ITEMNO { get; set; }
        /// <summary>
        /// The master carries two bonus values, EB_BONUS and XF_BONUS, as separate decimal columns.
        /// </summary>
        [DataMember]
        public decimal EB_AMOUNT { get; set; }
        [DataMember]
        public decimal EB_BONUS { get; set; }
        [DataMember]
        public string EB_GROUP { get; set; }
        [DataMember]
        public decimal XF_BONUS { get; set; }
        [DataMember]
        public string XF_ITEMDESCI { get; set; }
        /// <summary>
        /// XF_MAXEXCHANGE is decimal and is 0 when unset.
        /// </summary>
        [DataMember]
        public decimal XF_MAXEXCHANGE { get; set; }
        [DataMember]
        public string XF_REMARKS { get; set; }
    }

    /// <summary>
    /// 物品组合 (EB_ITEM_GROUP), 以 XF_PARENT_CODE 组成树, 带日/月/年/累计兑换上限. 键 XF_GROUP.
    /// </summary>
    [DataContract]
    public class EB_ITEM_GROUP : SysbaseModel<EB_ITEM_GROUP>
    {
        /// <summary>
        /// Groups key on XF_GROUP; EB_ITEM_LIBRARY has a property named EB_GROUP.
        /// </summary>
        [DataMember]
        [PK]
        public string XF_GROUP { get; set; }
        /// <summary>
        /// The day, month, year and total limits are decimal and are 0 when unset.
        /// </summary>
        [DataMember]
        public decimal XF_DAY_EXCHANGE { get; set; }
        [DataMember]
        public string XF_DESC { get; set; }
        [DataMember]
        public decimal XF_MONTH_EXCHANGE { get; set; }
        /// <summary>
        /// XF_PARENT_CODE holds another group's code as text, which links groups into a tree.
        /// XF_SEQ is a string, so any sorting on it is textual.
        /// </summary>
        [DataMember]
        public string XF_PARENT_CODE { get; set; }
        [DataMember]
        public string XF_SEQ { get; set; }
        [DataMember]
        public decimal XF_TOTAL_EXCHANGE { get; set; }
        [DataMember]
        public decimal XF_YEAR_EXCHANGE { get; set; }
    }
}
