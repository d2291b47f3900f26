// Stand-in for the phone's own system info API, which exists only on the device. The model, SKU
// and CID come from the environment variables BRARIBEX_MODEL_ID, BRARIBEX_SKU_ID and BRARIBEX_CID.
using System;

namespace BRARIBEX.DeviceInfo
{
    public class BRARIBEXDeviceInfo
    {
        private string m_szModelID = null;
        private string m_szSkuID = null;
        private string m_szCID = null;

        public BRARIBEXDeviceInfo(string strAppName)
        {
        }

        /// <summary>
        /// Reads the device info. False when none of the three values is set.
        /// </summary>
        public bool GetSysInfo()
        {
            m_szModelID = Environment.GetEnvironmentVariable("BRARIBEX_MODEL_ID");
            m_szSkuID = Environment.GetEnvironmentVariable("BRARIBEX_SKU_ID");
            m_szCID = Environment.GetEnvironmentVariable("BRARIBEX_CID");

            return m_szModelID != null || m_szSkuID != null || m_szCID != null;
        }

        public string GetModelID()
        {
            return m_szModelID;
        }

        public string GetSkuID()
        {
            return m_szSkuID;
        }

        public string GetCID()
        {
            return m_szCID;
        }
    }
}
