/*
 * Keeps Article rows and reaches each article's package through IPackageRepository by the id they
 * share. Every lookup by uid goes through ArticleMapper.UidToId, and reads are mapped to entities
 * by the query helper. ClearData removes the package through the package repository before
 * deleting the article rows, within one ExecuteInTransactionIfAlreadyExists block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using ArticleQueryable = TELTALIA.Models.Queryable.Article;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Stores the articles whose packages were downloaded in Article; an article's id is its
    /// package's id.
    /// </summary>
    public class ArticleRepository : IArticleRepository
    {
        private readonly SynchronizationService _syncService;
        private readonly IPackageRepository _packageRepository;
        private readonly ArticleMapper _articleMapper;

        public ArticleRepository(SynchronizationService syncService, IPackageRepository packageRepository)
        {
            _syncService = syncService;
            _packageRepository = packageRepository;
            _articleMapper = new ArticleMapper();
        }

        public void Add(Article article)
        {
            _syncService.Insert(_articleMapper.ToQueryable(article));
        }

        public void Update(Article article)
        {
            _syncService.Update(_articleMapper.ToQueryable(article));
        }

        /// <summary>
        /// Null when the article's package was not downloaded.
        /// </summary>
        public Article GetByUid(long uid)
        {
            return query("SELECT * FROM Article WHERE id = @id", new { id = ArticleMapper.UidToId(uid).ToString() }).FirstOrDefault();
        }

        public Package GetPackage(Article article)
        {
            // The package is looked up by the article's own id, since the two share it.
            return _packageRepository.GetById(article.Id);
        }

        /// <summary>
        /// Removes the downloaded package and its article, so that the package is downloaded again
        /// when it is next opened. Its scenes stay in the library.
        /// </summary>
        public void ClearData(long uid)
        {
            var id = ArticleMapper.UidToId(uid);
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                // The package is looked up inside the block and skipped when missing, so ClearData
                // still deletes the article rows when only those remain.
                var package = _packageRepository.GetById(id);
                if (package != null)
                {
                    _packageRepository.Remove(package);
                }
                // Deleting every row the query returns leaves no Article row with this id.
                _syncService.DeleteMany(_syncService.Query<ArticleQueryable>("SELECT * FROM Article WHERE id = @id", new { id = id.ToString() }));
            });
        }

        public IEnumerable<Article> GetAllInOrganisations(List<int> organisationUids)
        {
            // All articles are loaded and then filtered in memory by organisation uid; an empty
            // list of uids returns no articles.
            return query("SELECT * FROM Article", null).Where(x => organisationUids.Contains(x.OrganisationUid)).ToList();
        }

        public IEnumerable<Article> GetArticlesContainingScene(Scene scene)
        {
            // The subquery picks the articles whose SceneInArticle link names this scene; a scene
            // in no article gives an empty list.
            return query("SELECT a.* FROM Article a WHERE a.id IN (SELECT article_id FROM SceneInArticle WHERE scene_id = @sceneId)",
                new { sceneId = scene.Id.ToString() });
        }

        private List<Article> query(string sql, object parameters)
        {
            // Uses the Query overload without parameters when none are given, then maps every row
            // to an Article.
            var rows = parameters == null ? _syncService.Query<ArticleQueryable>(sql) : _syncService.Query<ArticleQueryable>(sql, parameters);
            return rows.Select(x => _articleMapper.ToEntity(x)).ToList();
        }
    }
}
