/*
 * Reports Google Play achievements from a MonoBehaviour. AchievementOK marks successID fully
 * unlocked through Social.ReportProgress, and AchievementINCOK adds one step to successIDInc
 * through the Play Games platform.
 */
using UnityEngine.Advertisements;

using UnityEngine;
 using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;

public class UnlockAchievementBI : MonoBehaviour {

    public string successID;
    public string successIDInc;

    public void AchievementOK()
    {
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

    public void AchievementINCOK()
    {

        // The step is added only after sign-in, and Social.Active is cast to PlayGamesPlatform
        // here.
        if (Social.localUser.authenticated)
        {
            ((PlayGamesPlatform)Social.Active).IncrementAchievement(successIDInc, 1, (bool success) => {
                 
           });
        }
    }


}
