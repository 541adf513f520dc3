/*
 * Models a member portrait: identity and contact fields, demographic attributes, three region
 * fields, and purchase aggregates such as count, amount, shopping catalog and brand descriptions,
 * purchasing power and bonus. The derived _GetTable class adds three DataTables for per-catalog
 * amounts, per-catalog counts and shopping-time counts, so one object carries the scalar profile
 * together with its tabular breakdowns. Every property is a direct get/set over a private field;
 * nothing computes age, zodiac, totals or any other value here, so whoever fills the object must
 * keep the fields consistent.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// IsReference = true preserves object identity across the graph; the derived class also
    /// carries DataContract, which DataContractSerializer needs to serialize the inherited members
    /// together with the added tables.
    /// </summary>
    [DataContract(IsReference = true)]
    public  class Vip_EcologicalPortraitData
    {
        private string _XF_VIPCODE;
        [DataMember]
        public string XF_VIPCODE
        {
            get { return _XF_VIPCODE; }
            set { this._XF_VIPCODE = value; }
        }
        private string _XF_VIPCARDNO;
        [DataMember]
        public string XF_VIPCARDNO
        {
            get { return _XF_VIPCARDNO; }
            set { this._XF_VIPCARDNO = value; }
        }
        private string _XF_SURNAME;
        [DataMember]
        public string XF_SURNAME
        {
            get { return _XF_SURNAME; }
            set { this._XF_SURNAME = value; }
        }
        private string _XF_SEX;
        [DataMember]
        public string XF_SEX
        {
            get { return _XF_SEX; }
            set { this._XF_SEX = value; }
        }
        /// <summary>
        /// Being a DateTime, an unknown birthday cannot be null; it stays DateTime.MinValue until
        /// set.
        /// </summary>
        private DateTime _EB_BIRTHDAY;
        [DataMember]
        public DateTime EB_BIRTHDAY
        {
            get { return _EB_BIRTHDAY; }
            set { this._EB_BIRTHDAY = value; }
        }
        /// <summary>
        /// Age is held separately from EB_BIRTHDAY and is never derived from it here, so the two
        /// can disagree if only one of them is assigned.
        /// </summary>
        private int _XF_AGE;
        [DataMember]
        public int XF_AGE
        {
            get { return _XF_AGE; }
            set { this._XF_AGE = value; }
        }
        private string _XF_EDUCATIONLEVEL;
        [DataMember]
        public string XF_EDUCATIONLEVEL
        {
            get { return _XF_EDUCATIONLEVEL; }
            set { this._XF_EDUCATIONLEVEL = value; }
        }
        private string _XF_JOB;
        [DataMember]
        public string XF_JOB
        {
            get { return _XF_JOB; }
            set { this._XF_JOB = value; }
        }
        private string _XF_INCOMERANGE;
        [DataMember]
        public string XF_INCOMERANGE
        {
            get { return _XF_INCOMERANGE; }
            set { this._XF_INCOMERANGE = value; }
        }
        private string _EB_SHENG;
        [DataMember]
        public string EB_SHENG
        {
            get { return _EB_SHENG; }
            set { this._EB_SHENG = value; }
        }
        private string _EB_SHI;
        [DataMember]
        public string EB_SHI
        {
            get { return _EB_SHI; }
            set { this._EB_SHI = value; }
        }
        private string _EB_QU;
        [DataMember]
        public string EB_QU
        {
            get { return _EB_QU; }
            set { this._EB_QU = value; }
        }
        private string _XF_VIPEMAIL;
        [DataMember]
        public string XF_VIPEMAIL
        {
            get { return _XF_VIPEMAIL; }
            set { this._XF_VIPEMAIL = value; }
        }
        private string _EB_DEFAULTMOBILE;
        [DataMember]
        public string EB_DEFAULTMOBILE
        {
            get { return _EB_DEFAULTMOBILE; }
            set { this._EB_DEFAULTMOBILE = value; }
        }

        private string _XF_CONSTELLATION;
        [DataMember]
        public string XF_CONSTELLATION
        {
            get { return _XF_CONSTELLATION; }
            set { this._XF_CONSTELLATION = value; }
        }
        private string _XF_ZODIAC;
        [DataMember]
        public string XF_ZODIAC
        {
            get { return _XF_ZODIAC; }
            set { this._XF_ZODIAC = value; }
        }
        /// <summary>
        /// Count and amount both default to 0, so a member with no purchases and one whose totals
        /// were never loaded look the same.
        /// </summary>
        private int _EB_COUNT;
        [DataMember]
        public int EB_COUNT
        {
            get { return _EB_COUNT; }
            set { this._EB_COUNT = value; }
        }
        private decimal _EB_AMOUNT;
        [DataMember]
        public decimal EB_AMOUNT
        {
            get { return _EB_AMOUNT; }
            set { this._EB_AMOUNT = value; }
        }
        private string _XF_SHOPPINGCATALOGDESC;
        [DataMember]
        public string XF_SHOPPINGCATALOGDESC
        {
            get { return _XF_SHOPPINGCATALOGDESC; }
            set { this._XF_SHOPPINGCATALOGDESC = value; }
        }
        private string _XF_SHOPPINGBRANDNAME;
        [DataMember]
        public string XF_SHOPPINGBRANDNAME
        {
            get { return _XF_SHOPPINGBRANDNAME; }
            set { this._XF_SHOPPINGBRANDNAME = value; }
        }
        /// <summary>
        /// Stored as given; no range or rounding is applied, so any decimal, including negatives,
        /// passes through.
        /// </summary>
        private decimal _XF_PURCHASINGPOWER;
        [DataMember]
        public decimal XF_PURCHASINGPOWER
        {
            get { return _XF_PURCHASINGPOWER; }
            set { this._XF_PURCHASINGPOWER = value; }
        }
        private decimal _EB_EFFECTBONUS;
        [DataMember]
        public decimal EB_EFFECTBONUS
        {
            get { return _EB_EFFECTBONUS; }
            set { this._EB_EFFECTBONUS = value; }
        }
    }

    /// <summary>
    /// Inherits every DataMember of the base portrait and adds only table-valued members; an
    /// instance can be passed wherever the base type is expected.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Vip_EcologicalPortraitData_GetTable : Vip_EcologicalPortraitData
    {
        /// <summary>
        /// DataTable serializes through its IXmlSerializable implementation and needs its TableName
        /// set, or serialization throws; a null table is written as nil.
        /// </summary>
        private DataTable _Vip_ShoppingCatalogAmount;
        [DataMember]
        public DataTable Vip_ShoppingCatalogAmount
        {
            get { return _Vip_ShoppingCatalogAmount; }
            set { this._Vip_ShoppingCatalogAmount = value; }
        }
        private DataTable _Vip_ShoppingCatalogCount;
        [DataMember]
        public DataTable Vip_ShoppingCatalogCount
        {
            get { return _Vip_ShoppingCatalogCount; }
            set { this._Vip_ShoppingCatalogCount = value; }
        }
        private DataTable _Vip_ShoppingTimeCount;
        [DataMember]
        public DataTable Vip_ShoppingTimeCount
        {
            get { return _Vip_ShoppingTimeCount; }
            set { this._Vip_ShoppingTimeCount = value; }
        }
    }
}
