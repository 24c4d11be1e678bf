/*
 * Stores received files through the synchronization service, reads them back from the
 * RecievedFileBrowse view, and manages package archives unpacked onto disk. Writes convert
 * entities with _mapper.ToQueryable. Every read goes through execute, which maps rows to entities
 * and marks the expired ones. Removal is soft: it clears the active flag. RemoveDownoadedPackage
 * expects a tracking row that only AddDownoadedPackage creates, so calling it first makes First
 * throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALLANIX;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using TELTALIA.Models.Queryable;
using Microsoft.Data.Sqlite;
using SqliteExtensions.Synchronization;
using SqliteExtensions.SimpleOrm;
using RecievedFile = TELTALIA.Models.RecievedFile;
using RecievedFileQueryable = TELTALIA.Models.Queryable.RecievedFile;


namespace TELTALIA.DataAccess
{
	public class RecievedFileRepository : IRecievedFileRepository
	{
		private RecievedFileMapper _mapper;
		private SynchronizationService _syncService;
		private SqliteConnection _sqliteConnection;
		private IHCVApplication _application;


		public RecievedFileRepository(
			SynchronizationService syncService, 
			SqliteConnection sqliteConnection,
			IHCVApplication application)
		{
			this._syncService = syncService;
			this._sqliteConnection = sqliteConnection;
            this._application = application;
			_mapper = new RecievedFileMapper();
		}
			

		public void AddRange(IEnumerable<RecievedFile> files)
		{
			foreach (var file in files)
			{
				// Each file needs a nonzero server id because its local Guid Id is derived from
				// it. One zero id throws before InsertMany runs, so nothing from the batch is
				// inserted.
				if (file.ServerFileId == 0)
				{
					throw new ArgumentException();
				}
				file.Id = RecievedFileMapper.UidToId(file.ServerFileId);
			}
			
			this._syncService.InsertMany(files.Select(x => 
			{
				return _mapper.ToQueryable(x, 1);
			}).ToList());
		}


		public void Update(RecievedFile file)
		{
			// An entity with no Id is rejected before it reaches the sync service.
			if (file.Id == Guid.Empty)
			{
				throw new ArgumentException();
			}

			_syncService.Update<RecievedFileQueryable>(_mapper.ToQueryable(file, 1));
		}

        
		public void Remove(RecievedFile file)
		{
			// The row is reloaded and written back with active = 0, so the list queries that
			// filter on active = 1 drop it while GetById still finds it. First throws if no row
			// has this id.
			RecievedFileQueryable queryable = _syncService.Query<RecievedFileQueryable>(
				"SELECT * FROM RecievedFile WHERE id = @id",
                new { id = file.Id.ToString() }
			).First();

            queryable.active = 0;

            _syncService.Update<RecievedFileQueryable>(queryable);
		}

		
        public RecievedFile GetById(Guid id)
		{
			// Returns null when no row matches.
			return execute("SELECT * FROM RecievedFileBrowse WHERE id= @id", 
                new { id = id.ToString() }
            ).FirstOrDefault<RecievedFile>();
		}


        public IEnumerable<RecievedFile> GetAllBySentTimeDescending()
		{
			return execute("SELECT * FROM RecievedFileBrowse WHERE active = 1 ORDER BY sent_date DESC");
		}


        public IEnumerable<RecievedFile> GetAllNotDeletedBySentTimeDescending()
		{
			return execute("SELECT * FROM RecievedFileBrowse WHERE active = 1 ORDER BY sent_date DESC");
		}


		public IEnumerable<RecievedFile> GetAllDownloadedPackageBySentTime()
		{
			return execute("SELECT * FROM RecievedFileBrowse WHERE is_downloaded = 1 AND file_type = 'package' ORDER BY sent_date DESC");
		}
		
		
		public IEnumerable<RecievedFile> GetFromTime(DateTime time)
		{
			// The cutoff is converted with ToUnixTimeStampFromUtc, so callers should pass a UTC
			// time.
			return execute(
                "SELECT * FROM RecievedFileBrowse WHERE recieved_date >= @time AND active = 1", 
                new { time = time.ToUnixTimeStampFromUtc() });
		}


		public RecievedFile GetLastRecieved()
		{
			return execute("SELECT * FROM RecievedFileBrowse ORDER BY id DESC LIMIT 1")
				.FirstOrDefault<RecievedFile>();
		}


		public string AddDownoadedPackage(RecievedFile recievedFile, string archiveFilePath)
		{
			// The extraction folder is created before the archive is opened. For example, server
			// id 42 gives AppDataFolder + packages path + "/42".
			string folderPath = _application.AppDataFolder + _application.ImportedPackagesFolderRelativePath + "/" + recievedFile.ServerFileId.ToString();
			
            Directory.CreateDirectory(folderPath);

			HockeyArchive archive = new HockeyArchive(archiveFilePath, folderPath);
			// An invalid archive returns an error message and records nothing, although the folder
			// has already been created. Success returns null.
			if (!archive.IsValid)
			{
                return "Error while importing the file";
			}

			// Only the path relative to AppDataFolder is stored. RemoveDownoadedPackage rebuilds
			// the absolute path from it.
			string relativeDirectoryPath = _application.ImportedPackagesFolderRelativePath + "/" + recievedFile.ServerFileId.ToString();

			using (var command = _sqliteConnection.CreateCommand())
			{
				command.Insert(new DownloadedRecievedPackage {
				    id=recievedFile.Id.ToString(),
	                directory_path=relativeDirectoryPath,
				});
			}

			// The entity is updated in memory to match the new row, so the caller does not need to
			// reload it.
			recievedFile.RelativeDirectoryPath = relativeDirectoryPath;
			recievedFile.IsDownloaded = true;

            return null;
		}
		


		public void RemoveDownoadedPackage(RecievedFile recievedFile)
		{
			// If Directory.Delete throws, Commit is never reached and the row deletion rolls back.
			// The entity flags below are reset only after a successful commit.
			using (var transaction = _sqliteConnection.BeginTransaction())
			{
				using (var command = _sqliteConnection.CreateCommand())
				{
					command.Transaction = transaction;
					
					var package = command.Query<DownloadedRecievedPackage>(
						"SELECT * FROM DownloadedRecievedPackage WHERE id = @id",
                        new { id = recievedFile.Id.ToString() }
					).First();

					command.Delete(package);

                    string absolutePath = _application.AppDataFolder + Path.DirectorySeparatorChar + package.directory_path;
                    if (Directory.Exists(absolutePath))
                    {
    					Directory.Delete(absolutePath, true);
                    }
				}
				transaction.Commit();
			}

            recievedFile.RelativeDirectoryPath = null;
            recievedFile.IsDownloaded = false;
		}


        private IEnumerable<RecievedFile> execute(string query, object parameters = null)
		{
			IEnumerable<RecievedFile> files;
			// Queries without placeholders use the single-argument Query overload.
			if (parameters == null)
			{
				files = _syncService.Query<RecievedFileBrowse>(query).Select(x => 
				{
					return _mapper.ToEntity(x);
				}).ToList();
			}
			else
			{
				files = _syncService.Query<RecievedFileBrowse>(query, parameters).Select(x => 
				{
					return _mapper.ToEntity(x);
				}).ToList();
			}

			// ToList above materialises the entities, so the HasExpired flags set here stay on the
			// objects that are returned. With a lazy Select, each enumeration would build fresh
			// entities and the flags would be lost. Files not yet expired keep whatever value the
			// mapper gave them.
			var utcTime = DateTime.UtcNow.ToUnixTimeStampFromUtc();
			foreach (RecievedFile file in files)
			{
				if (file.ExpirationDate < utcTime)
				{
					file.HasExpired = true;
				}
			}

			return files;
		}


	}
}
