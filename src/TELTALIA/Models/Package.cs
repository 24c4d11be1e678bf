using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TELTALIA.Models
{
    /// <summary>
    /// A training session: an ordered list of scenes, perhaps with a team, or a group of packages.
    /// Uid is the server id of the article it was downloaded for, 0 for a local package.
    /// </summary>
    public class Package : INotifyPropertyChanged
    {
        private string _name;
        private string _description;
        private string _keypoints;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id { get; set; }

        public long Uid { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                notifyPropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                notifyPropertyChanged("Description");
            }
        }

        public string Keypoints
        {
            get { return _keypoints; }
            set
            {
                _keypoints = value;
                notifyPropertyChanged("Keypoints");
            }
        }

        public PackageType Type { get; set; } = PackageType.Single;

        public List<SceneInPackage> ScenesInPackage { get; set; } = new List<SceneInPackage>();

        public Team Team { get; set; }

        private void notifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
