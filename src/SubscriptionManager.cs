/*
 * Holds the user's subscription and turns it into a slot limit: only an active "silver" plan
 * grants 12 selectable games, and anything else sets 0. Listeners of SubscriptionChecked learn the
 * outcome along with the nickname passed through.
 */
using System;
using UnityEngine;

[Serializable]
public class Subscription
{
    public string user_id;
    public string subscription_name;
    public string subscription_status;
}

public class SubscriptionManager : Singleton<SubscriptionManager>
{
    public Subscription SubscriptionDetail;
    /// <summary>
    /// Raised once per CheckSubscription call, with true only for an active silver plan.
    /// </summary>
    public event Action<bool, string> SubscriptionChecked;
    [SerializeField] public int MaxSelectedItems = 12;
    /// <summary>
    /// Not changed here; SingleGamepage compares it to MaxSelectedItems.
    /// </summary>
    public int SelectedItemsCount;

    public void CheckSubscription(Subscription subscription, string nickname)
    {
        SubscriptionDetail = subscription;
        if (SubscriptionDetail == null)
        {
            MaxSelectedItems = 0;
            SubscriptionChecked?.Invoke(false, nickname);
            return;
        }
        if (SubscriptionDetail.subscription_name == "silver")
        {
            if (SubscriptionDetail.subscription_status == "active")
            {
                MaxSelectedItems = 12;
                SubscriptionChecked?.Invoke(true, nickname);
            }
            else
            {
                MaxSelectedItems = 0;
                SubscriptionChecked?.Invoke(false, nickname);
            }
        }
        else
        {
            MaxSelectedItems = 0;
            SubscriptionChecked?.Invoke(false, nickname);
        }
    }
}
