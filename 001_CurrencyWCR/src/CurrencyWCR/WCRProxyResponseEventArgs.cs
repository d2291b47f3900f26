using System;

namespace CurrencyWCR
{
    /// <summary>
    /// What WCR_Proxy hands to the app's callback: bSuccess is true only for content that passed
    /// the MD5 check.
    /// </summary>
    public class WCRProxyResponseEventArgs : EventArgs
    {
        public bool bSuccess;
        public string szContent;
        public WidgetContentRouter.WCRRespType wcrRespType;
    }
}
