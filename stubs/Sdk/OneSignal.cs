// Stand-in for the OneSignal push SDK: EndInit subscribes the device under a new id and tells the
// subscription observer on the next frame; notifications never arrive. Nothing is sent anywhere.
using System;
using UnityEngine;

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);

    public static OSInFocusDisplayOption inFocusDisplayType;
    public static event SubscriptionObservable subscriptionObserver;
    static OSSubscriptionState state = new OSSubscriptionState();

    static OneSignal() { Engine.Resetting += () => { subscriptionObserver = null; state = new OSSubscriptionState(); }; }

    public class Builder
    {
        public Builder HandleNotificationReceived(NotificationReceived handler) { return this; }
        public Builder HandleNotificationOpened(NotificationOpened handler) { return this; }
        public void EndInit()
        {
            var to = new OSSubscriptionState { userId = Guid.NewGuid().ToString(), subscribed = true };
            to.pushToken = "push-" + to.userId.Substring(0, 8);
            Engine.Schedule(0f, () =>
            {
                var changes = new OSSubscriptionStateChanges { from = state, to = to };
                state = to;
                Debug.Log("[push] device subscribed as " + to.userId);
                if (subscriptionObserver != null) subscriptionObserver(changes);
            });
        }
    }

    public static Builder StartInit(string appId, string googleProjectNumber = null) { return new Builder(); }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState { subscriptionStatus = state };
    }
}

public class OSSubscriptionState
{
    public string userId = "";
    public string pushToken = "";
    public bool subscribed;
}

public class OSSubscriptionStateChanges
{
    public OSSubscriptionState to, from;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus;
}

public class OSNotification { }

public class OSNotificationOpenedResult { }

namespace OneSignalPush.MiniJSON
{
    // The scripts import this namespace of the SDK without calling into it.
    public static class Json { }
}
