/*
 * Wraps reads and writes of current-user registry values under two keys: the application's
 * settings key and the Control Panel Desktop key. The settings key is opened once in the
 * constructor, created when absent, and kept for the object's lifetime. The desktop key is also
 * held, but the desktop value helpers reopen it on each call and dispose it. Getters return a
 * caller-supplied default when a value is missing.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CyvoBex
{
    class RegistryInteraction
    {
        private RegistryKey SettingsKey;
        private RegistryKey DesktopKey;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
        [MarshalAs(UnmanagedType.LPTStr)] string path,
        [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
        int shortPathLength);

        /// <summary>
        /// Asks kernel32 for the short form of an existing path, using a 255-character buffer.
        /// </summary>
        public string GetShortName(string s){
            StringBuilder sb = new StringBuilder(255);
            RegistryInteraction.GetShortPathName(s, sb, sb.Capacity);
            return sb.ToString().Trim();
        }

        public RegistryInteraction(){
            // Opened writable so setCYTERIAValue can write. OpenSubKey returns null when the key
            // is absent, which is handled below.
            SettingsKey = Registry.CurrentUser.OpenSubKey(constants.regKeySettings, true);
            DesktopKey = Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop", true);
            if (SettingsKey == null)
            {
                SettingsKey = Registry.CurrentUser.CreateSubKey(constants.regKeySettings);
            }
        }

        /// <summary>
        /// A missing name yields def. Otherwise the stored object is returned, and its type follows
        /// the registry kind, such as string or int for DWORD.
        /// </summary>
        public Object getCYTERIAValue(string s,string def)
        {
            if(SettingsKey.GetValue(s) == null)
            {
                return def;
            }
            else
            {
                return SettingsKey.GetValue(s);
            }
            
        }

        /// <summary>
        /// Writes through the cached settings key and stores a string value unless another kind is
        /// passed.
        /// </summary>
        public void setCYTERIAValue(string item, Object value,RegistryValueKind type = RegistryValueKind.String)
        {
            SettingsKey.SetValue(item,value,type);
        }

        public bool checkCYTERIAValueExists(string item)
        {
            return (SettingsKey.GetValue(item) != null);
        }

        /// <summary>
        /// Uses the desktop key cached in the constructor rather than a fresh handle.
        /// </summary>
        public Object GetScreenSaverPath()
        {
             return DesktopKey.GetValue("SCRNSAVE.EXE");
        }

        /// <summary>
        /// Returns a new writable handle on every call, which the caller owns and must dispose, as
        /// the helpers below do with using.
        /// </summary>
        public RegistryKey GetDesktopKey()
        {
            return Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop", true);
        }

        public Object GetDesktopValue(string item,string def){
            using (RegistryKey key = GetDesktopKey())
            {
                if (key.GetValue(item) == null)
                {
                    return def;
                }
                else
                {
                    return key.GetValue(item);
                }
            }
        }

        public void SetDesktopValue(string item, Object value, RegistryValueKind type = RegistryValueKind.String)
        {
            using (RegistryKey key = GetDesktopKey())
                key.SetValue(item,value,type);
        }

        public bool checkDesktopValueExists(string item)
        {
            using (RegistryKey key = GetDesktopKey())
                return (key.GetValue(item) != null);
        }
    }
}
