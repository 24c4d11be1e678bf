/*
 * Adds an audio_comment_id column to Scene by rebuilding the table rather than altering it. Rows
 * are copied to a _Scene table, Scene is dropped and recreated with the new column placed between
 * file_id and is_hidden, and the rows are copied back. Every existing scene ends up with
 * audio_comment_id NULL, and the id key keeps COLLATE NOCASE.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("64f35238-e682-457a-907c-7d7736fb420f"), ScriptOrder(58)]
    public class AddAudioCommentInScene : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // SQLite's ALTER TABLE ADD can only append a column at the end, so the rebuild is what
            // lets audio_comment_id sit before is_hidden. Both INSERTs list their columns
            // explicitly, so values land by name rather than by position.
            cmd.CommandText = @"
                CREATE TABLE _Scene
                        ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT, owner TEXT, description TEXT, 
                        keypoints TEXT, fitness INTEGER, technics INTEGER, tactics INTEGER, fun INTEGER, 
                        defense INTEGER, offense INTEGER, goalie INTEGER, type TEXT, flags INTEGER, preview_id TEXT, 
                        file_id TEXT, is_hidden INTEGER, is_edited INTEGER);

                INSERT INTO _Scene 
                        (id, name, owner, description, keypoints, fitness, technics, tactics, 
                        fun, defense, offense, goalie, type, flags, preview_id, file_id, is_hidden, is_edited)
                    SELECT id, name, owner, description, keypoints, fitness, technics, tactics, 
                        fun, defense, offense, goalie, type, flags, preview_id, file_id, is_hidden, is_edited
                        FROM Scene; 


                DROP TABLE Scene;

                CREATE TABLE Scene
                        ( id TEXT PRIMARY KEY NOT NULL COLLATE NOCASE, name TEXT, owner TEXT, description TEXT, 
                        keypoints TEXT, fitness INTEGER, technics INTEGER, tactics INTEGER, fun INTEGER, 
                        defense INTEGER, offense INTEGER, goalie INTEGER, type TEXT, flags INTEGER, preview_id TEXT, 
                        file_id TEXT,  audio_comment_id TEXT, is_hidden INTEGER, is_edited INTEGER);

                INSERT INTO Scene 
                        (id, name, owner, description, keypoints, fitness, technics, tactics, 
                        fun, defense, offense, goalie, type, flags, preview_id, file_id, audio_comment_id, is_hidden, is_edited)
                    SELECT id, name, owner, description, keypoints, fitness, technics, tactics, 
                        fun, defense, offense, goalie, type, flags, preview_id, file_id, NULL, is_hidden, is_edited
                        FROM _Scene;  
            ";

            // Microsoft.Data.Sqlite runs every statement in CommandText in order on this call, so
            // an error at one step throws before the later steps run.
            cmd.ExecuteNonQuery();
        }
    }
}
