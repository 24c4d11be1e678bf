/*
 * Holds a drill as a bindable object. Each scalar property stores its backing field and then
 * raises PropertyChanged with its own name, even when the new value equals the old one. Players,
 * Tags and Levels are plain auto-properties and raise nothing when replaced. SetScene copies
 * another scene into this one field by field; Clone builds on it and keeps Id and Uid, and
 * CreateCopy builds on Clone and then clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TELTALIA.Models
{
    /// <summary>
    /// A drill: an animation, picture or video with its description, ratings, tags and levels.
    /// Id is Guid.Empty until the scene is stored; Uid is its server id, 0 while it is local only.
    /// </summary>
    public class Scene : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields; change them only through the properties, or PropertyChanged is not
        /// raised and bound views keep the old value.
        /// </summary>
        private Guid _id;
        private long _uid;
        private string _name;
        private string _description;
        private string _keypoints;
        private SceneType _type;
        private SceneFlags _flags;
        private int _ownerId;
        private int? _organisationUid;
        private bool _isHidden;
        private bool _isEdited;
        private int _fitness;
        private int _technics;
        private int _tactics;
        private int _fun;

        /// <summary>
        /// Null until a listener subscribes, which the ?.Invoke in notifyPropertyChanged allows
        /// for.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id
        {
            get { return _id; }
            set
            {
                _id = value;
                notifyPropertyChanged("Id");
            }
        }

        public long Uid
        {
            get { return _uid; }
            set
            {
                _uid = value;
                notifyPropertyChanged("Uid");
            }
        }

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

        public SceneType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                notifyPropertyChanged("Type");
            }
        }

        public SceneFlags Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                notifyPropertyChanged("Flags");
            }
        }

        public int OwnerId
        {
            get { return _ownerId; }
            set
            {
                _ownerId = value;
                notifyPropertyChanged("OwnerId");
            }
        }

        public int? OrganisationUid
        {
            get { return _organisationUid; }
            set
            {
                _organisationUid = value;
                notifyPropertyChanged("OrganisationUid");
            }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                _isHidden = value;
                notifyPropertyChanged("IsHidden");
            }
        }

        public bool IsEdited
        {
            get { return _isEdited; }
            set
            {
                _isEdited = value;
                notifyPropertyChanged("IsEdited");
            }
        }

        public int Fitness
        {
            get { return _fitness; }
            set
            {
                _fitness = value;
                notifyPropertyChanged("Fitness");
            }
        }

        public int Technics
        {
            get { return _technics; }
            set
            {
                _technics = value;
                notifyPropertyChanged("Technics");
            }
        }

        public int Tactics
        {
            get { return _tactics; }
            set
            {
                _tactics = value;
                notifyPropertyChanged("Tactics");
            }
        }

        public int Fun
        {
            get { return _fun; }
            set
            {
                _fun = value;
                notifyPropertyChanged("Fun");
            }
        }

        /// <summary>
        /// Starts as a new ScenePlayers, so a new scene never has null Players; SetScene reads the
        /// source's Players counts directly and throws if that object is null.
        /// </summary>
        public ScenePlayers Players { get; set; } = new ScenePlayers();

        /// <summary>
        /// Tag names (Tag2.Name).
        /// </summary>
        public List<string> Tags { get; set; } = new List<string>();

        /// <summary>
        /// Replacing this list raises no PropertyChanged; only the scalar properties notify.
        /// </summary>
        public List<Level> Levels { get; set; } = new List<Level>();

        /// <summary>
        /// A copy with the same identity, for an archive.
        /// </summary>
        public Scene Clone()
        {
            // The copy's setters raise PropertyChanged during SetScene, but a fresh object has no
            // listeners yet, so nothing reacts.
            var copy = new Scene();
            copy.SetScene(this);
            return copy;
        }

        /// <summary>
        /// A copy that is not stored yet (Id empty, Uid 0), for a duplicate.
        /// </summary>
        public Scene CreateCopy()
        {
            var copy = Clone();
            // Cleared after SetScene, so the copy loses its identity; its Tags and Levels are
            // already new lists, so adding or removing items leaves the source's lists alone.
            copy.Id = Guid.Empty;
            copy.Uid = 0;
            return copy;
        }

        /// <summary>
        /// Takes every field of the scene, identity included; tags and levels are copied into new lists.
        /// </summary>
        public void SetScene(Scene scene)
        {
            // Every assignment goes through a setter, so one call raises PropertyChanged once for
            // each of the 15 scalar properties; Players, Tags and Levels raise none.
            Id = scene.Id;
            Uid = scene.Uid;
            Name = scene.Name;
            Description = scene.Description;
            Keypoints = scene.Keypoints;
            Type = scene.Type;
            Flags = scene.Flags;
            OwnerId = scene.OwnerId;
            OrganisationUid = scene.OrganisationUid;
            IsHidden = scene.IsHidden;
            IsEdited = scene.IsEdited;
            Fitness = scene.Fitness;
            Technics = scene.Technics;
            Tactics = scene.Tactics;
            Fun = scene.Fun;
            // A new ScenePlayers with the three counts, so editing this scene's players leaves the
            // source's untouched; handlers attached to the old Players object stay on that object.
            Players = new ScenePlayers() { Offense = scene.Players.Offense, Defense = scene.Players.Defense, Goalie = scene.Players.Goalie };
            // A null source list becomes an empty list, so SetScene never leaves Tags null.
            Tags = scene.Tags == null ? new List<string>() : new List<string>(scene.Tags);
            // The list is new, but the Level items in it are the same objects as in the source.
            Levels = scene.Levels == null ? new List<Level>() : new List<Level>(scene.Levels);
        }

        /// <summary>
        /// Protected so subclasses such as SceneInPackage can raise the event for their own
        /// properties, as its Minutes setter does.
        /// </summary>
        protected void notifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
