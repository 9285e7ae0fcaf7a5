// Stand-in for the Umeng analytics SDK: an event prints with its values instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umeng
{
    public static class Analytics
    {
        public static void Event(string eventId) => Console.WriteLine("event " + eventId);

        public static void Event(string eventId, Dictionary<string, string> attributes) =>
            Console.WriteLine("event " + eventId + " " + string.Join(" ", attributes.Select(a => a.Key + "=" + a.Value)));
    }
}
