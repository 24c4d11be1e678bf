// Stand-in for UnityEngine.UI.Text, a text label of Unity's own UI: it keeps its text and draws nothing.
namespace UnityEngine.UI
{
    /// <summary>A text label.</summary>
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
