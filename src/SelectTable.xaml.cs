/*
 * A dialog that lists table names through the Tables property, using itself as the data context.
 * On OK, it copies the selection into SelectedTables and sets DialogResult, which ShowDialog
 * returns to the caller. Cancel sets DialogResult to false. Help opens a context topic.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MapInfo.MiPro.Samples.AdvancedPackTableAddIn.Properties;
using MapInfo.Types;

namespace MapInfo.MiPro.Samples.AdvancedPackTableAddIn
{
    public partial class SelectTable : INotifyPropertyChanged
    {
        private ObservableCollection<string> _tables;
        private IMapInfoPro _application;
        private const int ContextHelpIdentifier = 101001;

        public SelectTable(List<string> tables, IMapInfoPro application)
        {
            DataContext = this;
            Tables = new ObservableCollection<string>(tables);
            _application = application;

            InitializeComponent();

            // When exactly one table is offered, it is preselected so OK works straight away.
            if (TableListBox.Items.Count == 1)
            {
                TableListBox.SelectedItems.Add(TableListBox.Items[0]);
            }
        }

        public ObservableCollection<string> Tables
        {
            get { return _tables; }
            set
            {
                _tables = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stays null until OK is clicked with at least one selection; it is also null after
        /// Cancel.
        /// </summary>
        public List<string> SelectedTables { get; private set; }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            SelectedTables = new List<string>(from string item in TableListBox.SelectedItems select item);
            // With an empty selection the dialog stays open and DialogResult is left unset.
            if (SelectedTables.Count == 0)
            {
                MessageBox.Show(Resource.NoTableSelected);
                return;
            }
            // Callers read SelectedTables only after ShowDialog returns true.
            DialogResult = true;
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            _application.OpenHelp(ContextHelpIdentifier);
        }
    }
}
