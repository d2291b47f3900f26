/*
 * Computes the MD5 digest of the string held in Value and returns it as hexadecimal through
 * FingerPrint, hashing each char as a single byte. MD5ChangedEventArgs holds its own copy of some
 * data along with a hash string.
 */
using System;
using System.Windows;

namespace MD5
{
    public enum MD5InitializerConstant : uint
    {
        A = 0x67452301,
        B = 0xefcdab89,
        C = 0x98badcfe,
        D = 0x10325476
    }

    public class MD5ChangedEventArgs : EventArgs
    {
        public readonly Byte[] NewData;
        public readonly String FingerPrint;

        public MD5ChangedEventArgs(Byte[] data, String HashedValue)
        {
            // The bytes are copied element by element, so later changes to the caller's array do
            // not affect NewData.
            NewData = new Byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                NewData[i] = data[i];
            }
            FingerPrint = HashedValue;
        }

        public MD5ChangedEventArgs(String data, String HashedValue)
        {
            NewData = new Byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // As in FingerPrint, each char keeps only its low 8 bits.
                NewData[i] = (Byte)data[i];
            }
            FingerPrint = HashedValue;
        }
    }

    public class MD5
    {
        private string m_szValue = null;

        public string Value
        {
            get { return m_szValue; }
            set { m_szValue = value; }
        }

        /// <summary>
        /// MD5 digest of Value as 32 hex digits, each char taken as one byte
        /// </summary>
        public string FingerPrint
        {
            get
            {
                // Casting a char to Byte keeps its low 8 bits, so ASCII text hashes the same as
                // its ASCII bytes, but 'Ā' (U+0100) becomes 0x00.
                Byte[] data = Array.ConvertAll(m_szValue.ToCharArray(), c => (Byte)c);
                // The 16-byte digest becomes 32 uppercase hex digits.
                return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data));
            }
        }
    }
}
