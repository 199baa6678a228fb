/*
 * User-scoped settings on ApplicationSettingsBase. Each property reads and writes the base indexer
 * under its own name, and when nothing is saved the DefaultSettingValue text is converted to the
 * property's type. Session and clearing times are stored as HH:mm:ss strings that their readers
 * parse, so a bad value fails only when read. Changes stay in memory until Save is called on the
 * instance.
 */
using System.Configuration;

namespace RiskMan.Properties
{
    /// <summary>
    /// Настройки пользователя: папка сохранения, почта, время сессий и клирингов ("HH:mm:ss")
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that access from several threads is
        /// serialized. Default always returns this object.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PathSaveSetting { get { return (string)this["PathSaveSetting"]; } set { this["PathSaveSetting"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CanClose { get { return (bool)this["CanClose"]; } set { this["CanClose"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CheckUpdate { get { return (bool)this["CheckUpdate"]; } set { this["CheckUpdate"] = value; } }

        /// <summary>
        /// Read by Updater.Check on each run, so a change takes effect at the next check.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("http://updates.example/userid/SampleUser/version.xml")]
        public string UpdateAddress { get { return (string)this["UpdateAddress"]; } set { this["UpdateAddress"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Commis { get { return (double)this["Commis"]; } set { this["Commis"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MailSend { get { return (bool)this["MailSend"]; } set { this["MailSend"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailFrom { get { return (string)this["MailFrom"]; } set { this["MailFrom"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailTo { get { return (string)this["MailTo"]; } set { this["MailTo"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailServer { get { return (string)this["MailServer"]; } set { this["MailServer"] = value; } }

        /// <summary>
        /// Stored as text "25" and converted to int on first read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("25")]
        public int MailPort { get { return (int)this["MailPort"]; } set { this["MailPort"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailPas { get { return (string)this["MailPas"]; } set { this["MailPas"] = value; } }

        [UserScopedSetting, DefaultSettingValue("10:00:00")]
        public string StartMmvbSession { get { return (string)this["StartMmvbSession"]; } set { this["StartMmvbSession"] = value; } }

        /// <summary>
        /// Windows are half-open in WorkingTimeClass.In: the start is included and the end
        /// excluded. So 18:45:00 is already outside this MMVB session, and it equals the evening
        /// clearing start.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("18:45:00")]
        public string EndMmvbSession { get { return (string)this["EndMmvbSession"]; } set { this["EndMmvbSession"] = value; } }

        [UserScopedSetting, DefaultSettingValue("10:00:00")]
        public string StartFortsSession { get { return (string)this["StartFortsSession"]; } set { this["StartFortsSession"] = value; } }

        /// <summary>
        /// Because In needs start &lt;= time &lt; end on one day, a window that crosses midnight
        /// would never match any time.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("23:50:00")]
        public string EndFortsSession { get { return (string)this["EndFortsSession"]; } set { this["EndFortsSession"] = value; } }

        [UserScopedSetting, DefaultSettingValue("14:00:00")]
        public string StartDayKliring { get { return (string)this["StartDayKliring"]; } set { this["StartDayKliring"] = value; } }

        [UserScopedSetting, DefaultSettingValue("14:05:00")]
        public string EndDayKliring { get { return (string)this["EndDayKliring"]; } set { this["EndDayKliring"] = value; } }

        /// <summary>
        /// WorkingTimeClass.StartNight and EndNight add this pair to today's date. For example,
        /// 18:45:00 becomes today at 18:45.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("18:45:00")]
        public string StartEveningKliring { get { return (string)this["StartEveningKliring"]; } set { this["StartEveningKliring"] = value; } }

        [UserScopedSetting, DefaultSettingValue("19:00:00")]
        public string EndEveningKliring { get { return (string)this["EndEveningKliring"]; } set { this["EndEveningKliring"] = value; } }
    }
}
