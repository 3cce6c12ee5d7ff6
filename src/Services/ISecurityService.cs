/*
 * Contract that hands back three credential values through out parameters.
 */
namespace ZalroVel.Services
{
    public interface ISecurityService
    {
        void GetKeys(out string authId, out string token, out string key);
    }
}
