using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorlevioLauncher
{
    /// <summary>
    /// Shows the command line arguments and starts the registered application.
    /// </summary>
    public class LauncherForm : Form
    {
        private readonly Label argumentsLabel = new Label { AutoSize = true, Location = new Point(12, 12) };
        private readonly Button startButton = new Button { Text = "Start", Location = new Point(12, 40) };

        public LauncherForm()
        {
            Text = "Norlevio Launcher";
            argumentsLabel.Text = CommandLineArgument.args;
            startButton.Click += startButton_Click;
            Controls.Add(argumentsLabel);
            Controls.Add(startButton);
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            if (ExecuteNextLevel.RunNextLevel())
                Close();
            else
                argumentsLabel.Text = "Nothing was started.";
        }
    }
} // namespace NorlevioLauncher
