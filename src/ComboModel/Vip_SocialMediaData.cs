/*
 * Bundles a card record, a mobile list, a group and an XF_VIPMEDIALIST value. That value is
 * exposed as XF_VIPIDLIST, and it is serialized under that property name, not its type name.
 */
using CRM3_0.Model;
using System.Runtime.Serialization;
using EBLibrary;
using System.Collections.Generic;

namespace VIPCoreLibrary.ComboModel
{
    [DataContract(IsReference = true)]
    public class Vip_SocialMediaData
    {
        [DataMember]
        public XF_VIPCARDLIST XF_VIPCARDLIST { get; set; }

        [DataMember]
        public List<XF_VIPMOBILELIST> XF_VIPMOBILELIST { get; set; }


        [DataMember]
        public XF_VIPMEDIALIST XF_VIPIDLIST { get; set; }


        [DataMember]
        public XF_VIPGROUP XF_VIPGROUP { get; set; }
    }

}
