/*
 * Averages the four ratings over a list of scenes and rounds each average to a whole number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTALIA.Models
{
    /// <summary>
    /// The average ratings of a set of scenes, rounded as the statistics views round them.
    /// </summary>
    public class PackageAttributesStatistics
    {
        public double Technics { get; set; }

        public double Tactics { get; set; }

        public double Fun { get; set; }

        public double Fitness { get; set; }

        public static PackageAttributesStatistics CalculateFromScenes(List<Scene> scenes)
        {
            // Enumerable.Average throws on an empty sequence, so an empty list returns all four
            // values as 0 instead.
            if (scenes.Count == 0)
            {
                return new PackageAttributesStatistics();
            }

            // Math.Round rounds halves to the even neighbour by default, so an average of 2.5
            // gives 2 and one of 3.5 gives 4.
            return new PackageAttributesStatistics()
            {
                Technics = Math.Round(scenes.Average(x => x.Technics)),
                Tactics = Math.Round(scenes.Average(x => x.Tactics)),
                Fun = Math.Round(scenes.Average(x => x.Fun)),
                Fitness = Math.Round(scenes.Average(x => x.Fitness))
            };
        }
    }
}
