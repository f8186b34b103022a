/*
 * Signs into Google Play Games at startup and reports the locally saved high score to a
 * leaderboard. Start makes Play Games the Social platform, keeps this object across scene loads
 * and exposes it through a static field. The sign-in callback then reports the score.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaderboardHandlerScript : MonoBehaviour
{

    public static LeaderboardHandlerScript leaderboardHandlerScript;
    private void Start()
    {
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        PlayGamesPlatform.Activate();
        
        leaderboardHandlerScript = this;

        DontDestroyOnLoad(this);
        
        SignIn();
    }

    private void SignIn()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log(success ? "-------Authenticate------> SUCCESS" : "-------Authenticate------> FAILURE");
            // Reports even when authentication failed; the report's own callback logs the result.
            AddScoreToLeaderboard(GetHighscore(), "YOUR_LEADERBOARD_ID");
        });
    }

    /// <summary>
    /// Returns 0 when no highscore.minerush file exists, so a fresh install reports 0.
    /// </summary>
    private int GetHighscore()
    {
        if (File.Exists(Application.persistentDataPath + "/highscore.minerush"))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            FileStream stream = File.Open(Application.persistentDataPath + "/highscore.minerush", FileMode.Open);
            PlayerData data = (PlayerData)formatter.Deserialize(stream);
            stream.Close();
            return data.highscore;
        }

        return 0;
    }
    public void OpenLeaderboard()
    {
        Social.ShowLeaderboardUI(); 
    }

    public static void AddScoreToLeaderboard(long score, string leaderboardID)
    {
        Social.ReportScore(score, leaderboardID, (bool success)=>
        {
            Debug.Log(success ? "-------ReportScore------> SUCCESS" : "-------ReportScore------> FAILURE");
        });
    }
}
