/*
 * Registers the mobile app's views with the dependency injection container through AddView and
 * returns the same collection, so calls can be chained. MainView is registered with
 * TELTALIA.Views.MainView as the service type and this namespace's MainView as the implementation;
 * each other view is registered by its own type.
 */
using TELTALIA.Views;
using Microsoft.Extensions.DependencyInjection;
using GALLANIX.MVVM.View;
using TELTALIA.Views.Mobile;

namespace TELTALIA.Views.Mobile
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddMobileViews(this IServiceCollection services)
        {
            // Add Common Views
            services.AddView<TELTALIA.Views.MainView, MainView>();

            // Add Manager Views
            services.AddView<FileBrowserView>();
            services.AddView<PackagesView>();
            services.AddView<SettingsView>();
            services.AddView<PackageDetailsView>();
            services.AddView<LoginView>();
            services.AddView<MessagesView>();
            services.AddView<TermsAndConditionsView>();
            services.AddView<PortalView>();
            services.AddView<RecievedPackageBrowserView>();
            services.AddView<ArticleBrowserView>();

            // Add Coach Views
            services.AddView<MessagesView>();
            services.AddView<MessageDetailsView>();
            services.AddView<LoginView>();

            return services;
        }
    }
}
