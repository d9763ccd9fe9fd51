/*
 * Loads match statistics from LeagueStats when constructed. Every public property name of
 * LOLMatchStats is put in SelectedStats. Sort reorders the match list by a property found through
 * reflection, then assigns the result through the MatchStats setter so bound views get a
 * PropertyChanged notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;


namespace Dorvirel
{
    public class MainViewModel : INotifyPropertyChanged
    {

        private List<LOLMatchStats> _matchStats;

        private List<string> _selectedStats;


        public List<LOLMatchStats> MatchStats

        {

            get { return _matchStats; }

            set

            {

                _matchStats = value;

                OnPropertyChanged("MatchStats");

            }

        }



        public List<string> SelectedStats

        {

            get { return _selectedStats; }

            set

            {

                _selectedStats = value;

                PopulateMatchStats();

                OnPropertyChanged("SelectedStats");

            }

        }



        public event PropertyChangedEventHandler PropertyChanged;



        /// <summary>
        /// Called with no argument, this raises the event with a null name, which WPF treats as
        /// every property having changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = null)

        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }



        public MainViewModel()
        {

            LeagueStats leagueStats = new LeagueStats();

            MatchStats = leagueStats.GetMatchStats();

            SelectedStats = new List<string>();

            // AddRange changes the list in place, so the setter and its notification ran only
            // once, for the empty list.
            SelectedStats.AddRange(typeof(LOLMatchStats).GetProperties().Select(prop => prop.Name));

        }



        private void PopulateMatchStats()

        {

        }



        public void Sort(string propertyName)

        {

            // The lookup is case-sensitive. An unknown name returns null, and Sort then leaves the
            // list unchanged.
            PropertyInfo prop = typeof(LOLMatchStats).GetProperty(propertyName);

            if (prop != null)

            {

                // Sorting is always ascending, so repeating a call does not reverse the order.
                // Values are compared as objects, so the property type must be comparable or
                // OrderBy throws.
                MatchStats = MatchStats.OrderBy(x => prop.GetValue(x, null)).ToList();

            }

        }

    }


}
