/*
 * Drops and recreates both statistics views so that each row carries a team_id. The package view
 * must be created first because the day view reads from it. The averaging is unchanged from the
 * earlier versions of these views.
 */
using SqliteExtensions.DataMigration;
using Microsoft.Data.Sqlite;

namespace Assets.Manager.Data_migration
{
    using DataMigration = SqliteExtensions.DataMigration;
    [DataMigration.ScriptId("44a99df8-0b63-48da-b3e3-40973843b403")]
    [DataMigration.ScriptOrder(57)]
    public class ChangedStatisticsViews : DataMigration.IDataMigrationScript
    {
        public void Migrate(SqliteCommand cmd)
        {
            // team_id is a bare column under GROUP BY sip.package_id. Every row in a group joins
            // the same Package row, so the value is the same across the group. The inner join to
            // Package drops links whose package row is missing. The day view now groups by day and
            // team, so two teams with packages on the same day produce two rows.
            cmd.CommandText = @"
                DROP VIEW PackageAttributesStatistics;
                DROP VIEW DayAttributesStatistics;

                CREATE VIEW PackageAttributesStatistics AS
                SELECT 
                     sip.package_id as id,
                     p.team_id,
                     SUM(CAST(s.technics AS REAL))/COUNT(*) AS avarage_technics,
                     SUM(CAST(s.tactics AS REAL))/COUNT(*) AS avarage_tactics,
                     SUM(CAST(s.fun AS REAL))/COUNT(*) AS avarage_fun,
                     SUM(CAST(s.fitness AS REAL))/COUNT(*) AS avarage_fitness
                FROM SceneInPackage sip
                INNER JOIN Package p ON p.id = sip.package_id
                LEFT JOIN  Scene s ON sip.scene_id = s.id
                GROUP BY sip.package_id;                
                
                CREATE VIEW DayAttributesStatistics AS
                SELECT 
                     strftime(""%Y-%m-%d 00:00:00"", pic.date) as date,

                     ps.team_id,
                     SUM(ps.avarage_technics) / COUNT(*) AS avarage_technics,
                       SUM(ps.avarage_tactics)/ COUNT(*) AS avarage_tactics,
                        SUM(ps.avarage_fun)/ COUNT(*) AS avarage_fun,
                         SUM(ps.avarage_fitness)/ COUNT(*) AS avarage_fitness
                FROM PackageAttributesStatistics ps
                INNER JOIN PackageInCalendar pic ON pic.id = ps.id
                GROUP BY strftime(""%Y-%m-%d 00:00:00"", pic.date), ps.team_id;
            ";

            cmd.ExecuteNonQuery();
        }
    }
}
