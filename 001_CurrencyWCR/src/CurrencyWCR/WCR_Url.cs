using BRARIBEX.Customization;

namespace CurrencyWCR
{
    public class WCR_Url
    {
        /// <summary>
        /// The widget content server address, null when the customization doesn't name one.
        /// </summary>
        public static string Wcr_Url = null;

        /// <summary>
        /// Reads WCR_URL from Converter.xml in the OEM public area.
        /// </summary>
        public static void GetWCRUrl()
        {
            Wcr_Url = null;

            BRARIBEXCustomization szCust = new BRARIBEXCustomization("Converter");
            if (szCust.Init("Converter.xml") == CustResult.SUCCESS)
            {
                foreach (CustItem szItem in szCust.GetRootComposition().CustItems)
                {
                    if (szItem.Type == CustItemType.STRING && szItem.Name == "WCR_URL")
                    {
                        Wcr_Url = ((CustItemString)szItem).Value;
                    }
                }
            }
        }
    }
}
