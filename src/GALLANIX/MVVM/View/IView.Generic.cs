/*
 * Factory contract that creates a view instance of reference type T.
 */
namespace GALLANIX.MVVM.View
{
    public interface IView<T> where T : class
    {
        T Create();
    }
}
