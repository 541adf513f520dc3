/*
 * Rule-flow contract. initbonussetting prepares the points rules, and CheckMainRule tests
 * ParamData against rule sets that the supplied function returns.
 */
using System;
using System.Collections.Generic;

namespace VIPCoreLibrary.RuleFlowManage
{
    /// <summary>
    /// 规则流接口
    /// </summary>
    public interface IRule
    {
        bool CheckMainRule(ParamData PD, Func<RuleData, List<RuleSetObject>> func);
        /// <summary>
        /// 初始化积分规则对象
        /// </summary>
        void initbonussetting();
    }
}
