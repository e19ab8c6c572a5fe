using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Makes Play Games the active social platform and signs the player in, so that the achievement
/// scripts can report.
/// </summary>
public class PlayGamesSignIn : MonoBehaviour
{
    void Start()
    {
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) => {
            Debug.Log(success ? "Signed in to Play Games" : "Play Games sign-in failed");
        });
    }
}
