/*
 * A plain mutable data holder with five get/set properties, each backed by its own private field
 * and passed through unchanged with no validation or computation.
 */
using System.Data;

namespace VIPCoreLibrary.SalesManage
{
    public class PromoResult
    {
        /// <summary>
        /// ID  
        /// </summary>
        private string _ID;
        /// <summary>
        /// The string properties start as null until assigned, so readers should allow for a
        /// missing ID or expression.
        /// </summary>
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// EB_ALGORITHM_EXP  
        /// </summary>
        private string _EB_ALGORITHM_EXP;
        public string EB_ALGORITHM_EXP
        {
            get { return _EB_ALGORITHM_EXP; }
            set { _EB_ALGORITHM_EXP = value; }
        }

        /// <summary>
        /// EB_REALPARAM_ALGORITHM_EXP  
        /// </summary>
        private string _EB_REALPARAM_ALGORITHM_EXP;
        public string EB_REALPARAM_ALGORITHM_EXP
        {
            get { return _EB_REALPARAM_ALGORITHM_EXP; }
            set { _EB_REALPARAM_ALGORITHM_EXP = value; }
        }

        /// <summary>
        /// Dr  
        /// </summary>
        private DataRow _Dr;
        /// <summary>
        /// Stores the DataRow reference itself, so changes to that row show through this property.
        /// </summary>
        public DataRow Dr
        {
            get { return _Dr; }
            set { _Dr = value; }
        }

        /// <summary>
        /// 返回值  
        /// </summary>
        private decimal _Result;
        /// <summary>
        /// Decimal defaults to 0, so an unset Result looks the same as a computed zero.
        /// </summary>
        public decimal Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }

}
