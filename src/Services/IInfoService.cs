/*
 * Contract reporting the app version and whether this is the first run.
 */
namespace ZalroVel.Services
{
    public interface IInfoService
    {
        string GetVersion();

        bool IsFirstRun();
    }
}
