/*
 * Checks, issues and uses electronic tickets for the partial TicketLogic class. CheckTicketInfo
 * reads an active redemption code and its ticket master record, and reports what the ticket grants
 * if the code belongs to the member. GetTicketByNoVip and TicketByUse build their statements and
 * run them in one transaction through DataAccess.TransRunQuery. TicketPool runs nothing itself. It
 * builds and returns a statement list: serial creation or status change, batch stock adjustment,
 * the ticket ledger row and, when points were spent, a points ledger entry. All of TicketPool's
 * checks therefore run before any database change.
 */
using CRM3_0.Model;
using EB_CORE;
using EB_CORE.Transform;
using EBLibrary;
using EBLibrary.Validation;
using System;
using System.Collections.Generic;
using VIPCoreLibrary.ComboModel;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using System.Data;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.MemberManage;

namespace VIPCoreLibrary.TicketManage
{
	/// <summary>
	/// 电子券相关操作
	/// </summary>
	public static partial class TicketLogic
	{
		/// <summary>
		/// 检查电子券是否合法
		/// </summary>
		/// <param name="VipCode"></param>
		/// <param name="SerialId"></param>
		/// <param name="StoreId"></param>
		/// <returns></returns>
		public static CheckTicketInfoResult CheckTicketInfo(string VipCode, string SerialId, string StoreId)
		{
			CheckTicketInfoResult result = new CheckTicketInfoResult();

			#region 参数检查
			// Each check stops with code 1009 and names the current method and the empty argument;
			// all three run before any data lookup.
			Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "VipCode"), "1009");
			Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "StoreId"), "1009");
			Validation.CheckExp(string.IsNullOrEmpty(SerialId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SerialId"), "1009");
			#endregion
			DataAccess dac = DBHelper.dataaccess;
			List<TransParams> TempParams = new List<TransParams>();
			// The store comes from the cached complete store data; an unknown StoreId stops with
			// 9001 before the member or the code is read.
			EB_STORE store = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(s => s.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001");
			// The mall of that store must also be in the cached mall data, otherwise the call
			// stops with 10001.
			string CIRCLEID = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(s => s.EB_MALLID == store.EB_MALLID).FirstOrDefault(), "不是有效的项目号", "10001").EB_CIRCLEID;
			DateTime PosDatetime = DateTime.Now;
			// Missing ticket master data stops the check with 7001.
			TicketCompleteData TicketCompleteData = Validation.ObjCheckNull(Public.GetTicketCompleteData(), "没有有效的券的主档信息", "7001");
			
			//会员是否存在
			Vip_BaseData Vip = VIPLogic.GetVipBaseInfo(VipCode, store.EB_MALLID, "", true);
			//验券
			XF_TICKETSERIAL ticketserial = Validation.ObjCheckNull((from t in dac.GetTable("select * from XF_TICKETSERIAL where EB_SERIALID=? and XF_ACTIVE = '1'", new List<dsParams> { new dsParams("EB_SERIALID", SerialId) }).ToList<XF_TICKETSERIAL>() select t).FirstOrDefault(), string.Format("兑换码 {0} 无效", SerialId), "7013");
			// The serial's ticket id is looked up in the cached master list, not in the database,
			// and a miss stops with 1003.
			XF_TICKET ticket = Validation.ObjCheckNull((from t in TicketCompleteData.TicketInfo where t.XF_TICKET.XF_TICKETID == ticketserial.XF_TICKETID select t).FirstOrDefault(), "传入参数有误", "1003").XF_TICKET;
			Boolean IsHaveTicket = false;
			// Ownership is a plain string comparison between the member code from the member
			// lookup and the member code stored on the serial row.
			if (Vip.XF_VIP.XF_VIPCODE == ticketserial.XF_VIPCODE)
			{
				IsHaveTicket = true;
			}
            Validation.CheckExp(!IsHaveTicket, string.Format("兑换码 {0} 不属于 {1} 会员号", SerialId, VipCode), "7014");
            // Types 0 and 1 are refused with 7040; every other type passes, and only type 2 gets
            // item fields below.
            Validation.CheckExp(ticket.XF_TYPE == "0" || ticket.XF_TYPE == "1", "不允许核销现金券和打折券", "7040");
            result.XF_TICKETID = ticket.XF_TICKETID;
            result.XF_DESCI = ticket.XF_DESCI;
            result.XF_TYPE = ticket.XF_TYPE;
			// For type 2 the item number comes from the ticket master and its description from the
			// item library; a missing item stops with 1002, so no partial result is returned.
			if (ticket.XF_TYPE == "2")
			{
                result.XF_ITEMNO = ticket.XF_ITEMNO;
                result.XF_ITEMDESCI = Validation.ObjCheckNull(EB_ITEM_LIBRARY.GetByPK(ticket.XF_ITEMNO), "系统参数异常", "1002").XF_ITEMDESCI;
			}
			return result;
		}

		/// <summary>
		/// 无会员派发电子券，并统一显示兑换码
		/// </summary>
		/// <param name="TicketId">券号</param>
		/// <param name="Qty">派发数量</param>
		/// <param name="User">最近操作员</param>
		public static void GetTicketByNoVip(string TicketId, string User, int Qty)
		{
			#region 参数检查
			Validation.CheckExp(string.IsNullOrEmpty(TicketId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketId"), "1009");
			// An empty operator name falls back to admin, which is then written as creator,
			// modifier and media business id on every ledger built below.
			if (string.IsNullOrEmpty(User))
			{
				User = "admin";
			}
            // Zero or negative quantities are rejected before the lock is taken.
            Validation.CheckExp(Qty <= 0, string.Format("【{0}】传入参数：{1} 不能小于等于零", System.Reflection.MethodBase.GetCurrentMethod().Name, "Qty"), "1009");
			#endregion
			DataAccess dac = DBHelper.dataaccess;
			List<TransParams> TempParams = new List<TransParams>();

			// The lock key is the ticket, as in the web service's issue: calls on the same stock
			// run one at a time.
			lock (common.GetLocker("Ticket_GetTicketByNoVip_" + TicketId))
			{
				// Master data is read inside the lock, so the stock check and statement building
				// see one consistent pass per ticket.
				List<TicketInfo> templist = Public.GetTicketCompleteData().TicketInfo;
				XF_TICKET TicketInfo = Validation.ObjCheckNull((from t in templist where t.XF_TICKET.XF_TICKETID == TicketId select t).FirstOrDefault(), "没有有效的券的主档信息", "7001").XF_TICKET;
                // Stock is checked against the batches that can be issued now before any statement
                // is built; each issue also deducts the batch stock in the database through the
                // generated statements.
                decimal Qoh = GetTicket_Batch_Qoh(TicketId).CANRECEIVE_QOH;
                // Example: with 5 receivable and Qty 6 the call stops with 7043 and the message
                // gives 5 as the maximum; with Qty 5 it proceeds.
                Validation.CheckExp(Qoh < Qty, string.Format("超过该电子券剩余库存数量，一次过最多只能发{0}张", Qoh), "7043");
				// Tickets flagged XF_VIPOWN "1" are member-owned and cannot be issued without a
				// member, error 7038.
				Validation.CheckExp(TicketInfo.XF_VIPOWN == "1", "不能派发对应会员的电子券", "7038");
				List<XF_TICKETSERIAL_Info> XFTIList = new List<XF_TICKETSERIAL_Info>();
				//循环处理开始
				for (int i = 0; i < Qty; i++)
				{
					XF_TICKETSERIAL_Info XF_TICKETSERIAL_Info = new XF_TICKETSERIAL_Info();
					List<TicketSerialResult> TicketSerialList = new List<TicketSerialResult>();
					// Each pass builds one ledger of quantity 1 with action J and zero amount and
					// points, so Qty passes produce Qty separate codes.
					XF_TICKETLEDGER TempTicket = new XF_TICKETLEDGER
					{
						XF_AMOUNT = 0,
						XF_BONUS = 0,
						XF_ACTION = "J",
						XF_DISCOUNT = TicketInfo.XF_DISCOUNT,
						XF_QTY = 1,
						XF_SERIAL_TYPE = "0",
						XF_REMARK = "批量派发非会员券",
						XF_TICKETID = TicketInfo.XF_TICKETID,
						XF_TXDATETIME = DateTime.Now,
						EB_MALLID = TicketInfo.EB_MALLID,
						EB_CIRCLEID = TicketInfo.EB_CIRCLEID,
						EB_CREATEBY = User,
						EB_LASTMODIFYBY = User,
						EB_CREATE_DATETIME = DateTime.Now,
						EB_LASTMODIFY_DATETIME = DateTime.Now,
						XF_MEDIABUSINESSID = User,
						XF_SOURCE_ID = "S1",//S1 NT  批量添加
					};
					// The call appends its statements to the shared list and fills
					// TicketSerialList with the generated codes; nothing is executed yet, so a
					// failure here ends the issue before any write.
					TempParams.AddRange(SendTicket_ReturnTransParams(TempTicket, ref TicketSerialList, null, false, true, 1, true));
					// Only the first generated code of the pass is exported, wrapped in square
					// brackets, giving one CSV row per issued ticket.
					XF_TICKETSERIAL_Info.EB_SERIALID = "[" + TicketSerialList.FirstOrDefault().SerialId + "]";
					XFTIList.Add(XF_TICKETSERIAL_Info);
				}
                // All Qty issues commit or fail together; the CSV of codes is sent only on
                // success, named with the ticket description and a yyyyMMddHHmmss timestamp.
                if (dac.TransRunQuery(TempParams, CommandType.Text))
                {
                    Public.ResponseCsv(XFTIList, null, "实体券：(" + TicketInfo.XF_DESCI + "）的兑换码导出_" + DateTime.Now.ToString("yyyyMMddHHmmss"), false);
                }
			}
		}
		/// <summary>
		/// 电子券基础服务
		/// </summary>
		/// <param name="TicketLedgerList"></param>
		/// <param name="IsNoDestroy">是否不核销兑换券</param>
		public static List<TransParams> TicketPool(List<XF_TICKETLEDGER> TicketLedgerList, Boolean IsNoDestroy = false, Vip_BaseData Vip = null)
		{
			DataAccess dac = DBHelper.dataaccess;
			List<TransParams> TempParams = new List<TransParams>();
			// TicketId and BatchId are overwritten for each ledger, so after the loop they hold
			// the last ledger's values; the points entry uses that TicketId.
			var TicketId = "";
			var BatchId = "";
			#region 参数检查

			// A null or empty list is rejected before any statement is built.
			Validation.CheckExp(TicketLedgerList == null || TicketLedgerList.Count == 0, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketLedgerList"), "1009");
			string BONUSLEDGER_DOCNO = "";

			foreach (var TicketLedger in TicketLedgerList)
			{
				Validation.CheckExp(string.IsNullOrEmpty(TicketLedger.XF_TICKETID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketLedger.XF_TICKETID"), "1009");
				Validation.CheckExp(string.IsNullOrEmpty(TicketLedger.EB_MALLID), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketLedger.EB_MALLID"), "1009");
				// An unset transaction time, DateTime.MinValue, counts as empty.
				Validation.CheckExp(TicketLedger.XF_TXDATETIME == DateTime.MinValue, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "TicketLedger.XF_TXDATETIME"), "1009");

				TicketId = TicketLedger.XF_TICKETID;
				BatchId = TicketLedger.XF_BATCHID;

				// Defaults are written onto the caller's ledger objects: a generated ledger id, a
				// reason code copied from the action, and serial type 0.
				TicketLedger.EB_LEDGERID = string.IsNullOrEmpty(TicketLedger.EB_LEDGERID) ? Helper.GetSingleUniqueKey(false) : TicketLedger.EB_LEDGERID;
				TicketLedger.XF_REASONCODE = string.IsNullOrEmpty(TicketLedger.XF_REASONCODE) ? TicketLedger.XF_ACTION : TicketLedger.XF_REASONCODE;
				TicketLedger.XF_SERIAL_TYPE = string.IsNullOrEmpty(TicketLedger.XF_SERIAL_TYPE) ? "0" : TicketLedger.XF_SERIAL_TYPE;//默认为0电子券


				#endregion
				#region  针对用券、用券退还、清空电子券流水类型做处理
				// A negative quantity marks a use or clearing entry and gets a KO document number;
				// zero or positive quantities take the issue branch with a KI number.
				if (TicketLedger.XF_QTY < 0)
				{
                    Validation.CheckExp(string.IsNullOrEmpty(TicketLedger.EB_SERIALID), "券的兑换码不能为空", "7012");//购物券和礼金券、电子礼品券
					TicketLedger.XF_DOCNO = Public.GetDocno("", "KO", 18, true, false);

					// With IsNoDestroy the serial row is left untouched and only the ledger row is
					// written.
					if (!IsNoDestroy)
					{
						// The serial must exist (7013) and belong to the ledger's ticket (7045)
						// before its status changes.
						XF_TICKETSERIAL TicketSerial = XF_TICKETSERIAL.GetByPK(TicketLedger.EB_SERIALID);
                        Validation.CheckExp(TicketSerial == null, string.Format("兑换码 {0} 无效", TicketLedger.EB_SERIALID), "7013");
                        Validation.CheckExp(TicketSerial.XF_TICKETID != TicketLedger.XF_TICKETID, string.Format("兑换码: {0} 的不属于该电子券：{1}", TicketLedger.EB_SERIALID, TicketLedger.XF_TICKETID), "7045");
						TicketSerial.EB_LASTMODIFYBY = TicketLedger.EB_LASTMODIFYBY;
						// Action D sets the code inactive; any other negative-quantity action
						// marks it used.
						if (TicketLedger.XF_ACTION == "D")
						{
							TempParams.AddRange(TransFactory.XF_TICKETSERIAL_Update(TicketSerial, TicketSerialActiveEnum.NotActive));
						}
						else
						{
							TempParams.AddRange(TransFactory.XF_TICKETSERIAL_Update(TicketSerial, TicketSerialActiveEnum.Used));
						}
					}
				}
				else
				{
					TicketLedger.XF_DOCNO = Public.GetDocno("", "KI", 18, true, false);
					// Any action other than R creates an active serial for the ledger's member and
					// batch, then deducts 1 from that batch's stock per ledger, whatever XF_QTY
					// holds.
					if (TicketLedger.XF_ACTION != "R")
					{
						TempParams.AddRange(TransFactory.XF_TICKETSERIAL_Create(new XF_TICKETSERIAL
						{
							XF_VIPCODE = TicketLedger.XF_VIPCODE,
							EB_SERIALID = TicketLedger.EB_SERIALID, //兑换码                                                                    
							XF_ACTIVE = "1",///兑换码状态 1 未使用
							XF_TICKETID = TicketLedger.XF_TICKETID,///优惠券号
							EB_CREATEBY = TicketLedger.EB_CREATEBY,
							EB_LASTMODIFYBY = TicketLedger.EB_LASTMODIFYBY,///最后更新者代码
							EB_USE_EFFECTDATE = TicketLedger.EB_USE_EFFECTDATE,
							EB_USE_EXPIRATIONDATE = TicketLedger.EB_USE_EXPIRATIONDATE,
							XF_BATCHID = BatchId
						}));
						//扣减库存
						TempParams.Add(new TransParams("update XF_TICKET_BATCH set EB_QOH = EB_QOH - ?, eb_lastmodify_datetime = ? where XF_BATCHID = ?", new List<dsParams>
						{
							new dsParams("EB_QOH",1),
							new dsParams("EB_LASTMODIFY_DATETIME",DateTime.Now),
							new dsParams("XF_BATCHID",BatchId),
						}, false, "券库存扣减失败：库存不足", CommandType.Text));
					}
                    else
                    {
                        // Action R reverses an issue: the serial is deleted only when both code
                        // and ticket match, and 1 unit goes back to the batch stock.
                        TempParams.Add(new TransParams("delete from XF_TICKETSERIAL where EB_SERIALID =? and XF_TICKETID=?", 
                            new List<dsParams>{ 
                                new dsParams("EB_SERIALID",TicketLedger.EB_SERIALID),
                                new dsParams("XF_TICKETID",TicketLedger.XF_TICKETID),
                        }, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));

                        TempParams.Add(new TransParams("update XF_TICKET_BATCH set EB_QOH = EB_QOH + ?, eb_lastmodify_datetime = ? where XF_BATCHID = ?", new List<dsParams>
						{
							new dsParams("EB_QOH",1),
							new dsParams("EB_LASTMODIFY_DATETIME",DateTime.Now),
							new dsParams("XF_BATCHID",BatchId),
						}, false, "数据已在其它操作员处编辑，请刷新数据后重试", CommandType.Text));
                    }
    
				}
				#endregion

				//新增券流水
				TempParams.AddRange(TransFactory.XF_TICKETLEDGER_Create(TicketLedger));
				// The points entry below carries the document number of the ticket ledger.
				BONUSLEDGER_DOCNO = TicketLedger.XF_DOCNO;
			}
			#region 积分兑换电子券时扣减积分
            // Qty sums every ledger, so the points amount scales with the whole list while every
            // other points field comes from the first ledger. Example: XF_BONUS 50 on two ledgers
            // of quantity 1 gives Qty 2 and a points change of -100; two use ledgers of quantity
            // -1 give +100.
            decimal Qty = TicketLedgerList.Sum(s => s.XF_QTY);
			// Points are handled only when the first ledger carries a member code; a member passed
			// in by the caller is reused instead of being looked up again.
			if (!string.IsNullOrEmpty(TicketLedgerList[0].XF_VIPCODE))
			{
				if (Vip == null)
				{
					Vip = VIPLogic.GetVipBaseInfo(TicketLedgerList[0].XF_VIPCODE, TicketLedgerList[0].EB_MALLID, "", true);
				}
                // Issues tied to a game, largess or sales gift skip the points entry, as does a
                // zero XF_BONUS.
                if (string.IsNullOrEmpty(TicketLedgerList[0].XF_GAMEID) && string.IsNullOrEmpty(TicketLedgerList[0].XF_LARGESSID) && string.IsNullOrEmpty(TicketLedgerList[0].XF_SALESGIFTID))
                {
                    if (TicketLedgerList[0].XF_BONUS != 0)
                    {
                        // Missing store and till ids default to 00 and 0, while XF_SOURCE_ID takes
                        // the store id as passed, without that default.
                        XF_BONUSLEDGER TempBonusLedger = new XF_BONUSLEDGER
                        {
                            XF_VIPCODE = TicketLedgerList[0].XF_VIPCODE,
                            XF_TXDATE = TicketLedgerList[0].XF_TXDATETIME.Date,
                            XF_TXDATETIME = TicketLedgerList[0].XF_TXDATETIME,
                            XF_DOCNO = BONUSLEDGER_DOCNO,
                            XF_ACTION = TicketLedgerList[0].XF_ACTION,
                            XF_BONUS = -TicketLedgerList[0].XF_BONUS * Qty,
                            XF_AMOUNT = 0,
                            EB_MALLID = TicketLedgerList[0].EB_MALLID,
                            EB_CREATEBY = TicketLedgerList[0].EB_CREATEBY,
                            EB_LASTMODIFYBY = TicketLedgerList[0].EB_LASTMODIFYBY,
                            EB_STOREID = string.IsNullOrEmpty(TicketLedgerList[0].EB_STOREID) ? "00" : TicketLedgerList[0].EB_STOREID,
                            XF_TILLID = string.IsNullOrEmpty(TicketLedgerList[0].XF_TILLID) ? "0" : TicketLedgerList[0].XF_TILLID,
                            EB_PAYBONUS = 0,
                            EB_RULECODE = null,
                            EB_RULEBONUS = 0,
                            EB_PAYAMOUNT = 0,
                            XF_GRADE = TicketLedgerList[0].XF_GRADE,
                            XF_REMARK = "积分兑换电子券",
                            XF_VIPCARDNO = TicketLedgerList[0].XF_VIPCARDNO,
                            XF_TICKETID = TicketId,
                            XF_SOURCE_ID = TicketLedgerList[0].EB_STOREID,
                            XF_TRANSACTIONID = TicketLedgerList[0].XF_TRANSACTIONID //下载交易流水
                        };
                        // The points statements are appended after all ticket statements, so a
                        // caller running the list in one transaction commits both or neither.
                        TempParams.AddRange(BonusLogic.BonusPool_Manage(TempBonusLedger, Vip));
                    }
                }
			}
			#endregion
			// Only the statement list is returned; the caller must run it for anything to be
			// written.
			return TempParams;
		}
		
		/// <summary>
		/// 即时使用电子券
		/// </summary>
		/// <param name="TicketLedger"></param>
		/// <returns></returns>
		public static Boolean TicketByUse(XF_TICKETLEDGER TicketLedger)
		{
			List<TransParams> TempParams = new List<TransParams>();
			DataAccess dac = DBHelper.dataaccess;
			// The store's rule set is read first and handed to the statement builder with the
			// fixed arguments 1, false and 0.
			Rule_MCS RuleMCS = Public.GetRule_MCS(TicketLedger.EB_STOREID);
			TempParams.AddRange(TicketByUse_ReturnTransParams(TicketLedger, RuleMCS, 1, false, 0));
			// The built statements run in one transaction, and the method returns TransRunQuery's
			// result.
			return dac.TransRunQuery(TempParams, CommandType.Text);
		}

	}
}
