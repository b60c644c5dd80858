using System;
using System.Collections.Generic;

namespace Ixberex
{
    /// <summary>
    /// Event handler: the key that was sent and the values sent with it.
    /// </summary>
    public delegate void OnEvent(int key, params object[] param);

    /// <summary>
    /// Events the framework sends. Values stay below 100; the game's own ids start higher.
    /// </summary>
    public enum EngineEventID
    {
        OnApplicationPauseChange = 1,
        OnApplicationFocusChange = 2,
    }

    /// <summary>
    /// Keyed events. Enum keys are turned into their int value, so an enum key and its int are
    /// the same event.
    /// </summary>
    public class EventSystem : TSingleton<EventSystem>
    {
        private Dictionary<int, List<OnEvent>> m_Handlers = new Dictionary<int, List<OnEvent>>();

        /// <summary>
        /// A handler already registered for the key is not added twice.
        /// </summary>
        public void Register(int key, OnEvent handler)
        {
            if (handler == null)
            {
                return;
            }

            List<OnEvent> handlers;
            if (!m_Handlers.TryGetValue(key, out handlers))
            {
                handlers = new List<OnEvent>();
                m_Handlers.Add(key, handlers);
            }

            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        public void Register<T>(T key, OnEvent handler) where T : IConvertible
        {
            Register(key.ToInt32(null), handler);
        }

        public void UnRegister(int key, OnEvent handler)
        {
            List<OnEvent> handlers;
            if (m_Handlers.TryGetValue(key, out handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void UnRegister<T>(T key, OnEvent handler) where T : IConvertible
        {
            UnRegister(key.ToInt32(null), handler);
        }

        /// <summary>
        /// Calls over a copy, so handlers may register or unregister while it runs.
        /// </summary>
        public void Send(int key, params object[] param)
        {
            List<OnEvent> handlers;
            if (!m_Handlers.TryGetValue(key, out handlers) || handlers.Count == 0)
            {
                return;
            }

            OnEvent[] calls = handlers.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                calls[i](key, param);
            }
        }

        public void Send<T>(T key, params object[] param) where T : IConvertible
        {
            Send(key.ToInt32(null), param);
        }
    }
}
