/*
 * Wraps the Win32 private-profile functions so callers can read and write key/value pairs under
 * named sections of one INI file, whose path is set at construction and passed to every call.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace ObtaRex
{
    public class IniFile
    {
        public string path;
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        public string IniReadValue(string Section, string Key, string DefaultValue)
        {
            StringBuilder temp = new StringBuilder(255);
            // The API gets an empty default, so a missing key and an empty value both come back as
            // an empty string and the caller's default is returned. At most 254 characters fit the
            // 255-character buffer, and longer values are cut off.
            GetPrivateProfileString(Section, Key, "", temp, 255, path);
            string value= temp.ToString();
            if (value == "" || value == null)
            {
                return DefaultValue;
            }
            return value;
        }
    }
}
