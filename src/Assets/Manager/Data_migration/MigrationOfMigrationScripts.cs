/*
 * Runs first, at order 0, to move a database from the older MigrationSchema record to the
 * MigrationScript table. MigrationSchema lists applied scripts by file names such as
 * "V1_5__roster_initial_schema.sql", while MigrationScript is keyed by GUID and script name. The
 * migration reads the recorded names, finds the highest numbered one, and inserts a
 * MigrationScript row for each mapped old script up to that number. It then copies MigrationSchema
 * into _MigrationSchema and drops the original. The constructor fills mapper; for example, V1_6
 * maps to the ScriptId of LineupInitialSchema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
	[ScriptOrder(0)]
	[ScriptId("725dbb93c04443ba811d79312f8a5df4")]
	public class MigrationOfMigrationScripts : IDataMigrationScript 
	{
		/// <summary>
		/// Maps each old file name to its replacement record; the constructor fills it once, and
		/// Migrate only reads it.
		/// </summary>
		private Dictionary<string, OldScript> mapper;

		class OldScript
		{
			public Guid Id;
			public string ScriptName;
		}

		public void Migrate(SqliteCommand cmd)
		{
			// IF NOT EXISTS lets a fresh database pass: the table is created empty, no name is
			// read, lastScript stays null, and nothing is inserted.
			cmd.CommandText = "CREATE TABLE IF NOT EXISTS MigrationSchema ( id INTEGER PRIMARY KEY AUTOINCREMENT, script varchar(100) );";
			cmd.ExecuteNonQuery();
			var existingRows = new List<string>();
			cmd.CommandText = @"
                SELECT script FROM MigrationSchema;
            ";
			// The using block closes the reader before cmd runs any other statement.
			using(var reader = cmd.ExecuteReader())
			{
				while(reader.Read())
				{
					existingRows.Add(reader.GetString(0));
				}
			}

			// Names are ordered by parsed number, not by text. As strings "V1_9..." would sort
			// above "V1_10...", but here 10 beats 9.
			var lastScript = existingRows.OrderByDescending(x => getScriptOrderNumber(x)).FirstOrDefault();

			if(lastScript != null)
			{
				cmd.CommandText = @"INSERT INTO MigrationScript (Id, ScriptName) VALUES(@Id, @ScriptName)";
				foreach(var kvp in mapper)
				{
					// Each mapped script numbered at or below the last recorded one counts as
					// applied. With V1_12 as the last, V1_1 through V1_12 are inserted and V1_13
					// onward are not.
					if(getScriptOrderNumber(kvp.Key) <= getScriptOrderNumber(lastScript))
					{
						var script = kvp.Value;
						cmd.Parameters.Add(new SqliteParameter("@Id", script.Id.ToString()));
						cmd.Parameters.Add(new SqliteParameter("@ScriptName", script.ScriptName));
						cmd.ExecuteNonQuery();
						// Cleared so that each insert binds only the current script's values.
						cmd.Parameters.Clear();
					}
				}
			}
			// This runs on a fresh database too, so after this step the old name list survives
			// only as _MigrationSchema. The CREATE fails if _MigrationSchema already exists.
			cmd.CommandText = @"
				CREATE TABLE _MigrationSchema ( id INTEGER PRIMARY KEY AUTOINCREMENT, script varchar(100) );
				INSERT INTO _MigrationSchema SELECT * FROM MigrationSchema;
				DROP TABLE MigrationSchema;
			";
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Reads the number between the first "_" and the first "__". For
		/// "V1_10__levels_and_tags_initial_table.sql", "_" at index 2 gives start 3 and "__" sits
		/// at index 5, so Substring(3, 2) is "10". A name without these markers, or with a
		/// non-numeric middle, makes Substring or int.Parse throw.
		/// </summary>
		public int getScriptOrderNumber(string scriptName)
		{
			var startPosition = scriptName.IndexOf("_") + "_".Length;
			var endPosition = scriptName.IndexOf("__");
			return int.Parse(scriptName.Substring(startPosition, endPosition - startPosition));
		}

		/// <summary>
		/// Keys are old script names, some ending in ".sql" and some not. getScriptOrderNumber
		/// reads only the number, so both forms compare the same way. Duplicate keys would make
		/// Dictionary.Add throw.
		/// </summary>
		public MigrationOfMigrationScripts()
		{
			// Filled as a local and assigned to the field at the end, so the field is set only
			// once every entry is added.
			var mapper = new Dictionary<string, OldScript>();

			mapper.Add("V1_10__levels_and_tags_initial_table.sql", new OldScript
			{
				Id = new Guid("5486f4a3-b188-45f3-8f86-14f34464967b"),
				ScriptName = "LevelsAndTagsInitialTable"
			});

			mapper.Add("V1_1__packages_initial_table.sql", new OldScript
			{
				Id = new Guid("de8bfce7-8e7f-44c3-822c-a6adcfc4d581"),
				ScriptName = "PackagesInitalTable"
			});

			mapper.Add("V1_2__packages_add_last_updated_field.sql", new OldScript
			{
				Id = new Guid("cdada354-1997-4a92-8bc4-52cd48b7def1"),
				ScriptName = "PackagesAddLastUpdateField"
			});

			mapper.Add("V1_3__scenes_initial_table.sql", new OldScript
			{
				Id = new Guid("ad42f92c-b5eb-4ddc-a701-1028aedbe8a5"),
				ScriptName = "ScenesInitialTable"
			});

			mapper.Add("V1_4__scenes_in_package_initial_table.sql", new OldScript
			{
				Id = new Guid("c139f7a6-e89e-49dc-9eb0-fb6f8f3e800d"),
				ScriptName = "ScenesInPackagesInitialTable"
			});

			mapper.Add("V1_5__roster_initial_schema.sql", new OldScript
			{
				Id = new Guid("063595e6-d6ec-4b69-8e50-1abfe60aaa74"),
				ScriptName = "RosterInitialSchema"
			});

			mapper.Add("V1_6__lineup_initial_schema.sql", new OldScript
			{
				Id = new Guid("00c2804e-9495-4832-bf1d-e995eab3ad94"),
				ScriptName = "LineupInitialSchema"
			});

			mapper.Add("V1_7__lineup_add_color_and_goaltender.sql", new OldScript
			{
				Id = new Guid("23cf15ff-17d2-44ad-af7e-5ea7a0dbb75f"),
				ScriptName = "LineupAddColorAndGoaltender"
			});

			mapper.Add("V1_8__roster_add_player_fullname.sql", new OldScript
			{
				Id = new Guid("6144107e-8434-4d73-b7a7-af67bc1427ce"),
				ScriptName = "RosterAddPlayerFullname"
			});

			mapper.Add("V1_9__scene_add_times.sql", new OldScript
			{
				Id = new Guid("988b026f-9fed-4f27-b2c1-87a993ee3d80"),
				ScriptName = "SceneAddTimes"
			});

			mapper.Add("V1_11__added_flag_previewName_fileName_to_scenes", new OldScript
			{
				Id = new Guid("c71df282-dc28-419c-ab7a-434c5c28a763"),
				ScriptName = "AddedFlagAndPreviewNameToScenes"
			});

			mapper.Add("V1_12__added_lineupId_to_team", new OldScript
			{
				Id = new Guid("23b0d7bb-30c2-47ac-ac7b-e7394ce4b602"),
				ScriptName = "AddedLineupIdToTeam"
			});

			mapper.Add("V1_13__article_initial_table", new OldScript
			{
				Id = new Guid("95ed8f3e-0485-4247-be1e-ce713b319d23"),
				ScriptName = "ArticleInitialTable"
			});

			mapper.Add("V1_14__recieved_file_initial_table", new OldScript
			{
				Id = new Guid("46828e4b-e857-469f-ba7b-45de56f7fdce"),
				ScriptName = "RecievedFileInitialTable"
			});

			mapper.Add("V1_15__added_is_deleted_scene_id_to_recieved_files", new OldScript
			{
				Id = new Guid("4b20f924-e013-4d42-b5ed-f0957ef41e30"),
				ScriptName = "AddedIsDeletedSceneToRecievedFile"
			});

			mapper.Add("V1_16__delete_recieved_packages", new OldScript
			{
				Id = new Guid("a17cebb0-48dc-4e2b-bcdd-0ce1079a8e52"),
				ScriptName = "DeleteRecievedPackages"
			});

			mapper.Add("V1_17__added_is_hidden_to_scenes", new OldScript
			{
				Id = new Guid("a3867578-249d-4df2-b099-f41a9c3a116c"),
				ScriptName = "AddedIsHiddenToScene"
			});

			mapper.Add("V1_18__added_application_type_to_players", new OldScript
			{
				Id = new Guid("c78e12a9-932e-458c-832d-5b0c50019f8e"),
				ScriptName = "AddedApplicationTypeToPlayers"
			});

			mapper.Add("V1_19__added_send_invitation_to_players", new OldScript
			{
				Id = new Guid("26eece1b-6bc3-485b-8b7d-702db6c12909"),
				ScriptName = "AddedSendInvitationToPlayers"
			});

			mapper.Add("V1_20__adjust_scene_uids", new OldScript
			{
				Id = new Guid("63b08805-eb53-4ee3-8c1e-4bd682898f1d"),
				ScriptName = "AdjustSceneUids"
			});

			mapper.Add("V1_21__added_user_status_to_players", new OldScript
			{
				Id = new Guid("c082d4d8-a2fd-4a6c-abd0-e126c97335f9"),
				ScriptName = "AddedUserStatusToPlayer"
			});

			mapper.Add("V1_22__added_is_edited_to_Scenes", new OldScript
			{
				Id = new Guid("09071dbf-e64b-48fe-bc88-ac69d8d663f9"),
				ScriptName = "AddedIsEditedToScenes"
			});

			mapper.Add("V1_23__added_background_color", new OldScript
			{
				Id = new Guid("b4806437-462c-42a2-af38-9dae798b555a"),
				ScriptName = "AddedBackgroundColor"
			});

			mapper.Add("V1_24__players_in_line_view", new OldScript
			{
				Id = new Guid("1f55b409-b402-46f7-b532-1e40db3049e6"),
				ScriptName = "AddPlayersInLineView"
			});

			mapper.Add("V1_25__groupId_in_packages_to_null", new OldScript
			{
				Id = new Guid("f129a83d-c51e-4cc9-b24c-bd6b7468e70c"),
				ScriptName = "GroupIdInPackagesToNull"
			});

			mapper.Add("V1_26__added_ScnesInArticle", new OldScript
			{
				Id = new Guid("9cfbcb4f-d8fe-4f26-8198-1db953bcb5a1"),
				ScriptName = "AddSceneInArticleView"
			});

			mapper.Add("V1_27__added_organisation_uid_column_to_articles", new OldScript
			{
				Id = new Guid("882c9fea-fc31-4e0d-8c5d-5cdc907bbef5"),
				ScriptName = "AddedOrganisationUidColumnToArticle"
			});

			mapper.Add("V1_28__chnaged_PlayersInLine_view", new OldScript
			{
				Id = new Guid("d813cc8b-68d9-4426-9327-09e661c910be"),
				ScriptName = "ChangePlayersInLineView"
			});

			this.mapper = mapper;
		}
	}
}
