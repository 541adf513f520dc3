/*
 * Pairs two object-typed data members, whose runtime types must be ones the serializer can handle.
 */
using System.Runtime.Serialization;

namespace VIPCoreLibrary.GiftManage
{
    [DataContract(IsReference = true)]
    public class Item_QueryModel
    {
        [DataMember]
        public object MianInfo;

        [DataMember]
        public object EtailedList;
    }
}
