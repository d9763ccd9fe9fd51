using System.Windows;

namespace Dorvirel
{
    /// <summary>
    /// Lists the optimizations found on this machine with their recommendations.
    /// </summary>
    public partial class SuggestionsWindow : Window
    {
        public SuggestionsWindow()
        {
            InitializeComponent();

            // Suggestion holds fields, which WPF cannot bind, so each row copies them.
            foreach (Suggestion suggestion in new Optimizations().FindOptimizations())
                SuggestionsListView.Items.Add(new { suggestion.Optimization, suggestion.Recommendation });
        }
    }
}
