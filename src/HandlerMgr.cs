/*
 * Hands out one handler per class name, creating it with GameExtensions.CreateHandler on the first
 * request and returning the cached instance after that.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class HandlerMgr : TSingleton<HandlerMgr>
    {
        private Dictionary<string, IBaseHandler> m_DicHandler;

        public override void OnSingletonInit()
        {
            base.OnSingletonInit();

            m_DicHandler = new Dictionary<string, IBaseHandler>();
        }

        public IBaseHandler GetHandlerByName(string className)
        {
            IBaseHandler handler = null;

            // The dictionary exists only after OnSingletonInit; every request for the same name
            // shares one instance.
            m_DicHandler.TryGetValue(className, out handler);
            if (handler == null)
            {
                handler = GameExtensions.CreateHandler<IBaseHandler>(className);
                m_DicHandler.Add(className, handler);
            }

            return handler;
        }
    }
}
