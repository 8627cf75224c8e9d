using System.Linq;
using System.Windows;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Asks for the patient ID (and, before firmware 258, the leg) of a test read from the device.
    /// A pending study with the same ID is chosen so the test joins it (StudyService).
    /// </summary>
    public partial class DialogDeviceTest : Window
    {
        public DialogDeviceTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The leg checked when the dialog opens.
        /// </summary>
        public bool IsDefaultLeft
        {
            get => rbLeft.IsChecked == true;
            set
            {
                rbLeft.IsChecked = value;
                rbRight.IsChecked = !value;
            }
        }

        /// <summary>
        /// The data manager and study the test is added to; null for a new study.
        /// </summary>
        public DataManager DatastoreValue { get; set; }

        public SearchData StudySrchItemValue { get; set; }

        public DataManager Datastore => DatastoreValue;

        public SearchData StudySrchItem => StudySrchItemValue;

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            string id = txtSubjectId.Text.Trim();
            DataManager pending = ((App)Application.Current).PendingDataManager;
            SearchData study = string.IsNullOrEmpty(id) ? null : pending?.FirstOrDefault(item => item.Id == id);
            if (study != null)
            {
                DatastoreValue = pending;
                StudySrchItemValue = study;
            }

            DialogResult = true;
        }
    }
}
