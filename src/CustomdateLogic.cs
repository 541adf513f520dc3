/*
 * Provides static read and write operations on the EB_CUSTOMDATE table, each working through the
 * shared DBHelper.dataaccess instance. The list read returns every row converted to JSON, and the
 * single lookup fills an EB_CUSTOMDATE with the date and calendar type and returns what
 * GetRecordByField yields for it. Create builds its insert through CRMCommon.OperationSQLTrans,
 * while modify and delete each hand-build one parameterized statement keyed on eb_date and
 * eb_calendartype and run it with TransRunQuery. The class keeps no state of its own, so its
 * methods need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EBLibrary.Validation;
using Newtonsoft.Json.Linq;
using CRM3_0.Model;

namespace VIPCoreLibrary
{
    public  class CustomdateLogic
    {
        /// <summary>
        /// 获取自定义日期列表
        /// </summary>
        /// <returns></returns>
        static public JToken GetCustomdateList()
        {
            try
            {
                DataAccess DA = DBHelper.dataaccess;
                // No WHERE or ORDER BY clause, so the whole table comes back in whatever row order
                // the database returns.
                System.Data.DataTable dt = DA.GetTable("select * from EB_CUSTOMDATE");
                return EB_CORE.Transform.Transform.ObjectToJson(dt);
            }
            catch (Exception exp)
            {
                // Any read failure is rewrapped as a plain Exception with a prefixed message, so
                // callers see neither the original exception type nor its stack.
                throw new Exception(string.Format("系统异常：{0}", exp.Message));
            }
        }

        /// <summary>
        /// 查找自定义日期
        /// </summary>
        /// <param name="eb_date"></param>
        /// <param name="eb_calendartype"></param>
        /// <returns></returns>
        static public EB_CUSTOMDATE GetCustomdate(string eb_date, string eb_calendartype)
        {
            try
            {
                DataAccess DA = DBHelper.dataaccess;

                // Only the two key fields are filled; the result is whatever GetRecordByField
                // returns for an object carrying just these values.
                EB_CUSTOMDATE po = new EB_CUSTOMDATE()
                {
                    EB_DATE = eb_date,
                    EB_CALENDARTYPE = eb_calendartype
                };
                var result = po.GetRecordByField();
                return result;
            }
            catch (Exception exp)
            {
                throw new Exception(string.Format("系统异常：{0}", exp.Message));
            }
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="obj">EB_CUSTOMDATE</param>
        /// <returns></returns>
        static public bool CustomdateCreate(EB_CUSTOMDATE obj)
        {
            try
            {
                DataAccess DA = DBHelper.dataaccess;
                List<TransParams> strSqlList = new List<TransParams>();
                // A null obj is rejected here, before any SQL is built; the resulting exception
                // goes through the catch below and reaches the caller.
                Validation.CheckExp(obj == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "obj"));
                return DA.TransRunQuery(CRMCommon.OperationSQLTrans<EB_CUSTOMDATE>(obj, OperationEnum.Insert));

            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 修改自定义日期
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static public bool CustomdateModify(EB_CUSTOMDATE obj)
        {
            try
            {
                DataAccess DA = DBHelper.dataaccess;
                List<TransParams> strSqlList = new List<TransParams>();
                Validation.CheckExp(obj == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "obj"));
                // Placeholders are positional: the first two parameters fill the SET list and the
                // last two the WHERE clause, so the parameter order must match the statement text.
                strSqlList.Add(new TransParams(@"update EB_CUSTOMDATE set eb_date = ? ,eb_calendartype = ? where eb_date = ? and eb_calendartype=?",
                             new List<dsParams>(){new dsParams("eb_date",obj.EB_DATE)
                             ,new dsParams("eb_calendartype",obj.EB_CALENDARTYPE)
                             ,new dsParams("eb_date",obj.EB_DATE)
                             ,new dsParams("eb_calendartype",obj.EB_CALENDARTYPE)
                             }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                // The list holds a single statement, and the boolean from TransRunQuery is
                // returned as is.
                return DA.TransRunQuery(strSqlList);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 移除自定义日期
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static public bool CustomdateDetele(EB_CUSTOMDATE obj)
        {
            try
            {
                DataAccess DA = DBHelper.dataaccess;
                List<TransParams> strSqlList = new List<TransParams>();
                Validation.CheckExp(obj == null, string.Format("【{0}】传入参数：{1} 不能为空", System.Reflection.MethodBase.GetCurrentMethod().Name, "obj"));
                // Deletes by the same two-column key used in the update; the parameters follow the
                // placeholder order, date first and calendar type second.
                strSqlList.Add(new TransParams(@"delete from EB_CUSTOMDATE  where eb_date = ? and eb_calendartype=?",
                             new List<dsParams>(){new dsParams("eb_date",obj.EB_DATE)
                             ,new dsParams("eb_calendartype",obj.EB_CALENDARTYPE)
                             }, false, "数据已在其它操作员处编辑，请刷新数据后重试"));
                // Returns the boolean from TransRunQuery for the single delete statement;
                // exceptions are rethrown by the catch below.
                return DA.TransRunQuery(strSqlList);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
