using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps received files between the model and the database. file_type holds the type's name in
    /// lower case ('package', 'animation', ...).
    /// </summary>
    public class RecievedFileMapper
    {
        /// <summary>
        /// The id of the received file with this server uid: the uid in hex fills the end of the Guid,
        /// so the same uid always gives the same id (1000 gives 00000000-0000-0000-0000-0000000003e8).
        /// </summary>
        public static Guid UidToId(long uid)
        {
            return new Guid(uid.ToString("x32"));
        }

        public Queryable.RecievedFile ToQueryable(RecievedFile file, int active)
        {
            return new Queryable.RecievedFile()
            {
                id = file.Id.ToString(),
                sent_from_email = file.SentFromEmail,
                sent_from_id = file.SentFromId,
                message = file.Message,
                file_name = file.FileName,
                sent_date = file.SentDate,
                recieved_date = file.RecievedDate,
                expiration_date = file.ExpirationDate,
                file_type = file.FileType.ToString().ToLowerInvariant(),
                scene_id = file.SceneId?.ToString(),
                active = active
            };
        }

        public RecievedFile ToEntity(Queryable.RecievedFileBrowse row)
        {
            var id = new Guid(row.id);
            return new RecievedFile()
            {
                Id = id,
                ServerFileId = SceneMapper.IdToUid(id),
                SentFromEmail = row.sent_from_email,
                SentFromId = row.sent_from_id,
                Message = row.message,
                FileName = row.file_name,
                SentDate = row.sent_date,
                RecievedDate = row.recieved_date,
                ExpirationDate = row.expiration_date,
                FileType = Enum.TryParse(row.file_type, true, out RecievedFileType type) ? type : RecievedFileType.Package,
                SceneId = row.scene_id == null ? (Guid?)null : new Guid(row.scene_id),
                IsDownloaded = row.is_downloaded != 0,
                RelativeDirectoryPath = row.directory_path
            };
        }
    }
}
