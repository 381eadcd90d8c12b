namespace LORVILIA.Code.view
{
    /// <summary>
    /// Pages that open a network link when shown and close it when they leave.
    /// </summary>
    internal interface PageInterface
    {
        /// <summary>
        /// 启动网络连接
        /// </summary>
        void StartNetLink();
        /// <summary>
        /// 退出网络连接
        /// </summary>
        void ExitNetLink();
        
    }
}
