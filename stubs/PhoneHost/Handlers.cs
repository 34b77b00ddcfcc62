// Stand-in for the phone platform that hosts the MAUI app: the platform handlers of the
// application, its window and the window's root page, over plain objects instead of native views;
// the services the platform adds to the app's own (dialogs, file saving).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;

namespace PhoneHost
{
    sealed class HostApplicationHandler : ApplicationHandler
    {
        protected override object CreatePlatformElement() => new object();
    }

    sealed class HostWindowHandler : WindowHandler
    {
        protected override object CreatePlatformElement() => new object();
    }

    /// <summary>The root page's handler (the app asks MainPage.Handler.MauiContext for services);
    /// a navigation request finishes at once, as a platform does when its transition ends.</summary>
    sealed class HostPageHandler : ViewHandler<IView, object>
    {
        static readonly CommandMapper<IView, HostPageHandler> Commands = new()
        {
            [nameof(IStackNavigation.RequestNavigation)] = (h, v, arg) =>
                ((IStackNavigation)v).NavigationFinished(((NavigationRequest)arg).NavigationStack)
        };
        public HostPageHandler() : base(new PropertyMapper<IView, HostPageHandler>(), Commands) { }
        protected override object CreatePlatformView() => new object();
    }

    /// <summary>The app's services plus the ones the platform adds.</summary>
    sealed class HostServices : IServiceProvider, IKeyedServiceProvider
    {
        readonly IServiceProvider app;
        readonly Dictionary<Type, object> own = new();
        readonly Dictionary<(string, Type), object> keyed = new();
        public HostServices(IServiceProvider app) { this.app = app; }
        public void Add<T>(T service) => own[typeof(T)] = service;
        public void AddKeyed<T>(string key, T service) => keyed[(key, typeof(T))] = service;
        public object GetService(Type type) => own.TryGetValue(type, out var s) ? s : app.GetService(type);
        public object GetKeyedService(Type type, object key) =>
            key is string k && keyed.TryGetValue((k, type), out var s) ? s : (app as IKeyedServiceProvider)?.GetKeyedService(type, key);
        public object GetRequiredKeyedService(Type type, object key) =>
            GetKeyedService(type, key) ?? throw new InvalidOperationException("No service " + type + " for " + key);
    }
}
