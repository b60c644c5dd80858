/*
 * Moves the camera rig toward a target, shakes it, zooms its orthographic size and toggles
 * post-processing. OnSingletonInit caches the child camera, the shaker and the starting
 * orthographic size, which SmoothCam later scales. Following happens in LateUpdate only after
 * AddCamTarget supplies a transform and SetFollowState(true) turns it on.
 */
using DG.Tweening;
using EZCameraShake;
using Ixberex;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace SydaTia.Game
{
    public class GameCamMgr : TMonoSingleton<GameCamMgr>
    {
        // UnityInspector
        [SerializeField]
        private Transform m_TrsCamTarget;

        [SerializeField]
        private Vector3 m_Offset = new Vector3(0.0f, 0.5f, -2.0f);

        [SerializeField]
        private float m_SmoothSpeed = 100;

        [SerializeField]
        private Vector3 m_ShakeCamParams = new Vector3(2, 15, 0.1f);

        [SerializeField]
        private PostProcessingBehaviour m_PostCamEff;

        // Member
        private bool m_OpenFollow;
        private Camera m_Cam;
        private CameraShaker m_Shaker;
        private CameraShakeInstance m_ShakeInstance;
        private float m_BaseSize;

        public Camera gameplayCamera { get { return m_Cam;} }

        public Vector3 camPosition
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public override void OnSingletonInit()
        {
            m_Cam = GetComponentInChildren<Camera>();
            m_Shaker = GetComponentInChildren<CameraShaker>();
            // The base size is recorded once and every zoom is a ratio of it, so zooms do not
            // compound.
            m_BaseSize = m_Cam.orthographicSize;

            Log.i("InitCameraMgr");
        }

        public void SetFollowState(bool state)
        {
            m_OpenFollow = state;
        }

        private void LateUpdate()
        {
            if (m_TrsCamTarget != null && m_OpenFollow)
            {
                // t is speed times frame time: 100 × 0.016 = 1.6, clamped to 1, so with the
                // default the rig lands on target plus offset each frame.
                transform.position = Vector3.Lerp(transform.position, m_TrsCamTarget.position + m_Offset, m_SmoothSpeed * Time.deltaTime);
            }
        }

        protected void CleanCam()
        {
            m_ShakeInstance.DeleteOnInactive = true;
            // Dropping the reference makes the next StartShakeCam create a fresh instance.
            m_ShakeInstance = null;
        }

        public void AddCamTarget(Transform trsTarget)
        {
            m_TrsCamTarget = trsTarget;
        }

        public void StartShakeCam(float magn = 0.1f, float rough = 5.0f, float fadeInTime = 0.2f)
        {
            if (m_ShakeInstance == null)
            {
                m_ShakeInstance = CameraShaker.Instance.StartShake(magn, rough, fadeInTime);
                // Kept alive when it fades out, so later calls reuse it by changing magnitude and
                // roughness and fading in again.
                m_ShakeInstance.DeleteOnInactive = false;
            }
            else
            {
                m_ShakeInstance.Magnitude = magn;
                m_ShakeInstance.Roughness = rough;
                m_ShakeInstance.StartFadeIn(fadeInTime);
            }
        }

        public void StopShakeCam(float fadeOutTime = 0.2f)
        {
            if (m_ShakeInstance != null)
            {
                m_ShakeInstance.StartFadeOut(fadeOutTime);
            }
        }

        public void SmoothCam(float sizeRate, float duration = 0.3f)
        {
            if (m_Cam != null)
            {
                // Example: a base size of 5 and a rate of 1.2 tween to 6 over 0.3 s.
                m_Cam.DOOrthoSize(m_BaseSize * sizeRate, duration);
            }
        }

        public void ShakeExtraOnce(float magn = 0.1f, float rough = 5, float fadeTime = 0.2f)
        {
            // Separate from the persistent shake; fadeTime serves as both fade-in and fade-out,
            // and influences are copied from the shaker's defaults.
            var instance = CameraShaker.Instance.ShakeOnce(magn, rough, fadeTime, fadeTime);
            instance.PositionInfluence = m_Shaker.DefaultPosInfluence;
            instance.RotationInfluence = m_Shaker.DefaultRotInfluence;
        }

        public void SwitchPostEff(bool high)
        {
            if (m_PostCamEff != null)
            {
                m_PostCamEff.enabled = high;
            }
        }
    }
}
