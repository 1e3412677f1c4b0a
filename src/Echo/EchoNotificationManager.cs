/*
 * Schedules the game's local notifications: one for when energy is fully refilled and one for when
 * the next daily gift is ready. Both are added before the base class's own scheduling runs. Each
 * message comes from the localization manager, and each delay is counted in seconds from now.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;


namespace Echo
{

public class EchoNotificationManager : VelvaLia.TaldevanNotificationManager
{
    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());
    }

    protected override void Initialize()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("EchoNotificationManager Initialize");
        }

        // Set before base.Initialize so the base setup already sees this sound name.
        m_soundName = "Push notification.caf";

        base.Initialize ();
    }

    protected override void ScheduleLocalNotifications()
    {
        // Schedule all the local notifications we want

        // Refueled - Energy Level
        ScheduleLocalNotificationForRefueled();
        // Daily Gift
        ScheduleLocalNotificationForDailyGift();

        base.ScheduleLocalNotifications();
    }

    //------------------------------------------------------------
    //
    // Individual Local Notifications to Schedule
    //------------------------------------------------------------
    public void ScheduleLocalNotificationForRefueled()
    {
        // Nothing is scheduled when lives are already at MAX_LIVES.
        int energyLevel = EchoServiceLocator.singleton.GameInfo.GetNumLives();
        if (energyLevel < GameInfo.MAX_LIVES)
        {
            TimeSpan timeToNextLife = EchoServiceLocator.singleton.GameInfo.GetTimeToNextLife();

            // Calculate the number of seconds until Energy Level reaches max (7)
            long timeUntilLifeMax = ((GameInfo.MAX_LIVES - energyLevel - 1) * GameInfo.LIVES_EARNED_TIME) + (long)timeToNextLife.TotalSeconds;
            string message = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_Refueled_Notification_1");
            // The delay counts each remaining full interval plus the time left on the current one.
            // For example, when two lives are missing, that is one LIVES_EARNED_TIME plus
            // timeToNextLife in seconds.
            ScheduleLocalNotification(timeUntilLifeMax, message);
        }
    }

    public void ScheduleLocalNotificationForDailyGift()
    {
        long timeUntilDailyGift = EchoServiceLocator.singleton.GameInfo.GetTimeToNextDailyGift();

        // A delay of zero or less means the gift is already available, so no notification is
        // scheduled.
        if (timeUntilDailyGift > 0)
        {
            string message = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_Daily_Gift_Notification_1");
            ScheduleLocalNotification(timeUntilDailyGift, message);
        }
    }
}

}
