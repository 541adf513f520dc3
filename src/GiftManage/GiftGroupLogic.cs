/*
 * Checks an item's group redemption quantity by passing only the item's EB_GROUP to
 * Public.CheckItemGroupQTY.
 */
using CRM3_0.Model;
using System;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// 物品分组
    /// </summary>
    public static class GiftGroupLogic
    {
        /// <summary>
        /// 检查物品分组的兑换数量，转调 Public.CheckItemGroupQTY
        /// </summary>
        public static void CheckItemGroup(Vip_BaseData Vip, EB_ITEM_LIBRARY Item, DateTime TxDate, decimal Qty)
        {
            Public.CheckItemGroupQTY(Item.EB_GROUP);
        }
    }
}
