/*
 * Works out the licence state. If EvaluationMonitor reports a licence, the status is Licensed;
 * otherwise it is a 30-day trial counted from a first-run date kept in a file under the
 * application data folder. DaysLeft creates that file the first time it is read, so any getter
 * that reaches it may write to disk. A separate Support enum sits alongside with named values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IntelliLock.Licensing;
using Cymevio.Database.Main.Logic;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Cymevio.Database.Main
{
    public enum LicenseStatus
    {
        Licensed = 0,
        TrialMode = 1,
        TrialModeFinished = 2
    }

    // Licence state: the IntelliLock stand-in grants no licence, so this is a 30-day trial counted
    // from the first run on this machine (date kept in the user's application data), then finished.
    public static class LicenseManager
    {
        public const int TrialDays = 30;
        public static readonly string FirstRunFile = Path.Combine(ConfigManager.ApplicationDataFolder, "firstrun.dat");

        public static bool IsLicensed
        {
            get { return EvaluationMonitor.IsLicensed; }
        }

        public static bool IsEnterpriseLicense
        {
            get { return false; }
        }

        public static LicenseStatus License
        {
            // Licence is checked first and DaysLeft is read only when unlicensed, so for a
            // licensed run this getter does not touch the first-run file.
            get { return IsLicensed ? LicenseStatus.Licensed : DaysLeft > 0 ? LicenseStatus.TrialMode : LicenseStatus.TrialModeFinished; }
        }

        public static bool TrialVersion
        {
            get { return License == LicenseStatus.TrialMode; }
        }

        // Days of the trial still left; an unreadable date or one in the future counts as used up.
        public static int DaysLeft
        {
            get
            {
                DateTime first;
                if (!File.Exists(FirstRunFile))
                {
                    first = DateTime.UtcNow;
                    // The round-trip format "o" keeps the UTC kind, so the RoundtripKind parse
                    // below reads back the same instant.
                    File.WriteAllText(FirstRunFile, first.ToString("o", CultureInfo.InvariantCulture));
                }
                else if (!DateTime.TryParse(File.ReadAllText(FirstRunFile).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out first))
                {
                    return 0;
                }
                // The cast truncates to whole days: a first run 29.9 days ago gives 29 used and 1
                // left, while 30 days ago gives 0.
                int used = (int)(DateTime.UtcNow - first.ToUniversalTime()).TotalDays;
                // Math.Max stops the count at zero after the trial, so 45 days used gives 0 rather
                // than -15.
                return used < 0 ? 0 : Math.Max(0, TrialDays - used);
            }
        }

        public static string LicenseInfo
        {
            get { return License == LicenseStatus.TrialMode ? "Trial version, " + DaysLeft + " days left" : "Trial period has ended"; }
        }

        public static Dictionary<string, string> LicenseInfoDic
        {
            // A new dictionary is built on each read, and DaysLeft is read even when licensed, so
            // this can create the first-run file.
            get { return new Dictionary<string, string> { { "Status", License.ToString() }, { "Days left", DaysLeft.ToString() } }; }
        }
    }

    public enum Support
    {
        Database,
        Reports,
        UserManagement,
        Table,
        Procedure,
        View,
        Maintenance,
        Paging,
        DataEdit,
        SQLQuery,
        QueryBuilder,
        PackGo,
        Relations,
        Search,
        ExportData,
        ImportData,
        XmlImport,
        Csv,
        CodeFactory,
        RelationalDB,
        NoRelationDB,
        LINQEntitiy
    }
}
