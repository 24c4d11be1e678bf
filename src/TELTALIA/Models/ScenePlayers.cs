/*
 * Holds a scene's three player counts and raises PropertyChanged with the property's name after
 * each set, unchanged values included. No range is checked, so a negative count is stored as
 * given.
 */
using System.ComponentModel;

namespace TELTALIA.Models
{
    /// <summary>
    /// How many offensive, defensive and goalie players a scene needs.
    /// </summary>
    public class ScenePlayers : INotifyPropertyChanged
    {
        private int _offense;
        private int _defense;
        private int _goalie;

        /// <summary>
        /// Null until a view subscribes; the ?.Invoke below then skips raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public int Offense
        {
            get { return _offense; }
            set
            {
                _offense = value;
                notifyPropertyChanged("Offense");
            }
        }

        public int Defense
        {
            get { return _defense; }
            set
            {
                _defense = value;
                notifyPropertyChanged("Defense");
            }
        }

        public int Goalie
        {
            get { return _goalie; }
            set
            {
                _goalie = value;
                notifyPropertyChanged("Goalie");
            }
        }

        /// <summary>
        /// Private, unlike the one in Scene, so a subclass cannot raise this event itself.
        /// </summary>
        private void notifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
