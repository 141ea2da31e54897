/*
 * Sends analytics events and error reports. Each event is named after its EventType, and user
 * identity from AppSettings is attached when a user id is set. OpenPage adds page details and
 * funnels into Track. Exceptions reach the crash reporter only when report is true.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace CydeBex
{
    public static class EventService
    {
        /// <summary>
        /// Member names are the event names that are sent, so renaming a member changes what
        /// reaches analytics.
        /// </summary>
        public enum EventType
        {
            AddedPool,
            Exception,
            LoggedIn,
            LoginFailed,
            LoggedOut,
            DeletedTestLog,
            DeletedPoolConfig,
            OpenPage,
            Subscribe,
            SavePool,
            ImportLogs,
            ExportLogs,
            ExportBackup,
            ImportBackup,
            WeatherLocation,
            SaveLog,
            Performance,
            SubscribeAppCallback,
            AutoSubscriptionRestoreAttempt,
            AcknowledgingSubscription,
            AcknowledgedSubscription
        };

        public static void OpenPage<TPage>(bool newItem = false) where TPage : Page
        {
            OpenPage<TPage>(null, newItem);
        }

        /// <summary>
        /// The caller's dictionary is changed in place. Add throws ArgumentException if it already
        /// holds PageType or NewItem.
        /// </summary>
        public static void OpenPage<TPage>(Dictionary<string, string> properties, bool newItem = false) where TPage : Page
        {
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }

            properties.Add("PageType", typeof(TPage).Name);
            // NewItem is sent as "True" or "False".
            properties.Add("NewItem", newItem.ToString());

            Track(EventType.OpenPage, properties);
        }

        public static void Track(EventType eventType, Dictionary<string, string> properties)
        {
            // Identity goes in first so that caller properties with the same key replace it; for
            // example, a caller-supplied UserId wins over the signed-in one. A null properties
            // argument makes the loop below throw.
            Dictionary<string, string> newProperties = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(AppSettings.Instance.AuthUserId))
            {
                newProperties.Add("UserId", AppSettings.Instance.AuthUserId);
                newProperties.Add("AuthProvider", AppSettings.Instance.AuthProvider);
                newProperties.Add("AuthDisplayName", AppSettings.Instance.AuthDisplayName);
            }

            foreach (var prop in properties)
            {
                if (newProperties.ContainsKey(prop.Key))
                {
                    newProperties[prop.Key] = prop.Value;
                }
                else
                {
                    newProperties.Add(prop.Key, prop.Value);
                }
            }


            Analytics.TrackEvent(GetEventName(eventType), newProperties);

        }

        /// <summary>
        /// Sends the same identity properties as the other overload, with nothing merged in.
        /// </summary>
        public static void Track(EventType eventType)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(AppSettings.Instance.AuthUserId))
            {
                properties.Add("UserId", AppSettings.Instance.AuthUserId);
                properties.Add("AuthProvider", AppSettings.Instance.AuthProvider);
                properties.Add("AuthDisplayName", AppSettings.Instance.AuthDisplayName);
            }

            Analytics.TrackEvent(GetEventName(eventType), properties);

        }

        /// <summary>
        /// Uses the enum member's name, so EventType.SaveLog is sent as "SaveLog".
        /// </summary>
        static string GetEventName(EventType eventType)
        {
            return eventType.ToString();
        }

        public static void LogException(Exception ex, bool report = true)
        {
            Log(ex, report);
        }

        /// <summary>
        /// With report false, the exception is dropped entirely.
        /// </summary>
        public static void Log(Exception ex, bool report = true)
        {
            if (report)
            {
                Crashes.TrackError(ex);
            }
        }

        public static void Log(string format, params object[] args)
        {

        }

    }
}
