using System;
using System.Windows;
using System.Windows.Documents;

namespace Dorvirel
{
    /// <summary>
    /// Shows the help document (the helpfile.rtf resource the Help tab also loads).
    /// </summary>
    public partial class Help : Window
    {
        public Help()
        {
            InitializeComponent();

            var uri = new Uri("pack://application:,,,/helpfile.rtf");
            var resourceStream = Application.GetResourceStream(uri).Stream;

            var textRange = new TextRange(rtbHelp.Document.ContentStart, rtbHelp.Document.ContentEnd);
            textRange.Load(resourceStream, DataFormats.Rtf);
        }
    }
}
