/*
 * Builds database statement batches for gift exchanges, gift returns, item loans and stock
 * movements, and runs read-only queries for adjustment, transfer, receipt and stock-count
 * documents. Gift_Operate checks a member's request, prices each line, and appends header, line,
 * stock-movement and bonus-ledger statements to a shared list without executing them. Each stock
 * movement goes through GPool, which reads the current stock row and returns the insert or update
 * statements. Item_Exchange is the entry point that takes a per-member lock, calls Gift_Operate
 * and runs the whole batch with TransRunQuery. The query methods return an Item_QueryModel holding
 * a header object in MianInfo and a detail table or list in EtailedList.
 */
using CRM3_0.Model;
using EBLibrary;
using EBLibrary.SqlParse;
using EBLibrary.Validation;
using EB_CORE.Transform;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.RuleFlowManage;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// Extension and helper methods share one pattern: database reads happen at once, while writes
    /// are returned as TransParams lists for the caller to run.
    /// </summary>
    public static class GiftLogic
    {
        /// <summary>
        /// 礼品兑换
        /// </summary>
        /// <param name="GiftUseh">物品兑换主表</param>
        /// <param name="List">物品兑换从表</param>
        /// <param name="Ls_DocNo">物品兑换单号</param>
        /// <param name="CBonus">兑换后积分</param>
        /// <param name="Sql">兑换要执行的的sql</param>
        /// <param name="TillId">渠道</param>
        /// <returns></returns>
        public static decimal Gift_Operate(this EB_ITEM_GIFTUSEH GiftUseh, List<EB_ITEM_GIFTUSEITEM> List, ref string Ls_DocNo, ref string CBonus, ref List<TransParams> Sql, string TillId = "*", bool IsTicket = false, string SourceId = "S1")
        {
            #region 定义变量
            // Running totals of bonus and amount for the whole document. They are negative when
            // goods leave stock and positive when goods come back, and they become the ledger
            // entry and the return value.
            decimal totalBonus = 0; //总物品积分
            decimal totalAmount = 0;//总物品金额
            DataAccess ds = DBHelper.dataaccess;
            // One timestamp taken at entry is used for the document dates, the stock post date,
            // the rule lookup and the ledger, so every row written by one call carries the same
            // time.
            DateTime Tx_Date = DateTime.Now;
            EB_ITEM_GIFTUSEITEM itemH;
            string BonusLedgerId;
            GiftData Giftdata;
            #endregion
            // Gift_Operate only appends to Sql and never executes it. The caller must run the
            // batch, which is why the bonus pool read near the end still shows the balance from
            // before this exchange.
            Validation.ObjCheckNull(GiftUseh, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "giftuseh"), "1009");
            Validation.CheckExp(List == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "list"), "1009");
            // The stock-count check uses the date the caller sent, before the exchange and
            // plain-return branches replace XF_TXDATE with the current time.
            CheckPC(GiftUseh.XF_STORECODE, GiftUseh.XF_TXDATE);
            // One ledger key is generated per call and written both to the header and to the
            // ledger row built later, which links the two records.
            BonusLedgerId = EB_CORE.Helper.GetSingleUniqueKey(true);
            GiftUseh.XF_BONUSLEDGERID = BonusLedgerId;  //积分编号重新赋值
            //查询会员
            var EntryInfo = MemberManage.VIPLogic.GetVipBaseInfo(GiftUseh.XF_VIPCODE, GiftUseh.XF_MALLID, "", true);
            // When no member is found, only the header is inserted, through CRMCommon. No lines,
            // stock movements or ledger rows are added, CBonus is left as passed in, and the
            // method returns 0.
            if (EntryInfo == null)
            {
                GiftUseh.XF_TXTYPE = "SA";
                // The document number uses type SA for a sale-style exchange. Ls_DocNo hands it
                // back to the caller by ref.
                GiftUseh.XF_DOCNO = Public.GetDocno("", "SA", 18); //获取兑会员换物品单号
                GiftUseh.XF_TXDATE = Tx_Date;
                GiftUseh.XF_TXTYPE = "SA";
                Ls_DocNo = GiftUseh.XF_DOCNO;
                GiftUseh.XF_RECEIVE_DATE = Tx_Date.ToString();
                Sql.AddRange(CRMCommon.OperationSQLTrans<EB_ITEM_GIFTUSEH>(GiftUseh, OperationEnum.Create));
            }
            else
            {
                // Three cases are picked from the parent number and the signs of the quantities:
                // no parent and no negative quantity is an exchange; a parent and no positive
                // quantity is a return against that document; no parent and at least one negative
                // quantity is a plain return. A parent together with any positive quantity matches
                // none of these, so nothing is appended and only CBonus is set.
                if (string.IsNullOrEmpty(GiftUseh.XF_PARENTNO) && List.Where(s => s.XF_QTY < 0).Count() == 0)//会员无父单号且不是退货时
                {
                    //操作类型为兑换
                    GiftUseh.XF_TXTYPE = "SA";
                    GiftUseh.XF_DOCNO = Public.GetDocno("", "SA", 18); //获取兑会员换物品单号
                    GiftUseh.XF_TXDATE = Tx_Date;
                    GiftUseh.XF_TXTYPE = "SA";
                    Ls_DocNo = GiftUseh.XF_DOCNO;
                    GiftUseh.XF_RECEIVE_DATE = Tx_Date.ToString();
                    // The header is inserted before its lines, and each line below takes its
                    // document number, store and date from this header.
                    Sql.AddRange(TransFactory.EB_ITEM_GIFTUSEH_Create(GiftUseh));
                    foreach (EB_ITEM_GIFTUSEITEM item in List)
                    {
                        itemH = item;
                        itemH.XF_DOCNO = GiftUseh.XF_DOCNO;
                        itemH.XF_STORECODE = GiftUseh.XF_STORECODE;
                        itemH.XF_TXDATE = GiftUseh.XF_TXDATE;
                        // The caller's code is matched against either the item number or the
                        // barcode. Overwriting XF_ITEMNO with the library's own item number before
                        // the limit query and GPool means both of them use the real item code even
                        // when a barcode was scanned.
                        var libitems = Transform.ToList<EB_ITEM_LIBRARY>(ds.GetTable(@"select * from EB_ITEM_LIBRARY where xf_itemno = ? or eb_barcode = ?", new List<dsParams> { new dsParams("XF_ITEMNO", itemH.XF_ITEMNO),new dsParams("EB_BARCODE", itemH.XF_ITEMNO)}), null).FirstOrDefault();
                        Validation.CheckExp(libitems == null, string.Format("不存在编号为 {0} 的物品", itemH.XF_ITEMNO), "11022");
                        itemH.XF_ITEMNO = libitems.XF_ITEMNO;
                        // Exchanges flagged as tickets skip the per-member limit, the price
                        // checks, the group limits and the rule pricing. Only the library lookup
                        // and the stock movement still apply.
                        if (!IsTicket)
                        {
                            decimal qty = 0;
                            // Sums every quantity this member has on gift documents at this store
                            // for the item, including negative return lines, so returned items
                            // give back room under the limit. An empty result leaves qty at 0
                            // because TryParse fails.
                            decimal.TryParse(ds.GetStringValue(@"select sum(t.xf_qty) QTY from eb_item_giftuseh v left join eb_item_giftuseitem t on v.xf_docno = t.xf_docno and v.xf_storecode = t.xf_storecode and v.xf_txdate = t.xf_txdate where v.xf_vipcode= ? and t.xf_itemno=? and v.xf_storecode = ?",
                                new List<dsParams>{new dsParams("XF_VIPCODE",GiftUseh.XF_VIPCODE), new dsParams("XF_ITEMNO", itemH.XF_ITEMNO),new dsParams("XF_STORECODE", GiftUseh.XF_STORECODE)}),out qty);
                            // Example: a limit of 5, 3 already exchanged and 3 requested gives 5 −
                            // 3 − 3 = −1, which is below zero, so the line is refused and the
                            // message reports 2 still available.
                            Validation.CheckExp((libitems.XF_MAXEXCHANGE - qty - itemH.XF_QTY < 0), string.Format("编号为 {0} 的物品还可以兑换 {1} 个，已超过最大兑换次数\r\n", itemH.XF_ITEMNO, (libitems.XF_MAXEXCHANGE - qty).ToString("N")), "11019");
                            // Price checks depend on XF_TYPE. Type "0" must offer at least the
                            // library bonus per unit. Type "1" must offer at least both EB_AMOUNT
                            // and EB_BONUS per unit. Both sides are multiplied by the same
                            // quantity.
                            Validation.CheckExp(itemH.XF_TYPE == "0" && itemH.XF_BONUS * itemH.XF_QTY < libitems.XF_BONUS * itemH.XF_QTY, "兑换积分不足", "11020");
                            Validation.CheckExp(itemH.XF_TYPE == "1" && itemH.XF_AMOUNT * itemH.XF_QTY < libitems.EB_AMOUNT * itemH.XF_QTY, "兑换金额不足", "11021");
                            Validation.CheckExp(itemH.XF_TYPE == "1" && itemH.XF_BONUS * itemH.XF_QTY < libitems.EB_BONUS * itemH.XF_QTY, "兑换积分不足", "11020");
                            // Group limits are checked only for items that belong to a group,
                            // using the member, the library item, the transaction time and the
                            // requested quantity.
                            if (!string.IsNullOrEmpty(libitems.EB_GROUP))
                            {
                                //如果物品有分组则检验限制
                                GiftGroupLogic.CheckItemGroup(EntryInfo, libitems, Tx_Date, itemH.XF_QTY);
                            }
                            // A matching gift rule replaces the caller's bonus and amount and
                            // records the rule id. This happens before the stock movement and the
                            // line insert, so both of them store the rule price. Without a match,
                            // the caller's values stay.
                            Giftdata = SceneFactory.GetGiftRuleTrans(new ParamData
                            {
                                Item = libitems,
                                Mall = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(a => a.EB_MALLID == GiftUseh.XF_MALLID), "不是有效的项目号", "100001").FirstOrDefault(),
                                Vip = EntryInfo,
                                RangeDate = Tx_Date
                            });
                            if (Giftdata != null)
                            {
                                itemH.XF_BONUS = Giftdata.XF_BONUS;
                                itemH.XF_AMOUNT = Giftdata.XF_AMOUNT;
                                itemH.EB_ITEMRULEID = Giftdata.XF_RULEID;
                            }
                        }
                        // The stock movement takes goods out: quantity, bonus and amount are all
                        // negated. Example: 2 units at 100 bonus give XF_QTY −2 and XF_BONUS −200,
                        // and −200 is added to totalBonus. GPool refuses the movement if the store
                        // holds fewer than 2.
                        Sql.AddRange(GPool(new EB_ITEM_ITEMDM
                        {
                            XF_DOCNO = itemH.XF_DOCNO,
                            XF_TXTYPE = "SA",
                            XF_PLU = itemH.XF_ITEMNO,
                            XF_TXDATE = GiftUseh.XF_TXDATE,
                            XF_BONUS = -itemH.XF_BONUS * itemH.XF_QTY,
                            XF_AMT = -itemH.XF_AMOUNT * itemH.XF_QTY,
                            XF_QTY = -itemH.XF_QTY,
                            XF_COST = 0,  //计算成本up
                            XF_COSTCENTER = "C01",//存入成本中心
                            XF_ITEMLOTNUM = "*",
                            XF_POSTDATE = Tx_Date,
                            EB_LASTMODIFYBY = GiftUseh.EB_LASTMODIFYBY,
                            XF_USERID = GiftUseh.EB_LASTMODIFYBY,
                            XF_STORECODE = GiftUseh.XF_STORECODE,
                            EB_CREATEBY = GiftUseh.EB_LASTMODIFYBY,
                            XF_STYLE = itemH.XF_ITEMNO
                        }));
                        // The line row is inserted after its stock movement, so the statement
                        // order in Sql is header, then a movement and line for each item, then the
                        // ledger.
                        Sql.AddRange(TransFactory.EB_ITEM_GIFTUSEITEM_Create(itemH));
                        totalBonus += -itemH.XF_BONUS * itemH.XF_QTY;  //计算总积分
                        totalAmount += -itemH.XF_AMOUNT * itemH.XF_QTY;//计算总金额
                    }
                    //会员积分异动
                    XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER()
                    {
                        XF_VIPCODE = GiftUseh.XF_VIPCODE,
                        XF_TXDATE = Tx_Date.Date,
                        XF_ACTION = "G",
                        XF_AMOUNT = totalAmount,
                        XF_BONUS = totalBonus,
                        XF_DOCNO = Ls_DocNo,
                        EB_MALLID = GiftUseh.XF_MALLID,
                        EB_STOREID = GiftUseh.XF_STORECODE,
                        XF_TILLID = TillId,
                        XF_TXDATETIME = Tx_Date,
                        EB_CREATEBY = GiftUseh.EB_CREATEBY,
                        EB_LASTMODIFYBY = GiftUseh.EB_LASTMODIFYBY,
                        XF_SOURCE_ID = SourceId,
                        XF_BONUSLEDGERID = BonusLedgerId
                    };
                    // The ledger and member go to BonusPool_Manage, and the statements it returns
                    // join the same batch, so the bonus change and the stock changes run together.
                    Sql.AddRange(BonusLogic.BonusPool_Manage(BonusLedger, EntryInfo));
                }

                else if (!string.IsNullOrEmpty(GiftUseh.XF_PARENTNO) && List.Where(s => s.XF_QTY > 0).Count() == 0)//会员有父单号且为退货时
                {
                    // A return against a parent keeps the header date sent by the caller. Only the
                    // exchange and plain-return branches reset it.
                    GiftUseh.XF_TXTYPE = "SR";

                    // Loads lines from the parent document (rows whose header number equals the
                    // parent) and from earlier returns against it (rows whose header parent equals
                    // the parent), all at this store. Original sale rows have a positive quantity
                    // and earlier return rows a negative one, so their sum is what can still be
                    // returned.
                    var table = ds.GetTable(@"select ebext1.xf_itemno,ebext1.xf_qty,ebext1.xf_bonus,ebext2.xf_parentno,ebext2.xf_storecode,ebext1.eb_id,ebext1.XF_AMOUNT from EB_ITEM_GIFTUSEITEM ebext1 inner join EB_ITEM_GIFTUSEH ebext2 on ebext1.xf_storecode = ebext2.xf_storecode and ebext1.xf_docno = ebext2.xf_docno where (ebext2.xf_docno = ? or ebext2.xf_parentno = ?) and ebext2.xf_storecode = ?"
                       , new List<dsParams> { new dsParams ("XF_DOCNO",GiftUseh.XF_PARENTNO),new dsParams("XF_PARENTNO", GiftUseh.XF_PARENTNO),new dsParams("XF_STORECODE", GiftUseh.XF_STORECODE) });
                    // Refuses the request when the parent document has no lines at this store.
                    Validation.CheckExp(table.Rows.Count <= 0, string.Format("物品兑换记录 {0} 不存在", GiftUseh.XF_PARENTNO), "11024");
                    foreach (EB_ITEM_GIFTUSEITEM item in List)
                    {
                        // Incoming return quantities are made negative, so −item.XF_QTY below is
                        // the positive count being returned.
                        if (item.XF_QTY > 0) item.XF_QTY *= -1;
                        decimal itemQty = 0;
                        //匹配退货
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            // A row counts toward this item when its EB_ID equals the item's, or
                            // when the item numbers match and either the row belongs to an earlier
                            // return or the request sent no EB_ID. An item that names an EB_ID
                            // therefore only matches that original line plus earlier returns of
                            // the same item.
                            if ((string)table.Rows[i]["EB_ID"] == item.EB_ID || (table.Rows[i]["XF_ITEMNO"].ToString() == item.XF_ITEMNO && (!string.IsNullOrEmpty(table.Rows[i]["XF_PARENTNO"].ToString()) || string.IsNullOrEmpty(item.EB_ID))))
                            {
                                itemQty += (decimal)table.Rows[i]["XF_QTY"];
                                // Bonus and amount are copied only from rows with no parent
                                // number, meaning the original exchange, so a return refunds at
                                // the original price and not at whatever the caller sent.
                                if (string.IsNullOrEmpty(table.Rows[i]["XF_PARENTNO"].ToString()))
                                {
                                    item.XF_BONUS = (decimal)table.Rows[i]["XF_BONUS"];
                                    item.XF_AMOUNT = (decimal)table.Rows[i]["XF_AMOUNT"];
                                }
                            }
                        }
                        // Example: 5 sold and 2 already returned give itemQty = 5 + (−2) = 3. A
                        // request for 4 fails because 3 < 4, while a request for 3 passes.
                        Validation.CheckExp((itemQty < -item.XF_QTY), string.Format("物品兑换记录 {0} 中，编号为 {1} 的物品可退货数量不足", GiftUseh.XF_PARENTNO, item.XF_ITEMNO), "11023");
                    }
                    // The document number is made only after every line has passed the match
                    // check, so a refused request never takes a return number.
                    GiftUseh.XF_DOCNO = Public.GetDocno("", "SR", 18); //获取兑会员换物品单号
                    Ls_DocNo = GiftUseh.XF_DOCNO;
                    Sql.AddRange(TransFactory.EB_ITEM_GIFTUSEH_Create(GiftUseh));
                    foreach (EB_ITEM_GIFTUSEITEM item in List)
                    {
                        itemH = item;
                        itemH.XF_DOCNO = GiftUseh.XF_DOCNO;
                        itemH.XF_STORECODE = GiftUseh.XF_STORECODE;
                        itemH.XF_TXDATE = GiftUseh.XF_TXDATE;
                        // The line gets a new EB_ID because the incoming one was used only to
                        // match the original line. Without a new key, the return row would reuse
                        // the original line's key.
                        itemH.EB_ID = Guid.NewGuid().ToString().Replace("-", "");
                        var libitems = Transform.ToList<EB_ITEM_LIBRARY>(ds.GetTable(@"select * from EB_ITEM_LIBRARY where xf_itemno = ? or eb_barcode = ?", new List<dsParams> { new dsParams("XF_ITEMNO", itemH.XF_ITEMNO), new dsParams("EB_BARCODE", itemH.XF_ITEMNO) }), null).FirstOrDefault();
                        Validation.CheckExp(libitems == null, string.Format("不存在编号为 {0} 的物品", itemH.XF_ITEMNO), "11022");
                        itemH.XF_ITEMNO = libitems.XF_ITEMNO;
                        // For a return, the movement puts goods back: XF_QTY is positive and the
                        // bonus is refunded. Example: a −2 line at 30 bonus gives XF_QTY 2 and
                        // XF_BONUS 60.
                        Sql.AddRange(GPool(new EB_ITEM_ITEMDM
                        {
                            XF_DOCNO = itemH.XF_DOCNO,
                            XF_TXTYPE = "SR",
                            XF_PLU = itemH.XF_ITEMNO,
                            XF_TXDATE = GiftUseh.XF_TXDATE,
                            XF_BONUS = itemH.XF_BONUS * -itemH.XF_QTY,
                            XF_AMT = itemH.XF_AMOUNT * -itemH.XF_QTY,
                            XF_QTY = -itemH.XF_QTY,
                            XF_COST = 0,  //计算成本up
                            XF_COSTCENTER = "C01",//存入成本中心
                            XF_ITEMLOTNUM = "*",
                            XF_POSTDATE = Tx_Date,
                            EB_LASTMODIFYBY = GiftUseh.EB_LASTMODIFYBY,
                            XF_USERID = GiftUseh.EB_LASTMODIFYBY,
                            XF_STORECODE = GiftUseh.XF_STORECODE,
                            EB_CREATEBY = GiftUseh.EB_LASTMODIFYBY,
                            XF_STYLE = itemH.XF_ITEMNO
                        }));
                        Sql.AddRange(TransFactory.EB_ITEM_GIFTUSEITEM_Create(itemH));
                        // The totals use the same sign flip, so a return adds a positive bonus.
                        // The ledger below records it with action "C" and the parent document
                        // number.
                        totalBonus += itemH.XF_BONUS * -itemH.XF_QTY;  //计算总积分
                        totalAmount += itemH.XF_AMOUNT * -itemH.XF_QTY;//计算总金额
                    }

                    //会员积分异动
                    XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER()
                    {
                        XF_VIPCODE = GiftUseh.XF_VIPCODE,    //会员号
                        XF_TXDATE = GiftUseh.XF_TXDATE.Date, //交易日期
                        XF_ACTION = "C",                    //异动类型
                        XF_AMOUNT = totalAmount,
                        XF_BONUS = totalBonus,              //本次交易总积分 
                        XF_DOCNO = Ls_DocNo,                //交易单号
                        EB_MALLID = GiftUseh.XF_MALLID,      //交易项目
                        EB_STOREID = GiftUseh.XF_STORECODE,  //兑换店铺
                        XF_TILLID = TillId,
                        XF_TXDATETIME = GiftUseh.XF_TXDATE,
                        EB_CREATEBY = GiftUseh.EB_CREATEBY,
                        EB_LASTMODIFYBY = GiftUseh.EB_LASTMODIFYBY,
                        XF_PARENT_DOCNO = GiftUseh.XF_PARENTNO,
                        XF_SOURCE_ID = SourceId,
                        XF_BONUSLEDGERID = BonusLedgerId
                    };
                    Sql.AddRange(BonusLogic.BonusPool_Manage(BonusLedger, EntryInfo));
                }
                else if (string.IsNullOrEmpty(GiftUseh.XF_PARENTNO) && List.Where(s => s.XF_QTY < 0).Count() > 0)//当礼品退货时
                {
                    GiftUseh.XF_TXTYPE = "SR";
                    GiftUseh.XF_DOCNO = Public.GetDocno("", "SR", 18); //获取兑会员换物品单号
                    // Unlike the exchange branch, the header date here is cut to the day, and the
                    // line, stock and ledger dates below inherit that midnight value.
                    GiftUseh.XF_TXDATE = Tx_Date.Date;
                    GiftUseh.XF_TXTYPE = "SR";
                    Ls_DocNo = GiftUseh.XF_DOCNO;
                    Sql.AddRange(TransFactory.EB_ITEM_GIFTUSEH_Create(GiftUseh));
                    foreach (EB_ITEM_GIFTUSEITEM item in List)
                    {
                        itemH = item;
                        itemH.XF_DOCNO = GiftUseh.XF_DOCNO;
                        itemH.XF_STORECODE = GiftUseh.XF_STORECODE;
                        itemH.XF_TXDATE = GiftUseh.XF_TXDATE;
                        itemH.EB_ID = EB_CORE.Helper.GetSingleUniqueKey(false);
                        var libitems = Transform.ToList<EB_ITEM_LIBRARY>(ds.GetTable(@"select * from EB_ITEM_LIBRARY where xf_itemno = ? or eb_barcode = ?", new List<dsParams> { new dsParams("XF_ITEMNO", itemH.XF_ITEMNO), new dsParams("EB_BARCODE", itemH.XF_ITEMNO) }), null).FirstOrDefault();
                        Validation.CheckExp(libitems == null, string.Format("不存在编号为 {0} 的物品", itemH.XF_ITEMNO), "11022");
                        itemH.XF_ITEMNO = libitems.XF_ITEMNO;
                        // Only lines taking goods out are checked against the limit and price.
                        // Here XF_BONUS and XF_AMOUNT are compared with the per-unit library price
                        // times the quantity, which treats the line value as a total for the line.
                        if (itemH.XF_QTY > 0)
                        {
                            decimal qty = 0;
                            decimal.TryParse(ds.GetStringValue(@"select sum(t.xf_qty) QTY from EB_ITEM_GIFTUSEH v left join eb_item_giftuseitem t on v.xf_docno = t.xf_docno and v.xf_storecode = t.xf_storecode and v.xf_txdate = t.xf_txdate where v.xf_vipcode= ? and t.xf_itemno=? and v.xf_storecode = ?",
                               new List<dsParams> { new dsParams("XF_VIPCODE", GiftUseh.XF_VIPCODE), new dsParams("XF_ITEMNO", itemH.XF_ITEMNO), new dsParams("XF_STORECODE", GiftUseh.XF_STORECODE) }), out qty);
                            Validation.CheckExp((libitems.XF_MAXEXCHANGE - qty - itemH.XF_QTY < 0), string.Format("编号为 {0} 的物品还可以兑换 {1} 个，已超过最大兑换次数\r\n", itemH.XF_ITEMNO, (libitems.XF_MAXEXCHANGE - qty).ToString("N")), "11019");
                            Validation.CheckExp(itemH.XF_TYPE == "0" && itemH.XF_BONUS < libitems.XF_BONUS * itemH.XF_QTY, "兑换积分不足", "11020");
                            Validation.CheckExp(itemH.XF_TYPE == "1" && itemH.XF_AMOUNT < libitems.EB_AMOUNT * itemH.XF_QTY, "兑换金额不足", "11021");
                            Validation.CheckExp(itemH.XF_TYPE == "1" && itemH.XF_BONUS < libitems.EB_BONUS * itemH.XF_QTY, "兑换积分不足", "11020");
                        }
                        // The movement type follows the sign of each line. Example: qty −2 with
                        // bonus 50 gives "SR", XF_QTY 2 and XF_BONUS |50| × 2 = 100. Qty 1 with
                        // bonus 50 gives "SA", XF_QTY −1 and XF_BONUS −50. Math.Abs keeps a bonus
                        // sent as negative from flipping the sign twice.
                        var itemDM = new EB_ITEM_ITEMDM
                        {
                            XF_DOCNO = itemH.XF_DOCNO,
                            XF_TXTYPE = itemH.XF_QTY > 0 ? "SA" : "SR",
                            XF_PLU = itemH.XF_ITEMNO,
                            XF_TXDATE = GiftUseh.XF_TXDATE,
                            XF_BONUS = Math.Abs(itemH.XF_BONUS) * -itemH.XF_QTY,
                            XF_AMT = Math.Abs(itemH.XF_AMOUNT) * -itemH.XF_QTY,
                            XF_QTY = -itemH.XF_QTY,
                            XF_COST = 0,  //计算成本up
                            XF_COSTCENTER = "C01",//存入成本中心
                            XF_ITEMLOTNUM = "*",
                            XF_POSTDATE = Tx_Date,
                            EB_LASTMODIFYBY = GiftUseh.EB_LASTMODIFYBY,
                            XF_USERID = GiftUseh.EB_LASTMODIFYBY,
                            XF_STORECODE = GiftUseh.XF_STORECODE,
                            EB_CREATEBY = GiftUseh.EB_LASTMODIFYBY,
                            XF_STYLE = itemH.XF_ITEMNO
                        };
                        Sql.AddRange(GPool(itemDM));

                        Sql.AddRange(TransFactory.EB_ITEM_GIFTUSEITEM_Create(itemH));
                        // Totals are read back from the movement record, so they carry the same
                        // signs and values that were written to stock.
                        totalBonus += itemDM.XF_BONUS;   //计算总积分
                        totalAmount += itemDM.XF_AMT;//计算总金额
                    }
                    //会员积分异动
                    XF_BONUSLEDGER BonusLedger = new XF_BONUSLEDGER()
                    {
                        XF_VIPCODE = GiftUseh.XF_VIPCODE,
                        XF_TXDATE = GiftUseh.XF_TXDATE.Date,
                        XF_ACTION = "C",
                        XF_AMOUNT = totalAmount,
                        XF_BONUS = totalBonus,
                        XF_DOCNO = Ls_DocNo,
                        EB_MALLID = GiftUseh.XF_MALLID,
                        EB_STOREID = GiftUseh.XF_STORECODE,
                        XF_TILLID = TillId,
                        XF_TXDATETIME = GiftUseh.XF_TXDATE,
                        EB_CREATEBY = GiftUseh.EB_CREATEBY,
                        EB_LASTMODIFYBY = GiftUseh.EB_LASTMODIFYBY,
                        XF_PARENT_DOCNO = GiftUseh.XF_PARENTNO,
                        XF_SOURCE_ID = SourceId,
                        XF_BONUSLEDGERID = BonusLedgerId,
                    };
                    Sql.AddRange(BonusLogic.BonusPool_Manage(BonusLedger, EntryInfo));
                }
                // Sums the member's unexpired bonus pool as of now. The batch has not run yet, so
                // this is the balance before the change, and adding totalBonus predicts the
                // balance afterwards. Example: a pool of 1000 and a total of −300 give CBonus
                // "700". An empty result counts as 0.
                var bonusPoolText = ds.GetStringValue(@"select sum(xf_bonus) from XF_BONUSPOOL where  eb_expirydate>? and xf_vipcode=?", new List<dsParams>() { new dsParams("eb_expirydate", DateTime.Now), new dsParams("xf_vipcode", GiftUseh.XF_VIPCODE) });
                decimal bonusPool = (string.IsNullOrEmpty(bonusPoolText)) ? 0 : Convert.ToDecimal(bonusPoolText);
                CBonus = (bonusPool + totalBonus).ToString();
            }
            // The return value is the signed bonus total: negative for an exchange, positive for a
            // return, and 0 when no member was found or no branch ran.
            return totalBonus;
        }

        /// <summary>
        /// 物品下账方法
        /// </summary>
        /// <param name="LoanNo">单据号</param>
        /// <param name="ItemNo">物品号</param>
        /// <param name="Store">店铺号</param>
        /// <param name="User">操作人</param>
        /// <param name="Type">True为sa单  False为sr单</param>
        /// <returns>Sql</returns>
        public static List<TransParams> Item_Loan(string LoanNo, string ItemNo, string Store, string User, bool Type)
        {
            // Item_Loan builds the movement statements for lending or taking back a single unit;
            // it does not execute them.
            DataAccess ds = DBHelper.dataaccess;
            // Looks for an active item with positive stock under the given item number and store.
            // The table is only checked for null, and its rows are not used to build the movement.
            DataTable dt = ds.GetTable(@"SELECT
                                                    l.* FROM
                                                    eb_item_library l 
                                                    INNER JOIN xf_v_qoh vq ON vq.xf_plu= l.xf_itemno
                                                WHERE
                                                    l.xf_status =1
                                                    AND vq.xf_qoh>0 and xf_itemNo=? and xf_storecode=?", new List<dsParams> { new dsParams("", ItemNo), new dsParams("", Store) });
            Validation.CheckExp(dt == null, "无可租借物品", "11025");
            var sql = new List<TransParams>(); //创建新的空array列表
            string Type_TxType = "SA";
            int QTy = -1;
            // Type true lends out, with "SA" and quantity −1 taking one unit from stock. False
            // takes it back, with "SR" and +1. Bonus, amount and cost are zero because a loan
            // moves stock without touching points.
            if (!Type)
            {
                Type_TxType = "SR";
                QTy = 1;
            }
            sql.AddRange(GPool(new EB_ITEM_ITEMDM
            {
                XF_DOCNO = LoanNo,
                XF_TXTYPE = Type_TxType,
                XF_PLU = ItemNo,
                XF_TXDATE = DateTime.Now,
                XF_BONUS = 0,
                XF_AMT = 0,
                XF_QTY = QTy,
                XF_COST = 0,  //计算成本up
                XF_COSTCENTER = "C01",//存入成本中心
                XF_ITEMLOTNUM = "*",
                XF_POSTDATE = DateTime.Now,
                EB_LASTMODIFYBY = User,
                XF_USERID = User,
                XF_STORECODE = Store,
                EB_CREATEBY = User,
                XF_STYLE = ItemNo
            }));
            return sql;
        }

        /// <summary>
        /// 出库流水账 清扫明细
        /// </summary>
        /// <param name="DM"></param>
        /// <returns></returns>
        public static List<TransParams> GPool(EB_ITEM_ITEMDM DM)
        {
            // GPool returns the statement list for one stock movement and changes nothing itself.
            // A null movement gives an empty list.
            List<TransParams> sqls = new List<TransParams>();
            if (DM == null)
                return sqls;
            // The stock lock check runs first, so a locked period stops the movement before any
            // row is read.
            CheckLock(DM.XF_TXDATE);
            DataAccess ds = DBHelper.dataaccess;
            // Reads the current stock record for this store and item. Because queued statements
            // have not run, two movements of the same item in one batch would each see the same
            // starting quantity.
            EB_ITEM_ITEMEXT ieTable = Transform.ToList<EB_ITEM_ITEMEXT>(ds.GetTable(@"select * from EB_ITEM_ITEMEXT where xf_storecode = ? and xf_plu = ?",new List<dsParams> { new dsParams("XF_STORECODE", DM.XF_STORECODE), new dsParams("XF_ITEMNO", DM.XF_PLU) }), null).FirstOrDefault();
            // Only cost adjustments ("CA") may have zero quantity, because they change value and
            // not count.
            Validation.CheckExp(DM.XF_TXTYPE != "CA" && DM.XF_QTY == 0, string.Format("货品 {0} 数量不可为零", DM.XF_PLU), "11018");
            if (DM.XF_TXTYPE == "CA")
            {
                // For a cost adjustment, picks the newest cost balance of the style dated on or
                // before the movement, meaning no later balance exists up to that date. If none
                // exists, it falls back to the stock record, and then to 0.
                var ele = Transform.ToList<EB_ITEM_COSTBAL>(ds.GetTable(@"select * from EB_ITEM_COSTBAL bal where xf_baldate <= ? and not exists (select 1 from EB_ITEM_COSTBAL where xf_style = bal.xf_style and xf_baldate > bal.xf_baldate and xf_baldate <= ?) and xf_style = ?",
                     new List<dsParams> { new dsParams("XF_BALDATE", DM.XF_TXDATE), new dsParams("XF_BALDATE", DM.XF_TXDATE), new dsParams("XF_STYLE", DM.XF_STYLE) }), null).FirstOrDefault();
                var bal = ele == null ? ieTable == null ? 0 : ieTable.XF_AUCOST : ele.XF_AUCOST;
                var qty = ele == null ? ieTable == null ? 0 : ieTable.XF_QOH : ele.XF_QTY;
                // XF_COST enters as the new unit cost and leaves as the value change. Example: new
                // cost 12, balance cost 10 and 5 on hand give (12 − 10) × 5 = 10.
                DM.XF_COST = (DM.XF_COST - bal) * qty;
            }
            if (ieTable != null)
            {
                // Outgoing movements must not take more than the quantity on hand, and a negative
                // cost must not be larger than the stock value, meaning average cost times
                // quantity on hand.
                if (DM.XF_QTY < 0)
                {
                    Validation.CheckExp(ieTable.XF_QOH < -DM.XF_QTY, string.Format("物品 {0} 库存不足", DM.XF_PLU), "11007");
                    Validation.CheckExp(DM.XF_COST < 0 && -DM.XF_COST > ieTable.XF_AUCOST * ieTable.XF_QOH, string.Format("编号为 {0} 的物品成本大于库存成本", DM.XF_PLU), "11017");
                }
                // The in-memory record is changed and queued as an update. For example, 10 on hand
                // and a movement of −3 queue 7.
                ieTable.XF_QOH += DM.XF_QTY;
                sqls.Add(ieTable.GetUpdateTransParam());
            }
            else
            {
                // When no stock record exists, only incoming goods are accepted. A new record is
                // created with the movement as its opening quantity.
                Validation.CheckExp(DM.XF_QTY < 0, string.Format("物品 {0} 库存不足", DM.XF_PLU), "11007");
                ieTable = new EB_ITEM_ITEMEXT
                {
                    EB_CREATEBY = DM.EB_CREATEBY,
                    EB_LASTMODIFYBY = DM.EB_CREATEBY,
                    XF_PLU = DM.XF_PLU,
                    XF_STYLE = DM.XF_STYLE,
                    XF_DLFLAG = "1",
                    XF_QOH = DM.XF_QTY,
                    XF_STORECODE = DM.XF_STORECODE,
                    XF_AUCOST = DM.XF_QTY == 0 ? 0 : DM.XF_COST / DM.XF_QTY,
                    XF_COSTCENTER = DM.XF_COSTCENTER,
                    XF_ITEMLOTNUM = DM.XF_ITEMLOTNUM,
                };
                // A status row for the same store and item is inserted next to the new stock
                // record.
                sqls.AddRange(CRMCommon.OperationSQLTrans<EB_ITEM_ITEMEXTSTAT>(new EB_ITEM_ITEMEXTSTAT
                {
                    XF_STORECODE = DM.XF_STORECODE,
                    XF_PLU = DM.XF_PLU,
                    XF_STYLE = DM.XF_STYLE,
                    XF_DLFLAG = "1",
                    XF_LASTMODBY = DM.EB_LASTMODIFYBY,
                }, OperationEnum.Create));
                sqls.AddRange(CRMCommon.OperationSQLTrans<EB_ITEM_ITEMEXT>(ieTable, OperationEnum.Create));
            }
            // A missing supplier code is taken from the item library before the movement row is
            // inserted.
            if (string.IsNullOrEmpty(DM.XF_SUPPCODE))
                DM.XF_SUPPCODE = ds.GetStringValue(@"select xf_suppcode from EB_ITEM_LIBRARY where xf_itemno = ?", new List<dsParams> { new dsParams("XF_ITEMNO", DM.XF_PLU) });
            sqls.AddRange(CRMCommon.OperationSQLTrans<EB_ITEM_ITEMDM>(DM, OperationEnum.Create));
            // Reads the store's cost-center balance dates to see whether balances were already
            // worked out past this movement's date.
            var tx_stkh = Transform.ToList<EB_ITEM_MOVSTATLOC>(ds.GetTable(@"select * from EB_ITEM_MOVSTATLOC where xf_costcenter = ? and xf_storecode = ?", new List<dsParams> { new dsParams("XF_COSTCENTER", DM.XF_COSTCENTER), new dsParams("XF_STORECODE", DM.XF_STORECODE) }), null).FirstOrDefault();
            if (tx_stkh != null)
            {
                // A backdated movement, one dated before the last cost or quantity balance date,
                // moves those dates back: the modify dates to the movement day and the update
                // dates to the day before. Example: a movement on day D sets the update dates to D
                // − 1, so balances from D onward are worked out again.
                if (
                  tx_stkh.XF_COSTBALLASTMODIFY > DM.XF_TXDATE.Date ||
                  tx_stkh.XF_QOHBALLASTUPDATE > DM.XF_TXDATE.Date
                  )
                {
                    sqls.Add(new TransParams("update EB_ITEM_MOVSTATLOC set XF_COSTBALLASTMODIFY = ?, XF_COSTBALLASTUPDATE = ?, XF_QOHBALLASTMODIFY = ?, XF_QOHBALLASTUPDATE = ?, XF_LASTAUCOSTDATE = ? where xf_costcenter = ? and xf_storecode = ?",
                        new List<dsParams> { new dsParams("XF_COSTBALLASTMODIFY", DM.XF_TXDATE.Date),
                            new dsParams("XF_COSTBALLASTUPDATE", DM.XF_TXDATE.AddDays(-1).Date),
                            new dsParams("XF_QOHBALLASTMODIFY", DM.XF_TXDATE.Date),
                            new dsParams("XF_QOHBALLASTUPDATE", DM.XF_TXDATE.AddDays(-1).Date),
                            new dsParams("XF_LASTAUCOSTDATE", DM.XF_TXDATE.AddDays(-1).Date),
                            new dsParams("XF_COSTCENTER", DM.XF_COSTCENTER),
                            new dsParams("XF_STORECODE", DM.XF_STORECODE)
                        }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
                }
            }
            return sqls;
        }

        /// <summary>
        /// 物品类兑换礼品
        /// </summary>
        /// <param name="Gift">兑换主表</param>
        /// <param name="Items">兑换物品表集合</param>
        /// <returns></returns>
        public static bool Item_Exchange(this EB_ITEM_GIFTUSEH Gift, List<EB_ITEM_GIFTUSEITEM> Items)
        {
            Validation.CheckExp(Gift == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "gift"), "1009");
            Validation.CheckExp(Items == null || !(Items.Count > 0), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "items"), "1009");
            // Lines with the same item number are merged into the first line of each group, with
            // its quantity replaced by the group's sum, so limit and stock checks see one combined
            // quantity per item. Other fields of the later lines are dropped.
            Items = Items.GroupBy(a => a.XF_ITEMNO).Select(s => { var first = s.FirstOrDefault(); first.XF_QTY = s.Sum(o => o.XF_QTY); return first; }).ToList();
            DataAccess ds = DBHelper.dataaccess;
            string intergral = "0";
            string docNo = "";
            List<TransParams> sqls = new List<TransParams>();
            // The lock is keyed per member, so exchanges for one member run one at a time from the
            // checks through execution, while different members do not block each other.
            lock (common.GetLocker("Gift_" + Gift.XF_VIPCODE))
            {
                // Uses the defaults for channel, ticket flag and source. The document number and
                // balance written back by ref are not returned; only success or failure comes
                // back.
                Gift_Operate(Gift, Items, ref docNo, ref intergral, ref sqls);
                // The whole batch runs through one TransRunQuery call. A false result is reported
                // as a failed exchange.
                Validation.CheckExp(!ds.TransRunQuery(sqls, CommandType.Text), "兑换失败", "110116");
            }
            return true;
        }

        public static void CheckPC(string StoreCode, DateTime TxDate)
        {
            DataAccess ds = DBHelper.dataaccess;
            DateTime blDate;
            // Reads the latest stock-count date with status '30' for the store, formatted as text.
            // With no such count, the text does not parse and no check is made.
            if (DateTime.TryParse(ds.GetStringValue(@"select " + SqlParse.DateToChar("max(xf_stkdate)", "YYYY-MM-DD") + @" XF_STKDATE from EB_ITEM_STKIMGH where xf_status = '30' and xf_storecode = ?", new List<dsParams> { new dsParams("XF_STORECODE", StoreCode) }), out blDate))
            {
                // If the last count is on day D, any transaction dated D or earlier is refused,
                // since the counted stock for those days is already settled.
                Validation.CheckExp(TxDate.Date <= blDate, string.Format("{0} 库存已经过盘点，不可操作", blDate.ToString("yyyy-MM-dd")), null);
            }

        }

        public static void CheckVIP(DataAccess Ds, string VipCode, string MallId)
        {
            // The member must exist without the delete flag and have XF_ACTIVE set to "1".
            XF_VIP vip = Transform.ToList<XF_VIP>(Ds.GetTable(@"select * from XF_VIP where eb_isdelete = '0' and xf_vipcode = ?", new List<dsParams> { new dsParams("XF_VIPCODE", VipCode) }), null).FirstOrDefault();
            Validation.CheckExp(vip == null, "不是有效会员", "2001");
            Validation.CheckExp(vip.XF_ACTIVE != "1", "不是有效会员", "2001");
            // The member's card must be in the circle of the given mall, found through eb_mall's
            // circle id.
            XF_VIPCARDLIST card = Transform.ToList<XF_VIPCARDLIST>(Ds.GetTable(@"select * from XF_VIPCARDLIST where xf_vipcode=? and EB_CIRCLEID=(select eb_circleid from eb_mall where eb_mallid=?)", new List<dsParams> { new dsParams("XF_VIPCODE", vip.XF_VIPCODE), new dsParams("XF_MALLID", MallId)}), null).FirstOrDefault();
            Validation.CheckExp(card == null, "不是有效会员", "2001");
            XF_VIPGRADE grade = Transform.ToList<XF_VIPGRADE>(Ds.GetTable(@"select * from xf_vipgrade where xf_grade = ?", new List<dsParams> { new dsParams("XF_GRADE", card.XF_GRADE) }), null).FirstOrDefault();
            // A grade whose XF_STANDARDAMT reads "InternalStaff" in any letter case marks staff,
            // who may not exchange gifts. A missing grade row passes.
            Validation.CheckExp(grade != null && string.Equals(grade.XF_STANDARDAMT.ToString(), "InternalStaff", StringComparison.CurrentCultureIgnoreCase), "内部员工不可兑换礼品", "11015");
        }

        public static void CheckLock(DateTime TxDate)
        {
            DataAccess ds = DBHelper.dataaccess;
            // Any lock row dated before TxDate with EB_ISUNLOCK '1' makes this throw. With no such
            // row the query returns nothing and the check passes.
            if (!string.IsNullOrEmpty(ds.GetStringValue(@"select 1 from EB_ITEM_STOCKLOCK where xf_txdate < ? and EB_ISUNLOCK = '1'", new List<dsParams> { new dsParams("XF_TXDATE", TxDate) })))
                throw new Exception("库存已锁定，不可更改");
        }

        /// <summary>
        /// 查询需要调整的物品信息
        /// </summary>
        /// <param name="Id">调价单号：需传输已经保存(保存到临时表的单号)</param>
        /// <returns></returns>
        public static Item_QueryModel GetAdjInfo(string Id)
        {
            Item_QueryModel MyResult = new Item_QueryModel();
            DataAccess ds = DBHelper.dataaccess;
            // The detail query runs at once, but its rows are only kept when the header exists.
            DataTable dt = ds.GetTable(@"select ly.xf_itemdesci,qd.* from EB_ITEM_qtyadjd  qd LEFT JOIN  eb_item_library ly on ly.xf_itemno=qd.xf_plu where XF_QTYADJNO=?", new List<dsParams> { new dsParams("", Id) });
            // The header is loaded by adjustment number, and the detail rows are converted to
            // VIEW_ITEM_QTYADJD only when it is found.
            MyResult.MianInfo = new EB_ITEM_QTYADJH { XF_QTYADJNO = Id }.GetRecordByField();
            if (MyResult.MianInfo != null) MyResult.EtailedList = Transform.ToList<VIEW_ITEM_QTYADJD>(dt, null);
            return MyResult;
        }

        /// <summary>
        /// 查询对物品调价时 根据该物品下的所有店铺的总最新移动平均成本价
        /// </summary>
        /// <param name="Id">单号</param>
        /// <returns></returns>
        public static Item_QueryModel GetCostAdjInfo(string Id)
        {
            Item_QueryModel MyResult = new Item_QueryModel();
            DataAccess ds = DBHelper.dataaccess;
            MyResult.MianInfo = new EB_ITEM_COSTADJH { XF_COSTADJNO = Id }.GetRecordByField();
            if (MyResult.MianInfo != null)
            {
                // Each detail line is joined with the library's average cost and with stock on
                // hand at the header's local store. The quantity goes out as XF_ADJQTY.
                MyResult.EtailedList = ds.GetTable(@"select cd.XF_PLU,cd.XF_ADJVALUE as XF_ADJVALUE,l.xf_itemdesci as  XF_ITEMDESCI,l.xf_aucost as XF_AUCOST," + EBLibrary.SqlParse.SqlParse.IsNull("vq.xf_qoh") + @" as XF_ADJQTY
                                                from EB_ITEM_COSTADJD cd 
                                                left join eb_item_costadjh ch on ch.xf_costadjno=cd.XF_COSTADJNO
                                                left join eb_item_library l on l.XF_ITEMNO=cd.xf_plu
                                                left JOIN xf_v_qoh vq on vq.xf_plu=cd.xf_plu and vq.xf_storecode=ch.xf_localstorecode where ch.XF_COSTADJNO=?", new List<dsParams> { new dsParams("", Id) });
            }
            return MyResult;
        }

        /// <summary>
        /// 查询根据入库单查物品入库信息
        /// </summary>
        /// <param name="GtNo">入库单号</param>
        /// <returns></returns>
        public static Item_QueryModel GetGTHInfo(string GtNo)
        {
            Item_QueryModel MyResult = new Item_QueryModel();
            DataAccess ds = DBHelper.dataaccess;
            // The inner join with supplier tax rates means a receipt whose supplier has no rate
            // row gets no header. The header comes from the first row only.
            DataTable dt = ds.GetTable(@"select sp.xf_inputvat,gth.* from EB_ITEM_GTH gth join eb_item_supptaskrate sp on sp.xf_suppcode=gth.xf_suppcode  where gth.xf_gtno=? ", new List<dsParams> { new dsParams("", GtNo) });
            if (dt != null && dt.Rows.Count > 0) MyResult.MianInfo = new
            {
                INPUTVAT = dt.Rows[0]["XF_INPUTVAT"],
                GTStoreCode = dt.Rows[0]["XF_GTSTORECODE"],
                GtNo = dt.Rows[0]["XF_GTNO"],
                GtTime = dt.Rows[0]["XF_GTDATE"],
                LastModify_Datetime = dt.Rows[0]["EB_LASTMODIFY_DATETIME"],
                LastModifyBy = dt.Rows[0]["EB_LASTMODIFYBY"],
                VERSION = dt.Rows[0]["XF_VERSION"],
                SuppCode = dt.Rows[0]["XF_SUPPCODE"],
            };
            // The detail query runs even without a header. Unit cost is total cost over quantity,
            // and it is null when the quantity is 0. Tax is total cost minus the untaxed cost. The
            // VAT rate is the supplier rate whose effect date equals the receipt date.
            MyResult.EtailedList = ds.GetTable(string.Format(@"select ebext1.XF_PLU, 
                                                      ebext1.XF_QTY,  
                                                      (case when ebext1.XF_QTY <> 0 then  ebext1.XF_SUPPTTLCOST / ebext1.XF_QTY end) XF_SUPPTTLCOST, 
                                                      ebext1.XF_ITEM_PRICE, 
                                                      ebext2.xf_itemdesci,   
                                                      ebext3.xf_qoh,        
                                                      ebext1.xf_notaxsuppucost,{0} as xf_inputvat,
                                                      ebext1.XF_SUPPTTLCOST-xf_notaxsuppucost taxamount
                                                  from eb_item_gtitem ebext1 
                                                  left join eb_item_library ebext2 on ebext1.xf_plu = ebext2.xf_itemno 
                                                  left join xf_v_qoh ebext3 on ebext1.xf_plu = ebext3.xf_plu and ebext1.xf_gtstorecode = ebext3.xf_storecode
                                                  left join eb_supplier sp on sp.eb_supplier_id=ebext2.xf_suppcode
                                                  left join eb_item_supptaskrate supp on supp.xf_suppcode=sp.eb_supplier_id and ebext1.XF_GTDATE=supp.xf_effectdate where ebext1.XF_GTNO=?", EBLibrary.SqlParse.SqlParse.IsNull("supp.xf_inputvat")), new List<dsParams> { new dsParams("", GtNo) });
            return MyResult;
        }

        /// <summary>
        /// 查询根据调拨单查物品调拨信息
        /// </summary>
        /// <param name="OutNo">调拨单号</param>
        /// <returns></returns>
        public static Item_QueryModel GetTOHInfo(string OutNo)
        {
            DataAccess ds = DBHelper.dataaccess;
            Item_QueryModel MyResult = new Item_QueryModel();
            MyResult.MianInfo = new EB_ITEM_TRFOUTH { XF_TRFOUTNO = OutNo }.GetRecordByField();
            // Each outgoing line gets stock at the sending store and a value of original quantity
            // times library average cost.
            if (MyResult.MianInfo != null) MyResult.EtailedList = ds.GetTable(@"select  outd.*,   l.xf_itemno,  l.xf_itemdesci, vq.xf_qoh, l.xf_aucost, outd.xf_orgoutqty*l.xf_aucost as total from EB_ITEM_TRFOUTD outd  
                                            left join eb_item_library l on l.xf_itemno=outd.xf_plu
                                            left join xf_v_qoh vq on vq.xf_plu=l.xf_itemno AND vq.xf_storecode=outd.xf_trfoutstore where outd.XF_TRFOUTNO=?", new List<dsParams> { new dsParams("", OutNo) });
            return MyResult;
        }

        /// <summary>
        /// 查询根据调拨单查物品调拨信息
        /// </summary>
        /// <param name="InNo">调拨单号</param>
        /// <returns></returns>
        public static Item_QueryModel GetTINInfo(string InNo)
        {
            DataAccess ds = DBHelper.dataaccess;
            Item_QueryModel MyResult = new Item_QueryModel();
            // Only detail lines are returned. MianInfo stays unset, and the value column is
            // average cost times original quantity.
            DataTable dt = ds.GetTable(@"SELECT td.xf_plu,l.xf_itemdesci,l.xf_aucost,td.xf_orginqty,l.xf_aucost*td.xf_orginqty as sumaucost FROM eb_item_trfind td
                                    left join eb_item_library l on l.xf_itemno=td.xf_plu where td.xf_trfinno=? ", new List<dsParams> { new dsParams("", InNo) });
            MyResult.EtailedList = dt;
            return MyResult;
        }

        public static ItemTreeModel GetItemGroup()
        {
            string sql = @"select * from EB_ITEM_GROUP  ";
            List<dsParams> ds = new List<dsParams>() {
               
            };
            // Every tree node gets the same icon class through this extra field.
            Dictionary<string, Func<EB_ITEM_GROUP, string>> Another = new Dictionary<string, Func<EB_ITEM_GROUP, string>>() {
                {"iconCls", o=>"x-fa fa-envelope" },//图标设置
            };
            var dt = DBHelper.dataaccess.GetTable(sql, ds);
            // Builds the group tree from code, parent code, description and sequence, starting at
            // "root". Groups whose parent chain does not lead to it are left out of the tree.
            return Public.ToTree(Transform.ToList<EB_ITEM_GROUP>(dt, null), o => o.XF_GROUP, o => o.XF_PARENT_CODE, o => o.XF_DESC, o => o.XF_SEQ.ToString(), "root", "root", false, null, Another);
        }

        /// <summary>
        /// 查询GR单
        /// </summary>
        /// <param name="GrNo">GR单</param>
        /// <returns></returns>
        public static Item_QueryModel GetGRinfo(string GrNo)
        {
            DataAccess ds = DBHelper.dataaccess;
            Item_QueryModel MyResult = new Item_QueryModel();
            // Joins each receipt with the supplier's latest rate effective today. MySQL finds that
            // row by comparing a supplier-and-date key with the newest dated row, and other
            // databases use row_number over the supplier ordered by newest date.
            DataTable dt = ds.GetTable(@"select gh.*,sk.xf_inputvat from eb_item_grh gh left join  " + (DBHelper.dataaccess.DBType == "MYSQL" ?
                "(select * from eb_item_supptaskrate skt where concat(xf_suppcode,'|',xf_effectdate)=(select concat(xf_suppcode,'|',xf_effectdate) from eb_item_supptaskrate where xf_effectdate<=now() and xf_suppcode=skt.xf_suppcode order by xf_effectdate desc limit 0,1)) " :
                "(select * from ( select row_number()over(partition by sk.xf_suppcode order by sk.xf_effectdate desc) as row_index,sk.*  from eb_item_supptaskrate sk where sk.xf_effectdate<=sysdate) sk where row_index=1) ") + " sk  on sk.xf_suppcode=gh.xf_suppcode AND sk.xf_effectdate<=" + EBLibrary.SqlParse.SqlParse.GetToday() + " where gh.XF_GRNO=?", new List<dsParams> { new dsParams("", GrNo) });
            if (dt != null && dt.Rows.Count > 0)
            {
                MyResult.MianInfo = new
                {
                    GrtStore = dt.Rows[0]["XF_GRSTORECODE"],
                    XF_GRNO = dt.Rows[0]["XF_GRNO"],
                    XF_GRDATE = dt.Rows[0]["XF_GRDATE"],
                    XF_SUPPCODE = dt.Rows[0]["XF_SUPPCODE"],
                    XF_CONFIRMDATE = dt.Rows[0]["XF_CONFIRMDATE"],
                    XF_CONFIRMBY = dt.Rows[0]["XF_CONFIRMBY"],
                    XF_UNCONFIRMDATE = dt.Rows[0]["XF_UNCONFIRMDATE"],
                    XF_UNCONFIRMBY = dt.Rows[0]["XF_UNCONFIRMBY"],
                    XF_STATUS = dt.Rows[0]["XF_STATUS"],
                    XF_VERSION = dt.Rows[0]["XF_VERSION"],
                    CDate = dt.Rows[0]["EB_CREATE_DATETIME"],
                    CBy = dt.Rows[0]["EB_CREATEBY"],
                    MDate = dt.Rows[0]["EB_LASTMODIFY_DATETIME"],
                    MBy = dt.Rows[0]["EB_LASTMODIFYBY"],
                    INPUTVAT = dt.Rows[0]["XF_INPUTVAT"]
                };
            }
            if (MyResult.MianInfo != null)
            {
                // Line value is quantity times item cost. Tax is that value times VAT percent ×
                // 0.01, and the untaxed amount is the difference. Example: 10 units at 5 with 13
                // VAT give 50, 6.5 and 43.5.
                MyResult.EtailedList = ds.GetTable(@"select gm.xf_plu,gm.xf_intrqty,gm.xf_itemttlcost,l.xf_itemdesci,l.xf_aucost,(gm.xf_intrqty*gm.xf_itemttlcost)-(gm.xf_intrqty*gm.xf_itemttlcost)*(sk.xf_inputvat*0.01) NOTTAXAMOUNT,(gm.xf_intrqty*gm.xf_itemttlcost)*(sk.xf_inputvat*0.01) TAX ,(gm.xf_intrqty*gm.xf_itemttlcost) TAXAMOUNT from eb_item_gritem gm 
                    left join eb_item_library l on l.xf_itemno=gm.xf_plu
                    left join eb_item_grh gh on gh.xf_grno=gm.xf_grno
                    left join " + (DBHelper.dataaccess.DBType == "MYSQL" ?
                "(select * from eb_item_supptaskrate skt where concat(xf_suppcode,'|',XF_EFFECTDATE)=(select concat(xf_suppcode,'|',XF_EFFECTDATE) from eb_item_supptaskrate where xf_effectdate<=now() and xf_suppcode=skt.xf_suppcode order by xf_effectdate desc limit 0,1)) sk " :
                "(select * from ( select row_number()over(partition by sk.xf_suppcode order by sk.xf_effectdate desc) as row_index,sk.*  from eb_item_supptaskrate sk) sk where row_index=1) sk ") + " on  sk.xf_suppcode=gh.xf_suppcode  where gm.XF_GRNO=?", new List<dsParams> { new dsParams("", GrNo) });
            }
            return MyResult;
        }

        /// <summary>
        /// 查询盘点单物品信息
        /// </summary>
        /// <param name="StkNo">盘点单号</param>
        /// <returns></returns>
        public static Item_QueryModel GetStkInfo(string StkNo)
        {

            DataAccess ds = DBHelper.dataaccess;
            Item_QueryModel MyResult = new Item_QueryModel();
            MyResult.MianInfo = new EB_ITEM_STKIMGH { XF_STKNO = StkNo }.GetRecordByField();
            if (MyResult.MianInfo != null)
            {
                // Gap quantity and gap amount are absolute values, so a surplus and a shortage of
                // the same size look alike. Example: 8 counted against 10 on hand at average cost
                // 3 gives 2 and 6. Items with no stock row drop out because of the inner join.
                MyResult.EtailedList = ds.GetTable(@"select st.xf_plu,l.xf_itemdesci,st.xf_cntqty,vq.xf_qoh as XF_QTY,
                                                        abs(st.xf_cntqty-vq.xf_qoh) as GapQTY,l.xf_aucost as XF_ITEM_PRICE,abs((st.xf_cntqty-vq.xf_qoh)*l.xf_aucost)as GapAmount
                                                from eb_item_stkcnt st
                                                left join eb_item_library l on l.xf_itemno=st.xf_plu
                                                inner join xf_v_qoh vq on vq.xf_plu=st.xf_plu and  vq.xf_storecode=st.xf_storecode where st.xf_stkno=?", new List<dsParams> { new dsParams("", StkNo) });
            }
            return MyResult;
        }

        /// <summary>
        /// 查询店铺有库存的可兑换物品
        /// </summary>
        /// <param name="StoreCode">查询店铺编号</param>
        /// <returns>datatable</returns>
        public static DataTable GetItemList(string StoreCode)
        {
            Validation.CheckExp(string.IsNullOrEmpty(StoreCode), "店铺编号不可为空", "9003");
            DataAccess ds = DBHelper.dataaccess;
            // Lists library items with a non-negative bonus and positive stock at the store,
            // sorted by description. Each is tagged as type '0' with amount 0, so the list offers
            // bonus-only exchanges.
            DataTable dt = ds.GetTable(@"SELECT ebext1.XF_ITEMNO,ebext1.XF_ITEMDESCI,ebext1.XF_BONUS, ebext1.XF_AMOUNT,ebext2.XF_QOH, ebext1.XF_TYPE,ebext1.EB_BARCODE
                                            FROM
                                              (SELECT XF_ITEMNO,XF_ITEMDESCI, XF_BONUS, 0 XF_AMOUNT,'0' XF_TYPE, EB_BARCODE
                                              FROM eb_item_library
                                              WHERE xf_bonus >= 0
                                              ) ebext1
                                            INNER JOIN xf_v_qoh ebext2 ON ebext1.xf_itemno = ebext2.xf_plu where ebext2.xf_storecode = ? and ebext2.xf_qoh > 0 order by ebext1.XF_ITEMDESCI", new List<dsParams> { new dsParams("XF_STORECODE", StoreCode) });
            // An empty result is treated as an error rather than returned as an empty table.
            Validation.CheckExp(dt == null || !(dt.Rows.Count > 0), "未查询到物品库存", "11014");
            return dt;
        }
    }
}
