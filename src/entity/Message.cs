/*
 * Holds a code, a text and the index of a parent group.
 */
namespace LORVILIA.Code.entity
{
    /// <summary>
    /// 股票信息和联想输入消息
    /// </summary>
    public class Message
    {
        public string code { get; set; }
        public string msg { get; set; }
        public int parent { get; set; }
    }
}
