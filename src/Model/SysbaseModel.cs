/*
 * Maps entity classes to database tables by reflection and builds parameterised SQL for them. Each
 * entity T derives from SysbaseModel<T>; its class name is the table, its [DataMember] string or
 * value-type properties are the columns, and the [PK] ones form the key. The static readers run
 * select statements through DBHelper.dataaccess and stamp each returned entity with the columns
 * and values it was read with, and GetUpdateTransParam later uses that stamp to find the original
 * row. Insert, update and delete only build TransParams for the caller to execute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using EB_CORE;
using EB_CORE.Transform;

namespace CRM3_0.Model
{
    /// <summary>
    /// 主键标记：实体中带 [PK] 的属性组成表的主键（GetByPK / ExistByPK / 更新 / 删除的条件）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PKAttribute : Attribute
    {
    }

    /// <summary>
    /// 实体基类：表名为类名，列为带 [DataMember] 的公共属性（字符串或值类型），
    /// 主键为带 [PK] 的属性。所有取值均以 ? 参数传入。
    /// PropertiesEnum 参数（各实体自己的 [Flags] 枚举，成员名即列名）用来指定要读取、更新或比较的列。
    /// </summary>
    /// <typeparam name="T">实体类型</typeparam>
    [DataContract]
    public class SysbaseModel<T> where T : SysbaseModel<T>, new()
    {
        #region 元数据
        /// <summary>
        /// 表名（类名）
        /// </summary>
        protected static string TableName
        {
            get { return typeof(T).Name; }
        }

        /// <summary>
        /// 列：带 [DataMember] 的可读写公共属性，类型为字符串或值类型
        /// </summary>
        protected static List<PropertyInfo> Columns
        {
            get
            {
                // Recomputed by reflection on every access. Indexers, read-only properties and
                // class-typed properties such as lists are left out; Nullable<> properties are
                // value types and are kept.
                return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                        && p.IsDefined(typeof(DataMemberAttribute), true)
                        && (p.PropertyType == typeof(string) || p.PropertyType.IsValueType))
                    .ToList();
            }
        }

        /// <summary>
        /// 主键列：带 [PK] 的列
        /// </summary>
        protected static List<PropertyInfo> PKColumns
        {
            get { return Columns.Where(p => p.IsDefined(typeof(PKAttribute), true)).ToList(); }
        }

        /// <summary>
        /// 由 PropertiesEnum 的值取出它包含的列；为 null 时返回 null
        /// </summary>
        protected static List<PropertyInfo> ColumnsOf(Enum fields)
        {
            // Null means no column set was given, and GetList and GetUpdateTransParam then use
            // their defaults; a non-null value that matches no column gives an empty list instead.
            if (fields == null)
                return null;
            List<string> names = new List<string>();
            // Example with a [Flags] enum A=1, B=2, C=4 and the value A|C: A and C pass the test,
            // B does not, so names is ["A","C"].
            foreach (Enum v in Enum.GetValues(fields.GetType()))
            {
                // Members worth zero are skipped because HasFlag(0) is true for every value and
                // would add a None-style member to each set.
                if (Convert.ToInt64(v) != 0 && fields.HasFlag(v))
                    names.Add(v.ToString());
            }
            return Columns.Where(p => names.Any(n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        /// <summary>
        /// 值是否为“已赋值”：非 null 且不是值类型的默认值
        /// </summary>
        protected static bool HasValue(object value, Type type)
        {
            if (value == null)
                return false;
            // A non-nullable value type is compared with its default, so int 0, decimal 0 and
            // DateTime.MinValue count as unassigned; a Nullable<> value or any string, even an
            // empty one, counts as assigned once non-null.
            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                return !value.Equals(Activator.CreateInstance(type));
            return true;
        }

        /// <summary>
        /// 按 values 的顺序组成 ? 参数表
        /// </summary>
        protected static List<dsParams> ToParams(object[] values)
        {
            List<dsParams> ps = new List<dsParams>();
            // A null values array yields no parameters, so a condition without ? still runs.
            if (values == null)
                return ps;
            for (int i = 0; i < values.Length; i++)
                ps.Add(new dsParams("P" + i, values[i]));
            return ps;
        }

        /// <summary>
        /// 以列组成 "A=? and B=?" 条件，并把当前实体的值（给出 values 时取其中的值）加入参数表
        /// </summary>
        protected string WhereOf(IEnumerable<PropertyInfo> cols, List<dsParams> ps, Dictionary<string, object> values = null)
        {
            List<string> parts = new List<string>();
            foreach (PropertyInfo p in cols)
            {
                parts.Add(p.Name + "=?");
                // With values given, each column's value is looked up there by property name
                // instead of read from this entity; GetUpdateTransParam uses this to match on the
                // values read from the database. Parameters are appended, so they follow any
                // already in ps.
                ps.Add(new dsParams(p.Name, values != null ? values[p.Name] : p.GetValue(this, null)));
            }
            // No columns give an empty string, which GetList and GetCount treat as no where
            // clause.
            return string.Join(" and ", parts);
        }

        /// <summary>
        /// 以主键值组成条件
        /// </summary>
        protected static string PKWhere(object[] keys, List<dsParams> ps)
        {
            List<PropertyInfo> pk = PKColumns;
            List<string> parts = new List<string>();
            for (int i = 0; i < pk.Count; i++)
            {
                parts.Add(pk[i].Name + "=?");
                // Keys are matched by position: a null or short keys array binds null to the
                // remaining key columns, and extra keys are ignored.
                ps.Add(new dsParams(pk[i].Name, keys != null && i < keys.Length ? keys[i] : null));
            }
            return string.Join(" and ", parts);
        }

        /// <summary>
        /// 已赋值的列（非 null、非默认值）
        /// </summary>
        protected List<PropertyInfo> AssignedColumns()
        {
            return Columns.Where(p => HasValue(p.GetValue(this, null), p.PropertyType)).ToList();
        }
        /// <summary>
        /// 读出本实体时所读的列（按 PropertiesEnum 只读部分列时）；为 null 时为全部列
        /// </summary>
        private List<PropertyInfo> loadedColumns;

        /// <summary>
        /// 读出本实体时各列的值（更新时条件列取这些值，条件列本身也可更新）
        /// </summary>
        private Dictionary<string, object> loadedValues;
        #endregion

        #region 查询
        /// <summary>
        /// 按条件取列表
        /// </summary>
        /// <param name="where">条件（可含 ? 参数），为空时取全部</param>
        /// <param name="ps">参数</param>
        /// <param name="fields">只读取的列（PropertiesEnum），为 null 时读取全部列</param>
        public static List<T> GetList(string where, List<dsParams> ps, Enum fields = null)
        {
            // A null or empty column set reads every column with *; otherwise only the chosen
            // ones, e.g. select STR_USER_CODE,INT_LEVEL from EB_USERINFO.
            List<PropertyInfo> cols = ColumnsOf(fields);
            string select = cols == null || cols.Count == 0 ? "*" : string.Join(",", cols.Select(p => p.Name));
            string sql = "select " + select + " from " + TableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where);
            DataTable dt = DBHelper.dataaccess.GetTable(sql, ps ?? new List<dsParams>());
            List<T> list = dt.ToList<T>();
            // read stays null when all columns were read, so a later update is not limited to a
            // subset.
            List<PropertyInfo> read = cols == null || cols.Count == 0 ? null : cols;
            foreach (T item in list)
            {
                item.loadedColumns = read;
                // Snapshot of each read column's value right after loading; it lets
                // GetUpdateTransParam find the original row even after the caller changes
                // condition columns.
                item.loadedValues = (read ?? Columns).ToDictionary(p => p.Name, p => p.GetValue(item, null));
            }
            return list;
        }

        /// <summary>
        /// 按条件取列表，values 依次对应条件中的 ?
        /// </summary>
        public static List<T> GetList(string where, params object[] values)
        {
            return GetList(where, ToParams(values));
        }

        /// <summary>
        /// 取全部记录
        /// </summary>
        public static List<T> GetList()
        {
            return GetList(null, new List<dsParams>());
        }

        /// <summary>
        /// 按条件取第一条记录，没有时返回 null
        /// </summary>
        public static T Get(string where, List<dsParams> ps, Enum fields = null)
        {
            return GetList(where, ps, fields).FirstOrDefault();
        }

        /// <summary>
        /// 按条件取第一条记录，values 依次对应条件中的 ?
        /// </summary>
        public static T Get(string where, params object[] values)
        {
            return Get(where, ToParams(values));
        }

        /// <summary>
        /// 按条件计数
        /// </summary>
        public static int GetCount(string where, List<dsParams> ps)
        {
            string sql = "select count(*) from " + TableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where);
            // Convert.ToInt32 turns a null result into 0.
            return Convert.ToInt32(DBHelper.dataaccess.GetStringValue(sql, ps ?? new List<dsParams>()));
        }

        /// <summary>
        /// 按条件计数，values 依次对应条件中的 ?
        /// </summary>
        public static int GetCount(string where, params object[] values)
        {
            return GetCount(where, ToParams(values));
        }

        /// <summary>
        /// 按主键取记录（keys 按 [PK] 属性的声明顺序）
        /// </summary>
        public static T GetByPK(params object[] keys)
        {
            List<dsParams> ps = new List<dsParams>();
            // PKWhere fills ps before Get runs, so EB_USERINFO.GetByPK("U01") gives where
            // STR_USER_CODE=? bound to U01.
            return Get(PKWhere(keys, ps), ps);
        }

        /// <summary>
        /// 按（单列）主键取记录，只读取 fields 指定的列
        /// </summary>
        public static T GetByPK(object key, Enum fields)
        {
            List<dsParams> ps = new List<dsParams>();
            // Only the first key column receives key; for a composite key such as
            // XF_RULEMAIN_TICKET the other is bound to null.
            return Get(PKWhere(new object[] { key }, ps), ps, fields);
        }

        /// <summary>
        /// 主键对应的记录是否存在
        /// </summary>
        public static bool ExistByPK(params object[] keys)
        {
            List<dsParams> ps = new List<dsParams>();
            return GetCount(PKWhere(keys, ps), ps) > 0;
        }

        /// <summary>
        /// 是否存在 fields 指定的各列与当前实体值相同的记录
        /// </summary>
        public bool ExistByPK(Enum fields)
        {
            List<dsParams> ps = new List<dsParams>();
            // Compares the columns chosen by fields, key or not, with this entity's current
            // values.
            return GetCount(WhereOf(ColumnsOf(fields), ps), ps) > 0;
        }

        /// <summary>
        /// 是否存在与当前实体已赋值的各列（非 null、非默认值）都相同的记录
        /// </summary>
        public bool Exist()
        {
            List<dsParams> ps = new List<dsParams>();
            // With no assigned column the condition is empty and the whole table is counted, so
            // any non-empty table gives true.
            return GetCount(WhereOf(AssignedColumns(), ps), ps) > 0;
        }

        /// <summary>
        /// 取与当前实体已赋值的各列（非 null、非默认值）都相同的第一条记录，没有时返回 null
        /// </summary>
        public T GetRecordByField()
        {
            List<dsParams> ps = new List<dsParams>();
            return Get(WhereOf(AssignedColumns(), ps), ps);
        }
        #endregion

        #region 事务语句
        /// <summary>
        /// 新增语句（值不为 null 的全部列；为 null 的列取库表的默认值）
        /// </summary>
        /// <param name="errmsg">执行失败时的提示</param>
        public TransParams GetAddTransParam(string errmsg = null)
        {
            // Only null values are dropped, which here means strings left unset; value-type
            // columns are never null, so zeros and DateTime.MinValue are inserted as given.
            List<PropertyInfo> cols = Columns.Where(p => p.GetValue(this, null) != null).ToList();
            List<dsParams> ps = cols.Select(p => new dsParams(p.Name, p.GetValue(this, null))).ToList();
            string sql = "insert into " + TableName + " (" + string.Join(",", cols.Select(p => p.Name)) + ") values ("
                + string.Join(",", cols.Select(p => "?")) + ")";
            // Without errmsg the two-argument constructor is used; with it, the message is passed
            // along with false.
            return errmsg == null ? new TransParams(sql, ps) : new TransParams(sql, ps, false, errmsg);
        }

        /// <summary>
        /// 更新语句
        /// </summary>
        /// <param name="fields">要更新的列（PropertiesEnum），为 null 时更新条件列以外的全部列（实体只读了部分列时，只更新读出的列）</param>
        /// <param name="whereFields">条件列（PropertiesEnum），为 null 时以主键为条件（实体从库中读出时，条件列取读出时的值，条件列也一并更新）</param>
        /// <param name="onlyAssigned">为 true 时只更新已赋值的列（非 null、非默认值），未赋值的列保留库中原值</param>
        public TransParams GetUpdateTransParam(Enum fields = null, Enum whereFields = null, bool onlyAssigned = false)
        {
            // An explicit whereFields set wins; otherwise the key columns form the condition.
            List<PropertyInfo> where = ColumnsOf(whereFields) ?? PKColumns;
            // loaded is true only if the entity came from GetList and its snapshot holds every
            // condition column; then the condition uses snapshot values and condition columns may
            // be updated too. Example: read EB_USERINFO U01, set STR_USER_CODE to U02, update: set
            // …STR_USER_CODE=? … where STR_USER_CODE=? binds U02 then U01.
            bool loaded = loadedValues != null && where.Count > 0 && where.All(p => loadedValues.ContainsKey(p.Name));
            // Without fields, the set list is the columns read (or all columns) minus the
            // condition columns, unless loaded keeps those in as well.
            List<PropertyInfo> set = ColumnsOf(fields) ?? (loadedColumns ?? Columns).Where(p => loaded || !where.Contains(p)).ToList();
            if (onlyAssigned)
                set = set.Where(p => HasValue(p.GetValue(this, null), p.PropertyType)).ToList();
            // Set parameters go in first and WhereOf appends the condition ones after them,
            // matching the order of ? in the statement; swapping these steps would bind values to
            // the wrong placeholders.
            List<dsParams> ps = set.Select(p => new dsParams(p.Name, p.GetValue(this, null))).ToList();
            string sql = "update " + TableName + " set " + string.Join(",", set.Select(p => p.Name + "=?"))
                + " where " + WhereOf(where, ps, loaded ? loadedValues : null);
            return new TransParams(sql, ps);
        }

        /// <summary>
        /// 按主键删除的语句
        /// </summary>
        public TransParams GetDeleteTransParam()
        {
            List<dsParams> ps = new List<dsParams>();
            // Uses the key values now on this entity, not the loaded snapshot.
            string sql = "delete from " + TableName + " where " + WhereOf(PKColumns, ps);
            return new TransParams(sql, ps);
        }
        #endregion
    }

    /// <summary>
    /// 实体列表的事务语句
    /// </summary>
    public static class SysbaseModelExtension
    {
        /// <summary>
        /// 列表中每个实体的新增语句
        /// </summary>
        public static List<TransParams> GetAddTransParams<T>(this IEnumerable<T> list) where T : SysbaseModel<T>, new()
        {
            return list.Select(a => a.GetAddTransParam()).ToList();
        }

        /// <summary>
        /// 列表中每个实体按主键的更新语句
        /// </summary>
        public static List<TransParams> GetUpdateTransParams<T>(this IEnumerable<T> list) where T : SysbaseModel<T>, new()
        {
            // Each entity is updated with the defaults: key condition and, for entities read from
            // the database, the snapshot values and the columns read.
            return list.Select(a => a.GetUpdateTransParam()).ToList();
        }
    }
}
