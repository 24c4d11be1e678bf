/*
 * Plain data for a tree node: its path, display name and directory flag.
 */
namespace GALLANIX.UI.UserControls
{
    public class FileDescription
    {
        public bool IsDirectory { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
    }
}
