/*
 * Acts as a hole that pulls the ball in and captures it. Each FixedUpdate it first fetches the
 * ball's body and BallBase from LevelMgr if missing, then measures the distance between ball and
 * target. Inside RadiusOut but beyond 0.3 it accelerates the ball toward itself, and inside
 * RadiusOut it turns ball and target to face each other. Under 0.3 it captures the ball once,
 * parents it, spins and raises itself, and sends OnLevelComplete. The LevelOver event clears the
 * capture, and OnBallChange swaps in the skin model for the current ball id.
 */
using UnityEngine;
using DG.Tweening;
using Ixberex;

namespace SydaTia.Game
{
    public class TargetBase : MonoBehaviour
    {

        public Rigidbody mover;
        public GameObject firefly;

        public float RadiusOut = 1.85f;
        public bool m_IsHit;
        private Rigidbody m_Rigidbody;
        private BallBase m_BallBase;
        /// <summary>
        /// Starts at -1 so the first LoadGroundBall loads a model unless the current id is also -1.
        /// </summary>
        private int m_LastBallId = -1;
        private GameObject m_ObjModel;

        private void Awake()
        {
            TSingleton<EventSystem>.S.Register(EventID.OnBallChange, LoadGroundBall);
            firefly.SetActive(false);
            m_IsHit = false;

            TSingleton<EventSystem>.S.Register(EventID.LevelOver, OnLevelOver);

            m_Rigidbody = GetComponent<Rigidbody>();

            // Called directly so the skin is present before any OnBallChange event.
            LoadGroundBall(0);
        }

        private void OnDestroy()
        {
            TSingleton<EventSystem>.S.UnRegister(EventID.OnBallChange, LoadGroundBall);
            TSingleton<EventSystem>.S.UnRegister(EventID.LevelOver, OnLevelOver);
        }

        private void FixedUpdate()
        {
            if (mover == null)
            {
                mover = TSingleton<LevelMgr>.S.levelGamingBody;
            }
            if (m_BallBase == null)
            {
                m_BallBase = TSingleton<LevelMgr>.S.BallBase;
            }

            if (mover != null)
            {
                if (m_IsHit)//Q :已经命中过一次
                {
					// After a capture nothing below runs until OnLevelOver clears the flag.
					return;
                }

                var ballPos = mover.transform.position;
                var holePos = transform.position;
                transform.LookAt(ballPos);

                float distance = Vector3.Distance(ballPos, holePos);
                if (distance <= RadiusOut && distance > 0.3f)
                {
                    mover.isKinematic = true;
                    mover.isKinematic = false;

                    var impulse = holePos - ballPos;
                    impulse.Normalize();

                    // Acceleration mode ignores mass, so the pull is 5000 units/s² toward the hole
                    // for any ball.
                    var force = impulse * 5000;

                    mover.AddForce(force, ForceMode.Acceleration);
                }

                if (distance < RadiusOut)//Range内
                {
                    //Q:让槽内的球向上
                    m_BallBase.LookAtTarget(transform.position);
               
                    //Q：让槽（基于槽空心位置）向球方向慢慢转动，同时该Body为kinematic!
                    transform.LookAt(m_BallBase.transform.position);
                    transform.rotation = Quaternion.Euler(new Vector3(90, transform.eulerAngles.y, 180));
                    transform.position = new Vector3(transform.position.x, Define.FIXED_HORIZON_Y, transform.position.z);

                    // Frees Y position and Y rotation and freezes every other axis.
                    m_Rigidbody.constraints = ~(RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY);
                }

                if (distance < 0.3f && !m_IsHit)
                {
                    TMonoSingleton<AudioMgr>.S.PlaySound("Effect_Snap");

                    TMonoSingleton<EffectControl>.S.PlayBombHeartEffect((ballPos + holePos) / 2f);

                    m_IsHit = true;

                    m_BallBase.HitTarget(transform);

                    // 1800 degrees is five full turns in 1.5 s, and only when the spin ends is the
                    // level reported complete. Meanwhile the target rises to y 3 over 1 s and
                    // shows the heart effect where it stops.
                    transform.DORotate(new Vector3(90, 1800, 180), 1.5f, RotateMode.FastBeyond360).
                        OnComplete(() =>
                        {
                            TSingleton<EventSystem>.S.Send(EventID.OnLevelComplete, true);
                        });

                    transform.DOMoveY(3, 1).OnComplete(
                        () =>
                        {
                            TMonoSingleton<EffectControl>.S.PlayShowHeartEffect(transform.position);
                        }
                        );

                    firefly.SetActive(true);
                }
            }
        }

        void OnLevelOver(int key, params System.Object[] para)
        {
            m_IsHit = false;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0f, 0));
            //Q position和rotation是全局的，在修改时候最好不要动全局的变量，所以修改位置使用localPosition
            transform.localPosition = new Vector3(0, 0.0437500f, 0);
            firefly.gameObject.SetActive(false);
        }

		private void LoadGroundBall(int key, params System.Object[] para)
		{
			if (m_LastBallId != DataClassHandler<GameData>.data.ballData.ballId)
			{
				CleanModel();

				TDBall data = TDBallTable.GetData(DataClassHandler<GameData>.data.ballData.ballId);

				// An empty skin leaves no model and m_LastBallId unchanged, so the next event
				// tries again.
				if (string.IsNullOrEmpty(data.targetSkin))
					return;

				Object asset = TMonoSingleton<GameplayMgr>.S.MainLoader.LoadSync(data.targetSkin);
				m_ObjModel = Instantiate(asset, transform) as GameObject;
				// targetPos is a string parsed to a vector, placing the model relative to the
				// target.
				m_ObjModel.transform.localPosition = Helper.String2Vector3(data.targetPos);

				m_LastBallId = DataClassHandler<GameData>.data.ballData.ballId;
			}
		}

		private void CleanModel()
        {
            if (m_ObjModel != null)
            {
                Destroy(m_ObjModel);
                m_ObjModel = null;

                // Resetting the id keeps a later load for the same ball from being skipped.
                m_LastBallId = -1;
            }
        }
    }
}
