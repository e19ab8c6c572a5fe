/*
 * Unlocks the one achievement in successID at 100 percent through Social.ReportProgress when
 * AchievementOK is called, and logs the outcome.
 */
using UnityEngine.Advertisements;
using DG.Tweening;
using UnityEngine.UI;

using UnityEngine;
 using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;


public class UnlockAchievementNew : MonoBehaviour {

    public string successID;

    public void AchievementOK()
    {
        // The callback is given whether this report went through.
        Social.ReportProgress(successID, 100.0, (bool success) => {
            if (success)
            {
                // success

                Debug.Log("You've successfully logged in");
            }
            else
            {
                // handle error

                Debug.Log("Login failed for some reason");
            }
        });
    }
}
