/*
 * Plain data-contract record of string, DateTime and decimal values; every property is marked for
 * DataContractSerializer, so the whole record can cross a serialization boundary as one object.
 * The class has no behavior, validation or rules linking one field to another.
 */
using System;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// IsReference = true makes the serializer write each instance once with an identifier and
    /// refer back to it elsewhere in the same graph, so shared or cyclic references survive a round
    /// trip.
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_SALESOFGIFT_HASPERMIT
    {
        /// <summary>
        /// No DataMember sets Order, so DataContractSerializer writes members in alphabetical
        /// order, not in declaration order.
        /// </summary>
        [DataMember]
        public string XF_SALESOFGIFTID { get; set; }
        [DataMember]
        public string XF_DESCI { get; set; }
        [DataMember]
        public string XF_GIFTTYPE { get; set; }
        /// <summary>
        /// Kept as a string rather than a bool; nothing here limits its values, so writer and
        /// reader must agree on the encoding.
        /// </summary>
        [DataMember]
        public string EB_ISDELETE { get; set; }
        /// <summary>
        /// DateTime is a value type, so a never-assigned date serializes as DateTime.MinValue
        /// rather than being left out or null.
        /// </summary>
        [DataMember]
        public DateTime EB_CREATE_DATETIME { get; set; }
        [DataMember]
        public string EB_CREATEBY { get; set; }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME { get; set; }
        [DataMember]
        public string EB_LASTMODIFYBY { get; set; }
        [DataMember]
        public DateTime EB_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_EXPIRATIONDATE { get; set; }
        [DataMember]
        public string XF_VIPOWN { get; set; }
        [DataMember]
        public string EB_LOGIC { get; set; }
        [DataMember]
        public string EB_BIRTHFLAG { get; set; }
        [DataMember]
        public string EB_WEEK { get; set; }
        [DataMember]
        public string EB_DAYNUM { get; set; }
        [DataMember]
        public string EB_BIRTHMMFLAG { get; set; }
        [DataMember]
        public string XF_SHIPPINGTIME { get; set; }
        [DataMember]
        public string XF_VIPCONDITION { get; set; }
        [DataMember]
        public string XF_GRADE { get; set; }
        [DataMember]
        public string XF_FROMVIPCARDNO { get; set; }
        [DataMember]
        public string XF_TOVIPCARDNO { get; set; }
        [DataMember]
        public string XF_SEX { get; set; }
        [DataMember]
        public string EB_CIRCLEID { get; set; }
        [DataMember]
        public string EB_MALLID { get; set; }
        [DataMember]
        public string XF_SALESOFGIFTTYPEID { get; set; }
        /// <summary>
        /// An unassigned decimal stays 0 and is serialized like any other value; no range is
        /// enforced.
        /// </summary>
        [DataMember]
        public decimal XF_COUNT_DAY { get; set; }
        [DataMember]
        public decimal XF_COUNT_MONTH { get; set; }
        [DataMember]
        public decimal XF_COUNT_YEAR { get; set; }
        [DataMember]
        public decimal XF_COUNT_MAX { get; set; }
        [DataMember]
        public string XF_ISREVIEW { get; set; }
        [DataMember]
        public string XF_REVIEWBY { get; set; }
        /// <summary>
        /// Review timestamps and names are independent of XF_ISREVIEW, so keeping them consistent
        /// is left to whatever code fills them.
        /// </summary>
        [DataMember]
        public DateTime XF_REVIEWBY_DATETIME { get; set; }
        [DataMember]
        public string XF_ANTIREVIEWBY { get; set; }
        [DataMember]
        public DateTime XF_ANTIREVIEWBY_DATETIME { get; set; }
        [DataMember]
        public DateTime EB_SALES_EFFECTDATE { get; set; }
        [DataMember]
        public DateTime EB_SALES_EXPIRATIONDATE { get; set; }
        [DataMember]
        public decimal EB_QTY { get; set; }
        [DataMember]
        public decimal EB_QOH { get; set; }
        [DataMember]
        public string XF_HASPERMIT { get; set; }
        /// <summary>
        /// No DataMember sets Name, so serialized names are the property names; renaming a property
        /// changes the contract.
        /// </summary>
        [DataMember]
        public string XF_ISMULTIPLESHEETS { get; set; }
    }
}
