/*
 * Serializable data classes for ticket records and the rows that pair a ticket and rule with a
 * store, catalog, member grade or amount range, plus a check result, a serial holder and a usage
 * time window. Each class keeps its values in private fields and exposes them through DataMember
 * properties, so only the properties are serialized, under the property names. No member runs
 * logic or validation: values are stored exactly as assigned, and unset members keep their
 * defaults (null strings, zero decimals, DateTime.MinValue). Every class is marked IsReference =
 * true.
 */
using CRM3_0.Model;
using System; 
using System.Runtime.Serialization; 

namespace VIPCoreLibrary.TicketManage
{
    /// <summary>
    /// 机构/票券规则/机构关系对?
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKETSTORE_HASPERMIT
    {
        /// <summary>
        /// None of these fields carries DataMember, so the serializer ignores them; only the
        /// properties below are written, and the field names never appear in the serialized data.
        /// </summary>
        string _XF_TICKETID;
        string _XF_RULEID;
        string _XF_RULECOLLECTIONID;
        string _EB_STOREID;
        string _XF_STORENAME;
        string _XF_ACTIVE;
        string _XF_HASPERMIT;
        /// <summary>
        /// DataMember sets no Name here, so the element name is the property name. Renaming the
        /// property changes the contract. On deserialization, a member missing from the input is
        /// left at its default without error, so a rename would silently empty this value for any
        /// peer still using the old name.
        /// </summary>
        [DataMember]
        public string XF_TICKETID
        {
            get { return _XF_TICKETID; }
            set { _XF_TICKETID = value; }
        }
        [DataMember]
        public string XF_RULEID
        {
            get { return _XF_RULEID; }
            set { _XF_RULEID = value; }
        }
        [DataMember]
        public string XF_RULECOLLECTIONID
        {
            get { return _XF_RULECOLLECTIONID; }
            set { _XF_RULECOLLECTIONID = value; }
        }
        [DataMember]
        public string EB_STOREID
        {
            get { return _EB_STOREID; }
            set { _EB_STOREID = value; }
        }
        [DataMember]
        public string XF_STORENAME
        {
            get { return _XF_STORENAME; }
            set { _XF_STORENAME = value; }
        }
        [DataMember]
        public string XF_ACTIVE
        {
            get { return _XF_ACTIVE; }
            set { _XF_ACTIVE = value; }
        }
        /// <summary>
        /// Y 可使用 N 不可使用
        /// </summary>
        [DataMember]
        public string XF_HASPERMIT
        {
            get { return _XF_HASPERMIT; }
            // The setter accepts any string, including null. Nothing here limits XF_HASPERMIT to
            // the two values its summary lists, so readers must compare the text themselves.
            set { _XF_HASPERMIT = value; }
        }
    }
    /// <summary>
    /// 品类关系表Model
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKETCATALOG_HASPERMIT
    {
        /// <summary>
        /// The same three identifier strings (XF_TICKETID, XF_RULEID, XF_RULECOLLECTIONID) open the
        /// store, catalog, grade and amount classes with identical names and types, so rows of
        /// these types can be matched on that trio.
        /// </summary>
        string _XF_TICKETID;
        string _XF_RULEID;
        string _XF_RULECOLLECTIONID;
        string _XF_CATALOGCODE;
        string _EB_CATALOGDESCI;

        [DataMember]
        public string XF_TICKETID
        {
            get { return _XF_TICKETID; }
            set { _XF_TICKETID = value; }
        }
        [DataMember]
        public string XF_RULEID
        {
            get { return _XF_RULEID; }
            set { _XF_RULEID = value; }
        }
        [DataMember]
        public string XF_RULECOLLECTIONID
        {
            get { return _XF_RULECOLLECTIONID; }
            set { _XF_RULECOLLECTIONID = value; }
        }
        [DataMember]
        public string XF_CATALOGCODE
        {
            get { return _XF_CATALOGCODE; }
            set { _XF_CATALOGCODE = value; }
        }
        [DataMember]
        public string EB_CATALOGDESCI
        {
            get { return _EB_CATALOGDESCI; }
            set { _EB_CATALOGDESCI = value; }
        }
    }
    /// <summary>
    /// 会员等级关系表Model
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKETVIPGRADE_HASPERMIT
    {
        string _XF_TICKETID;
        string _XF_RULEID;
        string _XF_RULECOLLECTIONID;
        string _XF_GRADE;
        /// <summary>
        /// A decimal that is absent from the input deserializes as 0, so a missing bonus cannot be
        /// told apart from an explicit zero.
        /// </summary>
        decimal _XF_BONUS;
        string _XF_GRADENAME;
        [DataMember]
        public string XF_TICKETID
        {
            get { return _XF_TICKETID; }
            set { _XF_TICKETID = value; }
        }
        [DataMember]
        public string XF_RULEID
        {
            get { return _XF_RULEID; }
            set { _XF_RULEID = value; }
        }
        [DataMember]
        public string XF_RULECOLLECTIONID
        {
            get { return _XF_RULECOLLECTIONID; }
            set { _XF_RULECOLLECTIONID = value; }
        }
        [DataMember]
        public string XF_GRADE
        {
            get { return _XF_GRADE; }
            set { _XF_GRADE = value; }
        }
        [DataMember]
        public decimal XF_BONUS
        {
            get { return _XF_BONUS; }
            set { _XF_BONUS = value; }
        }
        [DataMember]
        public string XF_GRADENAME
        {
            get { return _XF_GRADENAME; }
            set { _XF_GRADENAME = value; }
        }
    }
    /// <summary>
    /// 单笔交易适用范围Model
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKETAMOUNT_HASPERMIT
    {
        string _XF_TICKETID;
        string _XF_RULEID;
        string _XF_RULECOLLECTIONID;
        /// <summary>
        /// Both bounds are stored exactly as given. This class does not order them or decide
        /// whether the ends are inclusive; a start of 100 and an end of 50 round-trip unchanged.
        /// </summary>
        decimal _XF_START_AMOUNT;
        decimal _XF_END_AMOUNT;
        /// <summary>
        /// XF_COUNT is a decimal rather than an integer, so fractional counts such as 1.5 survive
        /// serialization.
        /// </summary>
        decimal _XF_COUNT;
        [DataMember]
        public string XF_TICKETID
        {
            get { return _XF_TICKETID; }
            set { _XF_TICKETID = value; }
        }
        [DataMember]
       public string XF_RULEID
        {
            get { return _XF_RULEID; }
            set { _XF_RULEID = value; }
        }
        [DataMember]
        public string XF_RULECOLLECTIONID
        {
            get { return _XF_RULECOLLECTIONID; }
            set { _XF_RULECOLLECTIONID = value; }
        }
        [DataMember]
        public decimal XF_START_AMOUNT
        {
            get { return _XF_START_AMOUNT; }
            set { _XF_START_AMOUNT = value; }
        }
        [DataMember]
        public decimal XF_END_AMOUNT
        {
            get { return _XF_END_AMOUNT; }
            set { _XF_END_AMOUNT = value; }
        }
        [DataMember]
        public decimal XF_COUNT
        {
            get { return _XF_COUNT; }
            set { _XF_COUNT = value; }
        }
    }
    /// <summary>
    /// 券券表Model    
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKET_HASPERMIT
    {
        /// <summary>
        /// Several properties in this class expose a field whose name differs from the property's.
        /// For example, EB_ISDELETE reads _XF_DELETEFLAG, EB_QTY reads _XF_QTY and XF_REMARK reads
        /// _XF_MEMO. The serialized name always comes from the property, so a field can be renamed
        /// freely but a property cannot.
        /// </summary>
        string _XF_TICKETID;
        string _XF_DESCI;
        string _XF_TYPE;
        string _XF_VIPOWN;
        string _XF_DELETEFLAG;
        /// <summary>
        /// Every DateTime here is a non-nullable struct. A ticket whose dates were never assigned
        /// serializes DateTime.MinValue, which readers cannot tell from a date deliberately set to
        /// that value.
        /// </summary>
        DateTime _XF_CREATE_DATETIME;
        string _XF_CREATEBY;
        DateTime _XF_LASTMODIFY_DATETIME;
        string _XF_LASTMODIFYBY;
        decimal _XF_AMOUNT;
        DateTime _EB_RECEIVE_EFFECTDATE;
        DateTime _EB_RECEIVE_EXPIRATIONDATE;
        DateTime _EB_USE_EFFECTDATE;
        DateTime _EB_USE_EXPIRATIONDATE;
        decimal _XF_QTY;
        decimal _XF_QOH;
        decimal _EB_MAXHAVEQTY;
        decimal _XF_DISCOUNT;
        string _XF_ITEMNO;
        string _XF_COMMON;
        string _EB_MALLID;
        string _XF_HASPERMIT;
        string _XF_MEMO;
        string _XF_TICKETGROUPID;
        string _XF_ONSHELVES;
        decimal _XF_SINGLEMIN_AMOUNT;
        string _EB_EFFECTMODE;
        decimal _EB_EFFECTPERIOD;
        decimal _XF_DISAMOUNT;
        string _XF_ISREVIEW;
        string _XF_REVIEWBY;
        DateTime _XF_REVIEWBY_DATETIME;
        string _XF_ANTIREVIEWBY;
        DateTime _XF_ANTIREVIEWBY_DATETIME;
        /// <summary>
        /// 发行批次
        /// </summary>
        [DataMember]
        public string XF_TICKETID
        {
            // Accessor order has no effect. With no Order on DataMember, DataContractSerializer
            // writes members in alphabetical order of their names rather than in declaration
            // order, so adding a property can change where existing elements appear in the XML.
            set { _XF_TICKETID = value; }
            get { return _XF_TICKETID; }
        }
        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        public string XF_DESCI
        {
            set { _XF_DESCI = value; }
            get { return _XF_DESCI; }
        }
        /// <summary>
        /// AMOUNT：金额券，QUANTITY：MAXHAVE数量券MO：月购买量。
        /// </summary>
        [DataMember]
        public string XF_TYPE
        {
            set { _XF_TYPE = value; }
            get { return _XF_TYPE; }
        }
        /// <summary>
        /// 会员是否拥有
        /// </summary>
        [DataMember]
        public string XF_VIPOWN
        {
            set { _XF_VIPOWN = value; }
            get { return _XF_VIPOWN; }
        }
        [DataMember]
        public string EB_ISDELETE
        {
            // The wire name is EB_ISDELETE even though the backing field is _XF_DELETEFLAG. The
            // same pattern applies to the four creation and modification properties that follow.
            set { _XF_DELETEFLAG = value; }
            get { return _XF_DELETEFLAG; }
        }
        [DataMember]
        public DateTime EB_CREATE_DATETIME
        {
            set { _XF_CREATE_DATETIME = value; }
            get { return _XF_CREATE_DATETIME; }
        }
        [DataMember]
        public string EB_CREATEBY
        {
            set { _XF_CREATEBY = value; }
            get { return _XF_CREATEBY; }
        }
        [DataMember]
        public DateTime EB_LASTMODIFY_DATETIME
        {
            set { _XF_LASTMODIFY_DATETIME = value; }
            get { return _XF_LASTMODIFY_DATETIME; }
        }
        [DataMember]
        public string EB_LASTMODIFYBY
        {
            set { _XF_LASTMODIFYBY = value; }
            get { return _XF_LASTMODIFYBY; }
        }
        /// <summary>
        /// 券的发行总金额
        /// </summary>
        [DataMember]
        public decimal XF_AMOUNT
        {
            set { _XF_AMOUNT = value; }
            get { return _XF_AMOUNT; }
        }
        /// <summary>
        /// 领券开始时间
        /// </summary>
        [DataMember]
        public DateTime EB_RECEIVE_EFFECTDATE
        {
            set { _EB_RECEIVE_EFFECTDATE = value; }
            get { return _EB_RECEIVE_EFFECTDATE; }
        }
        /// <summary>
        /// 领券结束时间
        /// </summary>
        [DataMember]
        public DateTime EB_RECEIVE_EXPIRATIONDATE
        {
            set { _EB_RECEIVE_EXPIRATIONDATE = value; }
            get { return _EB_RECEIVE_EXPIRATIONDATE; }
        }
        /// <summary>
        /// 券的使用有效开始时间
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EFFECTDATE
        {
            set { _EB_USE_EFFECTDATE = value; }
            get { return _EB_USE_EFFECTDATE; }
        }
        /// <summary>
        /// 券的使用有效结束时间
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE
        {
            set { _EB_USE_EXPIRATIONDATE = value; }
            get { return _EB_USE_EXPIRATIONDATE; }
        }
        /// <summary>
        /// 券额度，本券总共可发数量
        /// </summary>
        [DataMember]
        public decimal EB_QTY
        {
            // EB_QTY and EB_QOH are independent decimals. Nothing here keeps EB_QOH within EB_QTY
            // or stops either from going negative.
            set { _XF_QTY = value; }
            get { return _XF_QTY; }
        }
        /// <summary>
        /// 券的使用量,券即将发行的数量，即用于控制总的数量的
        /// </summary>
        [DataMember]
        public decimal EB_QOH
        {
            set { _XF_QOH = value; }
            get { return _XF_QOH; }
        }
        /// <summary>
        /// 单券的允许发行数量，如果单张券为金额券，则此数为1
        /// </summary>
        [DataMember]
        public decimal EB_MAXHAVEQTY
        {
            // This stores whatever is assigned. The rule in the summary, that an amount ticket
            // uses 1, is not enforced against XF_TYPE here.
            set { _EB_MAXHAVEQTY = value; }
            get { return _EB_MAXHAVEQTY; }
        }
        /// <summary>
        /// 券的面值
        /// </summary>
        [DataMember]
        public decimal XF_DISCOUNT
        {
            set { _XF_DISCOUNT = value; }
            get { return _XF_DISCOUNT; }
        }
        /// <summary>
        /// 券对应的标准品号
        /// </summary>
        [DataMember]
        public string XF_ITEMNO
        {
            set { _XF_ITEMNO = value; }
            get { return _XF_ITEMNO; }
        }
        /// <summary>
        /// Y means,不做座标使用；N means,要做座标使用
        /// </summary>
        [DataMember]
        public string EB_ISCOMMON
        {
            // EB_ISCOMMON is backed by _XF_COMMON. Like the other flags in this class it is a free
            // string, not a bool, so "Y", "N", null and any other text are all accepted.
            set { _XF_COMMON = value; }
            get { return _XF_COMMON; }
        }
        /// <summary>
        /// 该券来自于哪个卖场
        /// </summary>
        [DataMember]
        public string EB_MALLID
        {
            set { _EB_MALLID = value; }
            get { return _EB_MALLID; }
        }
        [DataMember]
        public string XF_HASPERMIT
        {
            set { _XF_HASPERMIT = value; }
            get { return _XF_HASPERMIT; }
        }
        [DataMember]
        public string XF_REMARK
        {
            // The serialized name is XF_REMARK, while the value lives in _XF_MEMO.
            set { _XF_MEMO = value; }
            get { return _XF_MEMO; }
        }
        /// <summary>
        /// 9000&amp;咖啡代金劵;玩具馆券编号
        /// </summary>
        [DataMember]
        public string XF_TICKETGROUPID
        {
            set { _XF_TICKETGROUPID = value; }
            get { return _XF_TICKETGROUPID; }
        }
        [DataMember]
        public string XF_ISONSHELVES
        {
            // The wire name XF_ISONSHELVES differs from its field _XF_ONSHELVES.
            get { return _XF_ONSHELVES; }
            set { _XF_ONSHELVES = value; }
        }
        [DataMember]
        public decimal XF_SINGLEMIN_AMOUNT
        {
            get { return _XF_SINGLEMIN_AMOUNT; }
            set { _XF_SINGLEMIN_AMOUNT = value; }
        }
        /// <summary>
        /// EXPIRYDAY：yyyy-mm-dd；CURRENTTOEXPIRY：当前有效期
        /// </summary>
        [DataMember]
        public string EB_EFFECTMODE
        {
            // The mode string and EB_EFFECTPERIOD below are stored independently. Setting one does
            // not change or check the other.
            get { return _EB_EFFECTMODE; }
            set { _EB_EFFECTMODE = value; }
        }
        /// <summary>
        /// 有效期限
        /// </summary>
        [DataMember]
        public decimal EB_EFFECTPERIOD
        {
            get { return _EB_EFFECTPERIOD; }
            set { _EB_EFFECTPERIOD = value; }
        }
        /// <summary>
        /// 折扣金额，小于XF_DISCOUNT 如果该值大于0，则最低消费的金额都为该值，如果该值为0，则最低消费金额=XF_DISCOUNT
        /// </summary>
        [DataMember]
        public decimal XF_DISAMOUNT
        {
            // The property only stores the value; the rule in the summary is not applied in this
            // class. Traced by that rule, XF_DISCOUNT 50 with XF_DISAMOUNT 40 gives a minimum of
            // 40, while XF_DISAMOUNT 0 gives 50.
            get { return _XF_DISAMOUNT; }
            set { _XF_DISAMOUNT = value; }
        }
        [DataMember]
        public string XF_ISREVIEW
        {
            get { return _XF_ISREVIEW; }
            set { _XF_ISREVIEW = value; }
        }
        [DataMember]
        public string XF_REVIEWBY
        {
            get { return _XF_REVIEWBY; }
            set { _XF_REVIEWBY = value; }
        }
        /// <summary>
        /// The review and anti-review timestamps stay at DateTime.MinValue until assigned, and
        /// nothing here links them to XF_ISREVIEW.
        /// </summary>
        [DataMember]
        public DateTime XF_REVIEWBY_DATETIME
        {
            get { return _XF_REVIEWBY_DATETIME; }
            set { _XF_REVIEWBY_DATETIME = value; }
        }
        [DataMember]
        public string XF_ANTIREVIEWBY
        {
            get { return _XF_ANTIREVIEWBY; }
            set { _XF_ANTIREVIEWBY = value; }
        }
        [DataMember]
        public DateTime XF_ANTIREVIEWBY_DATETIME
        {
            get { return _XF_ANTIREVIEWBY_DATETIME; }
            set { _XF_ANTIREVIEWBY_DATETIME = value; }
        }
    }
    /// <summary>
    /// 检查票券是否可以使用的结果Model
    /// </summary>
    [DataContract(IsReference = true)]
    public class CheckTicketInfoResult
    {
        /// <summary>
        /// Four of these members use the same names and types as members of XF_TICKET_HASPERMIT, so
        /// the same values appear under the same element names in both contracts. XF_ITEMDESCI
        /// exists only here.
        /// </summary>
        string _XF_TICKETID;
        string _XF_DESCI;
        string _XF_TYPE;
        string _XF_ITEMNO;
        string _XF_ITEMDESCI;
        /// <summary>
        /// 发行批次
        /// </summary>
        [DataMember]
        public string XF_TICKETID
        {
            get { return _XF_TICKETID; }
            set { _XF_TICKETID = value; }
        }
        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        public string XF_DESCI
        {
            get { return _XF_DESCI; }
            set { _XF_DESCI = value; }
        }
        /// <summary>
        /// 类型 AMOUNT：金额券，QUANTITY：MAXHAVE数量券
        /// </summary>
        [DataMember]
        public string XF_TYPE
        {
            get { return _XF_TYPE; }
            set { _XF_TYPE = value; }
        }
        /// <summary>
        /// 券对应的标准品号
        /// </summary>
        [DataMember]
        public string XF_ITEMNO
        {
            get { return _XF_ITEMNO; }
            set { _XF_ITEMNO = value; }
        }
        /// <summary>
        /// 标准品号描述
        /// </summary>
        [DataMember]
        public string XF_ITEMDESCI
        {
            get { return _XF_ITEMDESCI; }
            set { _XF_ITEMDESCI = value; }
        }
    }
    /// <summary>
    /// With IsReference = true, DataContractSerializer writes an object id the first time an
    /// instance appears in a graph and only a reference for each later appearance. A list that
    /// holds one instance twice therefore round-trips as a single shared object, and a consumer
    /// must be able to read that reference form.
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKETSERIAL_Info
    {
        /// <summary>
        /// This is the only data this contract carries; a null id serializes as a nil element
        /// rather than being skipped.
        /// </summary>
        string _EB_SERIALID;

        [DataMember]
        public string EB_SERIALID
        {
            get { return _EB_SERIALID; }
            set { _EB_SERIALID = value; }
        }
    }
 
    /// <summary>
    /// This contract uses the same two usage-date members as XF_TICKET_HASPERMIT, with the same
    /// names and types, so a window can be carried without the full ticket record.
    /// </summary>
    [DataContract(IsReference = true)]
    public class XF_TICKETSERIAL_TIMEPERIOD
    {
        DateTime _EB_USE_EFFECTDATE;
        DateTime _EB_USE_EXPIRATIONDATE;
        /// <summary>
        /// 券的使用有效开始时间
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EFFECTDATE
        {
            // The expiration date is not checked against the effect date, and both default to
            // DateTime.MinValue when left unset.
            set { _EB_USE_EFFECTDATE = value; }
            get { return _EB_USE_EFFECTDATE; }
        }
        /// <summary>
        /// 券的使用有效结束时间
        /// </summary>
        [DataMember]
        public DateTime EB_USE_EXPIRATIONDATE
        {
            set { _EB_USE_EXPIRATIONDATE = value; }
            get { return _EB_USE_EXPIRATIONDATE; }
        }
    }
}
