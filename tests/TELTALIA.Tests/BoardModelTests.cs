/*
 * Exercises the board's data model without a running scene. A model holding one of each object
 * kind, with events, fades and special characters, is written to a temporary file by
 * SpielfeldModelSerializer and read back. A player with waypoints in the old facing is repaired by
 * DATAMODEL_FIXEN. RecordAblauf is then stepped back through the records made after each change.
 * Spieler and Wegpunkt build the players and waypoints with fixed settings so every test starts
 * from the same values.
 */
using System.IO;
using GALLANIX;
using TELTALIA.DataAccess;
using UnityEngine;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The tactic board's model: saved to XML and read back, old models repaired on load, and the
    /// undo history.
    /// </summary>
    public class BoardModelTests
    {
        /// <summary>
        /// Every player gets the same settings apart from its id; the waypoints are appended in the
        /// order given.
        /// </summary>
        private static Spieler_DataModel Spieler(short id, params SpielerWegpunkt[] wegpunkte)
        {
            var spieler = new Spieler_DataModel { SpielerID = id, SpielerPosition = SpielerPosition.VERTEIDIGUNG, Nummer = (short)PlayerNumberKennung.CAPTAIN, Block = 3, DefaultSpeedSetting = SpeedSetting.FAST, IstRechtsHaender = true };
            spieler.SpielerWegpunkte.AddRange(wegpunkte);
            return spieler;
        }

        private static SpielerWegpunkt Wegpunkt(short index, float x, float z, float timing, float rotation, OnIceEventType typ)
        {
            // Even indexes pass true and odd ones false, so a two-waypoint player carries both
            // values; the event takes the waypoint's rotation.
            return new SpielerWegpunkt(index, new Vector3(x, 0f, z), timing, rotation, index % 2 == 0, new SpielerEvent(typ, -1, rotation));
        }

        [Fact]
        public void BoardIsSavedAndReadBackEqual()
        {
            Spielfeld_DataModel model = Spielfeld_DataModel.GetDetaultDatamodel();
            SpielerWegpunkt pass = Wegpunkt(1, 4f, -1.5f, 1.75f, 90f, OnIceEventType.PASS);
            // These event fields are set after construction, so values that Wegpunkt does not pass
            // are covered by the comparison too.
            pass.SpielerEvent.BeteiligtePuckID = 0;
            pass.SpielerEvent.IconIndex = 1;
            pass.SpielerEvent.LinienIndex = 5;
            model.AddNewPlayer(Spieler(0, Wegpunkt(0, -3.5f, 2.25f, 0f, 270f, OnIceEventType.START), pass));
            var puck = new Puck_DataModel(0, -3f, 2f);
            // The puck's pass starts at the pass waypoint's place and time, (4, -1.5) at 1.75, and
            // ends at (10, 3) at 2.5.
            puck.PuckAnimationen.Add(new PuckAnimation(0, PuckAnimationType.PASS, new PuckWegpunkt(0, new Vector3(4f, 0f, -1.5f), 1.75f, 0, 1), new PuckWegpunkt(1, new Vector3(10f, 0f, 3f), 2.5f, -1, -1)));
            model.AddNewPuck(puck);
            model.AddNewCone(new Cone_DataModel(0, 1.5f, -2f));
            model.AddNewTire(new Tire_DataModel(0, 2f, 2f));
            model.AddNewTireCart(new TireCart_DataModel(0, -2f, 2f));
            model.AddNewGoalTiny(new GoalTiny_DataModel(0, 5f, 5f, 45f));
            model.AddNewStick(new Stick_DataModel(0, 6f, -5f, 30f));
            model.AddNewRinkDiv(new RinkDiv_DataModel(0, 0f, 0f, 90f));
            // Only some line fields are set; the rest keep their defaults and are compared as they
            // stand.
            model.AddNewLinie(new StraightLine_DataModel { StartX = 1f, EndZ = -2.5f, StartArrow = true, EndTimingHasBeenEdited = true, EndTiming = 3f, Color = 2 });
            var square = new Square_DataModel { Fill = true, StartTiming = 0.5f };
            square.Corners[2] = new Vector2(5f, -4f);
            model.AddNewSquare(square);
            var circle = new Circle_DataModel { Size = 3, EndFade = true };
            circle.Edges[1] = new Vector2(-1.25f, 7f);
            model.AddNewCircle(circle);
            // The text holds <, > and &, which XML has to escape; the check on the first text
            // below shows they come back unchanged.
            model.AddNewDrawText(new DrawText_DataModel { Text = "Forecheck <2-1-2> & go", Rotation = 15f, Bold = true, StartFade = true, ShowOnExit = false });
            model.CamSetting = CameraSetting.HALF_ICE_OFF;
            model.Version = 5;

            string path = Path.GetTempFileName();
            new SpielfeldModelSerializer().Serialize(path, model);
            Spielfeld_DataModel gelesen = new SpielfeldModelSerializer().Deserialize(path);
            File.Delete(path);

            // Comparing the two models' XML covers every serialized field at once; the direct
            // checks after it also catch a value that the XML form itself would drop.
            Assert.Equal(XMLSerializer.Serialize(model), XMLSerializer.Serialize(gelesen));
            Assert.Equal("Forecheck <2-1-2> & go", gelesen.TextListe[0].Text);
            Assert.Equal(2, gelesen.SpielerListe[0].SpielerWegpunkte.Count);
        }

        [Fact]
        public void OldModelPlayersLookLeftWhereTheyWereCreated()
        {
            // Three waypoints all face BLICK_OBEN: two at the origin at time 0, and a third moved
            // to (0, 5) at time 1.
            Spieler_DataModel spieler = Spieler(0,
                Wegpunkt(0, 0f, 0f, 0f, Spieler_DataModel.BLICK_OBEN, OnIceEventType.START),
                Wegpunkt(1, 0f, 0f, 0f, Spieler_DataModel.BLICK_OBEN, OnIceEventType.TIMING_PUNKT),
                Wegpunkt(2, 0f, 5f, 1f, Spieler_DataModel.BLICK_OBEN, OnIceEventType.ENDE));

            // The first call reports a change: the waypoints at the start position turn to
            // BLICK_LINKS, including the start event's look, while the moved one keeps BLICK_OBEN.
            // The second call returns false, so the repair does not act twice on a fixed model.
            Assert.True(spieler.DATAMODEL_FIXEN());
            Assert.Equal(Spieler_DataModel.BLICK_LINKS, spieler.SpielerWegpunkte[0].KoerperRotation);
            Assert.Equal(Spieler_DataModel.BLICK_LINKS, spieler.SpielerWegpunkte[0].SpielerEvent.BlickRotation);
            Assert.Equal(Spieler_DataModel.BLICK_LINKS, spieler.SpielerWegpunkte[1].KoerperRotation);
            Assert.Equal(Spieler_DataModel.BLICK_OBEN, spieler.SpielerWegpunkte[2].KoerperRotation);
            Assert.False(spieler.DATAMODEL_FIXEN());
        }

        [Fact]
        public void RecordedStepIsUndone()
        {
            Spielfeld_DataModel model = Spielfeld_DataModel.GetDetaultDatamodel();
            var aufnahmen = new RecordAblauf();
            // A LOAD record is only the starting state: with nothing else recorded there is
            // nothing to undo.
            aufnahmen.MakeNewRecord(new Record(RecordType.LOAD, -1, model));
            Assert.False(aufnahmen.HatAufnahmen());

            model.AddNewPlayer(Spieler(model.NaechsteSpielerID, Wegpunkt(0, 1f, 1f, 0f, 0f, OnIceEventType.START)));
            // A record is made after each change, holding the model as it then stands.
            aufnahmen.MakeNewRecord(new Record(RecordType.CREATE_PLAYER, 0, model));
            model.SpielerListe[0].SpielerWegpunkte[0].Position = new Vector3(9f, 0f, 9f);
            aufnahmen.MakeNewRecord(new Record(RecordType.SET_NEW_POS_PLAYER, 0, model));

            // Undo drops the newest record and returns the one before it. That record still shows
            // x = 1 although the live model has been moved to 9.
            Record vorher = aufnahmen.LetzteAufnahmeRueckgaengig();
            Assert.Equal(RecordType.CREATE_PLAYER, vorher.GetRecType());
            Assert.Equal(1f, vorher.GetDatensatz().SpielerListe[0].SpielerWegpunkte[0].Position.x);
            // The second undo reaches the LOAD record, with no players; once that is used, undo
            // returns null.
            Assert.Empty(aufnahmen.LetzteAufnahmeRueckgaengig().GetDatensatz().SpielerListe);
            Assert.Null(aufnahmen.LetzteAufnahmeRueckgaengig());
        }
    }
}
