/*
 * Exposes the platform's long-press duration and whether background animation is enabled.
 */
namespace QuoteTest.Scripts.Platform
{
    public interface IPlatformSettings
    {
        long LongPressDuration { get; }
        bool EnabledBackgroundAnimation();
    }
}
