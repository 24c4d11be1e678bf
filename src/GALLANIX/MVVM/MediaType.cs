/*
 * Source of picked media: the device library or the camera.
 */
namespace GALLANIX.MVVM
{
    public enum MediaType
    {
        Library,
        Camera
    }
}
