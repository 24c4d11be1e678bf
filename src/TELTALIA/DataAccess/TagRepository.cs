using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using Tag2Queryable = TELTALIA.Models.Queryable.Tag2;
using SceneTag2Queryable = TELTALIA.Models.Queryable.SceneTag2;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Stores tags in Tag2, keyed by name. A tag whose SynonymOf names another tag stands for it;
    /// following SynonymOf leads to the main tag. Every change raises TagsChanged.
    /// </summary>
    public class TagRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly TagMapper _tagMapper;

        public event Action TagsChanged;

        public TagRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _tagMapper = new TagMapper();
        }

        public IEnumerable<Tag2> GetAll()
        {
            return _syncService.Query<Tag2Queryable>("SELECT * FROM Tag2 ORDER BY name").Select(x => _tagMapper.ToEntity(x)).ToList();
        }

        /// <summary>
        /// The visible main tags, each with every tag (visible or not) whose SynonymOf chain ends at it.
        /// </summary>
        public IEnumerable<TagWithSynonyms> GetAllTagsWithSynonyms()
        {
            var tags = GetAll().ToList();
            var byName = tags.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
            Func<Tag2, string> mainTagName = tag =>
            {
                var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                while (!string.IsNullOrEmpty(tag.SynonymOf) && byName.ContainsKey(tag.SynonymOf) && visited.Add(tag.Name))
                {
                    tag = byName[tag.SynonymOf];
                }
                return tag.Name;
            };
            var synonyms = tags.Where(x => !string.IsNullOrEmpty(x.SynonymOf)).ToLookup(mainTagName, StringComparer.OrdinalIgnoreCase);

            return tags.Where(x => x.Visible && string.IsNullOrEmpty(x.SynonymOf))
                .Select(x => new TagWithSynonyms(x, synonyms[x.Name].ToList())).ToList();
        }

        public void Add(Tag2 tag)
        {
            _syncService.Insert(_tagMapper.ToQueryable(tag));
            TagsChanged?.Invoke();
        }

        /// <summary>
        /// Removes the tag and takes it off every scene.
        /// </summary>
        public void Remove(Tag2 tag)
        {
            Save(null, null, new[] { tag });
        }

        /// <summary>
        /// Any of the lists may be null.
        /// </summary>
        public void Save(IEnumerable<Tag2> added, IEnumerable<Tag2> updated, IEnumerable<Tag2> removed)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                _syncService.InsertMany((added ?? Enumerable.Empty<Tag2>()).Select(x => _tagMapper.ToQueryable(x)).ToList());
                _syncService.UpdateMany((updated ?? Enumerable.Empty<Tag2>()).Select(x => _tagMapper.ToQueryable(x)).ToList());
                foreach (var tag in removed ?? Enumerable.Empty<Tag2>())
                {
                    _syncService.DeleteMany(_syncService.Query<SceneTag2Queryable>("SELECT * FROM SceneTag2 WHERE tag_name = @name", new { name = tag.Name }));
                    _syncService.Delete(_tagMapper.ToQueryable(tag));
                }
            });
            TagsChanged?.Invoke();
        }
    }
}
