/*
 * Declares how downloaded articles are stored and found, by server uid, by organisation or by a
 * scene they contain, and how an article's package is reached.
 */
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The articles whose packages were downloaded.
    /// </summary>
    public interface IArticleRepository
    {
        void Add(Article article);
        void Update(Article article);
        Article GetByUid(long uid);
        Package GetPackage(Article article);
        void ClearData(long uid);
        IEnumerable<Article> GetAllInOrganisations(List<int> organisationUids);
        IEnumerable<Article> GetArticlesContainingScene(Scene scene);
    }
}
