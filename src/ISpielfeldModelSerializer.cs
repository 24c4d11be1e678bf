/// <summary>
/// Contract for saving a Spielfeld_DataModel to a file path and loading it back.
/// </summary>
public interface ISpielfeldModelSerializer
{
    void Serialize(string path, Spielfeld_DataModel model);
    Spielfeld_DataModel Deserialize(string path);
}
