/*
 * Creates two statistics views. PackageAttributesStatistics averages the technics, tactics, fun
 * and fitness values of the scenes in each package. DayAttributesStatistics averages those package
 * averages for every calendar day that has packages scheduled.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("be661824-1b6e-416e-bd80-01c9da1b1e4b")]
    [DataMigration.ScriptOrder(56)]
    public class AddedStatisticsViews : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // The CAST to REAL avoids integer division: scenes with technics 3 and 4 give 7.0/2 =
            // 3.5, not 3. COUNT(*) counts every link row, including links whose scene is missing;
            // SUM skips those NULL values. The day view cuts each date to midnight so that all
            // times on one day group together. It averages package averages, so each package
            // weighs the same: packages averaging 2.0 and 4.0 on one day give 3.0, whatever their
            // scene counts.
            cmd.CommandText = @"
                CREATE VIEW PackageAttributesStatistics AS
                SELECT 
                     sip.package_id as id,
                     SUM(CAST(s.technics AS REAL))/COUNT(*) AS avarage_technics,
                     SUM(CAST(s.tactics AS REAL))/COUNT(*) AS avarage_tactics,
                     SUM(CAST(s.fun AS REAL))/COUNT(*) AS avarage_fun,
                     SUM(CAST(s.fitness AS REAL))/COUNT(*) AS avarage_fitness
                FROM SceneInPackage sip
                LEFT JOIN  Scene s ON sip.scene_id = s.id
                GROUP BY sip.package_id;

                CREATE VIEW DayAttributesStatistics AS
                SELECT 
                     strftime(""%Y-%m-%d 00:00:00"", pic.date) as date,
                     SUM(ps.avarage_technics) / COUNT(*) AS avarage_technics,
                       SUM(ps.avarage_tactics)/ COUNT(*) AS avarage_tactics,
                        SUM(ps.avarage_fun)/ COUNT(*) AS avarage_fun,
                         SUM(ps.avarage_fitness)/ COUNT(*) AS avarage_fitness
                FROM PackageAttributesStatistics ps
                INNER JOIN PackageInCalendar pic ON pic.id = ps.id
                GROUP BY strftime(""%Y-%m-%d 00:00:00"", pic.date);
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
