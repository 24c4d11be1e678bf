using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog.Core;
using Serilog.Extensions.Logging;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Registers Microsoft.Extensions.Logging over the application's Serilog logger.
    /// </summary>
    public static class LoggingServiceCollectionExtensions
    {
        /// <summary>
        /// ILoggerFactory, ILogger&lt;T&gt; and the plain ILogger (category "TELTALIA") write to the
        /// logger, which stays open when the services are disposed.
        /// </summary>
        public static IServiceCollection AddLogging(this IServiceCollection services, Logger logger)
        {
            services.AddSingleton<ILoggerFactory>(new SerilogLoggerFactory(logger));
            services.AddSingleton(typeof(ILogger<>), typeof(Logger<>));
            services.AddSingleton<ILogger>(serviceProvider => serviceProvider.GetRequiredService<ILoggerFactory>().CreateLogger("TELTALIA"));
            return services;
        }
    }
}
