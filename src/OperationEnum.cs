/// <summary>
/// 数据操作类型
/// The callers name the same three operations by several words (Add, ADD, Create, Insert, 添加
/// for a new row; Update, Modify, Edit, 修改 for a change). Each alias carries the value of its
/// operation, so a check such as Type == OperationEnum.Create also holds when the caller passed
/// OperationEnum.Add.
/// </summary>
public enum OperationEnum
{
    /// <summary>
    /// 新增
    /// </summary>
    Add = 0,
    /// <summary>
    /// 新增
    /// </summary>
    ADD = Add,
    /// <summary>
    /// 新增
    /// </summary>
    Create = Add,
    /// <summary>
    /// 新增
    /// </summary>
    Insert = Add,
    /// <summary>
    /// 新增
    /// </summary>
    添加 = Add,
    /// <summary>
    /// 修改
    /// </summary>
    Update = 1,
    /// <summary>
    /// 修改
    /// </summary>
    Modify = Update,
    /// <summary>
    /// 修改
    /// </summary>
    Edit = Update,
    /// <summary>
    /// 修改
    /// </summary>
    修改 = Update,
    /// <summary>
    /// 删除
    /// </summary>
    Delete = 2
}
