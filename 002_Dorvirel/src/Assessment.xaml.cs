using System.Windows;

namespace Dorvirel
{
    /// <summary>
    /// Shows an assessment text of the player's Dota 2 games.
    /// </summary>
    public partial class Assessment : Window
    {
        public Assessment()
        {
            InitializeComponent();
        }

        public void ChatString(string text)
        {
            ChatText.Text = text;
        }
    }
}
