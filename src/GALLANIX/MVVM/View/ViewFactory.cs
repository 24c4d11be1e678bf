using System;
using Microsoft.Extensions.DependencyInjection;

namespace GALLANIX.MVVM.View
{
    /// <summary>
    /// Builds a new TImplementation for every Create, taking its constructor arguments from the
    /// service provider (the constructor marked [ActivatorUtilitiesConstructor] when there are
    /// several).
    /// </summary>
    public class ViewFactory<TView, TImplementation> : IView<TView> where TView : class where TImplementation : TView
    {
        private readonly IServiceProvider _serviceProvider;

        public ViewFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public TView Create()
        {
            return ActivatorUtilities.CreateInstance<TImplementation>(_serviceProvider);
        }
    }
}
