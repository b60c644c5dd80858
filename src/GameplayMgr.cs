/*
 * Starts the gameplay session and keeps the player's last play time stored. InitGameplay creates
 * the player data manager, the "Game" loader and the sprite handler, hooks application pause and
 * focus events, opens the world panel and sets up the wheel and level managers. It then delays the
 * wheel check and music by 0.3 seconds and the frame-rate check by 5 seconds. On resume,
 * CheckTimeReward measures the minutes since the stored play time, may show an interstitial, and
 * restarts the recording timer. On focus loss the data is saved.
 */
using System;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class GameplayMgr : TMonoSingleton<GameplayMgr>
    {
        private PlayerInfoMgr m_PlayerInfoMgr = null;
        private ResLoader m_Loader = null;
        private SpritesHandler m_SprHandler = null;

        public Transform trsRootEffect;
        public Transform trsRootEntity;

        private int m_GameplayTimer = 0;
        private bool m_Inited = false;

        private bool m_IsPlaying = false;

        public ResLoader MainLoader
        {
            get
            {
                return m_Loader;
            }
        }

        public SpritesHandler GameSprHandler
        {
            get
            {
                return m_SprHandler;
            }
        }

        public bool isPlaying
        {
            get { return m_IsPlaying; }
            set { m_IsPlaying = value; }
        }

        public void InitGameplay()
        {
            Input.multiTouchEnabled = false;
            m_PlayerInfoMgr = new PlayerInfoMgr();
            // InitGamePool passes this loader to EffectControl, so it must be allocated before
            // that call.
            m_Loader = ResLoader.Allocate("Game");
            m_SprHandler = new SpritesHandler();
            InitGamePool();
            TSingleton<EventSystem>.S.Register(EngineEventID.OnApplicationPauseChange, OnGamePauseChange);
            TSingleton<EventSystem>.S.Register(EngineEventID.OnApplicationFocusChange, OnGameFocusChange);

            UIMgr.S.OpenTopPanel<UIID>(UIID.WorldUIPanel);

            WheelMgr.S.InitWheelIds();
            TSingleton<LevelMgr>.S.Init();

            DataAnalysisMgr.S.CustomEventDailySingle(Define.START_GAME);

            DataClassHandler<GameData>.data.GetCoins();
            DataClassHandler<GameData>.data.GetGems();
            SoundButton.defaultClickSound = TDConstTable.QueryString<ConstType>(ConstType.SOUND_DEFAULT_BUTTON);

            // m_Inited becomes true only inside this delayed callback, after the wheel-chance
            // check.
            this.CallWithDelay(() =>
            {                
                DataClassHandler<GameData>.data.wheelData.CheckWheelChance();
                m_Inited = true;
                AudioMgr.S.PlayBg("BMG");
            }
            , 0.3f);

            this.CallWithDelay(() =>
            {
                ShowFps.S.CheckFps();
            }, 5.0f);
        }

        protected void InitGamePool()
        {
            EffectControl.S.InitEffectControl(m_Loader);
        }

        /// <summary>
        /// Writes the play time at once, then again on a 60-second timer, so the stored value lags
        /// real time by at most about a minute. The timer replaces the one started before.
        /// </summary>
        public void StartTimeRecord()
        {
            OnGameTimeRecord(0);
            Timer.S.Cancel(m_GameplayTimer);
            m_GameplayTimer = Timer.S.Post2Really(OnGameTimeRecord, 60.0f, -1);
        }

        private void Update()
        {

        }

        private void OnGamePauseChange(int key, params object[] args)
        {
            // args[0] must be a bool; only resuming (false) acts, checking time away and
            // restarting the record timer.
            bool isPause = (bool)args[0];
            if (!isPause)
            {
                Log.i("Game Unpause.");
                CheckTimeReward(true);
            }
        }

        private void OnGameFocusChange(int key, params object[] args)
        {
            bool hasFocus = (bool)args[0];
            // Gaining focus does nothing; losing it saves the game data at once.
            if (hasFocus)
            {
                return;
            }
            DataClassHandler<GameData>.Save();
        }

        private void OnGameTimeRecord(int count)
        {
            // Stores the current time stamp as the last play time and saves; the count passed by
            // the timer is ignored.
            DataClassHandler<GameData>.data.SetLastPlayTime(GameExtensions.GetTimeStamp());
            DataClassHandler<GameData>.Save();
        }

        private void CheckTimeReward(bool isPauseCheck = false)
        {
            string lastTime = DataClassHandler<GameData>.data.lastPlayTimeString;
            // A stored value of "0" skips the away check, but the timer is still restarted below.
            if (lastTime != "0")
            {
                DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

                string nowString = GameExtensions.GetTimeStamp();

                if (!string.IsNullOrEmpty(nowString))
                {
                    long timeStamp = long.Parse(nowString);
                    // TryParse replaces the value parsed from now with the stored last play time;
                    // both are read as milliseconds since the Unix epoch.
                    long.TryParse(lastTime, out timeStamp);

                    DateTime counttime = startTime.AddMilliseconds(timeStamp);
                    // Whole minutes away, truncated: 2.9 minutes gives 2, which passes the check
                    // below, while 1.9 gives 1, which does not.
                    int differTime = (int)(DateTime.Now - counttime).TotalMinutes;
                    Log.i(differTime);

                    if (differTime > 1)
                    {
                        if(isPauseCheck)
                        {
                            // Only a resume shows the off-time interstitial; other callers only
                            // log.
                            PlayOffTimeInter();
                        }

                        Log.i("from last time played: " + differTime);
                    }
                }
            }
            // Always reached, so each check also writes the current time and restarts the
            // 60-second timer.
            StartTimeRecord();
        }

        public bool CheckisOnline()
        {
            // Any reachability other than NotReachable counts as online.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            return true;
        }

        private void PlayOffTimeInter()
        {
            // No-ads mode suppresses the off-time interstitial.
            if (TSingleton<AdsMgr>.S.isNoAdsMode)
            {
                return;
            }
            AdDisplayer.Builder().SetPlacementID("MainInter").Show("OffTimeInter");
        }
    }
}
