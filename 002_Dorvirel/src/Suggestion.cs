/*
 * Base type for each system check: subclasses fill these fields in their constructors and may
 * override ActionFunction, and GetPerformanceSetting turns Name, Value and Changed into the record
 * that Optimizations saves and compares.
 */
using System.Windows;
namespace Dorvirel
{
    public class Suggestion
    {
        protected string Name;
        protected string Value;
        public uint Changed;
        public string Optimization;
        public string Recommendation;
        public OptimizationType Type;
        public ActionType Action;
        public bool Enabled = false;


        public Suggestion()
        {
            Name = "";
            Value = "";
            Changed = 0;
            Optimization = "";
            Recommendation = "";
            Type = OptimizationType.Action;
            Action = ActionType.Button;
            Enabled = false;
        }
        /// <summary>
        /// The default action only shows the Recommendation in a message box; checks that change
        /// the system override it.
        /// </summary>
        public virtual bool ActionFunction()
        {
            MessageBox.Show(Recommendation);
            return true;
        }
        public virtual PerformanceSetting GetPerformanceSetting()
        {

            // A new object is built on each call, so changing its flag does not affect this
            // suggestion.
            PerformanceSetting s = new PerformanceSetting();
            s.SettingName = Name;
            s.SettingValue = Value;
            s.SettingChanged = Changed;
            return s;
        }
        public bool GetStatus()
        {
            return Enabled;
        }

    }
}
