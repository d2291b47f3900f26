using System.Collections.Generic;
using System.Windows;
using System.Runtime.Serialization.Json;

namespace CurrencyWCR
{
    /// <summary>
    /// MAX equals the number of links before it, so it can size an array indexed by this enum.
    /// </summary>
    public enum WEB_LINK : int
    {
        FinanceLink = 0,
        QuotesLink = 1,
        MAX = 2,
    }

    public interface IResponseMessage
    {
        /// <summary>
        /// logo1Txt real value is image URL
        /// </summary>
        string Logo1 { get; set; }

        /// <summary>
        /// logo2Txt real value is image URL
        /// </summary>
        string Logo2 { get; set; }

        string String1 { get; set; }

        string String2 { get; set; }

        string String3 { get; set; }

        /// <summary>
        /// This is URL for Finance Link
        /// </summary>
        string Link1 { get; set; }

        /// <summary>
        /// This is URL for Quotes Link
        /// </summary>
        string Link2 { get; set; }

        /// <summary>
        /// ParseJSON fills this with exactly one entry: the convertcurrency address from the first
        /// urls item.
        /// </summary>
        List<string> Urls { get; set; }

        /// <summary>
        /// MD5 hash for authentication
        /// </summary>
        string Hash { get; set; }
    }

    /// <summary>
    /// A plain holder with no checks. Every field starts null, and an empty JSON string leaves them
    /// all null.
    /// </summary>
    public class ResponseMessage : IResponseMessage
    {
        protected internal string m_szLogo1 = null;
        protected internal string m_szLogo2 = null;
        protected internal string m_szString1 = null;
        protected internal string m_szString2 = null;
        protected internal string m_szString3 = null;
        protected internal string m_szLink1 = null;
        protected internal string m_szLink2 = null;
        /// <summary>
        /// protected internal lets WCR_Proxy fill and read the list directly instead of going
        /// through Urls.
        /// </summary>
        protected internal List<string> m_ListUrls = null;
        protected internal string m_szHash = null;

        /// <summary>
        /// logo1Txt real value is image URL
        /// </summary>
        public string Logo1
        {
            get { return m_szLogo1; }
            set { m_szLogo1 = value; }
        }

        /// <summary>
        /// logo2Txt real value is image URL
        /// </summary>
        public string Logo2
        {
            get { return m_szLogo2; }
            set { m_szLogo2 = value; }
        }

        public string String1
        {
            get { return m_szString1; }
            set { m_szString1 = value; }
        }

        public string String2
        {
            get { return m_szString2; }
            set { m_szString2 = value; }
        }

        public string String3
        {
            get { return m_szString3; }
            set { m_szString3 = value; }
        }

        /// <summary>
        /// This is URL for Finance Link
        /// </summary>
        public string Link1
        {
            get { return m_szLink1; }
            set { m_szLink1 = value; }
        }

        /// <summary>
        /// This is URL for Quotes Link
        /// </summary>
        public string Link2
        {
            get { return m_szLink2; }
            set { m_szLink2 = value; }
        }

        public List<string> Urls
        {
            // The setter stores the caller's list itself, so later changes to that list show
            // through here.
            get { return m_ListUrls; }
            set { m_ListUrls = value; }
        }

        /// <summary>
        /// MD5 hash for authentication
        /// </summary>
        public string Hash
        {
            get { return m_szHash; }
            set { m_szHash = value; }
        }

    }
}
