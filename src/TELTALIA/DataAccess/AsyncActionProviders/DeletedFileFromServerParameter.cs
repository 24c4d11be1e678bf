/*
 * Holds the id and name of a file content item deleted from the server.
 */
using TELTALIA.DataAccess.Files;


namespace TELTALIA.DataAccess.AsyncActionProviders
{
    public class DeletedFileFromServerParameter
    {
        public string FileContentId { get; set; }
        public string FileContentName { get; set; }
    }
}
