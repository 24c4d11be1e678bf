/*
 * Holds the criteria for selecting scenes: flags, levels, tag groups, types, a search pattern and
 * whether hidden scenes are included. The constructor creates each collection once, and the
 * private setters mean callers fill these collections rather than replace them.
 */
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
	public class SceneFilter
	{
        public bool IncludeHidden { set; get; }
        
        public HashSet<SceneFlags> Flags{ private set; get; }

        public HashSet<Level> Levels { private set; get; }

        public List<HashSet<string>> TagGroups { private set; get; }

        public HashSet<SceneType> Types { private set; get; }

        public string SearchPattern { set; get; }

        public SceneFilter()
        {
            this.Flags = new HashSet<SceneFlags>();
            this.TagGroups = new List<HashSet<string>>();
            this.Levels = new HashSet<Level>(new LevelEqualityComparer());
            this.Types = new HashSet<SceneType>();
        }


        /// <summary>
        /// Two levels count as equal when their Ids match, so Levels holds at most one entry per Id
        /// even when the instances differ.
        /// </summary>
        private class LevelEqualityComparer : IEqualityComparer<Level>
        {
            public bool Equals(Level x, Level y)
            {
                return x.Id == y.Id;
            }


            public int GetHashCode(Level obj)
            {
                return obj.Id.GetHashCode();
            }
        }
	}
}
