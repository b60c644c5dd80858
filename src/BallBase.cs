/// <summary>
/// 球的状态管理
/// </summary>
namespace SydaTia.Game
{
    using UnityEngine;
    using HedgehogTeam.EasyTouch;
    using Ixberex;

    /// <summary>
    /// Drives one ball through Idle, Aiming and Running: a touch starts aiming, dragging updates
    /// the impulse and preview line, and release fires or cancels. Update, a death wall or the R
    /// key then calls Reset to return it to its start point. InitBallInfo must run first, because
    /// Reset and the touch handlers use the Rigidbody it adds.
    /// </summary>
    public class BallBase : MonoBehaviour
    {
        public enum BallStateEnum
        {
            Idle,
            Aiming,
            Running
        }

        protected BallStateEnum m_State;

        protected Rigidbody m_RigidBody;

        protected Vector3 m_InitPos;

        [SerializeField]
        protected bool m_LimitY = true;

        [SerializeField]
        protected TrailRenderer m_Trail;

        /// <summary>
        /// Starts at -1 so the Reset inside InitBallInfo brings it to 0 and skips showing the quick
        /// button; every later Reset shows it.
        /// </summary>
        private int m_Counter = -1;

        // Control Member
        private Vector3 m_Impulse;
        private Vector3 m_TouchPoint;
        /// <summary>
        /// Starts locked, so touches are ignored and nothing fires until CtrlLock is set to false.
        /// </summary>
        private bool m_Lock = true;
        private bool m_IsShot = false;
        private float m_RunTime = 0.0f;

        public BallStateEnum currentState { get { return m_State; } }

        public bool limitY { set { m_LimitY = value; } }

        /// <summary>
        /// Setting the lock also sets the body kinematic, so a locked ball is held still by physics
        /// as well as by input.
        /// </summary>
        public bool CtrlLock 
        { 
            get { return m_Lock; } 
            set 
            { 
                m_Lock = value;
                StaticBody = value;
            } 
        }

        /// <summary>
        /// Does nothing while no Rigidbody is held, that is before InitBallInfo or after OnDisable
        /// clears it.
        /// </summary>
        public bool StaticBody
        {
            set
            {
                if (m_RigidBody != null)
                    m_RigidBody.isKinematic = value;
            }
        }

        /// <summary>
        /// The start position is captured before Reset, because Reset moves the ball back to
        /// m_InitPos. The Rigidbody must also be in place first, since Reset clears its velocities.
        /// Reset(false) costs no health.
        /// </summary>
        public void InitBallInfo()
        {
            TSingleton<EventSystem>.S.Register(EventID.LevelOver, OnLevelOver);

            m_InitPos = this.transform.position;
            m_RigidBody = this.gameObject.AddMissingComponent<Rigidbody>();

            Reset(false);
        }

        public void ShowLife(bool state = true, bool ins = false)
        {
            if (WorldUIPanel.S != null)
            {
                if (state)
                    WorldUIPanel.S.SetBallLife(this.transform, TSingleton<LevelMgr>.S.ballHealth);
                else
                    WorldUIPanel.S.HideBallLife(ins);
            }
        }
        #region EasyTouch事件
        private void OnEnable()
        {
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchDown += OnTouchDown;
            EasyTouch.On_TouchUp += OnTouchUp;
        }


        private void OnDisable()
        {
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchDown -= OnTouchDown;
            EasyTouch.On_TouchUp -= OnTouchUp;
            // With the reference gone, StaticBody, FixedUpdate and OnLevelOver skip their body
            // updates.
            m_RigidBody = null;
        }

        private void OnTouchStart(Gesture ges)
        {
            // Aiming begins only for a touch outside UI while the ball is unlocked and idle, so a
            // new touch during aiming or flight is ignored.
            if (ges.isOverGui || ges.IsOverUIElement() || m_Lock || m_State != BallStateEnum.Idle)
                return;

            m_State = BallStateEnum.Aiming;
            m_TouchPoint = ges.position;

            ShowLife(false);

            //Q 世界ui控制方向显示
            WorldUIPanel.S.SetCtrlCircle(ges.position);

            //Q：隐藏掉快速关卡按钮
            QuickRemoveADPanel.S.HideBtn();
        }

        private void OnTouchDown(Gesture ges)
        {
            // Runs each frame the touch is held, so the impulse and preview line follow the
            // finger.
            if (m_State == BallStateEnum.Aiming)
            {
                UpdateImpulse(ges.position);
                UpdateLinePoint();
            }
        }

        private void OnTouchUp(Gesture ges)
        {
            if (m_Lock || WorldUIPanel.S == null)
            {
                return;
            }
            // The result of HideCtrlCircle decides between firing and cancelling. On cancel the
            // ball returns to Idle and the life display and quick button come back.
            if (WorldUIPanel.S.HideCtrlCircle(ges.position))//Q还原控制UI
            {
                if (m_State == BallStateEnum.Aiming)
                {
                    #region 发射
                    TMonoSingleton<AudioMgr>.S.PlaySound("Effect_Shoot");

                    m_Trail.gameObject.SetActive(true);

                    m_IsShot = true;
                    m_RunTime = 0.0f;
                    m_State = BallStateEnum.Running;

                    m_RigidBody.AddForce(m_Impulse, ForceMode.Impulse);
                    #endregion
                }
            }
            else
            {
                m_State = BallStateEnum.Idle;
                ShowLife(true);
                QuickRemoveADPanel.S.ShowBtn();//Q：发射取消，恢复显示
            }

            TMonoSingleton<EffectControl>.S.SwitchDirectionLine(false);
        }
        #endregion

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                Reset();
            }

            if (m_IsShot)
            {
                m_RunTime += Time.deltaTime;
                // After a 0.5 s grace period, the shot ends once the free body slows to 0.01 or
                // less or is over 150 units from the world origin. It also ends in any case after
                // 4 s. Example: a ball that stops at 1.2 s is caught here and reset about 0.5 s
                // later.
                if (m_RunTime > 0.5f &&
                    ((!m_RigidBody.isKinematic && (m_RigidBody.velocity.magnitude <= 0.01f || Vector3.Distance(transform.position, Vector3.zero) > 150f)) || m_RunTime > 4))
                {
                    // Cleared at once so the delayed Reset(true), which counts as a death, is
                    // scheduled only one time.
                    m_IsShot = false;
                    this.CallWithDelay(() =>
                    {
                        Reset(true);
                    }, 0.5f);
                }
            }
        }

        // 物理计算是在FixedUpdate里面计算
        private void FixedUpdate()
        {
            // Clamps only upward speed: a velocity of (2, 3, 1) becomes (2, 0, 1), while a falling
            // (2, -3, 1) is kept.
            if (m_LimitY && !m_Lock && m_RigidBody != null)
            {
                var velocity = m_RigidBody.velocity;
                velocity.y = Mathf.Min(0.0f, velocity.y);
                m_RigidBody.velocity = velocity;
            }
        }

        private void LateUpdate()
        {
            if (m_LimitY && !m_Lock)
            {
                var pos = this.transform.position;
                pos.y = Mathf.Min(pos.y, Define.FIXED_HORIZON_Y);
                this.transform.position = pos;
            }
        }

        void UpdateImpulse(Vector3 pos)
        {
            // Start minus current point gives a pull-back sling: dragging down the screen pushes
            // the ball toward positive world z.
            Vector3 impulse = m_TouchPoint - pos;

            // Each axis is scaled by 35% of the screen size, then clamped to length 1, so a drag
            // of 35% of the screen gives full power. Example: on a 1000×2000 screen, a 300 px
            // downward drag gives 300 / 700 ≈ 0.43 before the power ratio.
            impulse.x /= Screen.width * 0.35f;
            impulse.y /= Screen.height * 0.35f;
            impulse.z = 0.0f;

            if (impulse.magnitude > 1.0f)
                impulse.Normalize();

            impulse *= Define.SLING_POWER_RATIO;

            // Screen y becomes world z and world y stays 0, so the shot lies flat on the ground
            // plane.
            m_Impulse = new Vector3(impulse.x, 0.0f, impulse.y);
        }

        void UpdateLinePoint()
        {
            // Dividing out the power ratio leaves the clamped drag vector, so the line is at most
            // 6 units long.
            Vector3 impulse = m_Impulse / Define.SLING_POWER_RATIO;
            TMonoSingleton<EffectControl>.S.SetLinePoint(this.transform.position + Vector3.forward * 0.1f, this.transform.position + impulse * 6.0f - Vector3.forward * 0.1f);
        }

        /// <summary>
        /// With die set, a death sound plays and LevelMgr's MinusBallHealth is called before the
        /// reset. Position, rotation and both velocities are then restored, so the next shot starts
        /// from rest at the recorded point.
        /// </summary>
        public void Reset(bool die = false)
        {
            if (die)
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("sfx_dead");
                TSingleton<LevelMgr>.S.MinusBallHealth();
            }
            m_Trail.gameObject.SetActive(false);
            m_IsShot = false;
            m_RunTime = 0.0f;
            m_State = BallStateEnum.Idle;
            //重置坐标
            transform.position = m_InitPos;
            transform.localEulerAngles = Vector3.zero;

            m_RigidBody.velocity = Vector3.zero;
            m_RigidBody.angularVelocity = Vector3.zero;

            ShowLife();

            m_Counter += 1;

            if (m_Counter != 0)
            {
                QuickRemoveADPanel.S.ShowBtn();//每次基本相当于结束后重新开始，此时显示按钮
            }
        }

        /// <summary>
        /// Hands the ball to the target: gravity off, kinematic, no height limit, and parented so
        /// it moves with the target's tweens. OnLevelOver undoes each of these.
        /// </summary>
        public void HitTarget(Transform parent)
        {
            // The shot ends here, so its run-time check cannot reset the captured ball.
            m_IsShot = false;
            m_RigidBody.useGravity = false;
            m_RigidBody.isKinematic = true;
            m_LimitY = false;
            m_RigidBody.transform.SetParent(parent);
        }

        public void LookAtTarget(Vector3 pos)
        {
            transform.LookAt(pos);
            // Only the yaw from LookAt is kept, with X fixed at 90 and Z at 180; X rotation is
            // also frozen on the body.
            transform.localRotation = Quaternion.Euler(new Vector3(90, transform.eulerAngles.y, 180));
            m_RigidBody.constraints = RigidbodyConstraints.FreezeRotationX;
        }

        public Vector3 GetDirection()
        {
            // Returns the raw velocity, so its length is the speed rather than a unit direction.
            return m_RigidBody.velocity;
        }

        public Transform GetTrans()
        {
            return transform;
        }

        /// <summary>
        /// Restores free physics after a capture: constraints cleared, gravity and the height limit
        /// back on, and the ball returned to the gameplay root. The block is skipped once OnDisable
        /// has dropped the Rigidbody.
        /// </summary>
        void OnLevelOver(int key, params System.Object[] para)
        {
            if (m_RigidBody != null)
            {
                m_RigidBody.constraints = RigidbodyConstraints.None;
                m_RigidBody.useGravity = true;
                m_LimitY = true;
                m_RigidBody.isKinematic = false;
                m_RigidBody.transform.SetParent(TMonoSingleton<GameplayMgr>.S.trsRootEntity);
                m_State = BallStateEnum.Idle;
            }
        }
    }
}
