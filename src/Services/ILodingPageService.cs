namespace com.albedex.fendaria.Services
{
    /// <summary>Shows and hides the loading indicator while a request with ShowLoader runs.</summary>
    public interface ILodingPageService
    {
        void ShowLoadingPage();
        void HideLoadingPage();
    }
}
