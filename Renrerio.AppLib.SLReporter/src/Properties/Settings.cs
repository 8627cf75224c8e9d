/*
 * Per-user study list settings stored through ApplicationSettingsBase, with one shared
 * synchronized Default instance. When a search date is unset, it falls back to a window relative
 * to today.
 */
using System;
using System.Configuration;

namespace Renrerio.AppLib.SLReporter.Properties
{
    /// <summary>
    /// Per-user settings of the study list: the last export file and the last search dates.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PathExportList
        {
            get => (string)this[nameof(PathExportList)];
            set => this[nameof(PathExportList)] = value;
        }

        [UserScopedSetting]
        public DateTime SrchFromDate
        {
            // A missing or default value gives 30 days before today.
            get => this[nameof(SrchFromDate)] is DateTime d && d != default ? d : DateTime.Today.AddDays(-30);
            set => this[nameof(SrchFromDate)] = value;
        }

        [UserScopedSetting]
        public DateTime SrchToDate
        {
            // A missing or default value gives today.
            get => this[nameof(SrchToDate)] is DateTime d && d != default ? d : DateTime.Today;
            set => this[nameof(SrchToDate)] = value;
        }
    }
}
