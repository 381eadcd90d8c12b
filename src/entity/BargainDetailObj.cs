using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    /// <summary>
    /// One trade detail row parsed from "type&amp;value".
    /// </summary>
    public class BargainDetailObj
    {
        public string bsType { get;set;}
        public string bsValue { get; set; }
        public void SetData(string bsStr) {
            // The text needs at least one & with something after it, otherwise bsArray[1] is out
            // of range.
            string[] bsArray= Util.GetNode(bsStr,"&");
            bsType = bsArray[0];
            bsValue = bsArray[1];
        }
    }
}
