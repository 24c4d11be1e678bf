using System.Collections.Generic;
using System.Linq;
using TELTALIA.Models;

namespace TELTALIA.Helpers
{
    /// <summary>
    /// Helpers for the scene lists of packages.
    /// </summary>
    public static class PackageHelper
    {
        /// <summary>
        /// The package's scenes with the scene appended, numbered again from 1. Nothing is stored.
        /// </summary>
        public static List<SceneInPackage> AddSceneToPackage(Scene scene, Package package, IEnumerable<SceneInPackage> foundScenes)
        {
            var scenes = foundScenes.ToList();
            var sceneInPackage = new SceneInPackage();
            sceneInPackage.SetScene(scene);
            sceneInPackage.PackageId = package.Id;
            scenes.Add(sceneInPackage);

            for (int i = 0; i < scenes.Count; i++)
            {
                scenes[i].Order = i + 1;
            }
            return scenes;
        }
    }
}
