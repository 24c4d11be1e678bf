/*
 * Recreates DayAttributesStatistics with a join to Team, so each row reports the team's
 * original_team_id, or the team's own id when that is NULL, instead of the package's team id.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("1f78f724-b86d-406a-992d-a67a3eca676c"), ScriptOrder(73)]
    public class FixForDayAttributesStatisticsView : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // coalesce falls back to t.id only when original_team_id is NULL. The inner join to
            // Team drops any package whose team row is missing.
            cmd.CommandText = @"
                DROP VIEW DayAttributesStatistics;

                CREATE VIEW DayAttributesStatistics AS 
                    SELECT 
                        strftime(""%Y-%m-%d 00:00:00"", pic.date) as date,
                        coalesce(t.original_team_id, t.id) as team_id, 
                        ROUND(SUM(CAST(s.technics AS REAL))/COUNT(*)) AS avarage_technics,
                        ROUND(SUM(CAST(s.tactics AS REAL))/COUNT(*)) AS avarage_tactics,
                        ROUND(SUM(CAST(s.fun AS REAL))/COUNT(*)) AS avarage_fun,
                        ROUND(SUM(CAST(s.fitness AS REAL))/COUNT(*)) AS avarage_fitness 
                    FROM SceneInPackage sip 
                    INNER JOIN Package p ON p.id = sip.package_id
                    INNER JOIN Team t ON t.id = p.team_id
				    INNER JOIN PackageInCalendar pic ON pic.id = p.id
                    LEFT JOIN Scene s ON sip.scene_id = s.id 
                    GROUP BY strftime(""%Y-%m-%d 00:00:00"", pic.date), p.team_id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
