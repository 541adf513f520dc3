/*
 * Flat record of four strings and two decimals. It has no data-contract attributes, so the
 * caller's serializer decides how it is written.
 */
using CRM3_0.Model;

namespace VIPCoreLibrary.GiftManage
{
    public class VIEW_ITEM_QTYADJD
    {
        public string XF_ITEMDESCI { get; set; }

        public string XF_STORECODE { get; set; }

        public string XF_QTYADJNO { get; set; }

        public string XF_PLU { get; set; }

        public decimal XF_ADJQTY { get; set; }

        public decimal XF_AUCOST { get; set; }     
    }
}
