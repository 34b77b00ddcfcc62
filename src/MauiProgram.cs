/*
 * Builds the MAUI app with App as its root and registers a single shared LoadingPageService as
 * ILodingPageService.
 */
using com.albedex.fendaria.Services;

namespace com.albedex.fendaria
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            builder.Services.AddSingleton<ILodingPageService, LoadingPageService>();
            return builder.Build();
        }
    }
}
