using System.Windows;

namespace Dorvirel
{
    /// <summary>
    /// Modal notice shown at start-up while only sample data exists.
    /// </summary>
    public partial class NoGameDataDialog : Window
    {
        public NoGameDataDialog()
        {
            InitializeComponent();
        }

        private void OKbutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
