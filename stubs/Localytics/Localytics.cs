// Stands in for the Localytics analytics SDK (LocalyticsUnity.Localytics): it keeps the tagged events
// and profile attributes in memory, where a test can read them, and writes each to the log. Nothing is
// sent anywhere; Upload only logs how much was recorded.
using System.Collections.Generic;
using UnityEngine;

namespace LocalyticsUnity
{
    public static class Localytics
    {
        public enum ProfileScope
        {
            Application = 0,
        }

        /// <summary>One tagged event with its attributes (null when none were given).</summary>
        public class TaggedEvent
        {
            public string Name;
            public Dictionary<string, string> Attributes;
            public long CustomerValueIncrease;
            public string CustomerId;
        }

        /// <summary>The events tagged, in order.</summary>
        public static readonly List<TaggedEvent> Events = new List<TaggedEvent>();

        /// <summary>The profile attributes by scope and name: a long or a string.</summary>
        public static readonly Dictionary<ProfileScope, Dictionary<string, object>> ProfileAttributes = new Dictionary<ProfileScope, Dictionary<string, object>>();

        static bool s_LoggingEnabled;
        static string s_CustomerId;

        /// <summary>Whether the SDK writes its own diagnostics; the records below are logged either way.</summary>
        public static bool LoggingEnabled
        {
            get { return s_LoggingEnabled; }
            set { s_LoggingEnabled = value; }
        }

        /// <summary>The customer the following events are recorded for.</summary>
        public static string CustomerId
        {
            get { return s_CustomerId; }
            set
            {
                s_CustomerId = value;
                Debug.Log("Localytics: customer id " + value);
            }
        }

        public static void TagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease)
        {
            var copy = attributes == null ? null : new Dictionary<string, string>(attributes);
            Events.Add(new TaggedEvent { Name = eventName, Attributes = copy, CustomerValueIncrease = customerValueIncrease, CustomerId = s_CustomerId });
            string text = "Localytics: event " + eventName;
            if (copy != null)
                foreach (KeyValuePair<string, string> pair in copy) text += " " + pair.Key + "=" + pair.Value;
            Debug.Log(text);
        }

        public static void SetProfileAttribute(string attributeName, long attributeValue, ProfileScope scope)
        {
            Scope(scope)[attributeName] = attributeValue;
            Debug.Log("Localytics: profile " + scope + " " + attributeName + " = " + attributeValue);
        }

        public static void SetProfileAttribute(string attributeName, string attributeValue, ProfileScope scope)
        {
            Scope(scope)[attributeName] = attributeValue;
            Debug.Log("Localytics: profile " + scope + " " + attributeName + " = " + attributeValue);
        }

        /// <summary>Adds to a numeric attribute; one not set yet counts from 0.</summary>
        public static void IncrementProfileAttribute(string attributeName, long attributeValue, ProfileScope scope)
        {
            Dictionary<string, object> attributes = Scope(scope);
            object current;
            long total = attributes.TryGetValue(attributeName, out current) && current is long l ? l + attributeValue : attributeValue;
            attributes[attributeName] = total;
            Debug.Log("Localytics: profile " + scope + " " + attributeName + " += " + attributeValue + " (" + total + ")");
        }

        /// <summary>Would send what was recorded; here it logs.</summary>
        public static void Upload()
        {
            Debug.Log("Localytics: upload (" + Events.Count + " events recorded)");
        }

        static Dictionary<string, object> Scope(ProfileScope scope)
        {
            Dictionary<string, object> attributes;
            if (!ProfileAttributes.TryGetValue(scope, out attributes))
            {
                attributes = new Dictionary<string, object>();
                ProfileAttributes[scope] = attributes;
            }
            return attributes;
        }
    }
}
