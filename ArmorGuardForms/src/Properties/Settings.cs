using System.Configuration;

namespace ArmorGuard.Properties
{
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>"grid" or "list": how the file list shows.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("list")]
        public string ViewType
        {
            get { return (string)this["ViewType"]; }
            set { this["ViewType"] = value; }
        }

        /// <summary>The folder that downloads go to, chosen on the first run.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DownloadPath
        {
            get { return (string)this["DownloadPath"]; }
            set { this["DownloadPath"] = value; }
        }
    }
}
