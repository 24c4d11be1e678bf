using System;
using GALLANIX;
using Newtonsoft.Json;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps articles between the model and the database. The url and level lists are stored as
    /// JSON arrays, the dates as unix times.
    /// </summary>
    public class ArticleMapper
    {
        /// <summary>
        /// The id of the article with this server uid. It is the id PackageMapper gives the same uid,
        /// because an article and the package downloaded for it share one id.
        /// </summary>
        public static Guid UidToId(long uid)
        {
            return new Guid(uid.ToString("x32"));
        }

        public Queryable.Article ToQueryable(Article article)
        {
            return new Queryable.Article()
            {
                id = article.Id.ToString(),
                name = article.Name,
                description = article.Description,
                thumbnail_url = article.ThumbnailUrl,
                preview_url = JsonConvert.SerializeObject(article.PreviewUrl),
                levels = JsonConvert.SerializeObject(article.Levels),
                animation_count = article.AnimationCount,
                picture_count = article.PictureCount,
                video_count = article.VideoCount,
                created = article.Created.ToUnixTimeStampFromUtc(),
                last_updated = article.LastUpdated.ToUnixTimeStampFromUtc(),
                bought = article.Bought ? 1 : 0,
                price = article.Price,
                package_id = article.Id.ToString(),
                organisation_uid = article.OrganisationUid,
                group_id = article.GroupId
            };
        }

        public Article ToEntity(Queryable.Article row)
        {
            return new Article()
            {
                Uid = SceneMapper.IdToUid(new Guid(row.id)),
                Name = row.name,
                Description = row.description,
                ThumbnailUrl = row.thumbnail_url,
                PreviewUrl = row.preview_url == null ? null : JsonConvert.DeserializeObject<string[]>(row.preview_url),
                Levels = row.levels == null ? null : JsonConvert.DeserializeObject<string[]>(row.levels),
                AnimationCount = row.animation_count,
                PictureCount = row.picture_count,
                VideoCount = row.video_count,
                Created = DateTimeHelper.FromUnixTimeStampToUtcTime(row.created),
                LastUpdated = DateTimeHelper.FromUnixTimeStampToUtcTime(row.last_updated),
                Bought = row.bought != 0,
                Price = (float)row.price,
                OrganisationUid = row.organisation_uid,
                GroupId = row.group_id
            };
        }
    }
}
