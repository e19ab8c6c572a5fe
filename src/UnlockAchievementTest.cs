/*
 * Checks saved progress every frame and unlocks achievements once thresholds are met. Coin counts
 * of 1, 500, 2000 and 5000 unlock successID1, 2, 3 and 6, and best level scores of 5, 20 and 50
 * unlock successID4, 5 and 7. Each check runs only when eventType is Condition and the local user
 * is signed in. mUnlockedAchievements records which IDs were already reported, so each is sent at
 * most once by this instance. The record is not saved, so a new instance reports them again.
 */
using UnityEngine.Advertisements;
using DG.Tweening;
using UnityEngine.UI;

using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;


public class UnlockAchievementTest : MonoBehaviour
{
    public string successID1;
    public string successID2;
    public string successID3;
    public string successID4;
    public string successID5;
    public string successID6;
    public string successID7;
    /// <summary>
    /// Condition is the enum's only member and its default, so the checks below run unless the
    /// field is changed.
    /// </summary>
    public EventType eventType;
    public enum EventType
    {
        Condition
    }
    /// <summary>
    /// Keys are achievement IDs already reported, and only their presence is checked while the bool
    /// is never read. Two fields holding the same ID share one entry.
    /// </summary>
    private Dictionary<string, bool> mUnlockedAchievements = new Dictionary<string, bool>();

    void Update()
    {
        if (eventType == EventType.Condition)
        {

            // PlayerPrefs.GetInt returns 0 for a missing key, so no coin achievement is sent
            // before CoinsCount is saved. For example, with CoinsCount at 600 the checks for 1 and
            // 500 pass.
            if (PlayerPrefs.GetInt("CoinsCount") >= 1 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID1))
            {
                Social.ReportProgress(successID1, 100.0, (bool success) => { });
                mUnlockedAchievements[successID1] = true;
            }
        }

        if (eventType == EventType.Condition)
        {
            if (PlayerPrefs.GetInt("CoinsCount") >= 500 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID2))
            {
                Social.ReportProgress(successID2, 100.0, (bool success) => { });
                mUnlockedAchievements[successID2] = true;
            }
        }

        if (eventType == EventType.Condition)
        {
            if (PlayerPrefs.GetInt("CoinsCount") >= 2000 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID3))
            {
                Social.ReportProgress(successID3, 100.0, (bool success) => { });
                mUnlockedAchievements[successID3] = true;
            }
        }

        if (eventType == EventType.Condition)
        {
            if (PlayerPrefs.GetInt("CoinsCount") >= 5000 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID6))
            {
                Social.ReportProgress(successID6, 100.0, (bool success) => { });
                mUnlockedAchievements[successID6] = true;
            }
        }

        if (eventType == EventType.Condition)
        {
            if (PlayerPrefs.GetInt("BestLevelScore") >= 5 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID4))
            {
                Social.ReportProgress(successID4, 100.0, (bool success) => { });
                mUnlockedAchievements[successID4] = true;
            }
        }

        if (eventType == EventType.Condition)
        {
            if (PlayerPrefs.GetInt("BestLevelScore") >= 20 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID5))
            {
                Social.ReportProgress(successID5, 100.0, (bool success) => { });
                mUnlockedAchievements[successID5] = true;
            }
        }

        if (eventType == EventType.Condition)
        {
            if (PlayerPrefs.GetInt("BestLevelScore") >= 50 && Social.localUser.authenticated && !mUnlockedAchievements.ContainsKey(successID7))
            {
                Social.ReportProgress(successID7, 100.0, (bool success) => { });
                mUnlockedAchievements[successID7] = true;
            }
        }

    }
}
