/*
 * Records game events in Amazon Mobile Analytics. Init creates a persistent AmazonAnalytics
 * object, but only if consent allows and the device is online; if it is offline, Init subscribes
 * itself to PluginManager.OnConnectionOpened and tries again when a connection opens. TrackEvent
 * fills in any missing standard attributes and records the event through the manager that
 * AmazonAnalytics.instance exposes. Until Init has run and that manager exists, events are not
 * recorded and only an error is logged.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsAdapterAmazon : IAnalyticsAdapter
    {
        /// <summary>
        /// Set only after the GameObject is created, so repeated or retried Init calls never create
        /// a second analytics object.
        /// </summary>
        private bool inited = false;

        public AnalyticsAdapterAmazon()
        {
        }

        public override void Init()
        {
            // If no user is loaded yet, the consent check is skipped and setup continues; once a
            // user exists, only consent value 1 lets it continue.
            if (User.Me != null && User.Me.GDPR_consent != 1) return;

            if(inited)
            {
                return;
            }

            // Removing the handler before possibly adding it again keeps at most one subscription
            // from this path, however many offline retries happen.
            PluginManager.OnConnectionOpened -= Init;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PluginManager.OnConnectionOpened += Init;
                return;
            }
            
            var am = new GameObject("AmazonAnalytics");
            am.AddComponent<AmazonAnalytics>();
            // Keeps the analytics object alive across scene loads, so the manager stays available
            // for later events.
            GameObject.DontDestroyOnLoad(am);

            inited = true;
        }


        public override void TrackEvent(eEvent e, Dictionary<string, string> attributes, Dictionary<string, float> metrics)
        {
            if (AmazonAnalytics.instance != null && AmazonAnalytics.instance.GetManager() != null)
            {
                // no null values allowed
                if (attributes == null)
                {
                    attributes = new Dictionary<string, string>();
                }
                if (metrics == null)
                {
                    metrics = new Dictionary<string, float>();
                }

                // The event name is the enum member's name, while the eventID attribute below
                // carries its integer value.
                MobileAnalyticsManager.CustomEvent evt = new MobileAnalyticsManager.CustomEvent(e.ToString());

                // add mandatory fields
                if (!attributes.ContainsKey("eventID"))
                {
                    // Each standard key is added only when absent, so caller-supplied values win;
                    // the keys are added to the caller's own dictionary when one was passed in.
                    attributes.Add("eventID", ((int)e).ToString());
                }
                if (!attributes.ContainsKey("userID"))
                {
                    attributes.Add("userID", User.ID.ToString());
                }
                if (!attributes.ContainsKey("deviceType"))
                {
                    attributes.Add("deviceType", SystemInfo.deviceModel.ToString());
                }
                if (!attributes.ContainsKey("dateTime"))
                {
                    attributes.Add("dateTime", ServerCommunication.Instance.GetServerTime().ToString());
                }
                if (!attributes.ContainsKey("sessionID"))
                {
                    attributes.Add("sessionID", CGame.SessionID.ToString());
                }
                if (!attributes.ContainsKey("systemLanguage"))
                {
                    attributes.Add("systemLanguage", Application.systemLanguage.ToString());
                }
                if (!attributes.ContainsKey("gameLanguage"))
                {
                    attributes.Add("gameLanguage", Localization.Instance.CurrentLanguageId.ToString());
                }
                if (!attributes.ContainsKey("gameVersion"))
                {
                    attributes.Add("gameVersion", Application.version);
                }
                if (!attributes.ContainsKey("balanceVersion"))
                {
                    attributes.Add("balanceVersion", User.LastBalanceVersion.ToString());
                }
                if (!attributes.ContainsKey("platform"))
                {
                    attributes.Add("platform", SystemInfo.operatingSystem);
                }
                if (!attributes.ContainsKey("isPayer"))
                {
                    attributes.Add("isPayer", User.Me.HasIAP_Any.ToString());
                }


                // Every attribute and metric is copied onto the event, including those the caller
                // passed in.
                foreach (var attr in attributes.Keys)
                {
                    evt.AddAttribute(attr, attributes[attr]);
                }
                foreach (var metric in metrics.Keys)
                {
                    evt.AddMetric(metric, metrics[metric]);
                }

                AmazonAnalytics.instance.GetManager().RecordEvent(evt);

            }
            else
            {
                // The event is dropped, not queued for later.
                Debug.LogError("WARNING: Amazon Mobile Analytics is not initialized!!!");
            }
        }
    }
