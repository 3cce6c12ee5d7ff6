/*
 * Contract for objects that can drop their message subscriptions on request.
 */
namespace ZalroVel
{
    public interface IUnsubscribeMessages
    {
        void UnsubscribeMessages();
    }
}
