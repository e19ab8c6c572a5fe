/*
 * Exercises the achievement scripts, the looping audio fade and the menu test hooks. Achievement
 * tests build their scene with Achievements, signed in or not, and read what Play Games kept
 * through Kept, while Logged from CourseTests captures their messages. The audio test drives
 * frames of chosen lengths and checks the volume after each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using QuickGolf;
using QuickGolf.Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The achievement scripts, the looping audio fade and the test hooks, in the example's scene.
    /// </summary>
    public class ScriptTests
    {
        /// <summary>
        /// Progress keyed by achievement id: a full unlock shows up as 100 and each incremental
        /// step adds 1, as the tests below expect.
        /// </summary>
        private static IReadOnlyDictionary<string, double> Kept => PlayGamesPlatform.Instance.Progress;

        /// <summary>
        /// Starts the achievement scripts; without the sign-in script Play Games is active and
        /// nobody signed in.
        /// </summary>
        private static GameObject Achievements(bool signIn)
        {
            PlayerLoop.NewScene();
            // Activation comes after NewScene and before the scripts are added, so they find Play
            // Games active from their first frame.
            if (!signIn) PlayGamesPlatform.Activate();
            var achievements = GolfScene.AddAchievements(signIn);
            PlayerLoop.Frame(GolfScene.FrameTime);
            return achievements;
        }

        [Fact]
        public void AchievementOKReportsSuccessOnceSignedInAndFailsBefore()
        {
            var achievements = Achievements(signIn: false);
            Assert.Contains("Login failed for some reason", CourseTests.Logged(achievements.GetComponent<UnlockAchievementNew>().AchievementOK));
            Assert.Contains("Login failed for some reason", CourseTests.Logged(achievements.GetComponent<UnlockAchievementBI>().AchievementOK));
            // Both scripts only log the failed sign-in and keep no progress.
            Assert.Empty(Kept);

            achievements = Achievements(signIn: true);
            var unlockNew = achievements.GetComponent<UnlockAchievementNew>();
            var unlockBI = achievements.GetComponent<UnlockAchievementBI>();
            Assert.Contains("You've successfully logged in", CourseTests.Logged(unlockNew.AchievementOK));
            // Only the progress this call keeps is checked, so it runs outside Logged.
            unlockBI.AchievementOK();
            Assert.Equal(100, Kept[unlockNew.successID]);
            Assert.Equal(100, Kept[unlockBI.successID]);
        }

        [Fact]
        public void AchievementINCOKAddsOneStepPerCallOnlyWhenSignedIn()
        {
            Achievements(signIn: false).GetComponent<UnlockAchievementBI>().AchievementINCOK();
            Assert.Empty(Kept);

            var unlockBI = Achievements(signIn: true).GetComponent<UnlockAchievementBI>();
            unlockBI.AchievementINCOK();
            unlockBI.AchievementINCOK();
            // Two calls give 2, one step each.
            Assert.Equal(2, Kept[unlockBI.successIDInc]);
        }

        [Fact]
        public void ConditionsReportEachTotalReachedOnceAfterSignIn()
        {
            Achievements(signIn: false);
            // The totals are set while nobody is signed in, and a frame passes with nothing kept,
            // so reporting waits for sign-in.
            PlayerPrefs.SetInt("CoinsCount", 500);
            PlayerPrefs.SetInt("BestLevelScore", 20);
            PlayerLoop.Frame(GolfScene.FrameTime);
            Assert.Empty(Kept);

            // After sign-in, 20 frames must report each reached condition exactly once, not once
            // per frame.
            Social.localUser.Authenticate(success => { });
            var log = CourseTests.Logged(() =>
            {
                for (int i = 0; i < 20; i++)
                    PlayerLoop.Frame(GolfScene.FrameTime);
            });

            // Keys are sorted before comparing, and condition_3 must stay unreported with these
            // totals.
            var reached = new[] { "condition_1", "condition_2", "condition_4", "condition_5" };
            Assert.Equal(reached, Kept.Keys.OrderBy(id => id));
            // A condition counts as logged when a line holds its id followed by a colon, and
            // exactly one such line is allowed per id.
            Assert.All(reached, id => Assert.Single(log.Split('\n'), line => line.Contains(id + ":")));
        }

        [Fact]
        public void LoopingAudioFadesInRetargetsAndStopsAtZero()
        {
            PlayerLoop.NewScene();
            var script = new GameObject("Rain").AddComponent<LoopingAudioScript>();
            PlayerLoop.Frame(GolfScene.FrameTime);
            var source = script.Audio.AudioSource;

            // Play(1) starts the source at volume 0; a frame of 0.25 seconds raises it to 0.25.
            script.Audio.Play(1);
            Assert.True(source.isPlaying);
            Assert.Equal(0, source.volume);
            PlayerLoop.Frame(0.25f);
            Assert.Equal(0.25f, source.volume, 4);

            // Retargeting to 0.5 keeps the current 0.25 instead of jumping, and half a second
            // later the volume is 0.375, between the old volume and the new target.
            script.Audio.Play(0.5f);
            Assert.Equal(0.25f, source.volume, 4);
            PlayerLoop.Frame(0.5f);
            Assert.Equal(0.375f, source.volume, 4);

            // Stop fades out: after 0.5 seconds the source still plays, and after one more second
            // the volume is 0 and playback has stopped.
            script.Audio.Stop();
            PlayerLoop.Frame(0.5f);
            Assert.True(source.isPlaying);
            PlayerLoop.Frame(1);
            Assert.Equal(0, source.volume);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void HooksDoNothingUnsubscribedAndHandSubscribersTheValue()
        {
            // Gift is invoked with no subscriber and must not throw.
            MenuTestEvent.Gift();
            var coins = 0;
            Action<int> earnCoins = value => coins = value;
            MenuTestEvent.EarnCoins += earnCoins;
            MenuTestEvent.EarnCoins(25);
            // The hook is static, so the handler is removed again to keep it from running in later
            // tests.
            MenuTestEvent.EarnCoins -= earnCoins;
            Assert.Equal(25, coins);
        }
    }
}
