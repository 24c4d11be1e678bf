namespace TELTALIA.Utilities
{
    /// <summary>
    /// An enum value with the translated name it is listed under.
    /// </summary>
    public class EnumItem<T>
    {
        public EnumItem(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }
        public string Name { get; }
    }
}
