using Microsoft.Extensions.DependencyInjection;

namespace GALLANIX.MVVM.View
{
    /// <summary>
    /// Registers views so that they are built through IView&lt;T&gt;.
    /// </summary>
    public static class ViewServiceCollectionExtensions
    {
        public static IServiceCollection AddView<TView>(this IServiceCollection services) where TView : class
        {
            return services.AddView<TView, TView>();
        }

        /// <summary>
        /// IView&lt;TView&gt; creates a TImplementation, e.g. the coach or mobile MainView for
        /// the shared MainView.
        /// </summary>
        public static IServiceCollection AddView<TView, TImplementation>(this IServiceCollection services) where TView : class where TImplementation : TView
        {
            return services.AddSingleton<IView<TView>, ViewFactory<TView, TImplementation>>();
        }
    }
}
