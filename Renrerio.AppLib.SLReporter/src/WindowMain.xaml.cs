using System;
using System.Configuration;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Renrerio.AppLib.SLReporter.Enums;
using Renrerio.ClassLibrary.SLPacketLib;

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
            // The study on screen may hold edits: they are offered for saving before the program ends.
            Closing += (sender, e) => PageTestMgr.QueryUserSave();
            menuPacketViewer.Visibility = ConfigurationManager.AppSettings["Raw"] == "Yes" ? Visibility.Visible : Visibility.Collapsed;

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

        /// <summary>
        /// The selected study's treatment plan: kept in the study file, then printed.
        /// </summary>
        private void MenuDatasheet_Click(object sender, RoutedEventArgs e)
        {
            MemoryMap map = PageTestMgr.SelectedDPNMap;
            if (new PopupPtDatasheet(map) { Owner = this }.ShowDialog() == true)
            {
                map.Save(true);
                new PatientDatasheet(map).Print(new PrintDocument());
            }
        }

        /// <summary>
        /// The packets of the selected study, in place of its study page (app.config Raw).
        /// </summary>
        private void MenuPacketViewer_Click(object sender, RoutedEventArgs e)
        {
            if (PageTestMgr.SelectedDPNMap != null)
            {
                PageTestMgr.frameStudy.Navigate(new PagePacketViewer(PageTestMgr.SelectedDPNMap));
            }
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
