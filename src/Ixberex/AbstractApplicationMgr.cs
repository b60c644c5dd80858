using System;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// The app's entry point. Its first S starts the app: third-party config, app environment,
    /// the app's modules, then the game. It also forwards the application messages as events.
    /// </summary>
    public abstract class AbstractApplicationMgr<T> : TMonoSingleton<T> where T : AbstractApplicationMgr<T>
    {
        private bool m_Started = false;

        /// <summary>
        /// Sealed, so an app cannot skip the start sequence by overriding it.
        /// </summary>
        public sealed override void OnSingletonInit()
        {
            base.OnSingletonInit();
            StartApp();
        }

        private void StartApp()
        {
            if (m_Started)
            {
                return;
            }
            m_Started = true;

            InitThirdLibConfig();
            InitAppEnvironment();
            AwakeModules();
            StartGame();
        }

        /// <summary>
        /// Every module class of the app (each AbstractModule subclass in its assembly) is made and
        /// awaked once, before the game starts.
        /// </summary>
        private void AwakeModules()
        {
            foreach (Type type in typeof(T).Assembly.GetTypes())
            {
                if (!type.IsAbstract && type.IsSubclassOf(typeof(AbstractModule)))
                {
                    ((AbstractModule)Activator.CreateInstance(type)).AwakeCom();
                }
            }
        }

        protected virtual void InitThirdLibConfig()
        {
        }

        protected virtual void InitAppEnvironment()
        {
        }

        protected abstract void StartGame();

        // Engine messages: param[0] is the bool the engine passed.
        protected void OnApplicationPause(bool pause)
        {
            TSingleton<EventSystem>.S.Send(EngineEventID.OnApplicationPauseChange, pause);
        }

        protected void OnApplicationFocus(bool focus)
        {
            TSingleton<EventSystem>.S.Send(EngineEventID.OnApplicationFocusChange, focus);
        }
    }

    /// <summary>
    /// A part of the app that the application manager awakes once at start.
    /// </summary>
    public abstract class AbstractModule
    {
        private bool m_Awaked = false;

        public void AwakeCom()
        {
            if (m_Awaked)
            {
                return;
            }
            m_Awaked = true;
            OnComAwake();
        }

        protected virtual void OnComAwake()
        {
        }
    }
}
