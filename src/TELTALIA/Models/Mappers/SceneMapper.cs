using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps scenes between the model and the database.
    /// </summary>
    public class SceneMapper
    {
        /// <summary>
        /// The id of the scene with this server uid: the uid in hex fills the end of the Guid,
        /// so the same uid always gives the same id (1000 gives 00000000-0000-0000-0000-0000000003e8).
        /// </summary>
        public static Guid UidToId(long uid)
        {
            return new Guid(uid.ToString("x32"));
        }

        /// <summary>
        /// The server uid an id was made from by UidToId, or 0 for the id of a local scene.
        /// </summary>
        public static long IdToUid(Guid id)
        {
            var hex = id.ToString("N");
            return hex.StartsWith("0000000000000000") ? Convert.ToInt64(hex.Substring(16), 16) : 0;
        }

        /// <summary>
        /// The scene of a row, without its tags and levels; T is Scene or SceneInPackage.
        /// </summary>
        public T ToEntity<T>(Queryable.Scene row) where T : Scene, new()
        {
            var scene = new T();
            scene.Id = new Guid(row.id);
            scene.Uid = IdToUid(scene.Id);
            scene.Name = row.name;
            scene.Description = row.description;
            scene.Keypoints = row.keypoints;
            scene.Type = TypeFromString(row.type);
            scene.Flags = (SceneFlags)row.flags;
            scene.OwnerId = int.TryParse(row.owner, out var ownerId) ? ownerId : 0;
            scene.OrganisationUid = row.organisation_uid;
            scene.IsHidden = row.is_hidden != 0;
            scene.IsEdited = row.is_edited != 0;
            scene.Fitness = row.fitness;
            scene.Technics = row.technics;
            scene.Tactics = row.tactics;
            scene.Fun = row.fun;
            scene.Players.Offense = row.offense;
            scene.Players.Defense = row.defense;
            scene.Players.Goalie = row.goalie;
            return scene;
        }

        /// <summary>
        /// Writes the scene's own fields into a row; the ids of its files stay as they are.
        /// </summary>
        public Queryable.Scene ToQueryable(Scene scene, Queryable.Scene row)
        {
            row.id = scene.Id.ToString();
            row.name = scene.Name;
            row.description = scene.Description;
            row.keypoints = scene.Keypoints;
            row.type = TypeToString(scene.Type);
            row.flags = (int)scene.Flags;
            row.owner = scene.OwnerId.ToString();
            row.organisation_uid = scene.OrganisationUid;
            row.is_hidden = scene.IsHidden ? 1 : 0;
            row.is_edited = scene.IsEdited ? 1 : 0;
            row.fitness = scene.Fitness;
            row.technics = scene.Technics;
            row.tactics = scene.Tactics;
            row.fun = scene.Fun;
            row.offense = scene.Players.Offense;
            row.defense = scene.Players.Defense;
            row.goalie = scene.Players.Goalie;
            return row;
        }

        /// <summary>
        /// The type column holds Animation, Picture or Video.
        /// </summary>
        public static string TypeToString(SceneType type)
        {
            return type == SceneType.Picture ? "Picture" : type == SceneType.Video ? "Video" : "Animation";
        }

        public static SceneType TypeFromString(string type)
        {
            return Enum.TryParse(type, true, out SceneType result) ? result : SceneType.Animation;
        }
    }
}
