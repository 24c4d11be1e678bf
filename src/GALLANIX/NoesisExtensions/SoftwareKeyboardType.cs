/*
 * Kinds of on-screen keyboard layout: default, URL or email.
 */
namespace GALLANIX.NoesisExtensions
{
    using Noesis;

    public enum SoftwareKeyboardType
    {
        Default,
        Url,
        Email
    }
}
