// A caller of VIPCoreLibrary, as the web service and the back office call it: sets up a grade,
// registers a member, books a purchase, changes points by hand and prints the member.
using System;
using System.Collections.Generic;
using CRM3_0.Model;
using VIPCoreLibrary.ComboModel;
using VIPCoreLibrary.MemberManage;
using VIPCoreLibrary.WebServiceManage;

namespace VIPCoreLibrary.Example
{
    public static class Program
    {
        public static int Main()
        {
            // The grade of the new mall's circle: 1 point for every 10 spent.
            XF_VIPGRADE grade = new XF_VIPGRADE { XF_GRADE = "EXG1", XF_DESCI = "Example grade", XF_SEQ = 1, XF_PERIOD = 12, EB_CIRCLEID = "EXC1", XF_EFFECTIVE_DATE = DateTime.Today, XF_DEFAULTAMT = 10, XF_DEFAULTBONUS = 1 };
            // Edit is chosen when a grade with key EXG1 already exists and Add otherwise. This
            // lets the example run again without adding the same key twice. The store, category
            // and catalog lists are passed empty.
            GradeLogic.VipGradeModify(grade, XF_VIPGRADE.ExistByPK("EXG1") ? OperationEnum.Edit : OperationEnum.Add,
                new List<XF_VIPGRADESTORE>(), new List<XF_VIPGRADECATEGORY>(), new List<XF_VIPGRADECATALOG>());

            // Takes the ten-digit MMddHHmmss stamp and drops its first two characters. At 5 March
            // 14:07:09, "0305140709" becomes "05140709", giving the 11-digit mobile 13905140709.
            string mobile = "139" + DateTime.Now.ToString("MMddHHmmss").Substring(2);
            string vipCode = WebServiceLogic.VipCreate_WebService(new VipCreateData_WebSrevice { SurName = "Wang", Sex = "F", Mobile = mobile, MallId = "EX1", User = "example" });
            Console.WriteLine("registered member {0} (mobile {1})", vipCode, mobile);

            // TxDateTime uses the yyyyMMddHHmmss string form this request type carries. The single
            // 320 tender equals the item totals, 200 + 120.
            SalesData_WebService sale = new SalesData_WebService
            {
                VipCode = vipCode, StoreId = "EXS1", TillId = "01", DocNo = "EX" + DateTime.Now.ToString("HHmmssfff"), TxDateTime = DateTime.Now.AddMinutes(-1).ToString("yyyyMMddHHmmss"),
                ItemList = new List<Item_SalesData_WebService> { new Item_SalesData_WebService { ItemNo = "A1", ItemQty = 1, ItemTotalAmount = 200 }, new Item_SalesData_WebService { ItemNo = "A2", ItemQty = 2, ItemTotalAmount = 120 } },
                TenderList = new List<Tender_SalesData_WebService> { new Tender_SalesData_WebService { TenderId = "EXCASH", TenderAmount = 320 } }
            };
            // The purchase is booked under the vipCode just returned by registration, so the two
            // calls must run in this order.
            ConsumeResult_WebService consume = WebServiceLogic.Consume_WebService(sale);
            Console.WriteLine("purchase {0} of 320: earned {1} points, balance {2}", consume.Traceno, consume.BonusEarn, consume.CurrentBonus);

            BonusChangeResult_WebService change = WebServiceLogic.BonusChange_WebService(vipCode, "EX1", 10, "I", "example", "welcome back");
            Console.WriteLine("points changed by hand: +10 ({0}), balance {1}", change.DocNo, change.CurrentBonus);

            // Looks the member up by mall EX1 and the new vipCode, leaving the other text filters
            // empty. Every member returned is printed.
            foreach (Vip_ServiceData_WebService vip in WebServiceLogic.GetVipDis_WebService("EX1", "", vipCode, "", "", "", true))
            {
                Console.WriteLine("member {0} {1}, card {2}, grade {3}, mobile {4}, points {5}", vip.VipCode, vip.SurName, vip.VipCardNo, vip.Grade, vip.Mobile, vip.Bonus);
            }
            // Exceptions thrown by the calls above are not caught here, so they leave Main before
            // it returns 0.
            return 0;
        }
    }
}
