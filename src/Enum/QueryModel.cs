/*
 * QueryModel names the kinds of query. Each member has an explicit value, and the values run from
 * 0 to 50 with no gaps. Because they are fixed, stored or transmitted integers keep their meaning
 * even if members are reordered.
 */
using System;

namespace VIPCoreLibrary.Enum
{
    public enum QueryModel
    {
        GetQAH = 0
        ,
        GetSIH = 1
        ,
        GetCAH = 2
        ,
        GetSLK = 3
        ,
        GetGRH = 4
        ,
        GetGTH = 5
        ,
        GetTOH = 6
        ,
        GetItemInfo = 7
        ,
        GetSUP = 8
        ,
        GetGRP = 9
        ,
        GetSAS = 10
        ,
        GetIAS = 11
        ,
        GetVipBaseData = 12
        ,
        XF_VIPGRADE = 13
        ,
        XF_VIPBONUSRULE = 14
        ,
        XF_TICKET = 15
        ,
        ITEM_MSG = 16
        ,
        StoreInfo = 17
        ,
        SupplierInfo = 18
        ,
        VipFilter = 19
        ,
        XF_BONUSPOOL = 20
        ,
        XF_BONUSLEDGER = 21
        ,
        XF_TRANSSALESTOTAL = 22
        ,
        XF_TICKETSERIAL = 23
        ,
        XF_TICKETLEDGER = 24
        ,
        XF_VIPLEDGER = 25
        ,
        GetTIN = 26
        ,
        ExchangeItemInfo = 27
        ,
        VipFilterCodeList = 28
        ,
        ItemRent=29
        ,
        Item_Library =30
        ,
        XF_SALESOFGIFTTYPE =31
        ,
        XF_SALESOFGIFT =32
        ,
        XF_SALESOFGIFT_GIFTTYPE=33
        ,
        XF_SALESOFGIFT_GIFTTYPE_EXT =34
        ,
        XF_VIPMERGELIST = 35
        ,
        XF_BONUSWORTH = 36
        ,
        XF_VIPGAME = 37
        ,
XF_VIPGAMEGIFT = 38
,
XF_VIPGAMETYPE = 39
,
XF_VIPGAMEGIFT_EXT = 40
,

XF_SALESOFGIFTLEVEL = 41
,
XF_VIPLARGESS = 42
,
XF_SALESOFGIFTLEDGER = 43
,
XF_SALESOFGIFTLEDGER_SALESDATA=44
,
XF_VIPGRADE_UPGRADE = 45
,
XF_TICKETGROUP = 46
,
XF_TICKET_BATCH = 47
,
EB_CATEGORY =48
,
XF_GIFTBAG = 49
,
/// <summary>
/// EB_BONUSPURCHASE_MODE has the highest value, so a new member placed after it would take 51 to
/// keep the sequence unbroken.
/// </summary>
EB_BONUSPURCHASE_MODE = 50
    }
}
