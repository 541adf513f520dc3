/*
 * Defines a serializable carrier for a web user's id, mall id and source id, all held as strings.
 */
using System;

namespace VIPCoreLibrary.ComboModel
{
    #region Web用户数据
    /// <summary>
    /// Marked for both [Serializable] and data-contract serialization; DataContractSerializer
    /// writes only the three DataMember properties.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WebUser
    {
        #region 属性
        /// <summary>
        /// 用户ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_WEBUSER_ID { get; set; }

        /// <summary>
        /// MallID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string EB_MALLID { get; set; }

        /// <summary>
        /// 来源ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string XF_SOURCE_ID { get; set; }
        #endregion
    }
    #endregion
}
