/*
 * Counts a package's scenes and totals their minutes in one static call over any sequence of
 * scenes.
 */
using System.Collections.Generic;
using System.Linq;

namespace TELTALIA.Models
{
    /// <summary>
    /// Totals of a package: its scenes and their minutes.
    /// </summary>
    public class PackageStatistics
    {
        public int NumberOfScenes { get; set; }

        public int TotalMinutes { get; set; }

        public static PackageStatistics CalculateFromScenes(IEnumerable<SceneInPackage> scenes)
        {
            // Count and Sum each enumerate the scenes separately; an empty sequence gives 0 scenes
            // and 0 minutes.
            return new PackageStatistics()
            {
                NumberOfScenes = scenes.Count(),
                TotalMinutes = scenes.Sum(x => x.Minutes)
            };
        }
    }
}
