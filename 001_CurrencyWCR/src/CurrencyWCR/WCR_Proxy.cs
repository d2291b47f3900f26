/*
 * Asks the widget content router singleton for content, using this device's model, SKU and CID,
 * and reports the result to one caller-supplied EventHandler as WCRProxyResponseEventArgs. The
 * private constructor subscribes to the router's download-finished event, so the single WCR_Proxy
 * instance receives every router response. TriggerWCR stores the callback before sending; the
 * later response, or a failure while reading device info, goes to whichever callback was stored
 * last. A response counts as successful only when it is nonempty and its hash field matches an MD5
 * over a fixed prefix plus the first convertcurrency URL.
 */
using System;
using System.Collections.Generic;

namespace CurrencyWCR
{
    public class WCR_Proxy
    {
        #region UI
        //========================================================
        private static WCR_Proxy instance;
        /// <summary>
        /// Only the most recent TriggerWCR callback is kept; both NotifyError and
        /// WCRDownloadResponse invoke it and skip the call when it is null.
        /// </summary>
        private EventHandler m_MgrCallback = null;

        public static WCR_Proxy GetInst()
        {
            if (instance == null)
                instance = new WCR_Proxy();

            return instance;
        }

        #endregion

        #region Interface
        //=======================================================
        WidgetContentRouter.WidgetContentRouter m_WCR = WidgetContentRouter.WidgetContentRouter.GetInstance();

        private WCR_Proxy()
        {
            // Because the constructor is private and runs once through GetInst, this handler is
            // attached to the router a single time.
            m_WCR.OnWCRDownloadFinished += new WidgetContentRouter.WidgetContentRouter.Delegate_WCRDownload(WCRDownloadResponse);
        }

        public void TriggerWCR(EventHandler MgrCallback)
        {
            m_MgrCallback = MgrCallback;

            BRARIBEX.DeviceInfo.BRARIBEXDeviceInfo szDIClass = new BRARIBEX.DeviceInfo.BRARIBEXDeviceInfo("Converter");
            if (szDIClass.GetSysInfo())
            {
                WidgetContentRouter.RequestMessage szMsg = new WidgetContentRouter.RequestMessage();

                WCR_Url.GetWCRUrl();
                szMsg.URL = WCR_Url.Wcr_Url;
                string strModelID = szDIClass.GetModelID();
                string strSKUID = szDIClass.GetSkuID();
                string strCID = szDIClass.GetCID();
                // If any of the three IDs is null, no request is sent and the callback receives
                // bSuccess false with empty content.
                if (strModelID != null && strSKUID != null && strCID != null)
                {
                    szMsg.Mid = strModelID;
                    szMsg.Sku = strSKUID;
                    szMsg.Cid = strCID;

                    m_WCR.RequestMessage(szMsg);
                }
                else
                {
                    NotifyError();
                }
            }
            else
            {
                NotifyError();
            }
        }

        private void NotifyError()
        {
            WCRProxyResponseEventArgs szWCRResponse = new WCRProxyResponseEventArgs();
            szWCRResponse.bSuccess = false;
            szWCRResponse.szContent = string.Empty;

            if (m_MgrCallback != null)
            {
                m_MgrCallback(this, szWCRResponse);
            }
        }

        #region	- ================WCR download response========
        private void WCRDownloadResponse(string strJSON,
            WidgetContentRouter.WCRRespType wcrRespType)
        {
            WCRProxyResponseEventArgs szWCRResponse = new WCRProxyResponseEventArgs();

            // The && short-circuits, so MD5Check runs only on nonempty JSON.
            if (strJSON != null && strJSON != "" && MD5Check(strJSON))
            {
                szWCRResponse.bSuccess = true;
            }
            else
            {
                szWCRResponse.bSuccess = false;
            }
            // The content is passed on even when the check fails, so receivers must test bSuccess
            // before using szContent.
            szWCRResponse.szContent = strJSON;
            szWCRResponse.wcrRespType = wcrRespType;
            if (m_MgrCallback != null)
            {
                m_MgrCallback(this, szWCRResponse);
            }
        }

        private bool MD5Check(string strJSON)
        {
            #region =============MD5 check================
            if (strJSON != null && strJSON != "")
            {
                ResponseMessage szRSMessage = null;
                string strBefore = string.Empty;
                string strAfter = string.Empty;
                try
                {
                    ParseJSON(strJSON, out szRSMessage);
                    // Invalid JSON, or an empty or missing urls array, throws here and the catch
                    // returns false.
                    strBefore = "YOUR_SALT_HERE+convertcurrency" + szRSMessage.m_ListUrls[0];
                }
                catch (Exception)
                {
                    // Content that isn't JSON or names no convertcurrency address can't be checked.
                    return false;
                }
                MD5.MD5 szMD5 = new MD5.MD5 { Value = strBefore };
                // FingerPrint returns uppercase hex, so it is lowercased here; the comparison is
                // case-sensitive, so the response's hash must be lowercase hex to match.
                strAfter = szMD5.FingerPrint.ToLower();
                if (strAfter != szRSMessage.Hash)
                    return false;
                else
                    return true;
            }
            #endregion
            return false;
        }
        #endregion

        /// <summary>
        /// Parse json string to target
        /// </summary>
        /// <param name="strJSON"></param>
        /// <param name="response"></param>
        public void ParseJSON(string strJSON, out ResponseMessage response)
        {
            response = new ResponseMessage();
            // An empty string leaves every field of the new ResponseMessage null.
            if (strJSON != "")
            {
                WCRResponse wcrResponse = JSONHelper.Deserialize<WCRResponse>(strJSON);
                response.Logo1 = wcrResponse.logo1;
                response.Logo2 = wcrResponse.logo2;
                response.String1 = wcrResponse.string1;
                response.String2 = wcrResponse.string2;
                response.String3 = wcrResponse.string3;
                response.Link1 = wcrResponse.link1;
                response.Link2 = wcrResponse.link2;
                response.m_ListUrls = new List<string>();
                // Only the convertcurrency value of the first urls entry is kept; the other APIS
                // fields and any further entries are dropped.
                response.m_ListUrls.Add(wcrResponse.urls[0].convertcurrency);
                response.Hash = wcrResponse.hash;
            }
        }

        #endregion

    }
}
