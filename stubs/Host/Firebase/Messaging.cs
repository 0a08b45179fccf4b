// Stand-in for Google Firebase Cloud Messaging: the device's topic subscriptions, kept in the state folder.
using System;
using System.Collections.Generic;
using System.IO;
using Mivitor.Xampfire.Injections.Firebase;

namespace Obvodor.Host.Firebase
{
    public class Messaging : IMessaging
    {
        readonly string file;

        public SortedSet<string> Topics { get; }

        public Messaging(string stateDir)
        {
            file = Path.Combine(stateDir, "messaging-topics.json");
            Topics = StandIn.Load<SortedSet<string>>(file);
        }

        /// <summary>
        /// Only the local topic set and a console line change here, whereas Cloud Messaging
        /// registers the subscription with its servers.
        /// </summary>
        public void SetFcmTopicSubscription(string topic, bool subscribed)
        {
            lock (Topics)
            {
                if (subscribed ? Topics.Add(topic) : Topics.Remove(topic))
                {
                    StandIn.Save(file, Topics);
                    Console.WriteLine($"[Firebase Messaging] {(subscribed ? "Subscribed to" : "Unsubscribed from")} topic {topic}");
                }
            }
        }
    }
}
