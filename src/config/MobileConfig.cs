/*
 * Reads the device's unique ID bytes from DeviceExtendedProperties, Base64-encodes them and stores
 * the text in Config.AUTHENTICATION_CODE; GetMobileInfo only forwards to that step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Info;


namespace LORVILIA.Code.config
{
    /// <summary>
    /// 获得手机唯一识别码
    /// </summary>
    public class MobileConfig
    {
        public static bool APPLICATION_STATUES = true;
        public static String NET_ERROR_CODE = "";
        public static void GetMobileInfo()
        {
            GetAuthenticationCode();
        }

        public static bool GetAuthenticationCode()
        {
            byte[] base64 = (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
            String str = System.Convert.ToBase64String(base64);
           
            // The result is published only through Config; the return value is always true.
            Config.AUTHENTICATION_CODE = str;
            return true;
           
        }
    }
}
