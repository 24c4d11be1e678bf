/*
 * Writes a Spielfeld_DataModel to a file as XML through GALLANIX.XMLSerializer, and reads such a
 * file back with a hand-written, forward-only XmlReader pass that rebuilds the model field by
 * field. Deserialize wraps Deserialize2: if parsing throws an XmlException whose message contains
 * the text checked below, it removes every GALLANIX.XMLSerializer.BackspaceCharacter from the file
 * on disk and parses once more. Deserialize2 nests one while loop per XML level, each leaving on
 * its own closing tag, and creates each list and nested object as its element appears. Leaf values
 * are converted by the private static read helpers at the end, each of which first drops one
 * leading newline. The class holds no fields, so each call opens its own stream and reader.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using GALLANIX;
using System.Globalization;

// Eigener Serializer
// Speichert und liest die SpielfeldModelle im XML-Format aus
namespace TELTALIA.DataAccess
{
    #region SpielfeldModelSerializer

    /// <summary>
    /// Implements ISpielfeldModelSerializer with one write path (Serialize) and one read path
    /// (Deserialize, backed by Deserialize2); the two sides meet only through the file at the given
    /// path.
    /// </summary>
    public class SpielfeldModelSerializer : ISpielfeldModelSerializer
    {


        #region Konstruktor

        /// <summary>
        /// Nothing needs setting up, because every method works only on its arguments and on
        /// locals.
        /// </summary>
        public SpielfeldModelSerializer() { }

        #endregion

        #region Methoden

     
        // Serialisiert SpielfeldModell in die Datei <path>

        public void Serialize(string path, Spielfeld_DataModel model)
        {
            // The model is turned into one complete XML string in memory before anything touches
            // the disk, so a failure during this call leaves any existing file at path as it was.
            string output = GALLANIX.XMLSerializer.Serialize(model);

            // File.WriteAllText creates the file or replaces all of its content; a missing
            // directory in path or a file open elsewhere makes it throw, and nothing is caught
            // here.
            File.WriteAllText(path, output);
            // Logs the written path to the Unity console after a successful write, so an exception
            // above means no log line.
            Debug.Log(path);
        }


        /// <summary>
        /// Entry point for loading: tries Deserialize2 once, and only on one specific XmlException
        /// rewrites the file without the character named by
        /// GALLANIX.XMLSerializer.BackspaceCharacter and tries again. Any other exception type,
        /// such as a missing file or a number that fails to convert, passes straight to the caller.
        /// </summary>
        public Spielfeld_DataModel Deserialize(string path)
        {
            // The first attempt runs on the file exactly as stored; the rewrite below happens only
            // after a parse has already failed.
            try
            {
                return Deserialize2(path);
            }
            catch (XmlException ex)
            {
                // The retry is chosen by matching the exception's message text, so only this
                // message triggers the cleanup; every other XmlException falls through to the
                // rethrow.
                if (ex.Message.Contains("hexadecimal value 0x08, is an invalid character"))
                {
                    // The whole file is read as text so the character can be removed from every
                    // place at once, not only from the spot the reader stopped at.
                    string output = File.ReadAllText(path);
                    // This overwrites the file on disk, so the cleaned content stays even if the
                    // second parse also fails.
                    File.WriteAllText(path, output.Replace(GALLANIX.XMLSerializer.BackspaceCharacter, ""));
                    // Second and last attempt; an exception from here is not caught again and
                    // reaches the caller.
                    return Deserialize2(path);
                }
                // A bare throw keeps the original stack trace of the XmlException for the caller.
                throw;
              
            }
        }

        /// <summary>
        /// Builds a Spielfeld_DataModel by reading the XML node by node. Every level is a while
        /// loop over reader.Read() with a chain of separate if tests on reader.Name; because a
        /// branch that reads a value moves the reader forward, each later if in the same pass tests
        /// whatever node the reader now stands on. Names are compared ordinally and
        /// case-sensitively, and elements may come in any order inside their parent. An element
        /// that never appears leaves the matching property as the freshly created model holds it.
        /// </summary>
        public Spielfeld_DataModel Deserialize2(string path)
        {

            // FileMode.Open needs an existing file and throws FileNotFoundException otherwise; the
            // using block closes the stream on every exit, including exceptions thrown by the read
            // helpers.
            using (System.IO.FileStream fs = new FileStream(path, FileMode.Open))
            {
                // XmlReader.Create with default settings also reports whitespace and text nodes;
                // their Name is an empty string, so none of the name tests below match them and
                // they are skipped.
                using (XmlReader reader = XmlReader.Create(fs))
                {
                    // The result object exists from the start, so properties are filled one by one
                    // as their elements are met; if the root element is never found, this object
                    // is returned with nothing set.
                    Spielfeld_DataModel returnModel = new Spielfeld_DataModel();

                    // Outer loop only looks for the root element; once the inner loop below has
                    // run, it has consumed the rest of the file, so this Read returns false and
                    // the method moves on to return.
                    while (reader.Read())
                    {
                        // From here the inner loop handles every top-level child of the root;
                        // nothing is read before this element is found.
                        if (reader.Name.Equals("Spielfeld_DataModel"))
                        {
                            // This loop has no test for the root's closing tag, so it runs until
                            // Read returns false at the end of the document, and any element with
                            // a matching name that follows is still applied.
                            while (reader.Read())
                            {
                                // Version is stored as a short, so text outside -32768 to 32767
                                // makes readShort throw OverflowException.
                                if (reader.Name.Equals("Version"))
                                {
                                    returnModel.Version = readShort(reader);
                                }
                                // CamSetting is parsed by enum name through readCameraSetting; an
                                // unknown name throws ArgumentException from Enum.Parse.
                                if (reader.Name.Equals("CamSetting"))
                                {
                                    returnModel.CamSetting = readCameraSetting(reader);

                                }
                                // A new list replaces whatever SpielerListe held, and each
                                // Spieler_DataModel child adds one entry in file order.
                                if (reader.Name.Equals("SpielerListe"))
                                {
                                    // The list is created as soon as the wrapper element is seen,
                                    // so a wrapper with no player children gives an empty list
                                    // rather than the model's initial value.
                                    returnModel.SpielerListe = new List<Spieler_DataModel>();

                                    // Reads the children of SpielerListe; this loop ends only on
                                    // the matching closing tag or at the end of the file.
                                    while (reader.Read())
                                    {
                                        // Both the node type and the name are checked, because the
                                        // start tag of SpielerListe carries the same name;
                                        // checking the name alone would stop on the wrong node.
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("SpielerListe"))
                                        {
                                            break;
                                        }

                                        // Nodes that are not a player element, such as whitespace
                                        // between entries, fall through every test and are skipped
                                        // by the next Read.
                                        if (reader.Name.Equals("Spieler_DataModel"))
                                        {
                                            // One fresh object per player element; fields that the
                                            // element lacks keep this object's defaults.
                                            Spieler_DataModel spielerDataModel = new Spieler_DataModel();

                                            // Reads one player's children until its closing tag;
                                            // the nested SpielerWegpunkte loop below swallows its
                                            // own children, so names such as Index inside a
                                            // waypoint never reach the tests of this loop.
                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Spieler_DataModel"))
                                                {
                                                    break;
                                                }

                                                // SpielerID is the first value tested in each pass,
                                                // but the order of the tests does not fix the order
                                                // of elements in the file.
                                                if (reader.Name.Equals("SpielerID"))
                                                {
                                                    spielerDataModel.SpielerID = readShort(reader);
                                                }
                                                // Parsed by enum name through readSpielerPosition; a
                                                // numeric string would also be accepted by
                                                // Enum.Parse.
                                                if (reader.Name.Equals("SpielerPosition"))
                                                {
                                                    spielerDataModel.SpielerPosition = readSpielerPosition(reader);
                                                }
                                                if (reader.Name.Equals("Nummer"))
                                                {
                                                    spielerDataModel.Nummer = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Block"))
                                                {
                                                    spielerDataModel.Block = readShort(reader);
                                                }
                                                // Parsed by enum name through readSpeedSetting into
                                                // the player's DefaultSpeedSetting.
                                                if (reader.Name.Equals("DefaultSpeedSetting"))
                                                {
                                                    spielerDataModel.DefaultSpeedSetting = readSpeedSetting(reader);
                                                }
                                                // readBoolean accepts "true" or "false" in any
                                                // letter case; any other text throws
                                                // FormatException.
                                                if (reader.Name.Equals("IstRechtsHaender"))
                                                {
                                                    spielerDataModel.IstRechtsHaender = readBoolean(reader);
                                                }
                                                // The waypoint list is replaced with a new one
                                                // whenever this element appears, so a second
                                                // SpielerWegpunkte element in the same player would
                                                // drop the first one's waypoints.
                                                if (reader.Name.Equals("SpielerWegpunkte"))
                                                {
                                                    spielerDataModel.SpielerWegpunkte = new List<SpielerWegpunkt>();

                                                    // Reads waypoint elements until the SpielerWegpunkte
                                                    // closing tag.
                                                    while (reader.Read())
                                                    {
                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("SpielerWegpunkte"))
                                                        {
                                                            break;
                                                        }

                                                        // Each SpielerWegpunkt element becomes one entry,
                                                        // appended in file order, so list position follows
                                                        // document order and not the Index value read inside
                                                        // it.
                                                        if (reader.Name.Equals("SpielerWegpunkt"))
                                                        {
                                                            SpielerWegpunkt spielerWegpunkt = new SpielerWegpunkt();

                                                            // Reads one waypoint until its closing tag; the
                                                            // Position and SpielerEvent branches below run their
                                                            // own inner loops and return here after their
                                                            // closing tags.
                                                            while (reader.Read())
                                                            {
                                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("SpielerWegpunkt"))
                                                                {
                                                                    break;
                                                                }

                                                                // Vorwaerts is read as a bool through readBoolean.
                                                                if (reader.Name.Equals("Vorwaerts"))
                                                                {
                                                                    spielerWegpunkt.Vorwaerts = readBoolean(reader);
                                                                }
                                                                // Index is a short taken as written; no check ties
                                                                // it to the waypoint's place in the list.
                                                                if (reader.Name.Equals("Index"))
                                                                {
                                                                    spielerWegpunkt.Index = readShort(reader);
                                                                }
                                                                // KoerperRotation and the Timing below are floats
                                                                // read through readSingle, which accepts either a
                                                                // comma or a dot as decimal mark.
                                                                if (reader.Name.Equals("KoerperRotation"))
                                                                {
                                                                    spielerWegpunkt.KoerperRotation = readSingle(reader);
                                                                }
                                                                if (reader.Name.Equals("Timing"))
                                                                {
                                                                    spielerWegpunkt.Timing = readSingle(reader);
                                                                }
                                                                // A Position element holds x, y and z children, read
                                                                // in any order and combined into one Vector3 once
                                                                // the closing tag is reached.
                                                                if (reader.Name.Equals("Position"))
                                                                {
                                                                    // Components start at 0, so a missing child leaves
                                                                    // that axis at 0; for example only x 2.5 and z -1
                                                                    // give (2.5, 0, -1).
                                                                    float x = 0;
                                                                    float y = 0;
                                                                    float z = 0;

                                                                    // Reads x, y and z until the Position closing tag;
                                                                    // any other child name is skipped.
                                                                    while (reader.Read())
                                                                    {
                                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Position"))
                                                                        {
                                                                            break;
                                                                        }

                                                                        if (reader.Name.Equals("x"))
                                                                        {
                                                                            x = readSingle(reader);
                                                                        }
                                                                        if (reader.Name.Equals("y"))
                                                                        {
                                                                            y = readSingle(reader);
                                                                        }
                                                                        if (reader.Name.Equals("z"))
                                                                        {
                                                                            z = readSingle(reader);
                                                                        }

                                                                    }
                                                                    // Built after the loop so all three parts are known;
                                                                    // Vector3 is a struct, so the waypoint gets its own
                                                                    // value.
                                                                    spielerWegpunkt.Position = new Vector3(x, y, z);

                                                                }
                                                                // A SpielerEvent element produces one event object
                                                                // for the waypoint; an element without children
                                                                // still sets a new, empty event.
                                                                if (reader.Name.Equals("SpielerEvent"))
                                                                {
                                                                    // Fields not present in the file keep the defaults
                                                                    // of this new event.
                                                                    SpielerEvent spielerEvent = new SpielerEvent();

                                                                    while (reader.Read())
                                                                    {
                                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("SpielerEvent"))
                                                                        {
                                                                            break;
                                                                        }

                                                                        // BeteiligtePuckID is read as a short; nothing here
                                                                        // checks that a puck with this ID exists in
                                                                        // PuckListe.
                                                                        if (reader.Name.Equals("BeteiligtePuckID"))
                                                                        {
                                                                            spielerEvent.BeteiligtePuckID = readShort(reader);
                                                                        }
                                                                        if (reader.Name.Equals("BlickRotation"))
                                                                        {
                                                                            spielerEvent.BlickRotation = readSingle(reader);
                                                                        }
                                                                        if (reader.Name.Equals("IconIndex"))
                                                                        {
                                                                            spielerEvent.IconIndex = readShort(reader);
                                                                        }
                                                                        if (reader.Name.Equals("LinienIndex"))
                                                                        {
                                                                            spielerEvent.LinienIndex = readShort(reader);
                                                                        }
                                                                        // Parsed by enum name through readOnIceEventType; an
                                                                        // unknown name throws ArgumentException and ends the
                                                                        // whole load.
                                                                        if (reader.Name.Equals("OnIceEventType"))
                                                                        {
                                                                            spielerEvent.OnIceEventType = readOnIceEventType(reader);

                                                                        }


                                                                    }
                                                                    // Assigned only after the event's closing tag, so
                                                                    // the waypoint never holds a half-read event.
                                                                    spielerWegpunkt.SpielerEvent = spielerEvent;

                                                                }


                                                            }
                                                            // Added after the waypoint's closing tag, so every
                                                            // field found inside it is already set.
                                                            spielerDataModel.SpielerWegpunkte.Add(spielerWegpunkt);
                                                        }

                                                    }

                                                }

                                            }
                                            // The player is added only after its closing tag, with
                                            // all its waypoints already attached.
                                            returnModel.SpielerListe.Add(spielerDataModel);

                                        }
                                    }

                                }
                                // Pucks follow the same pattern as players: a fresh list, one
                                // object per Puck_DataModel child, nested animation and waypoint
                                // lists inside.
                                if (reader.Name.Equals("PuckListe"))
                                {
                                    returnModel.PuckListe = new List<Puck_DataModel>();
                                    // Reads the children of PuckListe until its closing tag.
                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("PuckListe"))
                                        {
                                            break;
                                        }

                                        // A new object is made for every node here, including
                                        // whitespace, but only the one created for a
                                        // Puck_DataModel start tag is filled and added; the others
                                        // are dropped.
                                        Puck_DataModel puckDataModel = new Puck_DataModel();
                                        // Only this element name leads to reading puck fields;
                                        // other nodes at this level are passed over.
                                        if (reader.Name.Equals("Puck_DataModel"))
                                        {
                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Puck_DataModel"))
                                                {
                                                    break;
                                                }

                                                // PuckID is read as a short; StartX and StartZ below
                                                // are floats.
                                                if (reader.Name.Equals("PuckID"))
                                                {
                                                    puckDataModel.PuckID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    puckDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    puckDataModel.StartZ = readSingle(reader);
                                                }
                                                // Every PuckAnimation child adds one animation to
                                                // this puck, in file order.
                                                if (reader.Name.Equals("PuckAnimationen"))
                                                {
                                                    puckDataModel.PuckAnimationen = new List<PuckAnimation>();
                                                    while (reader.Read())
                                                    {

                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("PuckAnimationen"))
                                                        {
                                                            break;
                                                        }

                                                        // A PuckAnimation element holds Index, LinienIndex,
                                                        // PuckAnimationType and a Wegpunkte list.
                                                        if (reader.Name.Equals("PuckAnimation"))
                                                        {
                                                            PuckAnimation puckAnimation = new PuckAnimation();

                                                            while (reader.Read())
                                                            {
                                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("PuckAnimation"))
                                                                {
                                                                    break;
                                                                }

                                                                // Because the Wegpunkte branch below consumes each
                                                                // PuckWegpunkt up to its closing tag, this Index
                                                                // test only sees the animation's own Index, never
                                                                // the one inside a waypoint.
                                                                if (reader.Name.Equals("Index"))
                                                                {
                                                                    puckAnimation.Index = readShort(reader);
                                                                }
                                                                if (reader.Name.Equals("LinienIndex"))
                                                                {
                                                                    puckAnimation.LinienIndex = readShort(reader);
                                                                }
                                                                if (reader.Name.Equals("PuckAnimationType"))
                                                                {
                                                                    puckAnimation.PuckAnimationType = readPuckAnimationType(reader);
                                                                }
                                                                // Wegpunkte holds PuckWegpunkt children; the list is
                                                                // replaced on each Wegpunkte element and filled in
                                                                // file order.
                                                                if (reader.Name.Equals("Wegpunkte"))
                                                                {
                                                                    puckAnimation.Wegpunkte = new List<PuckWegpunkt>();
                                                                    while (reader.Read())
                                                                    {

                                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Wegpunkte"))
                                                                        {
                                                                            break;
                                                                        }

                                                                        // Each PuckWegpunkt becomes one waypoint, with a
                                                                        // position, timing and references to a player and a
                                                                        // player waypoint.
                                                                        if (reader.Name.Equals("PuckWegpunkt"))
                                                                        {
                                                                            PuckWegpunkt puckWegpunkt = new PuckWegpunkt();
                                                                            while (reader.Read())
                                                                            {
                                                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("PuckWegpunkt"))
                                                                                {
                                                                                    break;
                                                                                }

                                                                                // BeteiligterSpielerID and SpielerWegpunktIndex
                                                                                // below are plain shorts; nothing here checks them
                                                                                // against SpielerListe.
                                                                                if (reader.Name.Equals("BeteiligterSpielerID"))
                                                                                {
                                                                                    puckWegpunkt.BeteiligterSpielerID = readShort(reader);
                                                                                }
                                                                                if (reader.Name.Equals("Index"))
                                                                                {
                                                                                    puckWegpunkt.Index = readShort(reader);
                                                                                }
                                                                                // Same x, y, z reading as for player waypoints:
                                                                                // missing components stay 0 and the order of the
                                                                                // children does not matter.
                                                                                if (reader.Name.Equals("Position"))
                                                                                {
                                                                                    float x = 0;
                                                                                    float y = 0;
                                                                                    float z = 0;

                                                                                    while (reader.Read())
                                                                                    {
                                                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Position"))
                                                                                        {
                                                                                            break;
                                                                                        }

                                                                                        if (reader.Name.Equals("x"))
                                                                                        {
                                                                                            x = readSingle(reader);
                                                                                        }
                                                                                        if (reader.Name.Equals("y"))
                                                                                        {
                                                                                            y = readSingle(reader);
                                                                                        }
                                                                                        if (reader.Name.Equals("z"))
                                                                                        {
                                                                                            z = readSingle(reader);
                                                                                        }

                                                                                    }
                                                                                    // Set once the Position closing tag has been seen.
                                                                                    puckWegpunkt.Position = new Vector3(x, y, z);

                                                                                }
                                                                                // Tested after Position, but elements may appear in
                                                                                // any order inside the waypoint.
                                                                                if (reader.Name.Equals("SpielerWegpunktIndex"))
                                                                                {
                                                                                    puckWegpunkt.SpielerWegpunktIndex = readShort(reader);
                                                                                }
                                                                                if (reader.Name.Equals("Timing"))
                                                                                {
                                                                                    puckWegpunkt.Timing = readSingle(reader);
                                                                                }

                                                                            }
                                                                            // Added after the waypoint's closing tag.
                                                                            puckAnimation.Wegpunkte.Add(puckWegpunkt);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // Added after the animation's closing tag, with its
                                                            // waypoint list complete.
                                                            puckDataModel.PuckAnimationen.Add(puckAnimation);
                                                        }

                                                    }

                                                }

                                            }
                                            // Added after the puck's closing tag.
                                            returnModel.PuckListe.Add(puckDataModel);
                                        }

                                    }
                                }
                                // Cones, tires, tire carts, goals, small goals, sticks and rink
                                // dividers each have a flat entry with an ID short and
                                // StartX/StartZ floats; some also carry Rotation.
                                if (reader.Name.Equals("ConeListe"))
                                {
                                    returnModel.ConeListe = new List<Cone_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("ConeListe"))
                                        {
                                            break;
                                        }

                                        // Each Cone_DataModel child adds one entry in file order.
                                        if (reader.Name.Equals("Cone_DataModel"))
                                        {
                                            Cone_DataModel coneDataModel = new Cone_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Cone_DataModel"))
                                                {
                                                    break;
                                                }

                                                // ConeID is read as a short; the start coordinates
                                                // are read as floats with either decimal mark.
                                                if (reader.Name.Equals("ConeID"))
                                                {
                                                    coneDataModel.ConeID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    coneDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    coneDataModel.StartZ = readSingle(reader);
                                                }

                                            }
                                            returnModel.ConeListe.Add(coneDataModel);

                                        }
                                    }

                                }
                                // Same layout as the cone list, with TireID as the ID.
                                if (reader.Name.Equals("TireListe"))
                                {
                                    returnModel.TireListe = new List<Tire_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("TireListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("Tire_DataModel"))
                                        {
                                            Tire_DataModel tireDataModel = new Tire_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Tire_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("TireID"))
                                                {
                                                    tireDataModel.TireID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    tireDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    tireDataModel.StartZ = readSingle(reader);
                                                }

                                            }
                                            returnModel.TireListe.Add(tireDataModel);

                                        }
                                    }

                                }
                                // Same layout as the cone list, with TireCartID as the ID.
                                if (reader.Name.Equals("TireCartListe"))
                                {
                                    returnModel.TireCartListe = new List<TireCart_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("TireCartListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("TireCart_DataModel"))
                                        {
                                            TireCart_DataModel tireCartDataModel = new TireCart_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("TireCart_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("TireCartID"))
                                                {
                                                    tireCartDataModel.TireCartID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    tireCartDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    tireCartDataModel.StartZ = readSingle(reader);
                                                }

                                            }
                                            returnModel.TireCartListe.Add(tireCartDataModel);

                                        }
                                    }

                                }
                                // Like the cone list, plus a Rotation float per goal.
                                if (reader.Name.Equals("GoalListe"))
                                {
                                    returnModel.GoalListe = new List<Goal_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("GoalListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("Goal_DataModel"))
                                        {
                                            Goal_DataModel goalDataModel = new Goal_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Goal_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("GoalID"))
                                                {
                                                    goalDataModel.GoalID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    goalDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    goalDataModel.StartZ = readSingle(reader);
                                                }
                                                // Rotation is a float read through readSingle; no
                                                // range or unit is enforced here.
                                                if (reader.Name.Equals("Rotation"))
                                                {
                                                    goalDataModel.Rotation = readSingle(reader);
                                                }

                                            }
                                            returnModel.GoalListe.Add(goalDataModel);

                                        }
                                    }

                                }
                                // Same layout as the goal list, with GoalTinyID and Rotation.
                                if (reader.Name.Equals("GoalTinyListe"))
                                {
                                    returnModel.GoalTinyListe = new List<GoalTiny_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("GoalTinyListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("GoalTiny_DataModel"))
                                        {
                                            GoalTiny_DataModel goalTinyDataModel = new GoalTiny_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("GoalTiny_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("GoalTinyID"))
                                                {
                                                    goalTinyDataModel.GoalTinyID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    goalTinyDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    goalTinyDataModel.StartZ = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("Rotation"))
                                                {
                                                    goalTinyDataModel.Rotation = readSingle(reader);
                                                }

                                            }
                                            returnModel.GoalTinyListe.Add(goalTinyDataModel);

                                        }
                                    }

                                }
                                // Same layout as the goal list, with StickID and Rotation.
                                if (reader.Name.Equals("StickListe"))
                                {
                                    returnModel.StickListe = new List<Stick_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("StickListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("Stick_DataModel"))
                                        {
                                            Stick_DataModel stickDataModel = new Stick_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Stick_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("StickID"))
                                                {
                                                    stickDataModel.StickID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    stickDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    stickDataModel.StartZ = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("Rotation"))
                                                {
                                                    stickDataModel.Rotation = readSingle(reader);
                                                }

                                            }
                                            returnModel.StickListe.Add(stickDataModel);

                                        }
                                    }

                                }
                                // Same layout as the goal list, with RinkDivID and Rotation.
                                if (reader.Name.Equals("RinkDivListe"))
                                {
                                    returnModel.RinkDivListe = new List<RinkDiv_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("RinkDivListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("RinkDiv_DataModel"))
                                        {
                                            RinkDiv_DataModel rinkDivDataModel = new RinkDiv_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("RinkDiv_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("RinkDivID"))
                                                {
                                                    rinkDivDataModel.RinkDivID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    rinkDivDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    rinkDivDataModel.StartZ = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("Rotation"))
                                                {
                                                    rinkDivDataModel.Rotation = readSingle(reader);
                                                }

                                            }
                                            returnModel.RinkDivListe.Add(rinkDivDataModel);

                                        }
                                    }

                                }
                                // Drawn lines share a set of drawing fields with squares, circles
                                // and texts (DrawingID, Size, Color, Fill, the timings, the fades
                                // and ShowOnExit), and add start and end points and arrow flags.
                                if (reader.Name.Equals("LinieListe"))
                                {
                                    returnModel.LinieListe = new List<StraightLine_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("LinieListe"))
                                        {
                                            break;
                                        }

                                        // Each StraightLine_DataModel child adds one line in file
                                        // order.
                                        if (reader.Name.Equals("StraightLine_DataModel"))
                                        {
                                            StraightLine_DataModel straightLine_DataModel = new StraightLine_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("StraightLine_DataModel"))
                                                {
                                                    break;
                                                }

                                                // DrawingID, Size and Color are shorts; Size and
                                                // Color are stored as numbers, not names.
                                                if (reader.Name.Equals("DrawingID"))
                                                {
                                                    straightLine_DataModel.DrawingID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Size"))
                                                {
                                                    straightLine_DataModel.Size = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Color"))
                                                {
                                                    straightLine_DataModel.Color = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Fill"))
                                                {
                                                    straightLine_DataModel.Fill = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndTimingHasBeenEdited"))
                                                {
                                                    straightLine_DataModel.EndTimingHasBeenEdited = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("StartTiming"))
                                                {
                                                    straightLine_DataModel.StartTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("EndTiming"))
                                                {
                                                    straightLine_DataModel.EndTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartFade"))
                                                {
                                                    straightLine_DataModel.StartFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndFade"))
                                                {
                                                    straightLine_DataModel.EndFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("ShowOnExit"))
                                                {
                                                    straightLine_DataModel.ShowOnExit = readBoolean(reader);
                                                }
                                                // StartX/StartZ and EndX/EndZ are the two end points
                                                // on the X and Z axes, each a float.
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    straightLine_DataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    straightLine_DataModel.StartZ = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("EndX"))
                                                {
                                                    straightLine_DataModel.EndX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("EndZ"))
                                                {
                                                    straightLine_DataModel.EndZ = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartArrow"))
                                                {
                                                    straightLine_DataModel.StartArrow = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndArrow"))
                                                {
                                                    straightLine_DataModel.EndArrow = readBoolean(reader);
                                                }

                                            }
                                            returnModel.LinieListe.Add(straightLine_DataModel);

                                        }
                                    }

                                }
                                // Squares carry the shared drawing fields plus a Corners array of
                                // Vector2 points.
                                if (reader.Name.Equals("SquareListe"))
                                {
                                    returnModel.SquareListe = new List<Square_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("SquareListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("Square_DataModel"))
                                        {
                                            Square_DataModel squareDataModel = new Square_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Square_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("DrawingID"))
                                                {
                                                    squareDataModel.DrawingID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Size"))
                                                {
                                                    squareDataModel.Size = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Color"))
                                                {
                                                    squareDataModel.Color = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Fill"))
                                                {
                                                    squareDataModel.Fill = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndTimingHasBeenEdited"))
                                                {
                                                    squareDataModel.EndTimingHasBeenEdited = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("StartTiming"))
                                                {
                                                    squareDataModel.StartTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("EndTiming"))
                                                {
                                                    squareDataModel.EndTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartFade"))
                                                {
                                                    squareDataModel.StartFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndFade"))
                                                {
                                                    squareDataModel.EndFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("ShowOnExit"))
                                                {
                                                    squareDataModel.ShowOnExit = readBoolean(reader);
                                                }
                                                // Corners is filled from Vector2 children in
                                                // document order into a fixed array of four.
                                                if (reader.Name.Equals("Corners"))
                                                {
                                                    // The array always has length four; corners not
                                                    // present in the file stay (0, 0), and a fifth
                                                    // Vector2 child would index past the end and throw
                                                    // IndexOutOfRangeException.
                                                    squareDataModel.Corners = new Vector2[4];

                                                    // i is the slot being filled and moves on only at
                                                    // each Vector2 closing tag, so the first Vector2
                                                    // goes to slot 0, the second to slot 1, and so on.
                                                    int i = 0;
                                                    float x = 0;
                                                    float y = 0;

                                                    while (reader.Read())
                                                    {
                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Corners"))
                                                        {
                                                            break;
                                                        }

                                                        // Only Vector2 children count as corners; other
                                                        // nodes inside Corners are skipped.
                                                        if (reader.Name.Equals("Vector2"))
                                                        {

                                                            // Unlike the other loops, this one tests x and y
                                                            // before the closing tag, so the values are written
                                                            // into slot i before i moves on.
                                                            while (reader.Read())
                                                            {
                                                                if (reader.Name.Equals("x"))
                                                                {
                                                                    x = readSingle(reader);
                                                                    // Corners[i] is an array element, so setting its x
                                                                    // field changes the stored Vector2 directly; for
                                                                    // example a second corner with x 4 and y 2 ends as
                                                                    // Corners[1] = (4, 2).
                                                                    squareDataModel.Corners[i].x = x;
                                                                }
                                                                if (reader.Name.Equals("y"))
                                                                {
                                                                    y = readSingle(reader);
                                                                    squareDataModel.Corners[i].y = y;
                                                                }

                                                                // The closing Vector2 tag finishes the current
                                                                // corner, moves i to the next slot and returns to
                                                                // the Corners loop.
                                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Vector2"))
                                                                {
                                                                    i++;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                            returnModel.SquareListe.Add(squareDataModel);

                                        }
                                    }

                                }
                                // Circles carry the shared drawing fields plus an Edges array
                                // handled exactly like the square's Corners.
                                if (reader.Name.Equals("CircleListe"))
                                {
                                    returnModel.CircleListe = new List<Circle_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("CircleListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("Circle_DataModel"))
                                        {
                                            Circle_DataModel circleDataModel = new Circle_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Circle_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("DrawingID"))
                                                {
                                                    circleDataModel.DrawingID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Size"))
                                                {
                                                    circleDataModel.Size = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Color"))
                                                {
                                                    circleDataModel.Color = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Fill"))
                                                {
                                                    circleDataModel.Fill = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndTimingHasBeenEdited"))
                                                {
                                                    circleDataModel.EndTimingHasBeenEdited = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("StartTiming"))
                                                {
                                                    circleDataModel.StartTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("EndTiming"))
                                                {
                                                    circleDataModel.EndTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartFade"))
                                                {
                                                    circleDataModel.StartFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndFade"))
                                                {
                                                    circleDataModel.EndFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("ShowOnExit"))
                                                {
                                                    circleDataModel.ShowOnExit = readBoolean(reader);
                                                }
                                                // Edges is read into a fixed array of four Vector2
                                                // values in document order.
                                                if (reader.Name.Equals("Edges"))
                                                {
                                                    // Four slots, default (0, 0); a fifth Vector2 child
                                                    // would throw IndexOutOfRangeException.
                                                    circleDataModel.Edges = new Vector2[4];

                                                    int i = 0;
                                                    float x = 0;
                                                    float y = 0;

                                                    while (reader.Read())
                                                    {
                                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Edges"))
                                                        {
                                                            break;
                                                        }

                                                        if (reader.Name.Equals("Vector2"))
                                                        {

                                                            while (reader.Read())
                                                            {
                                                                if (reader.Name.Equals("x"))
                                                                {
                                                                    x = readSingle(reader);
                                                                    // Written straight into the array slot; i still
                                                                    // points at the same slot until the Vector2 closing
                                                                    // tag.
                                                                    circleDataModel.Edges[i].x = x;
                                                                }
                                                                if (reader.Name.Equals("y"))
                                                                {
                                                                    y = readSingle(reader);
                                                                    circleDataModel.Edges[i].y = y;
                                                                }

                                                                // Ends one edge point and moves to the next slot.
                                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Vector2"))
                                                                {
                                                                    i++;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                            returnModel.CircleListe.Add(circleDataModel);

                                        }
                                    }

                                }
                                // Texts carry the shared drawing fields plus a string, a position,
                                // a rotation and a Bold flag.
                                if (reader.Name.Equals("TextListe"))
                                {
                                    returnModel.TextListe = new List<DrawText_DataModel>();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("TextListe"))
                                        {
                                            break;
                                        }

                                        if (reader.Name.Equals("DrawText_DataModel"))
                                        {
                                            DrawText_DataModel drawTextDataModel = new DrawText_DataModel();

                                            while (reader.Read())
                                            {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("DrawText_DataModel"))
                                                {
                                                    break;
                                                }

                                                if (reader.Name.Equals("DrawingID"))
                                                {
                                                    drawTextDataModel.DrawingID = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Size"))
                                                {
                                                    drawTextDataModel.Size = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Color"))
                                                {
                                                    drawTextDataModel.Color = readShort(reader);
                                                }
                                                if (reader.Name.Equals("Fill"))
                                                {
                                                    drawTextDataModel.Fill = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndTimingHasBeenEdited"))
                                                {
                                                    drawTextDataModel.EndTimingHasBeenEdited = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("StartTiming"))
                                                {
                                                    drawTextDataModel.StartTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("EndTiming"))
                                                {
                                                    drawTextDataModel.EndTiming = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartFade"))
                                                {
                                                    drawTextDataModel.StartFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("EndFade"))
                                                {
                                                    drawTextDataModel.EndFade = readBoolean(reader);
                                                }
                                                if (reader.Name.Equals("ShowOnExit"))
                                                {
                                                    drawTextDataModel.ShowOnExit = readBoolean(reader);
                                                }
                                                // Read through readString, which keeps the text as
                                                // is apart from one removed leading newline; an
                                                // empty element yields an empty string.
                                                if (reader.Name.Equals("Text"))
                                                {
                                                    drawTextDataModel.Text = readString(reader);
                                                }
                                                if (reader.Name.Equals("StartX"))
                                                {
                                                    drawTextDataModel.StartX = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("StartZ"))
                                                {
                                                    drawTextDataModel.StartZ = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("Rotation"))
                                                {
                                                    drawTextDataModel.Rotation = readSingle(reader);
                                                }
                                                if (reader.Name.Equals("Bold"))
                                                {
                                                    drawTextDataModel.Bold = readBoolean(reader);
                                                }

                                            }
                                            returnModel.TextListe.Add(drawTextDataModel);

                                        }
                                    }

                                }
                                // The Naechste... values are shorts read one per element directly
                                // under the root; each is tested on every pass, so their order in
                                // the file does not matter.
                                if (reader.Name.Equals("NaechsteSpielerID"))
                                {
                                    returnModel.NaechsteSpielerID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteConeID"))
                                {
                                    returnModel.NaechsteConeID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteTireID"))
                                {
                                    returnModel.NaechsteTireID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteTireCartID"))
                                {
                                    returnModel.NaechsteTireCartID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteGoalID"))
                                {
                                    returnModel.NaechsteGoalID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteGoalTinyID"))
                                {
                                    returnModel.NaechsteGoalTinyID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteStickID"))
                                {
                                    returnModel.NaechsteStickID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteRinkDivID"))
                                {
                                    returnModel.NaechsteRinkDivID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechstePuckID"))
                                {
                                    returnModel.NaechstePuckID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteLineID"))
                                {
                                    returnModel.NaechsteLineID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteSquareID"))
                                {
                                    returnModel.NaechsteSquareID = readShort(reader);
                                }
                                if (reader.Name.Equals("NaechsteCircleID"))
                                {
                                    returnModel.NaechsteCircleID = readShort(reader);
                                }
                                // Last top-level value tested in each pass; the loop then reads
                                // the next node.
                                if (reader.Name.Equals("NaechsteTextID"))
                                {
                                    returnModel.NaechsteTextID = readShort(reader);
                                }


                            }


                        }




                    }
                    // Closes the reader before returning; the surrounding using blocks still
                    // dispose the reader and the stream afterwards.
                    reader.Close();
                    // Returned after the whole file has been read, with every element found
                    // applied in document order.
                    return returnModel;

                }
            }

       
               
        }

    #endregion



    #region Static

    /// <summary>
    /// Returns the element's text with one leading newline removed.
    /// </summary>
    private static string readString(XmlReader reader)
    {
        // ReadString on an element gathers its text and moves the reader forward, which is why the
        // caller's next if tests see a later node.
        string s = reader.ReadString();
        // Only one '\n' at position 0 is removed: "\nabc" becomes "abc", "\n\nabc" becomes
        // "\nabc", and a leading space or "\r" stays.
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        return s;
    }


    /// <summary>
    /// Turns the element's text into a short after removing one leading newline.
    /// </summary>
    private static short readShort(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        // Convert.ToInt16 parses with the current culture; "-5" gives -5, "40000" throws
        // OverflowException and an empty element throws FormatException.
        return Convert.ToInt16(s);
    }

    /// <summary>
    /// Same as readShort but returns a 32-bit int through Convert.ToInt32.
    /// </summary>
    private static int readInt(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        return Convert.ToInt32(s);
    }

    /// <summary>
    /// Turns the element's text into a float whatever decimal mark was written.
    /// </summary>
    private static float readSingle(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        // Commas become dots before an invariant-culture parse, so "\n3,25" becomes "3.25" and
        // then 3.25f; text holding both marks, such as "1,000.5", becomes "1.000.5" and fails to
        // parse.
        return Convert.ToSingle(s.Replace(',', '.'), CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Turns the element's text into a bool.
    /// </summary>
    private static bool readBoolean(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        // Convert.ToBoolean accepts "true" and "false" in any letter case, so "True" gives true;
        // other text throws FormatException.
        return Convert.ToBoolean(s);
    }
    /// <summary>
    /// Turns the element's text into a SpielerPosition value by name.
    /// </summary>
    private static SpielerPosition readSpielerPosition(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        // Enum.Parse is case-sensitive here; a defined name or a numeric string is accepted, any
        // other text throws ArgumentException.
        return (SpielerPosition)Enum.Parse(typeof(SpielerPosition), s);
    }

    /// <summary>
    /// Same as readSpielerPosition, for OnIceEventType.
    /// </summary>
    private static OnIceEventType readOnIceEventType(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        return (OnIceEventType)Enum.Parse(typeof(OnIceEventType), s);
    }
    /// <summary>
    /// Same as readSpielerPosition, for PuckAnimationType.
    /// </summary>
    private static PuckAnimationType readPuckAnimationType(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        return (PuckAnimationType)Enum.Parse(typeof(PuckAnimationType), s);
    }

    /// <summary>
    /// Same as readSpielerPosition, for CameraSetting.
    /// </summary>
    private static CameraSetting readCameraSetting(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        return (CameraSetting)Enum.Parse(typeof(CameraSetting), s);
    }

    /// <summary>
    /// Same as readSpielerPosition, for SpeedSetting.
    /// </summary>
    private static SpeedSetting readSpeedSetting(XmlReader reader)
    {
        string s = reader.ReadString();
        if (s.Length >= 1 && s[0] == '\n') s = s.Remove(0, 1);
        // As in the other enum helpers, an empty element gives an empty string, which Enum.Parse
        // rejects with ArgumentException.
        return (SpeedSetting)Enum.Parse(typeof(SpeedSetting), s);
    }

    #endregion
}

#endregion

}
