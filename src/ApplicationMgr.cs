/*
 * Sets up the app when it starts. ApplicationMgr fills in the base class's startup hooks: it fixes
 * the frame rate, configures DOTween, starts the SDK manager, keeps the screen awake and hands off
 * to GameMgr. AppLoader reaches the ApplicationMgr singleton in Awake and then destroys its own
 * GameObject in Start.
 */
using DG.Tweening;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    [TMonoSingletonAttribute("[App]/ApplicationMgr")]
    public class ApplicationMgr : AbstractApplicationMgr<ApplicationMgr>
    {
        protected override void InitThirdLibConfig()
        {
            // The game runs at 45 fps; vSyncCount is set to 0 because Unity ignores
            // targetFrameRate while vsync is on.
            Application.targetFrameRate = 45;
            QualitySettings.vSyncCount = 0;
            
            /// 初始化DoTween
            DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
            DOTween.defaultEaseType = Ease.Linear;
            
            SDKMgr.S.Init();
        }
            
        /// <summary>
        /// Starts each social, analytics, crash-report and ads manager in turn.
        /// </summary>
        private void InitSDK()
        {
            // 初始化SDK
            FacebookSocialAdapter.S.Init();
            DataAnalysisMgr.S.Init();
            BuglyMgr.S.Init();
            AdsMgr.S.Init();
            SocialMgr.S.Init();
        }

        protected override void InitAppEnvironment()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        protected override void StartGame()
        {
            GameMgr.S.InitGameMgr();
        }
    }
    
    public class AppLoader : MonoBehaviour
    {
        private void Awake()
        {
            // Reading ApplicationMgr.S here reaches the singleton before Start removes this
            // loader.
            Log.i("Init[{0}]", ApplicationMgr.S.GetType().Name);
        }

        private void Start()
        {
            // 销毁自身
            GameObject.Destroy(gameObject);
        }
    }
}
