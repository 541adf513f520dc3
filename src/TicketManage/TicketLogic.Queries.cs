/*
 * Looks up e-tickets (coupons) for members and reverses ticket uses entered by mistake. The coupon
 * and member queries first turn whatever identifier they get (member code, mobile, card number or
 * WeChat media id) into one active member code, then read that member's serials, ledger rows or
 * counts. Input and result checks go through the Validation helpers, each with its own message and
 * error code. Some methods use the shared DBHelper.dataaccess; the others open their own
 * DataAccess without a transaction and dispose it when the call ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using CRM3_0.Model;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.FactoryManage;
using System.Reflection;
using VIPCoreLibrary.MemberManage;
using EBLibrary.Validation;
using EB_CORE.Transform;
using VIPCoreLibrary.RuleFlowManage;
using EB_CORE;

namespace VIPCoreLibrary.TicketManage
{
	public static partial class TicketLogic
	{
		/// <summary>
		/// 获取会员在店铺下可用的电子券
		/// </summary>
		public static List<CRMTender> GetCRMTicker(string VipCode, string StoreId, decimal TotalAmount, string TenderType)
		{
			List<CRMTender> TenderList = new List<CRMTender>();
			List<CRMTender> TenderResult = new List<CRMTender>();
			DataAccess dataaccess = DBHelper.dataaccess;
			//验证VIP
			#region 参数验证

			Validation.CheckExp(string.IsNullOrEmpty(VipCode), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "vipcode"), "1009", null);
			// The TenderType check matters because the coupon query below filters on XF_TYPE equal
			// to this value.
			Validation.CheckExp(string.IsNullOrEmpty(StoreId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "storeid"), "1009", null);
			Validation.CheckExp(string.IsNullOrEmpty(TenderType), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TenderType"), "1009", null);

			// The mall comes from the store and the circle from the mall, so an unknown store
			// stops the lookup before the mall step is reached.
			var MallId = Validation.ObjCheckNull(Public.GetStoreCompleteData().Where(s => s.EB_STOREID == StoreId).FirstOrDefault(), "没有有效的店铺信息", "9001", null).EB_MALLID;
			var circleid = Validation.ObjCheckNull(Public.GetMallCompleteData().Where(m => m.EB_MALLID == MallId).FirstOrDefault(), "不是有效的项目号", "10001", null).EB_CIRCLEID;

			// The member may be given by code, mobile or card number. Whichever matches, the
			// member must be active with a card that is not frozen, not expired and in the circle.
			var vipinfo = dataaccess.GetStringValue(@"select distinct v.xf_vipcode from xf_vip v inner join xf_vipcardlist c on v.xf_vipcode=c.xf_vipcode inner join XF_VIPMOBILELIST m on c.xf_vipcode=m.xf_vipcode
                                                where v.xf_active='1' and c.eb_isfreeze='0' and c.XF_EXPIRYDATE>=? and (v.xf_vipcode=? or m.eb_mobile=? or c.xf_vipcardno=?) and c.eb_circleid=?",
																   new List<dsParams>() {
						new dsParams("XF_EXPIRYDATE",DateTime.Now),
						new dsParams("xf_vipcode", VipCode),
						new dsParams("eb_mobile", VipCode),
						new dsParams("xf_vipcardno", VipCode),
						new dsParams("eb_circleid",circleid)
															   }, CommandType.Text);
			Validation.CheckExp(string.IsNullOrEmpty(vipinfo), "不是有效会员", "2001", null);

			#endregion 参数验证结束

			// Candidates are serials held by this member that are of the requested type and in the
			// member's circle. Each must be active and usable at this moment, its ticket reviewed,
			// and neither ticket nor batch deleted; MinAmt and MaxAmt both come from XF_AMOUNT.
			TenderList = Validation.ListNullorEmpty(dataaccess.GetTable(@"Select Ebext1.XF_DISCOUNT Discount, ebext3.EB_SERIALID TenderID,Ebext1.XF_TICKETID Tender_TicketId, Ebext1.XF_TYPE TenderType, Ebext1.XF_DESCI TenderDesci, ebext1.XF_AMOUNT MinAmt, 
                            null IncreaseAmt, ebext1.XF_AMOUNT MaxAmt, to_char(ebext3.EB_USE_EFFECTDATE,'yyyy-mm-dd hh24:mi:ss') effectdate, to_char(ebext3.EB_USE_EXPIRATIONDATE,'yyyy-mm-dd hh24:mi:ss') expirydate
                            From xf_ticket Ebext1, XF_TICKET_BATCH Ebext2, XF_TICKETSERIAL Ebext3
                            Where Ebext1.XF_TICKETID = Ebext2.XF_TICKETID And Ebext2.XF_BATCHID = Ebext3.XF_BATCHID and ebext1.EB_ISDELETE = '0' and ebext2.EB_ISDELETE = '0' and ebext3.xf_active='1' and ebext1.XF_TYPE = ? and ebext1.EB_CIRCLEID = ?
                            and ebext3.EB_USE_EFFECTDATE <=? and ebext3.EB_USE_EXPIRATIONDATE >= ? and ebext3.xf_vipcode = ? and ebext1.XF_ISREVIEW = '1' order by Ebext1.XF_TICKETID",

						new List<dsParams>
						{
							new dsParams {ParamName = "XF_TYPE", Value = TenderType},
							new dsParams {ParamName = "EB_CIRCLEID", Value = circleid},
							new dsParams {ParamName = "EB_USE_EFFECTDATE", Value =DateTime.Now},
							new dsParams {ParamName = "EB_USE_EXPIRATIONDATE", Value =DateTime.Now},
							new dsParams{ParamName="xf_vipcode",Value=vipinfo}
						}).ToList<CRMTender>(null),
								"该会员在此店铺下没有可用的电子券", "7029", null);
			// Store, mall and catalog settings and the member's base data are loaded once, before
			// the loop, and shared by every rule check.
			var mcs = Public.GetRule_MCS(StoreId);
			var ticketdata = Validation.ObjCheckNull(Public.GetTicketCompleteData(), "没有有效的券的主档信息", "7001", null);
			var vipdata = VIPLogic.GetVipBaseInfo(vipinfo, MallId, circleid, true);
			foreach (var item in TenderList)
			{
				// A serial whose ticket is missing from the cached ticket data goes to
				// ObjCheckNull with code 1003 instead of being skipped.
				var ticket_item = Validation.ObjCheckNull(ticketdata.TicketInfo.Where(s => s.XF_TICKET.XF_TICKETID == item.Tender_TicketId).FirstOrDefault(), "传入参数有误", "1003", null).XF_TICKET;
				// Limit_Qty is filled by reference by the rule check but is not used in this method.
				decimal Limit_Qty = 0M;
				// The rule check gets the current time, the member, the store context and the
				// whole TotalAmount, and a candidate is kept only when it returns true.
				if (SceneFactory.GetUseTicketRuleTrans(new ParamData() {
							RangeDate = DateTime.Now,
							Vip = vipdata,
							Catalog = mcs.Catalog,
							Mall = mcs.Mall,
							Store = mcs.Store,
							RangeAmount = TotalAmount
						}, ticket_item, ref Limit_Qty, false))
				{
					TenderResult.Add(item);
				}
			}
			// Candidates exist but none passes the rules: this gets the same message and code 7029
			// as when the query found no candidates.
			return Validation.ListNullorEmpty(TenderResult, "该会员在此店铺下没有可用的电子券", "7029", null);
		}
		/// <summary>
		/// 获取电子券信息
		/// </summary>
		/// <param name="TenderId"></param>
		/// <returns></returns>
		public static CRMTender CheckTenderID(string TenderId)
		{
			CRMTender tender = new CRMTender();
			Validation.CheckExp(string.IsNullOrEmpty(TenderId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "TenderId"), "1009", null);
			DataAccess dataaccess = DBHelper.dataaccess;
			// The serial is matched on its id and current use window alone; its active flag and
			// owner are not checked. ExpiryDate comes from the ticket row, not the serial, and
			// only the first matching row is returned.
			tender = Validation.ListNullorEmpty(dataaccess.GetTable(@"select t.XF_TICKETID Tender_TicketId,ts.eb_serialid TenderID,t.xf_desci TenderDesci,t.xf_type TenderType,t.xf_amount MinAmt,0 IncreaseAmt,t.xf_amount MaxAmt,t.xf_discount Discount,t.eb_use_expirationdate ExpiryDate from xf_ticket t inner join xf_ticketserial ts on t.xf_ticketid=ts.xf_ticketid 
                                        where ts.eb_use_effectdate<=? and ts.eb_use_expirationdate>=? and ts.eb_serialid=? ",
			new List<dsParams>
			{
				new dsParams{ParamName="eb_use_effectdate",Value =DateTime.Now }, new dsParams { ParamName = "eb_use_expirationdate", Value = DateTime.Now }, new dsParams { ParamName = "eb_serialid", Value = TenderId }
			}).ToList<CRMTender>(null), "兑换码 " + TenderId + " 无效", "7013", null).FirstOrDefault();
			return tender;
		}
		/// <summary>
		/// 获取电子券生效和失效期
		/// </summary>
		/// <param name="Ticket_Batch"></param>
		/// <param name="TxDateTime"></param>
		/// <returns></returns>
		private static XF_TICKETSERIAL_TIMEPERIOD GetTicketSerialTimePeriod(XF_TICKET_BATCH Ticket_Batch, DateTime TxDateTime)
		{
			XF_TICKETSERIAL_TIMEPERIOD result = new XF_TICKETSERIAL_TIMEPERIOD();
			Validation.CheckExp(Ticket_Batch == null, string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "Ticket"), "1009", null);
			// Mode "0" copies the batch's fixed window. Every other mode starts on the transaction
			// day, and only modes 1, 2 and 3 set an end; any other mode leaves the end as the new
			// object holds it.
			switch (Ticket_Batch.EB_EFFECTMODE)
			{
				case "0":
					result.EB_USE_EFFECTDATE = Ticket_Batch.EB_USE_EFFECTDATE;
					result.EB_USE_EXPIRATIONDATE = Ticket_Batch.EB_USE_EXPIRATIONDATE;
					break;
				default:
					result.EB_USE_EFFECTDATE = TxDateTime.Date;
					switch (Ticket_Batch.EB_EFFECTMODE)
					{
						case "1":
							// Days count the issue day as day one: with a period of 7, a use on
							// day D ends at 23:59:59 on day D+6. The period is cast to int, so a
							// fraction is dropped.
							result.EB_USE_EXPIRATIONDATE = Convert.ToDateTime(TxDateTime.Date.AddDays((int)Ticket_Batch.EB_EFFECTPERIOD - 1).ToString("yyyy/MM/dd") + " 23:59:59");
							break;
						case "2":
							// Months and years end at 23:59:59 on the same calendar day one period
							// later. AddMonths clamps to the month's last day, so a 31st plus one
							// month ends on the 30th in a 30-day month.
							result.EB_USE_EXPIRATIONDATE = Convert.ToDateTime(TxDateTime.Date.AddMonths((int)Ticket_Batch.EB_EFFECTPERIOD).ToString("yyyy/MM/dd") + " 23:59:59");
							break;
						case "3":
							result.EB_USE_EXPIRATIONDATE = Convert.ToDateTime(TxDateTime.Date.AddYears((int)Ticket_Batch.EB_EFFECTPERIOD).ToString("yyyy/MM/dd") + " 23:59:59");
							break;
					}
					break;
			}
			return result;
		}
		/// <summary>
		/// 获取电子券数量信息
		/// </summary>
		public static GetTicket_Batch_QohResult GetTicket_Batch_Qoh(string TicketId)
		{
			Validation.CheckExp(string.IsNullOrEmpty(TicketId), string.Format("【{0}】传入参数：{1} 不能为空", MethodBase.GetCurrentMethod().Name, "ticketid"), "1009", null);
			DataAccess dataAccess = DBHelper.dataaccess;
			// Each column is a scalar subquery over this ticket's non-deleted batches, and
			// DISTINCT folds the per-row copies into a single row. CANRECEIVE_QOH counts only
			// batches whose issue window covers now; with none, GROUP BY returns no row and the
			// outer nvl gives 0. Parameters bind by position: three ticket ids, then the two
			// dates.
			var result = Validation.ListNullorEmpty(dataAccess.GetTable(@"select distinct nvl((select sum(EB_QTY) from xf_ticket_batch where xf_ticketid=? and eb_isdelete='0'),0) TOTAL_QTY,nvl((select sum(EB_QOH) from xf_ticket_batch 
                                    where xf_ticketid=? and eb_isdelete='0'),0) TOTAL_QOH,nvl((select nvl(sum(eb_qoh),0) from xf_ticket_batch where xf_ticketid=? and eb_isdelete='0' and eb_fromdate<=? and eb_todate >= ? group by xf_ticketid),0) CANRECEIVE_QOH 
                                    from xf_ticket_batch", new List<dsParams> {
						new dsParams{ParamName="xf_ticketid",Value=TicketId},
						new dsParams{ParamName="xf_ticketid",Value=TicketId},
						new dsParams{ParamName="xf_ticketid",Value=TicketId},
						new dsParams{ParamName="eb_fromdate",Value=DateTime.Now},
						new dsParams{ParamName="eb_todate",Value=DateTime.Now}
					})
					.ToList<GetTicket_Batch_QohResult>(null),
					"系统参数异常", "1002", null)
					.FirstOrDefault();
			return result;
		}

		/// <summary>
		/// 获取会员电子券列表
		/// </summary>
		public static DataTable GetVipTicketList(string vipcode, string mobile, string openid)
		{
			using (DataAccess dataaccess = new DataAccess(transcationOn: false))
			{
				// At least one identifier is required. Every one that is given is ANDed into the
				// filter, so all of them must point to the same active member.
				if (string.IsNullOrEmpty(vipcode) && string.IsNullOrEmpty(mobile) && string.IsNullOrEmpty(openid)) throw new Exception("无效会员");
				string sql = "select v.xf_vipcode from xf_vip v where v.xf_active = '1'";
				List<dsParams> p = new List<dsParams>();
				if (!string.IsNullOrEmpty(vipcode))
				{
					sql += " and v.xf_vipcode = ?";
					p.Add(new dsParams { Value = vipcode });
				}
				if (!string.IsNullOrEmpty(mobile))
				{
					// The mobile is bound twice because it is compared with both the default
					// mobile and the member's mobile list.
					sql += " and (v.EB_DEFAULTMOBILE = ? or exists (select 1 from xf_vipmobilelist m where m.EB_MOBILE = ? and xf_vipcode = v.xf_vipcode))";
					p.Add(new dsParams { Value = mobile });
					p.Add(new dsParams { Value = mobile });
				}
				if (!string.IsNullOrEmpty(openid))
				{
					// The openid is matched only against media rows of type 'WX'.
					sql += " and  exists (select 1 from XF_VIPMEDIALIST where EB_MEDIAID = ? and XF_TYPE='WX' and xf_vipcode = v.xf_vipcode)";
					p.Add(new dsParams { Value = openid });
				}
				// An empty result means no active member matched all the given identifiers, and
				// the else branch reports it as an invalid member.
				vipcode = dataaccess.GetStringValue(sql, p, CommandType.Text);
				if (!string.IsNullOrEmpty(vipcode))
				{
					// For an active serial, status is taken from the current time: before its
					// window it is not yet effective, after it is expired. Otherwise the active
					// flag is mapped: 0 not yet effective, 1 usable, 2 used, 3 voided. All of the
					// member's serials are returned, whatever their status.
					sql = @"SELECT T.XF_TICKETID TICKETID, T.XF_DESCI TICKETDESC, S.EB_SERIALID serialno, to_char(s.EB_USE_EFFECTDATE,'yyyy-mm-dd hh24:mi:ss') EFFECTDATE, 
to_char(s.EB_USE_EXPIRATIONDATE, 'yyyy-mm-dd hh24:mi:ss') EXPIRYDATE, T.XF_REMARK REMARK, T.XF_TYPE TYPE, T.XF_AMOUNT AMOUNT, T.XF_DISCOUNT DISCOUNT, 
case when (sysdate < s.EB_USE_EFFECTDATE and s.xf_active = '1') then '未生效'
WHEN SYSDATE > S.EB_USE_EXPIRATIONDATE and s.xf_active = '1' THEN '已过期'
else decode(S.xf_active,'0','未生效','1','可使用','2','已使用','3','已作废') end status, T.EB_MALLID mallid
FROM XF_TICKET T
INNER JOIN XF_TICKET_BATCH B ON B.XF_TICKETID = T.XF_TICKETID
INNER JOIN XF_TICKETSERIAL S ON S.XF_BATCHID = B.XF_BATCHID
where xf_vipcode = ?";
					return dataaccess.GetTable(sql, new List<dsParams> { new dsParams { Value = vipcode } }, null, CommandType.Text);
				}
				else throw new Exception("无效会员");
			}
		}
		/// <summary>
		/// 获取会员电子券流水列表
		/// </summary>
		public static DataTable GetVipTicketLedger(string vipcode, string mobile, string openid, string frmdate, string todate, string type)
		{
			// Same member resolution as the ticket list. Here the identifier check and SQL
			// building happen before the connection is opened.
			if (string.IsNullOrEmpty(vipcode) && string.IsNullOrEmpty(mobile) && string.IsNullOrEmpty(openid)) throw new Exception("无效会员");
			string sql = "select v.xf_vipcode from xf_vip v where v.xf_active = '1'";
			List<dsParams> p = new List<dsParams>();
			if (!string.IsNullOrEmpty(vipcode))
			{
				sql += " and v.xf_vipcode = ?";
				p.Add(new dsParams { Value = vipcode });
			}
			if (!string.IsNullOrEmpty(mobile))
			{
				sql += " and (v.EB_DEFAULTMOBILE = ? or exists (select 1 from xf_vipmobilelist m where m.EB_MOBILE = ? and xf_vipcode = v.xf_vipcode))";
				p.Add(new dsParams { Value = mobile });
				p.Add(new dsParams { Value = mobile });
			}
			if (!string.IsNullOrEmpty(openid))
			{
				sql += " and exists (select 1 from XF_VIPMEDIALIST where EB_MEDIAID = ? and XF_TYPE='WX' and xf_vipcode = v.xf_vipcode)";
				p.Add(new dsParams { Value = openid });
			}
			using (DataAccess dataaccess = new DataAccess(transcationOn: false))
			{
				// An unmatched member is refused, as in the other list method.
				vipcode = dataaccess.GetStringValue(sql, p, CommandType.Text);
				if (string.IsNullOrEmpty(vipcode)) throw new Exception("无效会员");
				// The parameter list is rebuilt in the order the placeholders are appended below:
				// member code, then from-date, to-date and action, each only if given.
				p = new List<dsParams> { new dsParams { Value = vipcode } };
				sql = @"select to_char(l.XF_TXDATETIME,'yyyy-mm-dd hh24:mi:ss') txdate, T.XF_DESCI TICKETDESC, EB_SERIALID serialno, l.xf_action type from XF_ticketledger l
inner join xf_ticket t on t.XF_TICKETID = l.XF_TICKETID
where xf_vipcode = ?";
				if (!string.IsNullOrEmpty(frmdate))
				{
					// trunc compares whole days, so both bounds are inclusive for the whole day.
					// DateTime.Parse throws FormatException on text it cannot read.
					sql += " and trunc(l.XF_TXDATETIME) >= ?";
					p.Add(new dsParams { Value = DateTime.Parse(frmdate) });
				}
				if (!string.IsNullOrEmpty(todate))
				{
					sql += " and trunc(l.XF_TXDATETIME) <= ?";
					p.Add(new dsParams { Value = DateTime.Parse(todate)});
				}
				if (!string.IsNullOrEmpty(type))
				{
					sql += " and l.xf_action = ?";
					p.Add(new dsParams { Value = type });
				}
				sql += " order by l.XF_TXDATETIME desc";
				return dataaccess.GetTable(sql, p, null, CommandType.Text);
			}
		}
		/// <summary>
		/// 检索会员误使用电子劵记录列表
		/// </summary>
		public static List<TicketLedger> QueryTicketUsedError(string vipcode)
		{
			using (DataAccess dataaccess = new DataAccess(transcationOn: false))
			{
				// A use ('U') is listed when its transaction has no sales-total row and no return
				// ('R') ledger row points at it by transaction id or as parent document. Uses
				// whose transaction id was cleared by TicketReturn drop out through the IS NOT
				// NULL filter.
				DataTable dataTable = dataaccess.GetTable(@"select l.eb_ledgerid, l.xf_ticketid, l.xf_batchid, t.xf_desci, l.eb_serialid, l.xf_txdatetime, l.eb_storeid, l.xf_tillid, s.eb_use_effectdate, s.eb_use_expirationdate, s.xf_active
                from xf_Ticketledger l 
                inner join xf_ticket t on l.xf_ticketid = t.xf_ticketid
                inner join xf_ticketserial s on s.eb_serialid = l.eb_serialid
                where l.xf_action = 'U' and l.xf_transactionid is not null and not exists (select 1 from xf_transsalestotal where xf_transactionid = l.xf_transactionid) and l.xf_vipcode = ?
                and not exists (select 1 from xf_ticketledger where xf_action = 'R' and (xf_transactionid = l.xf_transactionid or xf_parent_docno = l.xf_docno))",
					new List<dsParams>() { new dsParams { Value = vipcode } }, null, CommandType.Text);
				dataTable.TableName = "data";
				return dataTable.ToList<TicketLedger>();
			}
		}
		/// <summary>
		/// 退回误使用会员电子劵
		/// </summary>
		/// <param name="vipcode">错误的会员账号</param>
		/// <param name="ledgerid">所要退回得劵使用记录的ID</param>
		/// <param name="userid">操作人的ID</param>
		/// <returns></returns>
		public static bool TicketReturn(string vipcode, string ledgerid, string userid)
		{
			using (DataAccess dataaccess = new DataAccess(transcationOn: false))
			{
				// Only a use that still carries its transaction id can be reversed: a reversed one
				// has it cleared below, so a second call finds nothing.
				var ledger = dataaccess.GetTable("select l.* from xf_ticketledger l where eb_ledgerid = ? and xf_vipcode = ? and xf_action = 'U' and xf_transactionid is not null", new List<dsParams> { new dsParams { Value = ledgerid }, new dsParams { Value = vipcode } }, null, CommandType.Text).ToList<XF_TICKETLEDGER>().FirstOrDefault();
				if (ledger != null)
				{
					List<TransParams> list = new List<TransParams>();
					// Clearing the original's transaction id keeps it out of QueryTicketUsedError
					// and out of the select above on any later call.
					list.Add(new TransParams("update xf_ticketledger set XF_TRANSACTIONID = null where eb_ledgerid = ?", new List<dsParams> { new dsParams { Value = ledgerid } }, message: "数据已在其它操作员处编辑，请刷新数据后重试"));//消除redeem记录的订单号
					// The reversal row is a copy of the original use with a new key, action 'R',
					// quantity 1, negated amount, current time and a new transaction id.
					ledger.EB_LEDGERID = Helper.GetSingleUniqueKey();
					ledger.EB_CREATEBY = userid;
					ledger.EB_LASTMODIFYBY = userid;
					ledger.XF_QTY = 1;
					ledger.XF_ACTION = "R";
					ledger.XF_AMOUNT = -ledger.XF_AMOUNT;
					ledger.XF_TXDATETIME = DateTime.Now;
					ledger.XF_TRANSACTIONID = Helper.GetSingleUniqueKey();
					list.AddRange(TransFactory.XF_TICKETLEDGER_Create(ledger));
					// The serial the use consumed is set back to Active so it can be used again.
					var ticketserial = Validation.ObjCheckNull(SysbaseModel<XF_TICKETSERIAL>.GetByPK(ledger.EB_SERIALID), "系统参数异常", "1002", null);
					list.AddRange(TransFactory.XF_TICKETSERIAL_Update(ticketserial, TicketSerialActiveEnum.Active));
					// The id clear, the reversal insert and the serial update are passed in this
					// order in a single TransRunQuery call.
					return dataaccess.TransRunQuery(list, CommandType.Text);
				}
				else throw new Exception("无效的核销记录");
			}
		}
	}
}
