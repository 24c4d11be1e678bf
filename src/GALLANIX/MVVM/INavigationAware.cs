/*
 * Navigation hooks for a view model: leaving, with a completion or request callback, and arriving
 * with a navigation callback and parameters.
 */
using System;

namespace GALLANIX.MVVM
{
    public interface INavigationAware
    {
        void NavigateFrom(Action navigationEnded);
        void RequestNavigateFrom(Action navigateFrom);
        void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters);
    }
}
