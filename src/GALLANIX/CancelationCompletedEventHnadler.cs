/*
 * Delegate type for handlers of a completed cancellation that take no arguments and return
 * nothing.
 */
namespace GALLANIX
{
    public delegate void CancelationCompletedEventHnadler();
}
