/*
 * Pulses the object's scale between its starting scale and a target scale through a curve, and
 * restores the starting scale when the object is destroyed.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class ShapeSetter : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve m_AnimationCurve;
        [SerializeField]
        private Vector3 m_TargetScaleValue;
        private Vector3 m_OriginScaleValue;

        private float m_Timer;

        private void Start()
        {
            m_OriginScaleValue = transform.localScale;
        }

        private void Update()
        {
            m_Timer += Time.deltaTime;
            // -cos runs from -1 to 1 over π seconds and back over the next π; Lerp clamps the
            // curve's output to the range 0 to 1.
            transform.localScale = Vector3.Lerp(m_OriginScaleValue, m_TargetScaleValue, m_AnimationCurve.Evaluate(-Mathf.Cos(m_Timer)));
        }

        private void OnDestroy()
        {
            transform.localScale = m_OriginScaleValue;
        }
    }
}
