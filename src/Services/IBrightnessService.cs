namespace com.albedex.fendaria.Services
{
    /// <summary>The screen brightness of the device (0..1); the platform implements it.</summary>
    public interface IBrightnessService
    {
        float GetBrightness();
        void SetBrightness(float brightness);
    }
}
