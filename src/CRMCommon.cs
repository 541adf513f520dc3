/*
 * Turns entities into insert, update or delete statements without running them. Callers can then
 * gather statements from several entities into one list and execute them together. The
 * single-entity method picks the statement by operation type, and the list overload flattens each
 * entity's statements in list order.
 */
using CRM3_0.Model;
using EB_CORE;
using System.Collections.Generic;
using System.Linq;
using VIPCoreLibrary.ComboModel;

namespace VIPCoreLibrary
{
    /// <summary>
    /// 实体的增删改语句
    /// </summary>
    public static class CRMCommon
    {
        /// <summary>
        /// 按操作类型取实体的新增、修改或删除语句（不执行）
        /// </summary>
        public static List<TransParams> OperationSQLTrans<T>(this T Entity, OperationEnum Type = OperationEnum.Update) where T : SysbaseModel<T>, new()
        {
            List<TransParams> trans = new List<TransParams>();
            // Several enum spellings all mean insert. A type that falls in none of the three
            // groups adds nothing, so the returned list is empty. A call without a Type uses
            // Update and yields an update statement.
            if (Type == OperationEnum.Add || Type == OperationEnum.ADD || Type == OperationEnum.Create || Type == OperationEnum.Insert || Type == OperationEnum.添加)
            {
                trans.Add(Entity.GetAddTransParam());
            }
            else if (Type == OperationEnum.Update || Type == OperationEnum.Edit || Type == OperationEnum.Modify || Type == OperationEnum.修改)
            {
                trans.Add(Entity.GetUpdateTransParam());
            }
            else if (Type == OperationEnum.Delete)
            {
                trans.Add(Entity.GetDeleteTransParam());
            }
            return trans;
        }

        /// <summary>
        /// 按操作类型取一组实体的语句
        /// </summary>
        public static List<TransParams> OperationSQLTrans<T>(this List<T> Entitys, OperationEnum Type) where T : SysbaseModel<T>, new()
        {
            // Each entity gives at most one statement, so an empty list or an unmatched type gives
            // an empty result.
            return Entitys.SelectMany(a => a.OperationSQLTrans(Type)).ToList();
        }
    }
}
