/*
 * Drops the DayAttributesStatistics and PackageAttributesStatistics views and recreates only
 * DayAttributesStatistics, which averages scene attribute scores per calendar day and team.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions;
using SqliteExtensions.DataMigration;

namespace Assets.Manager.Data_migration
{
    [ScriptId("28143839-4f51-4a8f-ab83-570ff5fa023b"), ScriptOrder(63)]
    public class ChangedDayAttributesStatisticsView : IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // strftime truncates each date to midnight, so packages on the same day group
            // together. COUNT(*) also counts rows whose scene is missing, while SUM skips their
            // NULLs. For example, technics scores of 3 and 4 plus one missing scene give
            // ROUND(7.0/3) = 2.0.
            cmd.CommandText = @"
                DROP VIEW DayAttributesStatistics;
                DROP VIEW PackageAttributesStatistics;

                CREATE VIEW DayAttributesStatistics AS 
                SELECT 
                    strftime(""%Y-%m-%d 00:00:00"", pic.date) as date,
                    p.team_id, 
                    ROUND(SUM(CAST(s.technics AS REAL))/COUNT(*)) AS avarage_technics,
                    ROUND(SUM(CAST(s.tactics AS REAL))/COUNT(*)) AS avarage_tactics,
                    ROUND(SUM(CAST(s.fun AS REAL))/COUNT(*)) AS avarage_fun,
                    ROUND(SUM(CAST(s.fitness AS REAL))/COUNT(*)) AS avarage_fitness 
                FROM SceneInPackage sip 
                INNER JOIN Package p ON p.id = sip.package_id
                INNER JOIN PackageInCalendar pic ON pic.id = p.id
                LEFT JOIN Scene s ON sip.scene_id = s.id 
                GROUP BY strftime(""%Y-%m-%d 00:00:00"", pic.date), p.team_id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
