/*
 * Image format choices: JPEG, PNG, or any format.
 */
namespace GALLANIX.MVVM
{
    public enum ImageFormat
    {
        Jpeg,
        Png,
        Any,
    }
}
