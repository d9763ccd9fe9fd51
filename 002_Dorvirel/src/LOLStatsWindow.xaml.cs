using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dorvirel
{
    /// <summary>
    /// Lists the stored League matches, a column per selected stat; a click on a column header
    /// sorts the matches by that stat.
    /// </summary>
    public partial class LOLStatsWindow : Window
    {
        private MainViewModel viewModel;

        public LOLStatsWindow()
        {
            InitializeComponent();
            viewModel = new MainViewModel();
            DataContext = viewModel;

            foreach (string stat in viewModel.SelectedStats)
                StatsGridView.Columns.Add(new GridViewColumn { Header = stat, DisplayMemberBinding = new Binding(stat) });
        }

        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is GridViewColumnHeader header && header.Column != null && viewModel.MatchStats != null)
                viewModel.Sort(header.Column.Header.ToString());
        }
    }
}
