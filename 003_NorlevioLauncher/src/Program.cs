/*
 * Starts the launcher. When arguments are given, all of them are joined into
 * CommandLineArgument.args. A first argument of exactly "/silent" starts the installed program
 * through ExecuteNextLevel and exits without any window; otherwise LauncherForm is shown.
 */
using System;
using System.Windows.Forms;

namespace NorlevioLauncher
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            
            if (args.Length != 0) // if a command line argument was passed
            {
                // For example, {"/silent", "x"} becomes "arg 0:/silent arg 1:x".
                CommandLineArgument.args = "arg 0:" + args[0];
               for (int i = 1; i < args.Length; i++)
                {
                    CommandLineArgument.args  += " arg " + i + ":" + args[i];
                }
                if (args[0] == "/silent")
                {
                    ExecuteNextLevel.RunNextLevel();
                    return;
                }
            }
            Application.EnableVisualStyles();
           Application.SetCompatibleTextRenderingDefault(false);
           Application.Run(new LauncherForm());
        }
    }
    public class CommandLineArgument
    {
        /// <summary>
        /// Stays null when no arguments were passed.
        /// </summary>
        public static string args;
   }
} // namespace NorlevioLauncher
