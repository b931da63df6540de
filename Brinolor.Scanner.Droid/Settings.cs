/*
 * Exposes three persisted app settings as static properties over the cross-platform key-value
 * store. Each getter reads its key and falls back to a default when the key is absent, and each
 * setter writes the value back under the same key.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Brinolor.Scanner
{
    public static class Settings
    {


        /// <summary>
        /// Returns CrossSettings.Current on every access, so each property goes through the current
        /// store.
        /// </summary>
        public static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// These key strings are what is stored on the device; renaming one makes previously saved
        /// values unreachable, and reads fall back to the default.
        /// </summary>
        const string ScannerPage_tbSearchBox_TextKey  = "ScannerPage_tbSearchBox_Text";
        const string BatteryLvlAlertKey               = "BatteryLvlAlert";
        const string ScanningTimeKey                  = "ScanningTime";


        static readonly string ScannerPage_tbSearchBox_TextDefault = string.Empty;
        static readonly float BatteryLvlAlertDefault               = 20;
        static readonly int ScanningTimeDefault                    = 10;
        #endregion


        public static string ScannerPage_tbSearchBox_Text
        {
            get
            {
                return AppSettings.GetValueOrDefault(ScannerPage_tbSearchBox_TextKey, ScannerPage_tbSearchBox_TextDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ScannerPage_tbSearchBox_TextKey, value);
            }
        }


        public static float BatteryLvlAlert
        {
            get
            {
                // Returns 20 until a value has been saved under this key.
                return AppSettings.GetValueOrDefault(BatteryLvlAlertKey, BatteryLvlAlertDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(BatteryLvlAlertKey, value);
            }
        }


        public static int ScanningTime
        {
            get
            {
                // Returns 10 until a value has been saved under this key.
                return AppSettings.GetValueOrDefault(ScanningTimeKey, ScanningTimeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ScanningTimeKey, value);
            }
        }


    }
}
