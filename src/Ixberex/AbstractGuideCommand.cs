using System;

namespace Ixberex
{
    /// <summary>
    /// One step of a guide. Its owner calls Start, the step calls FinishStep when its condition is
    /// met, and Finish(true) cleans a step up early. OnFinish runs once either way.
    /// </summary>
    public abstract class AbstractGuideCommand
    {
        private bool m_IsRunning;
        private bool m_IsFinished;

        // Called after the step finishes by itself (not on a forced clean).
        public Action<AbstractGuideCommand> onFinished;

        public bool isRunning
        {
            get { return m_IsRunning; }
        }

        public bool isFinished
        {
            get { return m_IsFinished; }
        }

        public abstract void SetParam(params object[] pv);

        protected abstract void OnStart();

        protected abstract void OnFinish(bool forceClean);

        public void Start()
        {
            if (m_IsRunning)
            {
                return;
            }

            m_IsRunning = true;
            m_IsFinished = false;
            OnStart();
        }

        /// <summary>
        /// The step's condition is met.
        /// </summary>
        public void FinishStep()
        {
            Finish(false);
        }

        public void Finish(bool forceClean)
        {
            if (!m_IsRunning)
            {
                return;
            }

            m_IsRunning = false;
            m_IsFinished = true;
            OnFinish(forceClean);

            if (!forceClean && onFinished != null)
            {
                onFinished(this);
            }
        }
    }
}
