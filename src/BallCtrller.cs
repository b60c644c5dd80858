/*
 * Keeps the single ball object in step with the level lifecycle. It builds the ball from the
 * selected ball id at level init, and again whenever OnBallChange fires. A new ball is built only
 * when that id differs from the last one loaded. Level start places and unlocks the ball, and
 * registers its Rigidbody as the gaming body. Level over locks the ball, and clean parks it far
 * off-screen so it can be reused.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class BallCtrller: LevelComponent
    {
        private BallBase m_Ball;
        /// <summary>
        /// -1 means no ball is loaded; CleanBall resets this, so the next LoadBall rebuilds the
        /// ball even for the same id.
        /// </summary>
        private int m_LastBallId = -1;

        public BallCtrller()
        {
            TSingleton<EventSystem>.S.Register(EventID.OnBallChange, LoadBall);
        }

        public override void OnLevelInit()
        {
            base.OnLevelInit();
            
            LoadBall(0);
        }
        
        public override void OnLevelStart()
        {
            base.OnLevelStart();
            if (m_Ball != null)
            {
                m_Ball.CtrlLock = false;

                // The ball goes to the level's ballInitPos x and z at the fixed play height of
                // 0.35; with no level recorder it goes to (0, 0.35, 0).
                m_Ball.transform.position = TSingleton<LevelMgr>.S.levelRecorder == null ? new Vector3(0f, Define.FIXED_HORIZON_Y, 0f) : new Vector3(TSingleton<LevelMgr>.S.levelRecorder.ballInitPos.x, Define.FIXED_HORIZON_Y, TSingleton<LevelMgr>.S.levelRecorder.ballInitPos.z);
                // Height is limited unless a recorder exists and it allows the ball to fly.
                m_Ball.limitY = TSingleton<LevelMgr>.S.levelRecorder == null || !TSingleton<LevelMgr>.S.levelRecorder.canBallFly;
                
                m_Ball.InitBallInfo();
                TSingleton<LevelMgr>.S.RegisterLevelGamingBody(m_Ball.GetComponent<Rigidbody>());
                
                // 显示生命值
                m_Ball.ShowLife(true, false);
            }
        }

        public override void OnLevelOver()
        {
            base.OnLevelOver();
            m_Ball.CtrlLock = true;
        }

        public override void OnLevelClean()
        {
            base.OnLevelClean();
            m_Ball.CtrlLock = true;
            // The ball is parked at (5000, 5000, 5000) instead of being destroyed, so the next
            // OnLevelStart can reuse it.
            m_Ball.transform.position = Vector3.one * 5000f;
            
            // 隐藏生命值
            m_Ball.ShowLife(false, true);
        }

        private void LoadBall(int key, params object[] param)
        {
            bool bShow = false;
            Vector3 vecBallPos = Vector3.zero;
            if (m_Ball != null)
            {
                vecBallPos = m_Ball.transform.position;
            }

            if (param != null && param.Length > 0)
            {
                // The first argument must be a bool saying whether to show the new ball now; any
                // other type throws on the cast.
                bShow = (bool)param[0];
            }

            if(m_LastBallId != DataClassHandler<GameData>.data.ballData.ballId)
            {
                CleanBall();
                
                TDBall data = TDBallTable.GetData(DataClassHandler<GameData>.data.ballData.ballId);
                // Falls back to the p_BaseBall prefab when the table has no row for the id.
                string prefabName = data == null ? "p_BaseBall" : data.skin;

                Object prefab = TMonoSingleton<GameplayMgr>.S.MainLoader.LoadSync(prefabName);
                GameObject ballObj = Object.Instantiate(prefab, TMonoSingleton<GameplayMgr>.S.trsRootEntity) as GameObject;
                m_Ball = ballObj.GetComponent<BallBase>();
                TSingleton<LevelMgr>.S.RegisterBallBase(m_Ball);
                // A shown ball first takes the old ball's position (the origin if there was none);
                // a hidden one is parked at 5000.
                m_Ball.transform.position = bShow ? vecBallPos : Vector3.one * 5000f;
                
                m_LastBallId = DataClassHandler<GameData>.data.ballData.ballId;

                if (bShow)
                {
                    // Running OnLevelStart again moves the new ball to the level start, unlocks it
                    // and registers it as the gaming body.
                    OnLevelStart();
                }
            }
        }

        private void CleanBall()
        {
            if (m_Ball != null)
            {
                Object.Destroy(m_Ball.gameObject);
                m_LastBallId = -1;
                m_Ball = null;
            }
        }
    }
}
