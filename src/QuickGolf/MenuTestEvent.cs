/*
 * Two static hubs of named game events, one for menu screens and one for gameplay outcomes. Any
 * code can subscribe with += and raise them. Each event starts as an empty lambda, so raising it
 * before any handler is attached runs a no-op instead of calling a null delegate.
 */
using UnityEngine;
using System;

namespace QuickGolf
{
    public class MenuTestEvent
    {
        public static Action InGameStart = () => { };
        public static Action InGameTimer = () => { };
        public static Action GameOver = () => { };
        public static Action<string> ShowText = (message) => { };
        public static Action RateUs = () => { };
        public static Action Gift = () => { };
        public static Action<int> EarnCoins = (value) => { };
        public static Action ThemeShow = () => { };
        public static Action RewardedVideo = () => { };
        public static Action Tutorial = () => { };
    }

    public class GameTestEvent
    {
        public static Action RestartLevel = () => { };
        public static Action RestartNewGame = () => { };
        public static Action GameOver = () => { };
        public static Action GameOverWithGift = () => { };
        public static Action GameOverWithVideo = () => { };
        public static Action OutOfBounds = () => { };
        public static Action OnTimeUp = () => { };
        /// <summary>
        /// The bool is passed through to handlers unchanged; its meaning is left to them.
        /// </summary>
        public static Action<bool> LevelComplete = (value) => { };
    }
}
