/*
 * Subscribes to or unsubscribes from a messaging topic.
 */
namespace Mivitor.Xampfire.Injections.Firebase
{
    public interface IMessaging
    {
        void SetFcmTopicSubscription(string topic, bool subscribed);
    }
}
