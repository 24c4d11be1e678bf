using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// A level (age group or skill) a scene is meant for. Name is a translation key for the built-in
    /// levels; Id is Guid.Empty until the level is stored.
    /// </summary>
    public class Level
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool CanBeRemoved { get; set; }

        public bool CanBeRenamed { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
