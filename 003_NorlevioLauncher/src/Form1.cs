using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorlevioLauncher
{
    /// <summary>
    /// Shows the command line arguments and starts the registered application.
    /// </summary>
    public class Form1 : Form
    {
        private readonly Label label1 = new Label { AutoSize = true, Location = new Point(12, 12) };
        private readonly Button button1 = new Button { Text = "Start", Location = new Point(12, 40) };

        public Form1()
        {
            Text = "Norlevio Launcher";
            label1.Text = CommandLineArgument.args;
            button1.Click += button1_Click;
            Controls.Add(label1);
            Controls.Add(button1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (ExecuteNextLevel.RunNextLevel())
                Close();
            else
                label1.Text = "Nothing was started.";
        }
    }
} // namespace NorlevioLauncher
