// Stand-in for the phone's OEM public storage API, which exists only on the device. The OEM public
// area is the folder named by BRARIBEX_OEM_PUBLIC (the current folder when unset); paths are
// relative to it, with '\' or '/' as separators. The file calls answer Win32 error codes.
using System;
using System.Collections.Generic;
using System.IO;

namespace BRARIBEX.Shell.OEMPublicAccess
{
    public class HTCOEMPublicAccess
    {
        public const uint NO_ERROR = 0;
        public const uint ERROR_ALREADY_EXISTS = 183;
        private const uint ERROR_FILE_NOT_FOUND = 2;
        private const uint ERROR_INVALID_HANDLE = 6;

        private string m_szRoot = null;
        private Dictionary<uint, FileStream> m_DictFiles = new Dictionary<uint, FileStream>();
        private uint m_uNextHandle = 1;

        public HTCOEMPublicAccess(string strAppName)
        {
        }

        public void Init()
        {
            m_szRoot = Environment.GetEnvironmentVariable("BRARIBEX_OEM_PUBLIC") ?? Directory.GetCurrentDirectory();
        }

        public void Deinit()
        {
            foreach (FileStream fs in m_DictFiles.Values)
            {
                fs.Close();
            }
            m_DictFiles.Clear();
        }

        private string GetFullPath(string strPath)
        {
            return Path.Combine(m_szRoot, strPath.Replace('\\', '/').TrimStart('/'));
        }

        public uint GetFileSize(string strPath, ref uint fileSize)
        {
            FileInfo fi = new FileInfo(GetFullPath(strPath));
            if (!fi.Exists)
            {
                return ERROR_FILE_NOT_FOUND;
            }
            fileSize = (uint)fi.Length;
            return NO_ERROR;
        }

        /// <summary>
        /// desiredAccess, shareMode, creationDisposition and flagsAndAttributes are ignored in this
        /// stub, which only opens an existing file for shared reading, unlike Win32 CreateFile,
        /// which honours them.
        /// </summary>
        public uint W32CreateFile(string strPath, uint desiredAccess, uint shareMode, uint creationDisposition, uint flagsAndAttributes, out uint fileHandle)
        {
            fileHandle = 0;
            string strFullPath = GetFullPath(strPath);
            if (!File.Exists(strFullPath))
            {
                return ERROR_FILE_NOT_FOUND;
            }
            fileHandle = m_uNextHandle++;
            m_DictFiles[fileHandle] = new FileStream(strFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            return NO_ERROR;
        }

        public uint W32ReadFile(uint fileHandle, byte[] buffer, uint numberOfBytesToRead, ref uint numberOfBytesRead)
        {
            FileStream fs;
            if (!m_DictFiles.TryGetValue(fileHandle, out fs))
            {
                return ERROR_INVALID_HANDLE;
            }
            numberOfBytesRead = (uint)fs.ReadAtLeast(buffer.AsSpan(0, (int)numberOfBytesToRead), (int)numberOfBytesToRead, false);
            return NO_ERROR;
        }

        public void W32CloseHandle(uint fileHandle)
        {
            FileStream fs;
            if (m_DictFiles.Remove(fileHandle, out fs))
            {
                fs.Close();
            }
        }
    }
}
