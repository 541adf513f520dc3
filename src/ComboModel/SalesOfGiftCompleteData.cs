/*
 * Groups one sales-of-gift record with its type, its store list, its level list and its gift-type
 * list into a single object that DataContractSerializer can send as one unit.
 * SalesOfGiftCompleteData only holds references to these parts and runs no logic: a caller fills
 * each property, and the serializer writes every property marked DataMember.
 * XF_SALESOFGIFTSTORE_Info and XF_SALESOFGIFT_GIFTTYPE_EXT_Info are flat rows that fill two of
 * those lists. No member checks or links the parts, so the code that builds the object must keep
 * the child rows matched to the parent record.
 */
using System.Collections.Generic;
using CRM3_0.Model;

namespace VIPCoreLibrary.ComboModel
{
    /// <summary>
    /// IsReference = true makes the serializer write each object once and refer back to it by id,
    /// so a row shared between lists, or a cycle, comes back as one instance after a round trip;
    /// clients must read this reference-preserving format.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    public class SalesOfGiftCompleteData
    {
        /// <summary>
        /// The backing fields carry no DataMember attribute, so only the properties below reach the
        /// wire, under the property names rather than the field names.
        /// </summary>
        private XF_SALESOFGIFT_HASPERMIT _xF_SALESOFGIFT;
        private XF_SALESOFGIFTTYPE _xF_SALESOFGIFTTYPE;
        /// <summary>
        /// The lists have no initializer and stay null until set; a reader of a deserialized object
        /// gets null, not an empty list, when the sender left one out.
        /// </summary>
        private List<XF_SALESOFGIFTSTORE_Info> _xF_SALESOFGIFTSTORE;
        private List<XF_SALESOFGIFTLEVEL_Info> _xF_SALESOFGIFTLEVEL;
        private List<XF_SALESOFGIFT_GIFTTYPE_EXT_Info> _xF_SALESOFGIFT_GIFTTYPE;
        /// <summary>
        /// Each setter keeps the reference it is handed, with no copy and no check, so later edits
        /// to the caller's object or list show through here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public XF_SALESOFGIFT_HASPERMIT XF_SALESOFGIFT
        {
            get
            {
                return this._xF_SALESOFGIFT;
            }
            set
            {
                this._xF_SALESOFGIFT = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public XF_SALESOFGIFTTYPE XF_SALESOFGIFTTYPE
        {
            get
            {
                return this._xF_SALESOFGIFTTYPE;
            }
            set
            {
                this._xF_SALESOFGIFTTYPE = value;
            }
        }

        /// <summary>
        /// The wire name comes from the property name, XF_SALESOFGIFTSTORE_List, so renaming the
        /// property breaks existing clients even though the field keeps its name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<XF_SALESOFGIFTSTORE_Info> XF_SALESOFGIFTSTORE_List
        {
            get
            {
                return this._xF_SALESOFGIFTSTORE;
            }
            set
            {
                this._xF_SALESOFGIFTSTORE = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<XF_SALESOFGIFTLEVEL_Info> XF_SALESOFGIFTLEVEL_List
        {
            get
            {
                return this._xF_SALESOFGIFTLEVEL;
            }
            set
            {
                this._xF_SALESOFGIFTLEVEL = value;
            }
        }

        /// <summary>
        /// Backed by _xF_SALESOFGIFT_GIFTTYPE, whose name lacks the EXT suffix; the serialized name
        /// follows this property, not the field.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<XF_SALESOFGIFT_GIFTTYPE_EXT_Info> XF_SALESOFGIFT_GIFTTYPE_EXT_List
        {
            get
            {
                return this._xF_SALESOFGIFT_GIFTTYPE;
            }

            set
            {
                this._xF_SALESOFGIFT_GIFTTYPE = value;
            }
        }
    }
    /// <summary>
    /// One store row under a sales-of-gift record; XF_SALESOFGIFTID holds the parent's id as a
    /// string, and nothing here confirms it matches the record it sits beside.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    public class XF_SALESOFGIFTSTORE_Info
    {
        private string _XF_SALESOFGIFTID;
        private string _EB_STOREID;
        private string _XF_STORENAME;
        /// <summary>
        /// XF_HASPERMIT is free text, not a bool, so whatever value the sender uses passes through
        /// unchanged.
        /// </summary>
        private string _XF_HASPERMIT;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_SALESOFGIFTID
        {
            get
            {
                return this._XF_SALESOFGIFTID;
            }
            set
            {
                this._XF_SALESOFGIFTID = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EB_STOREID
        {
            get
            {
                return this._EB_STOREID;
            }

            set
            {
                this._EB_STOREID = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_STORENAME
        {
            get
            {
                return this._XF_STORENAME;
            }
            set
            {
                this._XF_STORENAME = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_HASPERMIT
        {
            get
            {
                return this._XF_HASPERMIT;
            }

            set
            {
                this._XF_HASPERMIT = value;
            }
        }
    }

    /// <summary>
    /// One gift-type row; every member is text except XF_VALUE.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    public class XF_SALESOFGIFT_GIFTTYPE_EXT_Info
    {
        private string _XF_SALESOFGIFT_GIFTTYPEID;
        private string _XF_SALESOFGIFT_GIFTTYPE_DESCI;
        private string _XF_REMARK;
        /// <summary>
        /// XF_VALUE is a decimal and so reads 0, not null, when never set; a row whose value is 0
        /// cannot be told apart from one that never had a value assigned.
        /// </summary>
        private decimal _XF_VALUE;
        private string _XF_TICKETID;
        private string _XF_TICKETNAME;
        private string _XF_TYPE;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_SALESOFGIFT_GIFTTYPEID
        {
            get
            {
                return this._XF_SALESOFGIFT_GIFTTYPEID;
            }
            set
            {
                this._XF_SALESOFGIFT_GIFTTYPEID = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_SALESOFGIFT_GIFTTYPE_DESCI
        {
            get
            {
                return this._XF_SALESOFGIFT_GIFTTYPE_DESCI;
            }

            set
            {
                this._XF_SALESOFGIFT_GIFTTYPE_DESCI = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_REMARK
        {
            get
            {
                return this._XF_REMARK;
            }
            set
            {
                this._XF_REMARK = value;
            }
        }

        /// <summary>
        /// Without an Order setting, DataContractSerializer writes members in alphabetical order,
        /// so these properties appear on the wire in a different order from the one declared here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal XF_VALUE
        {
            get
            {
                return this._XF_VALUE;
            }
            set
            {
                this._XF_VALUE = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_TICKETID
        {
            get
            {
                return this._XF_TICKETID;
            }
            set
            {
                this._XF_TICKETID = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_TICKETNAME
        {
            get
            {
                return this._XF_TICKETNAME;
            }
            set
            {
                this._XF_TICKETNAME = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XF_TYPE
        {
            get
            {
                return this._XF_TYPE;
            }
            set
            {
                this._XF_TYPE = value;
            }
        }
    }
}
