/*
 * Holds one history entry: a record type, a selected object ID and the data model returned by
 * CloneMe at construction, each read back through a getter.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable
public class Record
{
    RecordType recType;

    short selectedObjID;

    Spielfeld_DataModel datenSatz;

    public Record(RecordType par_recType, short par_selectedObjID, Spielfeld_DataModel par_datensatz)
    {
        recType = par_recType;
        selectedObjID = par_selectedObjID;
        datenSatz = par_datensatz.CloneMe();
    }

    public RecordType GetRecType()
    {
        return recType;
    }

    public short GetSelectedObjID()
    {
        return selectedObjID;
    }



    public Spielfeld_DataModel GetDatensatz()
    {
        return datenSatz;
    }
}
