using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Renrerio.AppLib.SLReporter.Enums;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// The main window: the test manager page in frameMain and the menu that opens the other screens.
    /// </summary>
    public partial class WindowMain : Window
    {
        public WindowMain(TestManagerPage testManagerPage)
        {
            InitializeComponent();
            PageTestMgr = testManagerPage;
            frameMain.Navigate(testManagerPage);

            // Once a minute the page checks whether the day has changed (history of today).
            var todayTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
            todayTimer.Tick += (sender, e) => PageTestMgr.RunCheckAndUpdateTodayTask();
            todayTimer.Start();
        }

        public TestManagerPage PageTestMgr { get; }

        /// <summary>
        /// The open study list, if any (it clears this when it closes).
        /// </summary>
        public PopupStudyList PopupNcsResults { get; set; }

        private static App App => (App)Application.Current;

        private void MenuSearch_Click(object sender, RoutedEventArgs e)
        {
            PopupNcsResults?.Close();
            var type = (SearchType)Enum.Parse(typeof(SearchType), (string)((MenuItem)sender).Tag);
            PopupNcsResults = new PopupStudyList(type, this) { Owner = this };
            PopupNcsResults.Show();
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            new PopupSettings(App.Settings) { Owner = this }.ShowDialog();
        }

        private void MenuDatasheet_Click(object sender, RoutedEventArgs e)
        {
            new PopupPtDatasheet(PageTestMgr.SelectedDPNMap) { Owner = this }.ShowDialog();
        }

        private void MenuNormalLimits_Click(object sender, RoutedEventArgs e)
        {
            new DialogNormalLimitDefinitions(App.Settings.PathNormalLimits, App.Settings.NormalLimits) { Owner = this }.ShowDialog();
        }

        private void MenuAbout_Click(object sender, RoutedEventArgs e)
        {
            new PopupAboutBox { Owner = this }.ShowDialog();
        }

        private void MenuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
