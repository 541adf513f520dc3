  /*
   * Records a store sale or return against a member's points and gift history. It also offers a
   * dry-run check and two helpers that work from an invoice number. Consume checks its input
   * through CheckConsumeParameters, then settles member status, points, third-party point
   * cash-back, grade upgrade and full-purchase gift counts. It gathers the database writes from
   * these steps into one TransParams list and runs that list as a single transaction at its end.
   * CheckConsume runs the same checks and points calculation with no transaction list and returns
   * only the expected outcome. VipSalesBonusMakeup rebuilds a stored sale and passes it to
   * Consume, while GetNoVipSalesData_InvoiceId returns a stored sale that has no member yet.
   */
  using CRM3_0.Model;
using EBLibrary;
using EBLibrary.Validation;
using VIPCoreLibrary.FactoryManage;
using VIPCoreLibrary.IntegralManage;
using VIPCoreLibrary.RuleFlowManage;
using VIPCoreLibrary.ComboModel;
using System;
using System.Collections.Generic;
using System.Linq;
using EB_CORE;
using EB_CORE.Transform;
using System.Data;
using VIPCoreLibrary.GiftManage;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Reflection;
using Newtonsoft.Json;
using System.IO;
using System.Text.RegularExpressions;

namespace VIPCoreLibrary.FactoryManage
{
    /// <summary>
    /// Holds only static methods and no fields, so all state moves through parameters, ref
    /// arguments and the shared DBHelper.dataaccess.
    /// </summary>
    public class RewardOperationLogic
    {
        #region 销售
        #region 会员消费新接口
        /// <summary>
        /// 会员消费
        /// </summary>
        /// <param name="SalesData"></param>
        /// <param name="Result">返回消费结果值</param>
        /// <param name="QRCode">这一单二维码</param>
        /// <param name="SourceId">数据来源 S0:营业机 S1:客服台 A1:小程序</param>
        /// <param name="PhotoPath">小票照片的路径</param>
        /// <param name="IsT_T">是否整单退货</param>
        /// <returns></returns>
        public static bool Consume(ComboModel.Vip_SalesData SalesData,ref ConsumeResult Result, ref string QRCode,string SourceId = "S0",string PhotoPath="", bool IsT_T= true)
        {
            // Returns the outcome of the one transaction run at the end, and fills Result and
            // QRCode by ref. Writes gathered in _Transparams take effect only in that final call.
            // A check that fails earlier therefore applies none of them; the gift-error log in the
            // catch below is the only write made on its own.
            DataAccess dataaccess = DBHelper.dataaccess;
            Result = new ConsumeResult();
            List<TransParams> _Transparams = new List<TransParams>();

            // A non-empty incoming QR code marks the request as online. This flag decides whether
            // an ineligible member is rejected or quietly dropped, and it is passed on to the
            // parameter checks.
            bool IsQRCode = !string.IsNullOrEmpty(QRCode);

            // 进行补录销售基础参数检核
            EB_PARAMS sys = Public.Query_SysparamBySql(new List<MemoryCondition>(){
                                                                    new MemoryCondition{
                                                                         Field="STR_KEY", Logic=MLogic.And,Operator=MOperator.Equal, Type=MType.String,
                                                                         value = "T_T_QRCode_Head"
                                                                   }})?.FirstOrDefault();
            // Prefix for any QR code built below; it stays empty when the T_T_QRCode_Head system
            // parameter is missing.
            string T_T_QRCode_Head = "";
            if (sys != null)
            {
                T_T_QRCode_Head = sys.STR_VALUE;
            }
            // A caller-supplied transaction id must be new (4016). When none is given, a unique
            // key is generated next, so later ledger and cash-back entries can carry an id.
            if(!string.IsNullOrEmpty(SalesData.TransactionId))
            {
                Validation.CheckExp(new XF_TRANSSALESTOTAL { XF_TRANSACTIONID = SalesData.TransactionId }.Exist(), "该销售的交易订单号已存在", "4016");
            }
            SalesData.TransactionId = string.IsNullOrEmpty(SalesData.TransactionId) ? Helper.GetSingleUniqueKey(false) : SalesData.TransactionId;
                Vip_BaseData VipData = null;
            // Membership is checked up front only for a fresh sale that carries a member code.
            // Returns load the member later, after the original sale may have supplied the code.
            if (!string.IsNullOrEmpty(SalesData.VipCode) && string.IsNullOrEmpty(SalesData.Parent_DocNo) && string.IsNullOrEmpty(SalesData.Parent_StoreId))
            {
                VipData = TriggerDataCtl.GetVipBasicData(SalesData.VipCode, SalesData.MallId,IsQRCode);
                // A blacklisted (inactive), frozen or expired card is rejected only when online,
                // with 2002, 2034 or 2032. Offline, the member code is cleared instead, so the
                // sale carries on down the non-member path with no points.
                if (VipData.XF_VIP.XF_ACTIVE == "0" || VipData.XF_VIPCARD.EB_ISFREEZE=="1"|| VipData.XF_VIPCARD.XF_EXPIRYDATE < DateTime.Now.Date)
                {
                    Validation.CheckExp(IsQRCode && VipData.XF_VIP.XF_ACTIVE == "0", "该会员是黑名单", "2002");
                    Validation.CheckExp(IsQRCode && VipData.XF_VIPCARD.EB_ISFREEZE == "1", "该会员卡已经被冻结了", "2034");
                    Validation.CheckExp(IsQRCode && VipData.XF_VIPCARD.XF_EXPIRYDATE < DateTime.Now.Date, "该会员等级已过期", "2032");
                    SalesData.VipCode = "";
                }
            }
            // For a return, these are filled from the original sale's points ledger entry and
            // passed to the points rule calculation; they stay empty and null otherwise.
            string Parent_TransactionId = "";
            DateTime? Parent_TxDate = null;

            // Runs all input checks and may add return-gift writes to _Transparams. It returns the
            // existing sales record for this same document (date, store or contract store, till,
            // number), or null when there is none. That result later chooses insert or update.
            XF_TRANSSALESTOTAL _Old_XF_TRANSSALESTOTAL=   CheckConsumeParameters(SalesData, IsT_T, IsQRCode , SourceId, _Transparams);

            if (!string.IsNullOrEmpty(SalesData.Parent_DocNo) && !string.IsNullOrEmpty(SalesData.Parent_StoreId))
            {
                // 如果是处理整单退货的单，需要先找到退之前的那一单的积分，若没有，那后面就不需要用了
                XF_BONUSLEDGER _XF_BONUSLEDGER = XF_BONUSLEDGER.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=? and XF_ACTION = 'S'", NH.getParam(new object[] { SalesData.Parent_TxDateTime.Date, SalesData.Parent_StoreId, SalesData.Parent_TillId, SalesData.Parent_DocNo }));
                // Only a sale-type ('S') ledger entry of the original document counts. Without
                // one, the return has no parent transaction id and no inherited member.
                if (_XF_BONUSLEDGER != null)
                {
                    Parent_TransactionId = _XF_BONUSLEDGER.XF_TRANSACTIONID;
                    // The original date is kept only when that entry was earned under a rule code.
                    if (!string.IsNullOrEmpty(_XF_BONUSLEDGER.EB_RULECODE))
                    {
                        Parent_TxDate = _XF_BONUSLEDGER.XF_TXDATE;
                    }
                    // 计算会员
                    if (string.IsNullOrEmpty(SalesData.VipCode))
                    {
                        // A return sent without a member code takes the member of the original
                        // sale, so it goes through the member branch below.
                        SalesData.VipCode = _XF_BONUSLEDGER.XF_VIPCODE;
                    }
                }
            }
            if (!string.IsNullOrEmpty(SalesData.VipCode))
            {
                // The member is loaded here only when the earlier check did not load it, as with
                // returns or a code taken from the original ledger. It is always fetched in online
                // mode at this point.
                if (VipData == null)
                {
                    // 会员基本资料
                    VipData = TriggerDataCtl.GetVipBasicData(SalesData.VipCode, SalesData.MallId, true);
                }
                // 这一步是为了防止重复提交的，若积分流水表已经存在该销售记录（根据 DocNo、TillId、StoreId 、TxDate），则丢出错误信息
                Validation.CheckExp(new XF_BONUSLEDGER { XF_DOCNO = SalesData.DocNo, XF_TILLID = SalesData.TillId, EB_STOREID = SalesData.StoreId, XF_TXDATE = SalesData.TxDateTime.Date }.Exist(), "该积分流水记录已存在", "3002");
                #region 第三方积分返现
                // A 积分日志
                // 0.0 先判断是否是退货单（根据  退货（parent_docNo、Parent_StoreId、Parent_TillId、Parent_TxDate） 为检核项目），若不是退，则检核单号是否做过发第三方积分
                if (string.IsNullOrEmpty(SalesData.Parent_DocNo) && string.IsNullOrEmpty(SalesData.Parent_StoreId))
                {
                    // Cash-back applies only to a fresh sale with a non-negative total, and only
                    // once per transaction. An existing 'N' ledger entry with this transaction id
                    // means it was already paid.
                    if (SalesData.TotalAmount >= 0)
                    {
                        // 根据交易号检查该笔积分记录是否存在，有则返回，没有则新增
                        XF_BONUSLEDGER _XF_BONUSLEDGER = new XF_BONUSLEDGER();
                        _XF_BONUSLEDGER.XF_ACTION = "N";
                        _XF_BONUSLEDGER.XF_TRANSACTIONID = SalesData.TransactionId;
                        if (!_XF_BONUSLEDGER.Exist())
                        {
                            if (SalesData.TenderList.Count(a => a.IsBonusWorth == true) > 0)
                            {
                                // All tenders flagged IsBonusWorth are merged into one tender of
                                // their summed amount, using the first flagged tender's id. For
                                // example, flagged tenders of 50 and 30 become one tender of 80.
                                // The cash-back writes come back as TransParams and join the main
                                // transaction.
                                decimal bonusworthcount = SalesData.TenderList.Where(a => a.IsBonusWorth == true).Sum(a => a.TenderAmount);
                                Vip_PayBonusWorthResult PayBonusWorthResult = new Vip_PayBonusWorthResult();

                                _Transparams.AddRange(BonusWorthLogic.PayBonusWorth_DocNo_ReturnTransParams(
                                    new Vip_SalesData_BonusWorth
                                    {
                                        TransactionId = SalesData.TransactionId,
                                        VipCode = SalesData.VipCode,
                                        TxDateTime = SalesData.TxDateTime,
                                        MallId = SalesData.MallId,
                                        StoreId = string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode,
                                        User = SalesData.User,
                                        SourceId = SourceId,
                                        TillId = SalesData.TillId,
                                        DocNo = SalesData.DocNo,
                                        TenderList = new List<Tender_SalesData_BonusWorth>()
                                            {
                                                new Tender_SalesData_BonusWorth
                                                {
                                                    TenderId = SalesData.TenderList.Where(a => a.IsBonusWorth == true).FirstOrDefault().TenderId,
                                                    TenderAmount = bonusworthcount,
                                                    IsBonusWorth="1"
                                                }
                                            }
                                    }, ref PayBonusWorthResult));
                                // The cash-back amount and points are reported to the caller
                                // through Result.
                                Result.BonusWorth_Amount = PayBonusWorthResult.PayAmount;
                                Result.BonusWorth_Bonus = PayBonusWorthResult.PayBonus;
                            }
                        }
                    }
                }
                #endregion

                // 获取等级专区、专柜
                Rule_MCS _Rule_MCS = Public.GetRule_MCS(string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode); 
                // 积分值计算
                ParamData _ParamData = new ParamData
                {
                    RangeAmount = SalesData.TotalAmount,
                    RangeDate = SalesData.TxDateTime,
                    Vip = VipData,
                    Catalog = _Rule_MCS.Catalog,
                    Category = _Rule_MCS.Category == null ? new EB_CATEGORY() : _Rule_MCS.Category,
                    Mall = _Rule_MCS.Mall,
                    Store = _Rule_MCS.Store,
                    SalesData = SalesData
                };
                // The ParamData above starts with RangeAmount equal to the whole sale total, and
                // with an empty category when the store has none. A null rule result fails with
                // 1001; otherwise its XF_BONUS becomes the earned points and its writes are
                // appended to _Transparams. For returns, the original transaction id and date are
                // passed along.
                Result.BonusEarn = Validation.ObjCheckNull(SceneFactory.GetBonusRuleTrans(_ParamData, SourceId, _Transparams, Parent_TransactionId, Parent_TxDate), "系统异常：{0}", "1001").XF_BONUS;


                // Both are filled by the upgrade call below. A non-empty upvipid later adds the
                // grade-change writes to the transaction.
                string ChangeGradeStatus = "";
                string upvipid = "";

                // B 会员等级流水表
                // 卡专员流水、会员活动执行（卡升级无退货，兑换类活动无退货）, 异业没有会员等级
                if (string.IsNullOrEmpty(SalesData.Parent_DocNo) && string.IsNullOrEmpty(SalesData.Parent_StoreId))
                {
                    // Grade and gift work runs only for a fresh sale. A zero total passes this
                    // test, but the inner test then requires a strictly positive total.
                    if (SalesData.TotalAmount >= 0)
                    {
                        // 这里退货的记录不算，不然会员钱包价值会被累加
                        // B.1 会员升级记录
                        // 使用卡专员，判断是否是会员等级升级
                        if (SalesData.TotalAmount > 0)
                        {
                            // An upgrade is attempted only when the configuration lists upgrade
                            // data. It receives the points just earned, so the points calculation
                            // has to come first.
                            Vip_UpgradeConfig _Vip_UpgradeConfig = RuleCtl.GetUpgradeConfig(VipData, _ParamData.SalesData);
                            if (_Vip_UpgradeConfig.VipUpGradeDataList.Count > 0)
                            {
                                // 会员升级
                                upvipid = AlgorithmCtl.GetUpGrade(VipData, _ParamData.SalesData, Result.BonusEarn, ref ChangeGradeStatus);
                            }
                            // C 会员活动执行
                            try
                            {
                                #region 已获得满赠礼品的信息
                                // 会员已销售的满赠
                                List<XF_SALESGIFTLEDGER> _XF_SALESGIFTLEDGER_List = XF_SALESGIFTLEDGER.GetList("XF_VIPCODE=? and XF_ACTION='1'", NH.getParam(new object[] { VipData.XF_VIP.XF_VIPCODE }), XF_SALESGIFTLEDGER.PropertiesEnum.EB_LINENUM | XF_SALESGIFTLEDGER.PropertiesEnum.XF_SALESGIFTID | XF_SALESGIFTLEDGER.PropertiesEnum.XF_EXCHANGEDATE);
                                // New dictionaries are made for each call, keyed by gift id. They
                                // count the gifts this member has already received on the sale
                                // date, in its month, in its year and in total.
                                _ParamData.Count_Day = new Dictionary<string, decimal>();
                                _ParamData.Count_Month = new Dictionary<string, decimal>();
                                _ParamData.Count_Year = new Dictionary<string, decimal>();
                                _ParamData.Count_Max = new Dictionary<string, decimal>();
                                // RangeAmount is overwritten with the sum of tenders marked
                                // IsSalesGift_Ticket, so gift rules measure only that part of the
                                // payment. The points calculation above has already used the full
                                // total, so this order matters.
                                _ParamData.RangeAmount = _ParamData.SalesData.TenderList.Where(tender => tender.IsSalesGift_Ticket).Sum(b => b.TenderAmount);

                                // 循环统计：天、月、年、总的Count_List
                                string LastId = "";
                                // Sorting by gift id and comparing with LastId adds each id once,
                                // which Dictionary.Add needs because it throws on a duplicate key.
                                // For example, three G1 records (one on the sale date, one earlier
                                // that month, one in an earlier year) give Count_Day 1,
                                // Count_Month 2, Count_Year 2 and Count_Max 3.
                                foreach (var item in _XF_SALESGIFTLEDGER_List.OrderBy(a => a.XF_SALESGIFTID))
                                {
                                    if (item.XF_SALESGIFTID != LastId)
                                    {
                                        _ParamData.Count_Day.Add(item.XF_SALESGIFTID, _XF_SALESGIFTLEDGER_List.Count(a => a.XF_SALESGIFTID == item.XF_SALESGIFTID && a.XF_EXCHANGEDATE == _ParamData.SalesData.TxDateTime.Date));
                                        _ParamData.Count_Year.Add(item.XF_SALESGIFTID, _XF_SALESGIFTLEDGER_List.Count(a => a.XF_SALESGIFTID == item.XF_SALESGIFTID && a.XF_EXCHANGEDATE.Year == _ParamData.SalesData.TxDateTime.Date.Year));
                                        _ParamData.Count_Month.Add(item.XF_SALESGIFTID, _XF_SALESGIFTLEDGER_List.Count(a => a.XF_SALESGIFTID == item.XF_SALESGIFTID && a.XF_EXCHANGEDATE.Year == _ParamData.SalesData.TxDateTime.Date.Year && a.XF_EXCHANGEDATE.Month == _ParamData.SalesData.TxDateTime.Date.Month));
                                        _ParamData.Count_Max.Add(item.XF_SALESGIFTID, _XF_SALESGIFTLEDGER_List.Count(a => a.XF_SALESGIFTID == item.XF_SALESGIFTID));
                                        LastId = item.XF_SALESGIFTID;
                                    }
                                }
                                #endregion
                                // Gift rule writes are appended to the shared transaction list.
                                SceneFactory.GetSalesGiftRuleTrans(_ParamData, SourceId, _Transparams);
                            }
                            catch (Exception ex)
                            {
                                // A gift failure is caught so the sale itself can still commit.
                                // The error is written through a separate list and its own
                                // transaction, and also to the log.
                                List<TransParams> _TransParams = new List<TransParams>();
                                EX ex0 = (EX.GetException(ex) as EX) ?? EX.Error(ex);

                                EB_EXCEPTION _Exception = new EB_EXCEPTION
                                {
                                    EB_CODE = ex0.Code,
                                    EB_CONTENT = Transform.ObjectToJsonString(new { ErrMsg = "进行满赠的时候报错：" + ex.Message }),
                                    EB_ENTRANCE = ex0.Entrance ?? "未知",
                                    EB_EXNAME = ex0.ExName,
                                    EB_FUNC = ex0.Func ?? "未知",
                                    EB_FUNCCLASS = ex0.FuncClass ?? "未知",
                                    EB_ID = Helper.GetSingleUniqueKey(true),
                                    EB_GUESS = ex0.Guess,
                                    EB_NICKNAME = ex0.Nickname,
                                    EB_PATH = Transform.ObjectToJsonString(ex0.Path),
                                    EB_SOLUTION = ex0.Solution,
                                    EB_USER = SalesData.User,
                                    EB_API_NAME = "GetSalesGiftRuleTrans",
                                    EB_LINE = Convert.ToString(ex0.Line),
                                    EB_GROUP = ex0.Group
                                };
                                _TransParams.Add(_Exception.GetAddTransParam("异常记录失败！"));
                                // This runs at once and stands apart from the final commit, so the
                                // error row remains even if the sale later fails.
                                dataaccess.TransRunQuery(_TransParams, CommandType.Text);
                                EBLibrary.common.WriteDBLog(SalesData.User, "{ 进行满赠的时候报错 }", Transform.ObjectToJsonString(new { ErrMsg = ex.Message }), "GetSalesGiftRuleTrans");
                            }
                        }
                    }
                }
                    #region 满赠活动——退货销售检核
                    // Only a fully identified return with a negative total asks whether the
                    // original sale earned a full-purchase gift. Every other request keeps the
                    // empty result.
                    CheckHaveSalesOfGiftResult HaveSalesOfGiftResult = new CheckHaveSalesOfGiftResult();
                    if (!string.IsNullOrEmpty(_ParamData.SalesData.Parent_DocNo) && !string.IsNullOrEmpty(_ParamData.SalesData.Parent_StoreId) && _ParamData.SalesData.TotalAmount < 0)
                    {
                        // The amount is made positive for the check; for example, a return total
                        // of -200 is sent as 200. It is keyed on the original document's store,
                        // till, number and time.
                        VIP_SalesOfGift_SalesData SalesOfGiftData = new VIP_SalesOfGift_SalesData
                        {
                            Amount = -_ParamData.SalesData.TotalAmount,
                            DocNo = _ParamData.SalesData.Parent_DocNo,
                            StoreId = _ParamData.SalesData.Parent_StoreId,
                            TillId = _ParamData.SalesData.Parent_TillId,
                            TxDateTime = _ParamData.SalesData.Parent_TxDateTime
                        };
                        HaveSalesOfGiftResult = SalesOfGift_30_Logic.CheckReturnSalesOfGift(SalesOfGiftData);
                    }
                    decimal SalesOfGiftAddBonus = 0; // 因满赠处理产生的费用
                    // Gift-return writes are added only when the check found a gift id;
                    // SalesOfGiftAddBonus is filled by ref.
                    if (HaveSalesOfGiftResult != null && !string.IsNullOrEmpty(HaveSalesOfGiftResult.SalesOfGiftID))
                    {
                        if (_Transparams != null)
                        {
                            _Transparams.AddRange(SalesOfGift_30_Logic.ReutnSalesOfGift(_ParamData.SalesData, HaveSalesOfGiftResult, ref SalesOfGiftAddBonus, _ParamData.Vip));
                        }
                    }
                    #endregion
                // No existing record for this document means a first entry, which is inserted.
                // From the service desk (S1), that needs Function_VIPConusme_NoHaveSalesData to be
                // switched on, or it fails with 4011. An existing record, which the checks allow
                // only when it has no member, goes through UpdateSalesTrans instead.
                if (_Old_XF_TRANSSALESTOTAL == null)
            {
                // 直接补录销售
                    Validation.CheckExp((SourceId == "S1" && !Public.IsOpenFunction(IsOpenFunctionEnum.Function_VIPConusme_NoHaveSalesData)), "暂不开放进行会员没有任何该销售的数据的情况下的销售补录功能", "4011");
                    _Transparams.AddRange(OfferTransCtl.GetSalesTrans(SalesData, VipData, Result.BonusEarn, SourceId, PhotoPath));
            }
            else
            {
                // 会员补录销售
                _Transparams.AddRange(OfferTransCtl.UpdateSalesTrans(SalesData, VipData, Result.BonusEarn, SourceId, PhotoPath));
            }

                // 若该次销售使会员升级了，那么就要在事务里面加上这个会员升级的数据
                if (!string.IsNullOrEmpty(upvipid))
                {
                    // Grade-change writes go into the same transaction, after the sales writes.
                    _Transparams.AddRange(OfferTransCtl.UpGradeTrans(VipData, ChangeGradeStatus, upvipid, SalesData));
                }
            }
            else
            {
                // 非会员补录销售
                Validation.CheckExp(_Old_XF_TRANSSALESTOTAL!=null, string.Format("该单销售补录:{0} 已经做过非会员销售补录了", SalesData.DocNo), "4008");

                #region 确认退单对照信息并获取销售商品清单
                // 小提示：若是会员的退货单，都是会员触发的，退单号都有会员号的
                // 单据层若有退单，则退购商品清单必传一样的 商品编码、商品数量
                // 检核退单号的对应关系
                if (SalesData.TotalAmount < 0)
                {
                    // A non-member return must name an original sale that exists (4002) and has no
                    // member (4001). Its total must equal that sale's net amount negated (4005),
                    // and the sale must not already be returned (3011). For example, an original
                    // sale of 150 allows only a return of -150.
                    if (!string.IsNullOrEmpty(SalesData.Parent_DocNo) && !string.IsNullOrEmpty(SalesData.Parent_StoreId))
                    {
                        // 根据交易日期、门店、前台、单号
                        XF_TRANSSALESTOTAL _XF_TRANSSALESTOTAL = Validation.ObjCheckNull(XF_TRANSSALESTOTAL.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=? and XF_ACTION='S'", NH.getParam(new object[] { SalesData.Parent_TxDateTime.Date, SalesData.Parent_StoreId, SalesData.Parent_TillId, SalesData.Parent_DocNo }))
                            , "找不到对应该单销售的记录", "4002");
                        Validation.CheckExp(!string.IsNullOrEmpty(_XF_TRANSSALESTOTAL.XF_VIPCODE), "该单退货的记录是对应会员的，请传入会员号", "4001");
                        Validation.CheckExp(SalesData.TotalAmount != -_XF_TRANSSALESTOTAL.XF_NETAMOUNT, string.Format("该单退货:{0} 的金额与之前销售的金额不一致", SalesData.DocNo), "4005");
                        Validation.CheckExp(new XF_TRANSSALESTOTAL
                        {
                            XF_PARENT_TXDATE = SalesData.Parent_TxDateTime.Date,
                            XF_PARENT_STOREID = SalesData.Parent_StoreId,
                            XF_PARENT_TILLID = SalesData.Parent_TillId,
                            XF_PARENT_DOCNO = SalesData.Parent_DocNo
                        }.Exist(), "该单销售的已经退过货了", "3011");
                        // The original item lines are read so they can stand in when no item list
                        // was sent.
                        List<XF_TRANSSALESITEM> _XF_TRANSSALESITEM_List = XF_TRANSSALESITEM.GetList("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?"
                           , NH.getParam(new object[] { SalesData.Parent_TxDateTime.Date, SalesData.Parent_StoreId, SalesData.Parent_TillId, SalesData.Parent_DocNo })
                           , XF_TRANSSALESITEM.PropertiesEnum.EB_LINENUM | XF_TRANSSALESITEM.PropertiesEnum.XF_PLU | XF_TRANSSALESITEM.PropertiesEnum.XF_QTY | XF_TRANSSALESITEM.PropertiesEnum.XF_AMOUNT);
                        // Each original line is copied with its quantity and amount negated. The
                        // quantity is cast to int, so 2 becomes -2 and 1.5 becomes -1.
                        if (SalesData.ItemList == null)
                        {
                            // 若清单为空，则退单就作为对单销售的退货
                            SalesData.ItemList = new List<Item_SalesData>();
                            foreach (var item in _XF_TRANSSALESITEM_List)
                            {
                                Item_SalesData _temp = new Item_SalesData();
                                _temp.ItemNo = item.XF_PLU;
                                _temp.ItemQty = (int)-item.XF_QTY;
                                _temp.ItemTotalAmount = -item.XF_AMOUNT;
                                SalesData.ItemList.Add(_temp);
                            }
                        }
                    }
                }
                #endregion
                
                // 当传入的二维码为空且为销售时，生成这一单的二维码
                QRCode = string.IsNullOrEmpty(QRCode) && SalesData.TotalAmount > 0 ? T_T_QRCode_Head + AESEncryption.AESEncrypt(SalesData.TxDateTime.ToString("yyyyMMdd") + "|" + (string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode) + "|" + SalesData.TillId + "|" + SalesData.DocNo) : QRCode;
                // Non-member sales are written with no member data, zero points and source "0".
                _Transparams.AddRange(OfferTransCtl.GetSalesTrans(SalesData,null,0,"0",""));
            }
            // 这里执行销售消费事务，
            bool transRunQuery = dataaccess.TransRunQuery(_Transparams, CommandType.Text);
            return transRunQuery;
        }
        #endregion

        #region 会员销售补录检核

        /// <summary>
        /// 销售补录的基本参数检核
        /// </summary>
        /// <param name="SalesData"></param>
        /// <param name="IsT_T">是否是退单（false 则是退货的清单）</param>
        /// <param name="IsQRCode">是否是联网状态</param>
        /// <param name="SoutceId">访问来源，S0:营业机 S1:客服台 A0:消费有礼  A1:小程序  使用规则比较多，故贯穿整个调用过程</param>
        /// <param name="_Transparams">事务（为了判断退货丢部分满赠赠品异常的处理）</param>
        /// <returns>T_T == True, 有传原单号 和 原门店号，那么都应该能找到原来的那一单的记录；相反 T == False，则 原单号 和 原门店号 应为null 或者空字符串 返回的都是null</returns>
        private static XF_TRANSSALESTOTAL CheckConsumeParameters(ComboModel.Vip_SalesData SalesData, bool IsT_T, bool IsQRCode,string SoutceId, List<TransParams> _Transparams)
        {
            // Fails with 1009 when SalesData is null or has no tenders, before CheckClassEmpty
            // looks at the object as a whole.
            Validation.CheckExp(SalesData == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SalesData"), "1009");
            Validation.CheckExp(SalesData.TenderList == null || SalesData.TenderList.Count < 1, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "SalesData.TenderList"), "1009");

            Validation.CheckClassEmpty(SalesData);

            // 系统参数里面控制补录 和 补单（删除交易）时间差
            EB_PARAMS _EB_PARAMS = Public.Query_SysparamBySql(new List<MemoryCondition>(){
                                                                    new MemoryCondition{
                                                                         Field="STR_KEY", Logic=MLogic.And,Operator=MOperator.Equal, Type=MType.String,
                                                                         value = "Consume_MaxDay"
                                                                   }})?.FirstOrDefault();
            // The window defaults to 30 days when the Consume_MaxDay parameter is absent; a
            // non-numeric value makes Convert.ToInt32 throw.
            string Consume_MaxDay = "30";
            if (_EB_PARAMS != null)
            {
                Consume_MaxDay = _EB_PARAMS.STR_VALUE;
            }

            // The sale date must lie within that many days before or after today. With 30, a date
            // 31 days back or ahead fails with 4014, while exactly 30 days either way passes.
            Validation.CheckExp(DateTime.Now.Date.AddDays(-Convert.ToInt32(Consume_MaxDay)) > SalesData.TxDateTime.Date ||
                DateTime.Now.Date.AddDays(Convert.ToInt32(Consume_MaxDay)) < SalesData.TxDateTime.Date,
                string.Format("不能补录前后{0}天之外销售记录", Convert.ToInt32(Consume_MaxDay)), "4014");

            // Looks up this document's own record, using the contract store code in place of the
            // store id when one is given. The method returns this record.
            XF_TRANSSALESTOTAL _XF_TRANSSALESTOTAL = XF_TRANSSALESTOTAL.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?"
                                             , NH.getParam(new object[] { SalesData.TxDateTime.Date, string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode, SalesData.TillId, SalesData.DocNo }));
            
            //检查该单是否对应销售数据（针对传入原单号 和 原门店号 之后无法找到信息的判断
            if (string.IsNullOrEmpty(SalesData.Parent_DocNo) && string.IsNullOrEmpty(SalesData.Parent_StoreId))
            {
                // A fresh sale sent online in whole-document mode must already have a stored
                // record (4002).
                Validation.CheckExp(IsT_T && _XF_TRANSSALESTOTAL == null && IsQRCode, "找不到对应该单销售的记录", "4002");
            }
            // 检查是否是已经整单退货了
            Validation.CheckExp(XF_TRANSSALESTOTAL.Get("XF_PARENT_TXDATE=? and XF_PARENT_STOREID=? and XF_PARENT_TILLID=? and XF_PARENT_DOCNO=?", NH.getParam(new object[] { SalesData.TxDateTime.Date, string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode, SalesData.TillId, SalesData.DocNo })) != null
                , string.Format("该销售单:{0} 已经整单退单了", SalesData.DocNo), "4012");

            // 如果本身已经有DocNo的单，则重复提交检核
            if (_XF_TRANSSALESTOTAL != null)
            {
                // An existing member record blocks a second member entry (4007). An existing
                // non-member record with no member code sent is a repeat (4008). The only
                // existing-record case that passes is a non-member record together with a member
                // code.
                Validation.CheckExp(!string.IsNullOrEmpty(_XF_TRANSSALESTOTAL.XF_VIPCODE), string.Format("该单销售补录:{0} 已经做过会员销售补录了", SalesData.DocNo), "4007");
                Validation.CheckExp(string.IsNullOrEmpty(_XF_TRANSSALESTOTAL.XF_VIPCODE) && string.IsNullOrEmpty(SalesData.VipCode), string.Format("该单销售补录:{0} 已经做过非会员销售补录了", SalesData.DocNo), "4008");
            }
            if (string.IsNullOrEmpty(SalesData.Parent_DocNo) && string.IsNullOrEmpty(SalesData.Parent_StoreId))
            {
                // 最后一部分可以理解为准备退货的单不是一个退单
                // 如果是补录销售，那么传入的参数要比较完整
                Validation.CheckExp(SalesData.ItemList == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "salesdata.ItemList"), "1009");
                // 统计总金额，应与传入的总金额一致
                SalesData.TotalAmount = SalesData.TenderList.Sum(a => a.TenderAmount);
                // TotalAmount was just replaced by the sum of tenders, so any total the caller
                // sent is ignored; for example, tenders of 80 and 20 give 100. Every item needs an
                // item number (4014).
                Validation.CheckExp(SalesData.ItemList.Where(a => string.IsNullOrEmpty(a.ItemNo)).Count() > 0, "该销售商品ID不能为空", "4014");
                // The sign rules follow the recomputed total. A negative total needs no positive
                // tender, no positive item amount and a negative quantity on every item. A zero or
                // positive total needs no negative item amount and a positive quantity on every
                // item. Amount failures use 1004 and quantity failures use 1005.
                if (SalesData.TotalAmount < 0)
                {
                    // 销售金额都均为负数
                    Validation.CheckExp(SalesData.TenderList.Where(a => a.TenderAmount > 0).Count() > 0, "传入金额有误", "1004");
                    Validation.CheckExp(SalesData.ItemList.Where(a => a.ItemTotalAmount > 0).Count() > 0, "传入金额有误", "1004");
                    // 商品数量应为负数
                    Validation.CheckExp(SalesData.ItemList.Where(a => a.ItemQty >= 0).Count() > 0, "传入数量有误", "1005");
                }
                else
                {
                    // 商品清单应不为空
                    Validation.CheckExp(SalesData.ItemList == null, "该销售商品清单不能为空", "4004");
                    // 销售总金额都均为正数，商品数量都=为正数
                    Validation.CheckExp(SalesData.ItemList.Where(a => a.ItemTotalAmount < 0).Count() > 0, "传入金额有误", "1004");
                    Validation.CheckExp(SalesData.ItemList.Where(a => a.ItemQty <= 0).Count() > 0, "传入数量有误", "1005");
                }
            }
            
            else
            {
                // 根据交易日期、门店、前台、单号
                XF_TRANSSALESTOTAL _Old_XF_TRANSSALESTOTAL = Validation.ObjCheckNull(XF_TRANSSALESTOTAL.Get("XF_TXDATE=? and EB_STOREID=? and XF_TILLID=? and XF_DOCNO=?"
                    , NH.getParam(new object[] { SalesData.Parent_TxDateTime.Date, SalesData.Parent_StoreId, SalesData.Parent_TillId, SalesData.Parent_DocNo })), "找不到对应该单销售的记录", "4002");
                // 检核是否是原来会员的销售退货
                if (!string.IsNullOrEmpty(SalesData.VipCode) && !string.IsNullOrEmpty(_Old_XF_TRANSSALESTOTAL.XF_VIPCODE))
                {
                    // For a return, the original sale must exist (4002), and when both sides carry
                    // a member code they must match (4010).
                    Validation.CheckExp(SalesData.VipCode != _Old_XF_TRANSSALESTOTAL.XF_VIPCODE, string.Format("该退单:{0} 不属于该会员:{1} 的"
                        , SalesData.Parent_DocNo, SalesData.VipCode), "4010");
                }
                // 不是会员，补录销售目前暂时不支持非会员销售退货，但是会员的销售，退货过后若不是会员的销售退货，前端稍微改一下可以传入
                if (string.IsNullOrEmpty(_Old_XF_TRANSSALESTOTAL.XF_VIPCODE))
                {
                    // An original sale with no member turns the return into a non-member one,
                    // whatever member code was sent.
                    SalesData.VipCode = null;
                }
                // 若该退单是没有清单的（特别是储值，因为其他作业退货的流水表里面应有清单），那么我们只需要检核金额一致就好，清单待会截取一下前者的清单
                if (SalesData.ItemList == null)
                {
                    // 统计总金额，应与传入的总金额一致
                    SalesData.TotalAmount = SalesData.TenderList.Sum(a => a.TenderAmount);
                    // 退货总金额不能为正数
                    Validation.CheckExp(SalesData.TotalAmount > 0, "传入金额有误", "1004");
                }
                else
                {
                    // 统计总金额，应与传入的总金额一致
                    SalesData.TotalAmount = SalesData.ItemList.Sum(a => a.ItemTotalAmount);
                    // 退货金额不能为正数
                    Validation.CheckExp(SalesData.TenderList.Where(a => a.TenderAmount > 0).Count() > 0, "传入金额有误", "1004");
                    // With an item list, the total is the sum of item amounts; for example, items
                    // of -60 and -40 give -100. Tenders and item amounts must then be non-positive
                    // and quantities negative. Without items, the total comes from the tenders and
                    // must not be positive.
                    Validation.CheckExp(SalesData.ItemList.Where(a => a.ItemTotalAmount > 0).Count() > 0, "传入金额有误", "1004");
                    // 退货数量应为负数
                    Validation.CheckExp(SalesData.ItemList.Where(a => a.ItemQty >= 0).Count() > 0, "传入数量有误", "1005");

                }

                // 会员活动执行 - 满赠退单
                SalesData_PK _SalesData_PK = new SalesData_PK
                {
                    DocNo = SalesData.Parent_DocNo,
                    TxDate = SalesData.Parent_TxDateTime.Date,
                    StoreId = SalesData.Parent_StoreId,
                    TillId = SalesData.Parent_TillId,
                    TxDateTime = SalesData.Parent_TxDateTime,
                    Amount = SalesData.TotalAmount,
                    TransactionId = SalesData.TransactionId
                };
                // The original sale's gift state is checked using the return total and transaction
                // id. Status "2" (gifts handed out but not enough to take back) stops with 22002,
                // and status "1" adds the gift-return writes. The null-conditional call means
                // CheckConsume, which passes no list, gets only the check.
                CheckHaveSalesGiftResult _CheckHaveSalesGiftResult = SalesGiftLogic.CheckHaveSalesGift(_SalesData_PK, "");
                // 判断该销售是否参与过满赠活动，且有赠品已发出未做过退货处理
                if (_CheckHaveSalesGiftResult != null && !string.IsNullOrEmpty(_CheckHaveSalesGiftResult.IsHaveSalesGift_Status))
                {
                    Validation.CheckExp(_CheckHaveSalesGiftResult.IsHaveSalesGift_Status == "2", "该销售参与过满赠活动，并且缺少可退的赠品，请去客服台处理", "22002");
                    if (_CheckHaveSalesGiftResult.IsHaveSalesGift_Status == "1")
                    {
                        // 仅接收满赠处理的条件
                        _Transparams?.AddRange(SalesGiftLogic.ReutnSalesGift_ReturnTransParams(new SalesData_PK
                        {
                            DocNo = SalesData.Parent_DocNo,
                            TxDate = SalesData.Parent_TxDateTime.Date,
                            StoreId = SalesData.Parent_StoreId,
                            TillId = SalesData.Parent_TillId,
                            TxDateTime = SalesData.Parent_TxDateTime,
                            TransactionId = SalesData.TransactionId
                        }
                        , SalesData.User, SoutceId, false, _CheckHaveSalesGiftResult.CheckHaveSalesGift_Id
                        ));
                    }
                }
            }
            // Returns this document's own record found above, not the original sale's.
            return _XF_TRANSSALESTOTAL;
        }
        #endregion

        #region 验证消费
        /// <summary>
        /// 验证消费（不插入数据，只返回相关信息）
        /// </summary>
        /// <param name="SalesData"></param>
        /// <param name="IsT_T"></param>
        /// <param name="IsQRCode"></param>
        /// <returns>为空则表示没有消费</returns>
        public static Vip_CheckConsumeData CheckConsume(ComboModel.Vip_SalesData SalesData, bool IsT_T = true, bool IsQRCode = false)
        {
            // Runs the same checks and points calculation as Consume but adds no writes: it uses
            // source "A1" and passes null for every transaction list. CheckConsumeParameters may
            // still recompute TotalAmount and clear VipCode on the given SalesData.
            Vip_CheckConsumeData result = new Vip_CheckConsumeData();

            DataAccess dataaccess = DBHelper.dataaccess;
            EB_PARAMS sys = Public.Query_SysparamBySql(new List<MemoryCondition>(){
                                                                    new MemoryCondition{
                                                                         Field="STR_KEY", Logic=MLogic.And,Operator=MOperator.Equal, Type=MType.String,
                                                                         value = "T_T_QRCode_Head"
                                                                   }})?.FirstOrDefault();
            string T_T_QRCode_Head = "";
            if (sys != null)
            {
                T_T_QRCode_Head = sys.STR_VALUE;
            }


            // SalesAction is "0" when there is no record for this document yet. It is "1" for an
            // existing non-member record that a member code is now joining, and "2" for an
            // existing record that already has a member.
            string SalesAction = "";
            // 进行补录销售基础参数检核
            XF_TRANSSALESTOTAL _Old_XF_TRANSSALESTOTAL=   CheckConsumeParameters(SalesData, IsT_T, IsQRCode, "A1" , null);
            // 区分是补录第一单、还是补录退货、还是补录不存在原单的退货单
            if (_Old_XF_TRANSSALESTOTAL != null)
            {
                if (!string.IsNullOrEmpty(_Old_XF_TRANSSALESTOTAL.XF_VIPCODE))
                {
                    SalesAction = "2";
                }
                else
                {
                    // An existing non-member record with no member code sent fails with 4008.
                    Validation.CheckExp(string.IsNullOrEmpty(SalesData.VipCode), string.Format("该单销售补录:{0} 已经做过非会员销售补录了", SalesData.DocNo), "4008");
                    SalesAction = "1";
                }

            }
            else
            {
                SalesAction = "0"; // 正常补录第一次
            }

            // 不存在流水单号
            Validation.CheckExp(new XF_BONUSLEDGER { XF_DOCNO = SalesData.DocNo, XF_TILLID = SalesData.TillId, EB_STOREID = SalesData.StoreId, XF_TXDATE = SalesData.TxDateTime.Date }.Exist(), "该积分流水记录已存在", "3002");

            if (!string.IsNullOrEmpty(SalesData.VipCode))
            {
                // 会员基本资料
                Vip_BaseData VipData = TriggerDataCtl.GetVipBasicData(SalesData.VipCode, SalesData.MallId, false);
                // Points are worked out only for a member who is active, not frozen and not
                // expired. Any other member, or no member at all, gives 0 points and no rule
                // description, and nothing is rejected here.
                if (VipData.XF_VIP.XF_ACTIVE == "1" && VipData.XF_VIPCARD.EB_ISFREEZE == "0" && VipData.XF_VIPCARD.XF_EXPIRYDATE >= DateTime.Now.Date)
                {
                    // 获取等级专区、专柜
                    Rule_MCS _Rule_MCS = Public.GetRule_MCS(string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode);
                    // 积分值计算
                    ParamData _ParamData = new ParamData
                    {
                        RangeAmount = SalesData.TotalAmount,
                        RangeDate = SalesData.TxDateTime,
                        Vip = VipData,
                        Catalog = _Rule_MCS.Catalog,
                        Mall = _Rule_MCS.Mall,
                        Store = _Rule_MCS.Store,
                        SalesData = SalesData
                    };
                    // Unlike Consume, no category is set and no original transaction id or date is
                    // passed to the points rules.
                    IntegralManage.BonusData Bonus = SceneFactory.GetBonusRuleTrans(_ParamData, "A1", null, "", null);
                    // The rule description is looked up only when a rule was hit and the request
                    // is not a fully identified return. That means some parent field is empty, the
                    // parent time is the default, or the total is zero or more. A rule id with no
                    // XF_RULEMAIN row fails through ObjCheckNull.
                    result.FinalBonus = Bonus.XF_BONUS;
                    // 若有命中积分规则，则要查询出使用的积分活动规则名称
                    result.BonusRuleDesci = !string.IsNullOrEmpty(Bonus.XF_RULEID) && (string.IsNullOrEmpty(SalesData.Parent_DocNo) || string.IsNullOrEmpty(SalesData.Parent_StoreId) || string.IsNullOrEmpty(SalesData.Parent_TillId) || SalesData.Parent_TxDateTime == DateTime.MinValue || SalesData.TotalAmount >= 0) ? Validation.ObjCheckNull(XF_RULEMAIN.GetByPK(Bonus.XF_RULEID), string.Format("系统异常：{0}", "促销积分规则ID查不到对应的规则名称")).XF_RULEDESCI : null;
                }
                else
                {
                    result.FinalBonus = 0;
                    result.BonusRuleDesci = null;
                }
            }
            else
            {
                result.FinalBonus = 0;
                result.BonusRuleDesci = null;
            }

            result.SalesAction = SalesAction;
            // A QR code is produced only when points would be earned, in the same format Consume
            // builds for non-member sales.
            if (result.FinalBonus > 0)
            {
                result.QRCode = T_T_QRCode_Head + AESEncryption.AESEncrypt(SalesData.TxDateTime.ToString("yyyyMMdd") + "|" + (string.IsNullOrEmpty(SalesData.BscontractStorecode) ? SalesData.StoreId : SalesData.BscontractStorecode) + "|" + SalesData.TillId + "|" + SalesData.DocNo);
            }
            return result;
        }
        #endregion

        #region 会员销售记录补录（线下发完券之后，把会员资料补录进去）
        /// <summary>
        /// 该单销售补录
        /// </summary>
        /// <param name="InvoiceId"></param>
        /// <param name="VipCode"></param>
        /// <returns></returns>
        public static bool VipSalesBonusMakeup(string InvoiceId, string VipCode)
        {
            // Rebuilds the sale stored under InvoiceId (4002 if there is none), attaches the given
            // member code and user "admin", and runs it through Consume.
            DataAccess dataaccess = DBHelper.dataaccess;
            // 消费入参
            ComboModel.Vip_SalesData Consume_Params = new ComboModel.Vip_SalesData();
            List<Tender_SalesData> TenderList = new List<Tender_SalesData>();
            List<Item_SalesData> ItemList = new List<Item_SalesData>();

            // 根据发票号获取销售记录表
            XF_TRANSSALESTOTAL _old_XF_TRANSSALESTOTAL = Validation.ObjCheckNull(XF_TRANSSALESTOTAL.Get("XF_INVOICEID=?", NH.getParam(new object[] { InvoiceId })), "找不到对应该单销售的记录", "4002");

            Consume_Params.VipCode = VipCode;
            Consume_Params.TxDateTime = _old_XF_TRANSSALESTOTAL.XF_TXDATETIME;
            Consume_Params.MallId = _old_XF_TRANSSALESTOTAL.EB_MALLID;
            Consume_Params.StoreId = _old_XF_TRANSSALESTOTAL.EB_STOREID;
            Consume_Params.BscontractStorecode = _old_XF_TRANSSALESTOTAL.XF_BSCONTRACTSTORECODE;
            Consume_Params.TillId = _old_XF_TRANSSALESTOTAL.XF_TILLID;
            Consume_Params.InvoiceId = _old_XF_TRANSSALESTOTAL.XF_INVOICEID;
            Consume_Params.DocNo = _old_XF_TRANSSALESTOTAL.XF_DOCNO;
            Consume_Params.User = "admin";


            // 根据发票判断该销售明细
            TenderList = dataaccess.GetTable("select XF_TENDERID TenderId,XF_AMOUNT TenderAmount,XF_EXTENDED Extended from xf_transsalestender where XF_DOCNO=? and XF_TXDATE=? and XF_TILLID=? and EB_STOREID=?"
                , NH.getParam(new object[] { _old_XF_TRANSSALESTOTAL.XF_DOCNO, _old_XF_TRANSSALESTOTAL.XF_TXDATE, _old_XF_TRANSSALESTOTAL.XF_TILLID, _old_XF_TRANSSALESTOTAL.EB_STOREID })).ToList<Tender_SalesData>();
            // Both queries alias their columns to the property names of Tender_SalesData and
            // Item_SalesData. They are keyed on the stored document's number, date, till and
            // store.
            ItemList = dataaccess.GetTable("select XF_PLU ItemNo,XF_QTY ItemQty,XF_AMOUNT ItemTotalAmount from XF_TRANSSALESITEM where XF_DOCNO=? and XF_TXDATE=? and XF_TILLID=? and EB_STOREID=?"
                , NH.getParam(new object[] { _old_XF_TRANSSALESTOTAL.XF_DOCNO, _old_XF_TRANSSALESTOTAL.XF_TXDATE, _old_XF_TRANSSALESTOTAL.XF_TILLID, _old_XF_TRANSSALESTOTAL.EB_STOREID })).ToList<Item_SalesData>();
            Consume_Params.TenderList = TenderList;
            Consume_Params.ItemList = ItemList;
            // Parent fields are copied so that a stored return is replayed as a return.
            Consume_Params.Parent_TxDateTime = _old_XF_TRANSSALESTOTAL.XF_PARENT_TXDATE;
            Consume_Params.Parent_StoreId = _old_XF_TRANSSALESTOTAL.XF_PARENT_STOREID;
            Consume_Params.Parent_TillId = _old_XF_TRANSSALESTOTAL.XF_PARENT_TILLID;
            Consume_Params.Parent_DocNo = _old_XF_TRANSSALESTOTAL.XF_PARENT_DOCNO;


            // Result and QRCode are local, so only the success flag reaches the caller. Because
            // QRCode starts empty, Consume treats the request as offline.
            ConsumeResult Result = new ConsumeResult();
            string QRCode = "";
            return Consume(Consume_Params, ref Result, ref QRCode,"", "2");
        }
        #endregion 

        #region 获取没有会员的销售单记录
        /// <summary>
        /// 获取没有会员的销售单记录
        /// </summary>
        /// <param name="InvoiceId"></param>
        /// <returns></returns>
        public static ComboModel.Vip_SalesData GetNoVipSalesData_InvoiceId(string InvoiceId)
        {
            // Returns a stored sale as a Vip_SalesData for a later member entry. An empty
            // InvoiceId fails with 1009, an unknown one with 4002, and one that already has a
            // member with 4013.
            ComboModel.Vip_SalesData result = new ComboModel.Vip_SalesData();
            DataAccess dataaccess = DBHelper.dataaccess;
            List<Tender_SalesData> TenderList = new List<Tender_SalesData>();
            List<Item_SalesData> ItemList = new List<Item_SalesData>();

            Validation.CheckExp(string.IsNullOrEmpty(InvoiceId), string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "InvoiceId"), "1009");

            // 根据发票号获取销售记录表
            XF_TRANSSALESTOTAL _old_XF_TRANSSALESTOTAL = Validation.ObjCheckNull(XF_TRANSSALESTOTAL.Get("XF_INVOICEID=?", NH.getParam(new object[] { InvoiceId })), "找不到对应该单销售的记录", "4002");

            Validation.CheckExp(!string.IsNullOrEmpty(_old_XF_TRANSSALESTOTAL.XF_VIPCODE), string.Format("该发票号:{0} 已经做过会员销售录入了", InvoiceId), "4013");

            result.TxDateTime = _old_XF_TRANSSALESTOTAL.XF_TXDATETIME;
            result.MallId = _old_XF_TRANSSALESTOTAL.EB_MALLID;
            result.StoreId = _old_XF_TRANSSALESTOTAL.EB_STOREID;
            result.BscontractStorecode = _old_XF_TRANSSALESTOTAL.XF_BSCONTRACTSTORECODE;
            result.TillId = _old_XF_TRANSSALESTOTAL.XF_TILLID;
            result.InvoiceId = _old_XF_TRANSSALESTOTAL.XF_INVOICEID;
            // The user is the record's creator, not the caller.
            result.User = _old_XF_TRANSSALESTOTAL.EB_CREATEBY;
            result.DocNo = _old_XF_TRANSSALESTOTAL.XF_DOCNO;

            TenderList = dataaccess.GetTable("select XF_TENDERID TenderId,XF_AMOUNT TenderAmount,XF_EXTENDED Extended from xf_transsalestender where XF_DOCNO=? and XF_TXDATE=? and XF_TILLID=? and EB_STOREID=?"
                , NH.getParam(new object[] { _old_XF_TRANSSALESTOTAL.XF_DOCNO, _old_XF_TRANSSALESTOTAL.XF_TXDATE, _old_XF_TRANSSALESTOTAL.XF_TILLID, _old_XF_TRANSSALESTOTAL.EB_STOREID })).ToList<Tender_SalesData>();

            ItemList = dataaccess.GetTable("select XF_PLU ItemNo,XF_QTY ItemQty,XF_AMOUNT ItemTotalAmount from XF_TRANSSALESITEM where XF_DOCNO=? and XF_TXDATE=? and XF_TILLID=? and EB_STOREID=?"
                , NH.getParam(new object[] { _old_XF_TRANSSALESTOTAL.XF_DOCNO, _old_XF_TRANSSALESTOTAL.XF_TXDATE, _old_XF_TRANSSALESTOTAL.XF_TILLID, _old_XF_TRANSSALESTOTAL.EB_STOREID })).ToList<Item_SalesData>();

            result.TenderList = TenderList;
            result.ItemList = ItemList;

            // TotalAmount is the stored net amount, not a sum of the tender or item lines read
            // above.
            result.TotalAmount = _old_XF_TRANSSALESTOTAL.XF_NETAMOUNT;

            // Parent fields carry over so a stored return comes back as a return.
            result.Parent_TxDateTime = _old_XF_TRANSSALESTOTAL.XF_PARENT_TXDATE;
            result.Parent_StoreId = _old_XF_TRANSSALESTOTAL.XF_PARENT_STOREID;
            result.Parent_TillId = _old_XF_TRANSSALESTOTAL.XF_PARENT_TILLID;
            result.Parent_DocNo = _old_XF_TRANSSALESTOTAL.XF_PARENT_DOCNO;

            return result;
        }
        #endregion 
        #endregion
    }
}
