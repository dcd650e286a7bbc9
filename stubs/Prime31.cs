// Stand-in for the Prime31 plug-ins: their JSON helper (handed on to System.Text.Json), the
// Etcetera Android notifications (a device that keeps what was scheduled) and Flurry analytics
// (which only logs).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
    public static class Json
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        // Public fields and properties of objects, lists, dictionaries and plain values.
        public static string encode(object obj)
        {
            return JsonSerializer.Serialize(obj, options);
        }

        // Gives List<object>, Dictionary<string, object>, long, double, bool, string or null;
        // null too when the text is not JSON.
        public static object decode(string json)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch (JsonException)
            {
                Debug.Log("Json.decode: not valid JSON");
                return null;
            }
        }

        static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = Read(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long number) ? (object)number : element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public bool sound;
        public bool vibrate;
        public string smallIcon;
        public string largeIcon;
        public int requestCode;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }

        internal AndroidNotificationConfiguration Copy()
        {
            return (AndroidNotificationConfiguration)MemberwiseClone();
        }
    }

    public static class EtceteraAndroid
    {
        static readonly Dictionary<int, AndroidNotificationConfiguration> scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
        static int lastId;

        static EtceteraAndroid()
        {
            Player.OnReset += () =>
            {
                scheduled.Clear();
                lastId = 0;
            };
        }

        // Host side: the notifications waiting on the device, by id (copies as they were scheduled).
        public static IReadOnlyDictionary<int, AndroidNotificationConfiguration> scheduledNotifications
        {
            get { return scheduled; }
        }

        /// <summary>
        /// Nothing reaches the device in this stub, unlike the plug-in, which schedules a real
        /// Android notification. Here a copy of the configuration is only kept under the next id.
        /// </summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            lastId++;
            scheduled[lastId] = config.Copy();
            Debug.Log("EtceteraAndroid: notification " + lastId + " in " + config.secondsFromNow + " s: " + config.tickerText);
            return lastId;
        }

        public static void cancelNotification(int notificationId)
        {
            scheduled.Remove(notificationId);
            Debug.Log("EtceteraAndroid: notification " + notificationId + " cancelled");
        }

        public static void cancelAllNotifications()
        {
            scheduled.Clear();
            Debug.Log("EtceteraAndroid: all notifications cancelled");
        }
    }

    public static class FlurryAnalytics
    {
        /// <summary>
        /// apiKey and enableCrashReporting are ignored and no session is opened in this stub; the
        /// plug-in starts a Flurry session.
        /// </summary>
        public static void startSession(string apiKey, bool enableCrashReporting)
        {
            Debug.Log("Flurry: session started");
        }

        /// <summary>
        /// The event is only written to the log here; the plug-in sends it to Flurry.
        /// </summary>
        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("Flurry: " + eventName + " " + string.Join(", ", parameters));
        }
    }
}
