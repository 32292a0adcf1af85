/*
 * Fixes the application data folder and the settings file paths, and loads and saves AppSettings
 * as XML. LoadSettings never throws and falls back to defaults, while SaveSettings lets any I/O or
 * serialization exception reach the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Main.Logic
{
    // Paths in the user's application data and the XML settings file kept there.
    public class ConfigManager : IStorageService
    {
        /// <summary>
        /// Evaluated when the class is first used; CreateDirectory also succeeds when the folder
        /// already exists.
        /// </summary>
        public static readonly string ApplicationDataFolder = Directory.CreateDirectory(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Database Manager")).FullName;

        public static readonly string SettingsFile = Path.Combine(ApplicationDataFolder, "Settings.xml");

        /// <summary>
        /// Unlike the fields above it, this path is neither readonly nor used in this class.
        /// </summary>
        public static string reportSettingsPath = Path.Combine(ApplicationDataFolder, "ReportSettings.xml");

        // A missing or unreadable file gives the defaults.
        public static AppSettings LoadSettings()
        {
            // Any failure to open or deserialize, such as corrupt XML, ends in the default
            // settings below.
            try
            {
                if (File.Exists(SettingsFile))
                    using (var fs = File.OpenRead(SettingsFile))
                        return (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(fs) ?? new AppSettings();
            }
            catch (Exception)
            {
            }
            return new AppSettings();
        }

        public static void SaveSettings(AppSettings settings)
        {
            // File.Create replaces any existing file, and exceptions are not caught here.
            using (var fs = File.Create(SettingsFile))
                new XmlSerializer(typeof(AppSettings)).Serialize(fs, settings);
        }
    }
}
