/*
 * Builds lists of parameterised statements for three things: recording a sale, attaching a member
 * to a sale already on file, and upgrading a member's grade after a sale. None of them runs here,
 * so callers gather the lists into one transaction and commit it themselves. GetSalesTrans writes
 * the header, item and tender rows under one key of date, store, till and document number.
 * UpdateSalesTrans later finds the header by that same key, so both methods derive the store the
 * same way.
 */
using CRM3_0.Model;
using EB_CORE;
using System.Collections.Generic;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.FactoryManage
{
    /// <summary>
    /// 销售记录的事务语句（不执行，由调用端统一提交）
    /// </summary>
    public static class OfferTransCtl
    {
        /// <summary>
        /// 新增销售记录：销售主档、商品明细、付款明细
        /// </summary>
        /// <param name="SalesData">销售数据</param>
        /// <param name="Vip">会员，非会员销售为空</param>
        /// <param name="Bonus">该单所得积分</param>
        /// <param name="SourceId">数据来源</param>
        /// <param name="PhotoPath">小票照片路径</param>
        public static List<TransParams> GetSalesTrans(Vip_SalesData SalesData, Vip_BaseData Vip, decimal Bonus, string SourceId, string PhotoPath)
        {
            List<TransParams> trans = new List<TransParams>();
            // When the contract store code is set, it replaces the store id in every row's key.
            // For example, BscontractStorecode "" with StoreId "S01" gives "S01", while
            // BscontractStorecode "C09" gives "C09".
            string StoreId = string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode;
            // A sale counts as a return only when both the parent document number and the parent
            // store id are non-empty. That decides the "T"/"S" action and whether the parent
            // fields are filled.
            bool IsReturn = !string.IsNullOrEmpty(SalesData.Parent_DocNo) && !string.IsNullOrEmpty(SalesData.Parent_StoreId);

            // XF_VIPCODE stays null for a non-member sale (Vip null). XF_TXDATE keeps only the
            // date part, and the item, tender and update statements reuse it as part of the key.
            XF_TRANSSALESTOTAL Total = new XF_TRANSSALESTOTAL
            {
                XF_TRANSACTIONID = SalesData.TransactionId,
                XF_TXDATE = SalesData.TxDateTime.Date,
                XF_TXDATETIME = SalesData.TxDateTime,
                EB_STOREID = StoreId,
                XF_BSCONTRACTSTORECODE = SalesData.BscontractStorecode,
                XF_TILLID = SalesData.TillId,
                XF_DOCNO = SalesData.DocNo,
                XF_INVOICEID = SalesData.InvoiceId,
                EB_MALLID = SalesData.MallId,
                XF_VIPCODE = Vip == null ? null : Vip.XF_VIP.XF_VIPCODE,
                XF_NETAMOUNT = SalesData.TotalAmount,
                XF_BONUS = Bonus,
                XF_ACTION = IsReturn ? "T" : "S",
                XF_SOURCE_ID = SourceId,
                XF_PHOTOPATH = PhotoPath,
                EB_CREATEBY = SalesData.User
            };
            // Parent fields stay unset for ordinary sales, so only returns link back to an
            // original document.
            if (IsReturn)
            {
                Total.XF_PARENT_TXDATE = SalesData.Parent_TxDateTime.Date;
                Total.XF_PARENT_STOREID = SalesData.Parent_StoreId;
                Total.XF_PARENT_TILLID = SalesData.Parent_TillId;
                Total.XF_PARENT_DOCNO = SalesData.Parent_DocNo;
            }
            trans.Add(Total.GetAddTransParam());

            // Item rows are optional: a null ItemList writes only the header and the tenders.
            if (SalesData.ItemList != null)
            {
                int LineNum = 0;
                foreach (var item in SalesData.ItemList)
                {
                    // Line numbers start at 1 and rise in list order, so three items get 1, 2 and
                    // 3.
                    LineNum++;
                    trans.Add(new XF_TRANSSALESITEM
                    {
                        XF_TXDATE = Total.XF_TXDATE,
                        EB_STOREID = StoreId,
                        XF_TILLID = SalesData.TillId,
                        XF_DOCNO = SalesData.DocNo,
                        EB_LINENUM = LineNum,
                        XF_PLU = item.ItemNo,
                        XF_QTY = item.ItemQty,
                        XF_AMOUNT = item.ItemTotalAmount
                    }.GetAddTransParam());
                }
            }

            // TenderList is enumerated without a null check, so callers must supply a list, even
            // an empty one. Tender rows carry no line number.
            foreach (var tender in SalesData.TenderList)
            {
                trans.Add(new TransParams("insert into xf_transsalestender (XF_TXDATE,EB_STOREID,XF_TILLID,XF_DOCNO,XF_TENDERID,XF_AMOUNT) values (?,?,?,?,?,?)",
                    NH.getParam(Total.XF_TXDATE, StoreId, SalesData.TillId, SalesData.DocNo, tender.TenderId, tender.TenderAmount)));
            }
            return trans;
        }

        /// <summary>
        /// 会员补录销售：已有的非会员销售记录写上会员、积分和来源
        /// </summary>
        public static List<TransParams> UpdateSalesTrans(Vip_SalesData SalesData, Vip_BaseData Vip, decimal Bonus, string SourceId, string PhotoPath)
        {
            string StoreId = string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode;
            // Updates a header written earlier for a non-member sale. Vip must be non-null, and
            // the where clause matches only if the date, derived store, till and document equal
            // those used at insert.
            return new List<TransParams>
            {
                new TransParams("update xf_transsalestotal set XF_VIPCODE=?,XF_BONUS=?,XF_SOURCE_ID=?,XF_PHOTOPATH=? where XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?",
                    NH.getParam(Vip.XF_VIP.XF_VIPCODE, Bonus, SourceId, PhotoPath, SalesData.TxDateTime.Date, StoreId, SalesData.TillId, SalesData.DocNo))
            };
        }

        /// <summary>
        /// 销售引起的会员升级
        /// </summary>
        /// <param name="Vip">会员</param>
        /// <param name="Reason">升级原因（GetUpGrade 返回）</param>
        /// <param name="NewGrade">升级后的等级</param>
        /// <param name="SalesData">销售数据</param>
        public static List<TransParams> UpGradeTrans(Vip_BaseData Vip, string Reason, string NewGrade, Vip_SalesData SalesData)
        {
            // Passes the sale's user and mall and the UpGrade kind to GradeLogic.ChangeGradeTrans.
            // The statements it returns are likewise left for the caller to commit.
            return GradeLogic.ChangeGradeTrans(Vip, NewGrade, SalesData.User, SalesData.MallId, "", Reason, VipGradeEnum.UpGrade);
        }
    }
}
