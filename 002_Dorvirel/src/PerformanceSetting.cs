/*
 * Holds one named setting value with its GUID, time stamp and SettingChanged value. A new instance
 * starts with empty strings, zero and DateTime.MinValue.
 */
using System;

namespace Dorvirel
{
    public class PerformanceSetting
    {
        public int Id { get; set; }
        public string GUID {  get; set; }
        public DateTime TimeStamp { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
        public uint SettingChanged { get; set; }

        public PerformanceSetting()
        {
            Id = 0;
            GUID = "";
            TimeStamp = DateTime.MinValue;
            SettingName = "";
            SettingValue = "";
            SettingChanged = 0;
        }

        /// <summary>
        /// Copies every property except Id, which is reset to 0. A null setting throws
        /// NullReferenceException.
        /// </summary>
        public PerformanceSetting(PerformanceSetting setting)
        {
            Id = 0;
            GUID = setting.GUID;
            TimeStamp = setting.TimeStamp;
            SettingName = setting.SettingName;
            SettingValue = setting.SettingValue;
            SettingChanged = setting.SettingChanged;
        }

        
    }
}
