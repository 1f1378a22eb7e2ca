/*
 * Defines a contract for components that rebuild their displayed content when asked to refresh.
 */
namespace Localization
{
    public interface ILocalized
    {
        void RefreshContent();
    }
}
