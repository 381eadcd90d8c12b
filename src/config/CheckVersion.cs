/*
 * Checks whether a newer build exists by requesting ConfigStr.AUTO_UPDATE_URL and reading a
 * plain-text reply of key=value lines. AutoUpdate passes the shared SendRequest and GetRes as a
 * callback to NetThreadSend, and GetRes reads the reply text from that same SendRequest. On
 * success it sets isNewVersion from a version comparison and sets Config.CHECK_AUTOUPGRADE_OK.
 * Each failure stage writes its own code to MobileConfig.NET_ERROR_CODE instead: 021 for a request
 * error, 022 for missing keys, 023 for a parse failure.
 */
using System;
using System.Windows;
using LORVILIA.Code.entity;
using LORVILIA.Code.service;

namespace LORVILIA.Code.config
{
    /// <summary>
    /// 检查更新通讯类
    /// </summary>
    public class CheckVersion
    {
        public bool isNewVersion
        {
            get;
            set;
        }

        private NetThreadSend netThreadSend;
        private SendRequest sendRequest;

        public CheckVersion()
        {
            sendRequest = new SendRequest(ConfigStr.AUTO_UPDATE_URL, 1);
        }

        public void AutoUpdate()
        {
            netThreadSend = new NetThreadSend(sendRequest, GetRes);
        }

        private void GetRes()
        {
            if (sendRequest.errorCode == 0)
            {
                if (sendRequest.recData.IndexOf("DownloadPath") != -1 && sendRequest.recData.IndexOf("UpdateVersion") != -1)
                {
                    try
                    {
                        // The version value runs from just after "UpdateVersion=" to the first
                        // newline in the whole reply, so that key must be on the first line;
                        // otherwise the length is negative, Substring throws, and the catch
                        // records 023.
                        int startIndex1 = sendRequest.recData.IndexOf("UpdateVersion=") + "UpdateVersion=".Length;
                        int endIndex1 = sendRequest.recData.IndexOf("\n");
                        string newVersion = sendRequest.recData.Substring(startIndex1, endIndex1 - startIndex1);

                        // The download path takes everything after "DownloadPath=" to the end of
                        // the reply, including any trailing line break.
                        int startIndex =sendRequest.recData.IndexOf("DownloadPath=") + "DownloadPath=".Length;
                        int endIndex = sendRequest.recData.Length;
                        string downUrl = sendRequest.recData.Substring(startIndex, endIndex - startIndex);

                        int newFileVersion = int.Parse(newVersion.Split('.')[3]);
                        int myFileVersion = int.Parse(Config.VERSION.Split('.')[3]);

                        if (newFileVersion > myFileVersion)
                        {
                            isNewVersion = true;
                        }
                        else
                        {
                            isNewVersion = false;
                        }
                        // Set only after both parts parse, so a failed check leaves the flag as it
                        // was.
                        Config.CHECK_AUTOUPGRADE_OK = true;
                    }
                    catch
                    {
                        MobileConfig.NET_ERROR_CODE = "023";
                    }
                }
                else
                {
                    MobileConfig.NET_ERROR_CODE = "022";
                    return;
                }
            }
            else
            {
                MobileConfig.NET_ERROR_CODE = "021";
            }
        }
    }
}
