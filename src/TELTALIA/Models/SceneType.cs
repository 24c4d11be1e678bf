namespace TELTALIA.Models
{
    /// <summary>
    /// The content of a scene. Poomsae3D is the board animation under its editor's name.
    /// </summary>
    public enum SceneType
    {
        Animation = 0,
        Picture = 1,
        Video = 2,
        Poomsae3D = Animation
    }
}
