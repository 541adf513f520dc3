using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VIPCoreLibrary.GiftManage
{
    /// <summary>
    /// TreeList
    /// </summary>
    public class ItemTreeModel
    {
        /// <summary>
        /// 节点id
        /// </summary>
        [DataMember]
        public string id { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        [DataMember]
        public string text { get; set; }
        /// <summary>
        /// 跳转连接
        /// </summary>
        [DataMember]
        public string url { get; set; }
        /// <summary>
        /// 是否叶子节点
        /// </summary>
        [DataMember]
        public bool leaf { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        [DataMember]
        public List<ItemTreeModel> children { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        [DataMember]
        public bool? @checked { get; set; }
        /// <summary>
        /// 图标Cls
        /// </summary>
        [DataMember]
        public string iconCls { get; set; }
    }
}
