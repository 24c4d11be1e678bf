using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// A scene as a part of a package: its place (Order) and length in minutes.
    /// </summary>
    public class SceneInPackage : Scene
    {
        private int _minutes;

        public int Minutes
        {
            get { return _minutes; }
            set
            {
                _minutes = value;
                notifyPropertyChanged("Minutes");
            }
        }

        public int Order { get; set; }

        public Guid PackageId { get; set; }
    }
}
