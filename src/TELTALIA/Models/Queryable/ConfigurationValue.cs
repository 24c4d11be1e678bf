namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of ConfigurationValue.
    /// </summary>
    public class ConfigurationValue
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
