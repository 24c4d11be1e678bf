using System.Collections.Generic;

/// <summary>
/// The undo history of the board. Every change adds a Record holding a copy of the whole board
/// after the change; the first record is the board as it was opened and cannot be undone.
/// </summary>
public class RecordAblauf
{
    private readonly List<Record> aufnahmen = new List<Record>();

    public void MakeNewRecord(Record parRecord)
    {
        aufnahmen.Add(parRecord);
    }

    /// <summary>
    /// True while there is a change after the opening state, so undo is possible.
    /// </summary>
    public bool HatAufnahmen()
    {
        return aufnahmen.Count > 1;
    }

    /// <summary>
    /// Drops the last change and returns the record of the state before it, or null when there is
    /// nothing to undo.
    /// </summary>
    public Record LetzteAufnahmeRueckgaengig()
    {
        if (!HatAufnahmen())
        {
            return null;
        }
        aufnahmen.RemoveAt(aufnahmen.Count - 1);
        return aufnahmen[aufnahmen.Count - 1];
    }

    public void Leeren()
    {
        aufnahmen.Clear();
    }
}
