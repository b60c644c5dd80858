/*
 * Builds the level scene. At init it creates the ground and the prize box once. Each level start
 * picks a level prefab from TDLevelTable; at grade 0 the first three sub-levels are forced to
 * fixed prefabs. The prefab is rebuilt only when its name changes, and its recorder is registered.
 * The ground is then moved to the hole position. The OnBoxShow event shows or hides the prize box,
 * and passing a level gives the ground a random material.
 */
using DG.Tweening;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class SceneCtrller : LevelComponent
    {
        private GameObject m_ObjGround;
        private GameObject m_ObjBox;
        private GameObject m_ObjLevel;

        private string m_LastLevelName;
        
        public SceneCtrller()
        {
            TSingleton<EventSystem>.S.Register(EventID.OnBoxShow, UnlockBallSkin);
        }

        #region BaseCondition
        
        public override void OnLevelInit()
        {
            base.OnLevelInit();

            if (m_Loader == null)
            {
                // m_Loader is declared outside this class. It is allocated once and loads level
                // prefabs, while the ground and box come from GameplayMgr's MainLoader.
                m_Loader = ResLoader.Allocate("Scene");
            }
            
            if (m_ObjGround == null)
            {
                Object prefab = TMonoSingleton<GameplayMgr>.S.MainLoader.LoadSync("p_Ground");
                m_ObjGround = Object.Instantiate(prefab, TMonoSingleton<GameplayMgr>.S.trsRootEntity) as GameObject;
            }

            if (m_ObjBox == null)
            {
                Object prefab = TMonoSingleton<GameplayMgr>.S.MainLoader.LoadSync("p_BoxPrize");
                m_ObjBox = Object.Instantiate(prefab, TMonoSingleton<GameplayMgr>.S.trsRootEntity) as GameObject;
                // The box is parked far away until OnBoxShow asks for it.
                m_ObjBox.transform.position = Vector3.one * -5000f;
            }
        }

        public override void OnLevelStart()
        {
            base.OnLevelStart();
            
            var data = TDLevelTable.GetData(TSingleton<LevelMgr>.S.GetCurrentLevelIds());
            string levelName = data.prefabName;

            // A non-null result overrides the table's prefab name.
            string strLock = LockLevelStart();
            if (strLock != null)
            {
                levelName = strLock;
            }
            
            // If the name matches the last level, the existing object is reused; CleanLevel nulls
            // the name, so after a clean the level is always rebuilt.
            if (levelName != m_LastLevelName)
            {
                CleanLevel();
                
                TSingleton<LevelMgr>.S.LevelPrefabName = levelName;
                
                Object prefab = m_Loader.LoadSync(levelName);
                m_ObjLevel = Object.Instantiate(prefab, TMonoSingleton<GameplayMgr>.S.trsRootEntity) as GameObject;
                m_ObjLevel.transform.position = new Vector3(0f, -.3f, 0f);
                m_ObjLevel.transform.localEulerAngles = Vector3.zero;

                // The registered recorder supplies holeInitPos below, and the ball start settings
                // that BallCtrller reads.
                TSingleton<LevelMgr>.S.RegisterLevelMono(m_ObjLevel.GetComponent<LevelMonoRecorder>());
                
                m_LastLevelName = levelName;
            }
            
            // Runs on every start, including reused levels, so the ground (and the
            // CentripetalChecker on it) sits at the hole.
            m_ObjGround.transform.position = TSingleton<LevelMgr>.S.levelRecorder.holeInitPos;
        }

        private void UnlockBallSkin(int key, params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                // The first argument must be a bool: true shows the box, false hides it.
                bool show = (bool) param[0];
                BoxPrizeChecker boxPrizeChecker = m_ObjBox.GetComponent<BoxPrizeChecker>();
                if (boxPrizeChecker != null)
                {
                    if (show)
                    {
                        int id = DataClassHandler<GameData>.data.ballData.GetHiddenBallToUnlock();
                        // A negative id means there is no hidden ball to unlock. The box is then
                        // skipped, unless IsAfNonOrganic is true, in which case it still shows
                        // with that negative id; for example, id -1 for an organic install returns
                        // here.
                        if (!GameExtensions.IsAfNonOrganic() && id < 0)
                        {
                            return;
                        }
                        
                        // The box appears at the ground's position, which is the hole's position.
                        boxPrizeChecker.ShowBox(m_ObjGround.transform.position, id);
                    }
                    else
                    {
                        boxPrizeChecker.HideBox();
                    }
                } 
            }
        }

        public override void OnLevelClean()
        {
            base.OnLevelClean();
            CleanLevel();
        }
        
        private void CleanLevel()
        {
            if (m_ObjLevel != null)
            {
                Object.Destroy(m_ObjLevel);
                m_LastLevelName = null;
                m_ObjLevel = null;
            }
        }
        
        #endregion

        #region CustomCondition
        
        public override void OnLevelPass()
        {
            base.OnLevelPass();
            
            // 通关则刷新一次地形面板
            ChangeGroundColor();
        }

        /// <summary>
        ///  改变地面颜色
        /// </summary>
        private void ChangeGroundColor()
        {
            // This expects the ground prefab to carry a CentripetalChecker; without one, this line
            // throws.
            Renderer render = m_ObjGround.GetComponent<CentripetalChecker>().Renderer;
            
            if (render != null)
            {
                render.material = TMonoSingleton<MaterialMgr>.S.GetRandomMat();
            }
        }

        private string LockLevelStart()
        {
            if (DataClassHandler<GameData>.data.levelData.GetCurGrade() == 0)
            {
                // At grade 0, progress 0, 1 and 2 map to Level_1, Level_2 and Level_3; any other
                // progress or grade returns null.
                switch (TSingleton<LevelMgr>.S.levelProgress)
                {
                    case 0:
                        return Define.CONST_LEVEL1;
                    case 1:
                        return Define.CONST_LEVEL2;
                    case 2:
                        return Define.CONST_LEVEL3;
                }
            }

            return null;
        }
        
        #endregion
    }
}
