/*
 * Contravariant contract for receiving progress reports of type T.
 */
namespace GALLANIX.MVVM
{
    public interface IProgress<in T>
    {
        void Report(T progress);
    }
}
