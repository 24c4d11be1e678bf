/*
 * Plain data holder pairing a display name, an arbitrary value and a numeric id.
 */
namespace TELTALIA.ViewModels.Shared
{
    public class FlagItem
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public long Id { get; set; }
    }
}
