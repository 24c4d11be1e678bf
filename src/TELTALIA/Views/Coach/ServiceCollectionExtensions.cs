/*
 * Registers the coach section's view types with the service collection through AddView and returns
 * the same collection, so calls can be chained. The constructors of PackageView and RosterView ask
 * for IView<T> of several of these types, such as the package child views and the team and player
 * edit windows. MainView alone uses the two-type-argument form.
 */
using GALLANIX.MVVM.View;
using TELTALIA.ViewModels.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace TELTALIA.Views.Coach
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCoachViews(this IServiceCollection services)
        {
            services.AddView<Views.MainView, MainView>();
            services.AddView<LoginView>();
            services.AddView<PackageView>();
            services.AddView<FileBrowserView>();
            services.AddView<CoachCornerView>();
            services.AddView<EditFileView>();
            services.AddView<CalendarView>();
            services.AddView<SettingsView>();
            services.AddView<TermsAndConditionsView>();
            services.AddView<MessagesView>();
            services.AddView<RosterView>();
            services.AddView<LineupsView>();

            // The child views PackageView embeds; its constructor takes an IView of each of them.
            services.AddView<PackageDetailsView>();
            services.AddView<PackageBrowserView>();
            services.AddView<RecievedPackageBrowserView>();
            services.AddView<ArticleBrowserView>();

            // Windows shown in dialogs; EditTeamWindow and EditPlayerWindow are the ones
            // RosterView opens through IWindowContentPresenter.
            services.AddView<ShareWindow>();
            services.AddView<AddTeamWindow>();
            services.AddView<AddPackageToGroupWindow>();
            services.AddView<NewsletterConfirmationWindow>();
            services.AddView<PurchuaseCoachLicenseWindow>();
            services.AddView<CreateNewFileView>();
            services.AddView<ShareWindow>();
            services.AddView<EditTagsWindow>();
            services.AddView<EditLevelsWindow>();
            services.AddView<EditNoteWindow>();
            services.AddView<EditTeamWindow>();
            services.AddView<EditPlayerWindow>();
            services.AddView<MessageDetailsWindow>();
            services.AddView<ShopView>();
            return services;
        }
    }
}
