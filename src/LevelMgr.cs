/*
 * Runs a chapter made of sublevels. It keeps the chapter's level ids, the current sublevel index
 * and one health count, and drives its components through init, start, over, clean and pass.
 * Success and failure both arrive as OnLevelComplete with a bool. Success moves to the next
 * sublevel, or after the last one grades the chapter and starts again from the first; failure
 * restarts the chapter. Each hit on the ball also counts toward a forced interstitial on every
 * sixth hit unless no-ads mode is on.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class LevelMgr : TSingleton<LevelMgr>
    {
        /// <summary>
        /// Index of the current sublevel in m_LstLevelIds; set back to 0 each time the chapter is
        /// reloaded.
        /// </summary>
        private int m_Process = 0;
        private int m_Health = 0;
        private Rigidbody m_LevelGamingBody = null;
        private LevelMonoRecorder m_LevelRecorder = null;
        /// <summary>
        /// Hits since the last damage interstitial; cleared by OnResetInterTime.
        /// </summary>
        private int m_HealthCount = 0;
        private string m_LevelPrefabName = null;

        private List<int> m_LstLevelIds = new List<int>();
        private List<LevelComponent> m_Componments = new List<LevelComponent>();

        //Cache
        private BallBase m_BallBase = null;


        public int levelProgress { get { return m_Process; } }

        public int ballHealth { get { return m_Health; } }

        public Rigidbody levelGamingBody
        {
            get
            {
                return m_LevelGamingBody;
            }
        }

        public LevelMonoRecorder levelRecorder
        {
            get
            {
                return m_LevelRecorder;
            }
        }

        public string LevelPrefabName
        {
            set
            {
                m_LevelPrefabName = value;
            }
        }

        public BallBase BallBase
        {
            get
            {
                return m_BallBase;
            }
        }

        /// <summary>
        /// Registers the event handlers and loads the chapter before adding the components, then
        /// calls OnLevelInit on each in list order.
        /// </summary>
        public void Init()
        {
            m_HealthCount = 0;
            TSingleton<EventSystem>.S.Register(EventID.OnLevelComplete, OnLevelComplete);
            TSingleton<EventSystem>.S.Register(EventID.OnResetInterTime, OnResetInterTime);
            ResetLevelParams();

            m_Componments.Add(new SceneCtrller());
            m_Componments.Add(new BallCtrller());

            for (int i = 0; i < m_Componments.Count; i++)
            {
                m_Componments[i].OnLevelInit();
            }
        }

        public void StartLevel()
        {
            for (int i = 0; i < m_Componments.Count; i++)
            {
                m_Componments[i].OnLevelStart();
            }

            DataAnalysisMgr.S.CustomEventWithDate(Define.START_LEVEL, m_LevelPrefabName);
        }

        public void OverLevel()
        {
            for (int i = 0; i < m_Componments.Count; i++)
            {
                m_Componments[i].OnLevelOver();
            }
            TSingleton<EventSystem>.S.Send(EventID.LevelOver);            
        }

        public void CleanLevel()
        {
            for (int i = 0; i < m_Componments.Count; i++)
            {
                m_Componments[i].OnLevelClean();
            }
        }

        public void RegisterLevelGamingBody(Rigidbody body)
        {
            m_LevelGamingBody = body;
        }

        public void RegisterLevelMono(LevelMonoRecorder record)
        {
            m_LevelRecorder = record;
        }

        public void RegisterBallBase(BallBase ballBase)
        {
            m_BallBase = ballBase;
        }

        /// <summary>
        /// The List indexer throws if m_Process is past the end; OnLevelComplete resets it to 0
        /// once it reaches SUBLEVELCOUNTS.
        /// </summary>
        public int GetCurrentLevelIds()
        {
            return m_LstLevelIds[m_Process];
        }

        public void MinusBallHealth()
        {
            // ADs - Inter
            CheckInter();

            // Health is refilled only in ResetLevelParams, not between sublevels, so hits add up
            // over the whole chapter. At zero, a player above grade 0 with "Reward0" ready gets
            // the skip panel; otherwise a failed completion is sent, which this class handles by
            // restarting the chapter.
            if (--m_Health <= 0)
            {
                if (DataClassHandler<GameData>.data.levelData.GetCurGrade() > 0 && GameExtensions.IsRewardReady("Reward0"))
                {
                    UIMgr.S.OpenTopPanel<UIID>(UIID.SkipPanel);
                }
                else
                {
                    TSingleton<EventSystem>.S.Send(EventID.OnLevelComplete, false);
                }
            }
        }

        private void OnLevelComplete(int key, params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                bool isComplete = (bool)param[0];
                if (isComplete)
                {
                    DataAnalysisMgr.S.CustomEventWithDate(Define.COMPLETE_LEVEL, m_LevelPrefabName);
                    // If SUBLEVELCOUNTS were 5, finishing sublevels 0 to 3 moves on to the next
                    // one, while finishing sublevel 4 makes m_Process 5 and ends the chapter.
                    m_Process++;
                    if (m_Process >= Define.SUBLEVELCOUNTS)
                    {
                        DataClassHandler<GameData>.data.levelData.AddChapterGrade();

                        AddWheelChance();

                        // The rate panel opens while the HasRate preference is 0 and the grade is
                        // 3 or more.
                        if (PlayerPrefs.GetInt("HasRate", 0) == 0 && DataClassHandler<GameData>.data.levelData.GetCurGrade() >= 3)
                        {
                            UIMgr.S.OpenTopPanel<UIID>(UIID.RatePanel);
                        }

                        // ResetLevel sets m_Process back to 0 before the box check below, and
                        // OnLevelPass runs after the new chapter has already started.
                        ResetLevel();

                        for (int i = 0; i < m_Componments.Count; i++)
                        {
                            m_Componments[i].OnLevelPass();
                        }
                    }
                    else
                    {
                        OverLevel();
                        StartLevel();
                    }

                    // Reads m_Process after the update above, so this matches only when the next
                    // sublevel to play is index 3.
                    if (DataClassHandler<GameData>.data.levelData.GetCurGrade(0) > 0 && m_Process == 3)
                    {
                        // With the counter at 0 the box shows and the counter becomes 1; at 1 and
                        // 2 it only counts up; at 3 the box shows again. So the box appears on
                        // every third qualifying pass.
                        if (DataClassHandler<GameData>.data.boxShowCount % 3 == 0)
                        {
                            TSingleton<EventSystem>.S.Send(EventID.OnBoxShow, true);
                            DataClassHandler<GameData>.data.boxShowCount = 0;
                        }

                        DataClassHandler<GameData>.data.boxShowCount++;
                        DataClassHandler<GameData>.data.SetDataDirty();
                    }
                    else
                    {
                        TSingleton<EventSystem>.S.Send(EventID.OnBoxShow, false);
                    }
                }
                else
                {
                    // A failure restarts the chapter at sublevel 0 with full health.
                    ResetLevel();
                    TSingleton<EventSystem>.S.Send(EventID.OnBoxShow, false);
                }
            }
        }

        private void AddWheelChance()
        {
            // When IsAfNonOrganic is true, the level bonus panel opens instead of adding one wheel
            // chance.
            if (!GameExtensions.IsAfNonOrganic())
            {
                DataClassHandler<GameData>.data.wheelData.AddChance(1);
            }
            else
            {
                UIMgr.S.OpenTopPanel<UIID>(UIID.LevelBonusPanel);
            }
        }

        private void ResetLevelParams()
        {
            m_LstLevelIds = TDLevelTable.GetLevelsByChapter();
            m_Health = Define.LEVEL_HEALTH;
            m_Process = 0;
        }

        /// <summary>
        /// Components get OverLevel before the ids, health and progress are reloaded, then
        /// StartLevel for the new first sublevel.
        /// </summary>
        private void ResetLevel()
        {
            OverLevel();
            ResetLevelParams();
            StartLevel();
        }

        private void CheckInter()
        {
            if (TSingleton<AdsMgr>.S.isNoAdsMode)
            {
                return;
            }

            m_HealthCount++;

            // Starting from 0, the sixth hit makes the counter 6, shows a forced interstitial and
            // resets it; no-ads mode leaves the counter unchanged.
            if (m_HealthCount > 5)
            {
                m_HealthCount = 0;
                AdDisplayer.Builder().SetForceShow(true).SetPlacementID("MainInter").Show("InterDamage");
            }
        }

        private void OnResetInterTime(int key, params object[] para)
        {
            m_HealthCount = 0;
        }
    }
}
