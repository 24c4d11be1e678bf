namespace TELTALIA.Models
{
    /// <summary>
    /// A stored value of the application configuration.
    /// </summary>
    public class ConfigurationValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
