/*
 * Holds one lineup line whose name, colour and six position slots raise PropertyChanged when set,
 * so bound views refresh. Each setter stores the value and then notifies with the property's name,
 * even when the new value equals the old one. IsEmpty is computed from the six slots and raises no
 * notification of its own, so a view showing it must read it again when a slot changes.
 * RosterHelpers.GetPlayersFromLines reads the slots from goaltender to right wing.
 */
using System;
using System.ComponentModel;

namespace TELTALIA.Models
{
    /// <summary>
    /// A line of a team's lineup: the player in each of its six positions (null when empty).
    /// </summary>
    public class Line : INotifyPropertyChanged
    {
        private string _name;
        private LineColor _color;
        private Player _goaltender;
        private Player _leftDefender;
        private Player _rightDefender;
        private Player _leftWing;
        private Player _center;
        private Player _rightWing;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Id has a plain setter and raises no change notification, unlike every other property
        /// here.
        /// </summary>
        public Guid Id { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Property names are passed as literals, so renaming a property without its string
                // would notify under the old name.
                notifyPropertyChanged("Name");
            }
        }

        public LineColor Color
        {
            get { return _color; }
            set
            {
                _color = value;
                notifyPropertyChanged("Color");
            }
        }

        public Player Goaltender
        {
            get { return _goaltender; }
            set
            {
                _goaltender = value;
                notifyPropertyChanged("Goaltender");
            }
        }

        public Player LeftDefender
        {
            get { return _leftDefender; }
            set
            {
                _leftDefender = value;
                notifyPropertyChanged("LeftDefender");
            }
        }

        public Player RightDefender
        {
            get { return _rightDefender; }
            set
            {
                _rightDefender = value;
                notifyPropertyChanged("RightDefender");
            }
        }

        public Player LeftWing
        {
            get { return _leftWing; }
            set
            {
                _leftWing = value;
                notifyPropertyChanged("LeftWing");
            }
        }

        public Player Center
        {
            get { return _center; }
            set
            {
                _center = value;
                notifyPropertyChanged("Center");
            }
        }

        public Player RightWing
        {
            get { return _rightWing; }
            set
            {
                _rightWing = value;
                notifyPropertyChanged("RightWing");
            }
        }

        public bool IsEmpty
        {
            get
            {
                // A line with a player in any one slot is not empty; the name and colour do not
                // count.
                return Goaltender == null && LeftDefender == null && RightDefender == null &&
                    LeftWing == null && Center == null && RightWing == null;
            }
        }

        private void notifyPropertyChanged(string propertyName)
        {
            // The null-conditional call raises nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
