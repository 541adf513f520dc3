/*
 * Groups one XF_VIPGAME record with its lists of XF_VIPGAMEGRADE and XF_VIPGAMETYPE records into a
 * single data-contract object. Both lists are null, not empty, until assigned.
 */
using CRM3_0.Model;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.ComboModel
{
    [DataContract(IsReference = true)]
    public class Vip_GameIndividualData
    {
        [DataMember]
        public XF_VIPGAME XF_VIPGAME { get; set; }

        [DataMember]
        public List<XF_VIPGAMEGRADE> XF_VIPGAMEGRADE_List { get; set; }

        [DataMember]
        public List<XF_VIPGAMETYPE> XF_VIPGAMETYPE_List { get; set; }
    }
}
