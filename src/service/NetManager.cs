/*
 * Reports whether the phone has a network connection right now, by reading the platform's device
 * network information.
 */
using Microsoft.Phone.Net.NetworkInformation;

namespace LORVILIA.Code.service
{
    public class NetManager
    {
        /// <summary>
        /// 网络是否可用
        /// </summary>
        public static bool GetNetInfo()
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
        
    }
}
