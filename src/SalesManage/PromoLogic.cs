/*
 * Applies stored promotions to a sales order and returns the repriced order. The constructor
 * checks that item, line and tender amounts agree. RunPromo then loads the promotion list into a
 * static cache, builds DataTables for the order header, items, tenders and single units, and
 * splits each item into per-unit entries. Each promotion type goes through PromoHelper.PromoProxy
 * with its own table and key column. Its callback rewrites prices in a JSON copy of the order,
 * then spreads the new total over the other levels with RefreshItem and RefreshTender.
 * TypeRelationShip "0" tries each promotion on its own copy and keeps the cheapest; other values
 * chain them.
 */
using EB_CORE.Transform;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary.SalesManage
{
    public class PromoLogic
    {
        /// <summary>
        /// Static, so the promotion list loaded by the first RunPromo is shared by every later
        /// instance and is not reloaded.
        /// </summary>
        public static List<PromoDetail> li = null;
        public Vip_SalesData OriginalParam = null;
        public Dictionary<string, object> OriginalDicObject = null;
        public JToken OriginalJobject = null;
        /// <summary>
        /// "0" runs each promotion on its own copy of the order and keeps the lowest total. Any
        /// other value applies them one after another. Only "1" also writes new amounts back into
        /// item_dt, tender_dt and unit_dt.
        /// </summary>
        public String TypeRelationShip = "1";
        public string UnitIndexType = "0";
        /// <summary>
        /// main_dt holds the order header; RefreshTotal writes the running TotalAmount into its
        /// first row.
        /// </summary>
        public DataTable main_dt = null;
        public DataTable item_dt = null;
        public DataTable tender_dt = null;
        /// <summary>
        /// One row per single unit, in the same order as the UnitItems arrays, so a counter running
        /// over all units gives the matching row.
        /// </summary>
        public DataTable unit_dt = null;

        public PromoLogic(Vip_SalesData param)
        {
            OriginalParam = param;
            // A JSON round trip of param into a plain dictionary.
            OriginalDicObject = EB_CORE.Transform.Transform.JsonToObject<Dictionary<string, object>>(EB_CORE.Transform.Transform.ObjectToJsonString(param));
            // RunPromo adds fields to this token and clones it, so promotions never change
            // OriginalParam itself.
            OriginalJobject = EB_CORE.Transform.Transform.ObjectToJson(param);
            param.ItemList.ForEach(o =>
            {
                // Exact decimal comparison with no tolerance: for example, qty 3 at 1.10 must come
                // with a line total of exactly 3.30, or the item number is reported in the
                // exception.
                if (o.ItemUnitAmount * o.ItemQty != o.ItemTotalAmount)
                {
                    throw new Exception(o.ItemNo + "的单价数量统计与传入小计不符");   
                }
            });
            // The item totals and the tender amounts must each sum exactly to TotalAmount. The
            // Refresh methods scale by these ratios, so they depend on these checks.
            if (param.ItemList.Sum(o => o.ItemTotalAmount) != param.TotalAmount)
            {
                throw new Exception("商品总计与传入整单价格不符");
            }
            if (param.TenderList.Sum(o => o.TenderAmount) != param.TotalAmount)
            {
                throw new Exception("付款方式总计与传入整单价格不符");
            }

        }

        public Vip_SalesData RunPromo()
        {
            using (DataAccess Ds = new DataAccess())
            {
                // Loaded only when no instance has loaded it yet.
                if (li == null)
                {
                    li = PromoHelper.GetAllPromo(Ds);
                }
                ((JObject)OriginalJobject).Add("ITEMLIST_STR", PromoHelper.ListToString(OriginalJobject["ItemList"] as JArray, "ItemNo"));
                ((JObject)OriginalJobject).Add("ITEMCOUNT_STR", (OriginalJobject["ItemList"] as JArray).Count);
                //初始化DataTable
                var main_dic = PromoHelper.GetMainDic(OriginalJobject);
                // The two properties added above cause a second RunPromo call on the same instance
                // to throw, because JObject.Add rejects a property name that already exists.
                this.main_dt = PromoHelper.GetMainTable(main_dic);
                // Built from ItemList before InitUnitTable adds UnitItems, so row i is item i and
                // has no unit data.
                this.item_dt = Transform.JsonToObject<DataTable>(OriginalJobject["ItemList"].ToString());
                this.item_dt = PromoHelper.GetDetailTable(this.item_dt, main_dic);
                this.tender_dt = Transform.JsonToObject<DataTable>(OriginalJobject["TenderList"].ToString());
                this.tender_dt = PromoHelper.GetDetailTable(this.tender_dt, main_dic);
                // Must run before either DeepClone: it adds UnitItems to each item of
                // OriginalJobject, and UnitPromo, ItemPromo and RefreshItem read those arrays from
                // the clones.
                this.unit_dt = InitUnitTable();
                this.unit_dt = PromoHelper.GetDetailTable(this.unit_dt, main_dic);
                // Returned as given when mode "0" yields no result.
                var ReturnModel = this.OriginalParam;
                //合并模式
                if (TypeRelationShip == "0")
                {
                    List<JToken> newSD = new List<JToken>();
                    li.ForEach(o =>
                    {
                        // A fresh copy for each promotion, so results do not build on one another.
                        // The DataTables are not updated in this mode, because every write is
                        // gated on TypeRelationShip "1".
                        var curSD_Temp = OriginalJobject.DeepClone();
                        if (o.EB_PROMO_TYPE == "0")
                        {
                            //整单促销
                            newSD.Add(TotalPromo(curSD_Temp, Ds, o, this.main_dt));
                        }
                        else if (o.EB_PROMO_TYPE == "1")
                        {
                            //商品促销
                            newSD.Add(ItemPromo(curSD_Temp, Ds, o, this.item_dt));
                        }
                        else if (o.EB_PROMO_TYPE == "2")
                        {
                            //付款方式促销
                            newSD.Add(TenderPromo(curSD_Temp, Ds, o, this.tender_dt));
                        }
                        else if (o.EB_PROMO_TYPE == "3")
                        {
                            //单品促销
                            newSD.Add(UnitPromo(curSD_Temp, Ds, o, this.unit_dt));
                        }
                    });
                    // Each promotion ran on its own clone of the original order, so the result
                    // with the lowest TotalAmount is kept and the others are dropped.
                    // With no promotion of a known type there is no result, and the order stays as it came.
                    if (newSD.Count > 0)
                        ReturnModel = Transform.JsonToObject<Vip_SalesData>(newSD.OrderBy(o => (decimal)o["TotalAmount"]).FirstOrDefault().ToString());
                }
                else
                {
                    // One copy carried through all promotions in list order, so each promotion
                    // sees the prices left by the previous one.
                    var curSD = OriginalJobject.DeepClone();

                    li.ForEach(o =>
                    {
                        if (o.EB_PROMO_TYPE == "0")
                        {
                            //整单促销
                            curSD = TotalPromo(curSD, Ds, o, this.main_dt);
                        }
                        else if (o.EB_PROMO_TYPE == "1")
                        {
                            //商品促销
                            curSD = ItemPromo(curSD, Ds, o, this.item_dt);
                        }
                        else if (o.EB_PROMO_TYPE == "2")
                        {
                            //付款方式促销
                            curSD = TenderPromo(curSD, Ds, o, this.tender_dt);
                        }
                        else if (o.EB_PROMO_TYPE == "3")
                        {
                            //单品促销
                            curSD = UnitPromo(curSD, Ds, o, this.unit_dt);
                        }
                        // Runs after every promotion, including ones of an unknown type. It keeps
                        // main_dt's total in step with the copy before the next promotion is
                        // tried.
                        RefreshTotal(curSD, (decimal)curSD["TotalAmount"], this.main_dt);
                    });
                    ReturnModel = Transform.JsonToObject<Vip_SalesData>(curSD.ToString());
                }
                return ReturnModel;
            }
        }

        /// <summary>
        /// Sets the price of each single unit whose UnitNo matches a result and leaves the others
        /// as they are. Each item total becomes the sum of its units, and the order total becomes
        /// the sum of all units.
        /// </summary>
        public JToken UnitPromo(JToken param, DataAccess Ds, PromoDetail PD, DataTable detail_dt)
        {
            PromoHelper.PromoProxy(detail_dt, Ds, PD, "UnitNo", (PR) =>
            {
                var itemArray = param["ItemList"] as JArray;
                decimal TotalPaymentAmount = 0;
                var index = 0;
                for (int k = 0; k < itemArray.Count; k++)
                {
                    var curPrice = (decimal)0;
                    var unitArray = itemArray[k]["UnitItems"] as JArray;
                    for (int y = 0; y < unitArray.Count; y++)
                    {
                        var PRT = PR.Where(j => j.ID == (string)unitArray[y]["UnitNo"]).FirstOrDefault();
                        if (PRT != null)
                        {
                            // A matching result replaces the unit's current price, not a discount
                            // amount.
                            unitArray[y]["CurUnitPrice"] = PRT.Result;
                        }
                        TotalPaymentAmount += (decimal)unitArray[y]["CurUnitPrice"];
                        curPrice += (decimal)unitArray[y]["CurUnitPrice"];
                        if (TypeRelationShip == "1")
                        {
                            // index counts units across the whole order, matching the row order
                            // built by InitUnitTable.
                            detail_dt.Rows[index]["CurUnitPrice"] = unitArray[y]["CurUnitPrice"];
                        }
                        index++;
                    }
                    itemArray[k]["ItemTotalAmount"] = curPrice;
                    if (TypeRelationShip == "1")
                    {
                        item_dt.Rows[k]["ItemTotalAmount"] = itemArray[k]["ItemTotalAmount"];
                    }
                }
                // Must come before TotalAmount is overwritten, since RefreshTender divides each
                // tender by the old TotalAmount.
                RefreshTender(param, TotalPaymentAmount, tender_dt);
                param["TotalAmount"] = TotalPaymentAmount;

            });
            return param;
        }

        /// <summary>
        /// Items matched by ItemNo take the result as their new line total. The change is then
        /// pushed down to that item's units and across to the tenders.
        /// </summary>
        public JToken ItemPromo(JToken param, DataAccess Ds, PromoDetail PD, DataTable detail_dt)
        {
            PromoHelper.PromoProxy(detail_dt, Ds, PD, "ItemNo", (PR) =>
            {
                var itemArray = param["ItemList"] as JArray;
                decimal TotalPaymentAmount = 0;
                var index = 0;
                for (int i = 0; i < itemArray.Count; i++)
                {
                    var PRI = PR.Where(k => k.ID == (string)itemArray[i]["ItemNo"]).FirstOrDefault();
                    // Taken before the overwrite, so the unit shares below use the old line total.
                    var curPrice = (decimal)itemArray[i]["ItemTotalAmount"];
                    if (PRI != null)
                    {
                        itemArray[i]["ItemTotalAmount"] = PRI.Result;
                    }
                    TotalPaymentAmount += (decimal)itemArray[i]["ItemTotalAmount"];
                    decimal curActual = 0;
                    var unitArray = itemArray[i]["UnitItems"] as JArray;
                    for (int y = 0; y < unitArray.Count; y++)
                    {
                        if (y == unitArray.Count - 1)
                        {
                            // The last unit takes the remainder, so the units add up to the line
                            // total exactly despite rounding.
                            unitArray[y]["CurUnitPrice"] = (decimal)itemArray[i]["ItemTotalAmount"] - curActual;
                        }
                        else
                        {
                            // curPrice holds the item total from before the promotion, so each
                            // unit keeps its old share of the item. For example, units 10 and 20
                            // of an item cut from 30 to 24 become 8.00 and 24 - 8.00 = 16.00.
                            // A free item (total 0) has no shares: its last unit takes the whole new total.
                            var mult = curPrice == 0 ? 0 : Math.Round((decimal)unitArray[y]["CurUnitPrice"] / curPrice * (decimal)itemArray[i]["ItemTotalAmount"], 2);
                            unitArray[y]["CurUnitPrice"] = mult;
                            curActual += mult;
                        }
                        if (TypeRelationShip == "1")
                        {
                            unit_dt.Rows[index]["CurUnitPrice"] = unitArray[y]["CurUnitPrice"];
                        }
                        index++;
                    }
                    if (TypeRelationShip == "1")
                    {
                        detail_dt.Rows[i]["ItemTotalAmount"] = (decimal)itemArray[i]["ItemTotalAmount"];
                    }
                }
                // Called before TotalAmount changes, for the same reason as in UnitPromo.
                RefreshTender(param, TotalPaymentAmount, tender_dt);
                param["TotalAmount"] = TotalPaymentAmount;

            });
            return param;
        }

        /// <summary>
        /// Uses only the first result for the order number. It spreads that total over items, then
        /// tenders, and then sets TotalAmount; with no result the order is left as it is.
        /// </summary>
        public JToken TotalPromo(JToken param, DataAccess Ds, PromoDetail PD, DataTable detail_dt)
        {
            PromoHelper.PromoProxy(detail_dt, Ds, PD, "DocNo", (PR) =>
            {
                var PRT = PR.FirstOrDefault();
                if (PRT != null)
                {
                    // RefreshItem and RefreshTender both read the old TotalAmount, so both must
                    // run before it is replaced.
                    RefreshItem(param, PRT.Result, item_dt);
                    RefreshTender(param, PRT.Result, tender_dt);
                    param["TotalAmount"] = PRT.Result;
                }

            });
            return param;
        }

        /// <summary>
        /// Matching tenders take the result as their new amount. The sum of all tenders becomes the
        /// order total and is spread across the items; the tenders are not rescaled again.
        /// </summary>
        public JToken TenderPromo(JToken param, DataAccess Ds, PromoDetail PD, DataTable detail_dt)
        {
            PromoHelper.PromoProxy(detail_dt, Ds, PD, "TenderId", (PR) =>
            {
                decimal TotalAmount = 0;

                var tenderArray = param["TenderList"] as JArray;
                for (int i = 0; i < tenderArray.Count; i++)
                {
                    var PRT = PR.Where(k => k.ID == (string)tenderArray[i]["TenderId"]).FirstOrDefault();
                    if (PRT != null)
                    {
                        tenderArray[i]["TenderAmount"] = PRT.Result;
                    }
                    TotalAmount += (decimal)tenderArray[i]["TenderAmount"];
                    if (TypeRelationShip == "1")
                    {
                        detail_dt.Rows[i]["TenderAmount"] = (decimal)tenderArray[i]["TenderAmount"];
                    }

                }
                RefreshItem(param, TotalAmount, item_dt);


                param["TotalAmount"] = TotalAmount;


            });
            return param;

        }

        /// <summary>
        /// Rescales each tender by its share of the old TotalAmount, rounded to 2 places, and the
        /// last tender takes the remainder. For example, tenders 60 and 40 on a total of 100, with
        /// a new total of 90, become 54.00 and 90 - 54.00 = 36.00.
        /// </summary>
        public void RefreshTender(JToken param, decimal totalresult, DataTable dt)
        {
            //计算分摊比
            decimal TotalPaymentAmount = 0;
            var tenderArray = param["TenderList"] as JArray;
            for (int i = 0; i < tenderArray.Count; i++)
            {
                if (i == tenderArray.Count - 1)
                {
                    tenderArray[i]["TenderAmount"] = totalresult - TotalPaymentAmount;
                }
                else
                {
                    // With TotalAmount 0 and two or more tenders this divides by zero, and decimal
                    // division by zero throws DivideByZeroException.
                    var curActual = Math.Round((decimal)tenderArray[i]["TenderAmount"] / (decimal)param["TotalAmount"] * totalresult, 2);
                    tenderArray[i]["TenderAmount"] = curActual;
                    TotalPaymentAmount += curActual;
                }


                if (TypeRelationShip == "1")
                {
                    dt.Rows[i]["TenderAmount"] = tenderArray[i]["TenderAmount"];
                }
            }
        }

        /// <summary>
        /// Splits totalresult over the items in the same way as RefreshTender: proportionally,
        /// rounded to 2 places, with the last item taking the remainder. It then splits each new
        /// item total over its units using the same rule.
        /// </summary>
        public void RefreshItem(JToken param, decimal totalresult, DataTable dt)
        {
            //计算分摊比
            decimal TotalPaymentAmount = 0;
            var itemArray = param["ItemList"] as JArray;
            var index = 0;
            for (int i = 0; i < itemArray.Count; i++)
            {
                // The item total before rescaling, used as the base for the unit shares.
                var curPrice = (decimal)itemArray[i]["ItemTotalAmount"];
                if (i == itemArray.Count - 1)
                {
                    itemArray[i]["ItemTotalAmount"] = totalresult - TotalPaymentAmount;
                }
                else
                {
                    var curActual = Math.Round((decimal)itemArray[i]["ItemTotalAmount"] / (decimal)param["TotalAmount"] * totalresult, 2);
                    itemArray[i]["ItemTotalAmount"] = curActual;
                    TotalPaymentAmount += curActual;
                }
                decimal curActual2 = 0;
                var unitArray = itemArray[i]["UnitItems"] as JArray;
                for (int y = 0; y < unitArray.Count; y++)
                {
                    if (y == unitArray.Count - 1)
                    {
                        unitArray[y]["CurUnitPrice"] = (decimal)itemArray[i]["ItemTotalAmount"] - curActual2;
                    }
                    else
                    {
                        // A line that was 0 gives its earlier units 0, and its last unit takes the
                        // whole new line total.
                        var mult = curPrice == 0 ? 0 : Math.Round((decimal)unitArray[y]["CurUnitPrice"] / curPrice * (decimal)itemArray[i]["ItemTotalAmount"], 2);
                        unitArray[y]["CurUnitPrice"] = mult;
                        curActual2 += mult;
                    }
                    if (TypeRelationShip == "1")
                    {
                        // index runs across all items, not per item, so it lines up with unit_dt
                        // rows.
                        unit_dt.Rows[index]["CurUnitPrice"] = unitArray[y]["CurUnitPrice"];
                    }
                    index++;
                }
                if (TypeRelationShip == "1")
                {

                    dt.Rows[i]["ItemTotalAmount"] = itemArray[i]["ItemTotalAmount"];
                }
            }
        }

        /// <summary>
        /// Writes the running total into the first row of the header table; main_dt needs at least
        /// one row.
        /// </summary>
        public void RefreshTotal(JToken param, decimal totalresult, DataTable dt)
        {
            dt.Rows[0]["TotalAmount"] = totalresult;
        }


        /// <summary>
        /// Splits each item into ItemQty single units, each starting at ItemUnitAmount. For
        /// example, item A01 with qty 2 at 5 gives UnitNo A01_0 and A01_1, each priced 5, with
        /// TotalIndex 0 and 1; the next item starts at TotalIndex 2.
        /// </summary>
        public DataTable InitUnitTable()
        {
            var unit_ll = new List<Dictionary<string, object>>();
            var index = 0;
            var itemArray = OriginalJobject["ItemList"] as JArray;
            foreach (var item in itemArray)
            {
                var mod_ll = new List<Dictionary<string, object>>();
                for (int i = 0; i < (int)item["ItemQty"]; i++)
                {
                    var single = new Dictionary<string, object>();
                    single.Add("ItemUnitAmount", item["ItemUnitAmount"]);
                    single.Add("ItemTotalAmount", item["ItemTotalAmount"]);
                    single.Add("ItemQty", item["ItemQty"]);
                    single.Add("ItemNo", item["ItemNo"]);
                    single.Add("UnitNo", item["ItemNo"] + "_" + i);
                    single.Add("ItemIndex", i);
                    single.Add("TotalIndex", index);
                    single.Add("CurUnitPrice", item["ItemUnitAmount"]);
                    unit_ll.Add(single);
                    var mod_single = new Dictionary<string, object>();
                    mod_single.Add("UnitNo", item["ItemNo"] + "_" + i);
                    mod_single.Add("ItemIndex", i);
                    mod_single.Add("CurUnitPrice", item["ItemUnitAmount"]);
                    mod_ll.Add(mod_single);
                    index++;
                }
                // Stores a shorter unit list on the item in OriginalJobject itself; the promotion
                // methods later rewrite CurUnitPrice in the clones.
                item["UnitItems"] = Transform.ObjectToJson(mod_ll);
            }
            return Transform.JsonToObject<DataTable>(Transform.ObjectToJsonString(unit_ll));
        }
    }
}
