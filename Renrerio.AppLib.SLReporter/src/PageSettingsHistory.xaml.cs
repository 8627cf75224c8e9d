/*
 * Maps the three history radio buttons to the HistoryPeriod in the settings shared with the
 * parent. Each load and each click also resets the history date range to the ten days ending now.
 */
using Renrerio.ClassLibrary.SLDataStore;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PageSettingsHistory.xaml
    /// </summary>
    public partial class PageSettingsHistory : Page
    {
        /// <summary>
        /// Keys must match the radio buttons' Name values, because Rb_Click looks them up by sender
        /// Name; any other name throws KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<string, HistoryPeriod> HistoryPeriodsRbs = new Dictionary<string, HistoryPeriod>
        {
            { "rbLast10", HistoryPeriod.Last10Days },
            { "rbLast30", HistoryPeriod.Last30Days },
            { "rbAll", HistoryPeriod.All },
        };

        private Settings settings;

        public PageSettingsHistory(PopupSettings parent)
        {
            InitializeComponent();

            this.settings = parent.Settings;
            Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            SetDefaultDateRange();

            switch (settings.HistoryPeriod)
            {
                case HistoryPeriod.Last10Days:
                    rbLast10.IsChecked = true;
                    break;
                case HistoryPeriod.Last30Days:
                    rbLast30.IsChecked = true;
                    break;
                case HistoryPeriod.All:
                    rbAll.IsChecked = true;
                    break;
            }

            // The Click handlers are attached only after the initial IsChecked state is set from
            // the settings.
            RoutedEventHandler rbHandler = Rb_Click;

            rbAll.Click += rbHandler.Invoke;
            rbLast10.Click += rbHandler.Invoke;
            rbLast30.Click += rbHandler.Invoke;
        }

        private void SetDefaultDateRange()
        {
            // The range is always ten days, whatever period is chosen; a reset at noon sets the
            // start to noon ten days earlier.
            settings.HistoryToDate = DateTime.Now;
            settings.HistoryFromDate = DateTime.Now.AddDays(-10);
        }

        private void Rb_Click(object sender, RoutedEventArgs e)
        {
            var rb = (RadioButton)sender;

            settings.HistoryPeriod = HistoryPeriodsRbs[rb.Name];

            SetDefaultDateRange();
        }
    }
}
