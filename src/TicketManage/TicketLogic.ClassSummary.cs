namespace VIPCoreLibrary.TicketManage
{
    /// <summary>
    /// 票券业务逻辑类
    /// </summary>
    public static partial class TicketLogic
    {
    }
}
