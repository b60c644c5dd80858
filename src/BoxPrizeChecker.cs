/*
 * Shows a spinning, bobbing prize box at a ground position. When the ball touches it, it plays a
 * pop animation and opens the prize panel with the stored prize id. Awake records the body's local
 * transform so Reset can restore it on each show. m_Showed gates the trigger, so the box reacts
 * once per show.
 */
using DG.Tweening;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class BoxPrizeChecker : MonoBehaviour
    {
        [SerializeField]
        private Transform m_Body;

        private Vector3 m_InitPos;
        private Vector3 m_InitAngle;
        private Vector3 m_InitScale;

        private bool m_Showed = false;
        
        private int m_PrizeId = -1;

        private void Awake()
        {
            m_InitPos = m_Body.localPosition;
            m_InitAngle = m_Body.localEulerAngles;
            m_InitScale = m_Body.localScale;
        }
            
        public void ShowBox(Vector3 pos, int prizeId)
        {
            transform.position = new Vector3(pos.x, 0f, pos.z);
            m_Showed = true;
            // Reset clears m_PrizeId, so the id must be assigned after this call.
            Reset();
            
            // Turns 90° per second with incremental loops, which gives an endless spin.
            m_Body.DOLocalRotate(Vector3.up * 90f, 1f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
            // Moves between the reset local height and y = 0.3 and back, once per second each way.
            m_Body.DOLocalMoveY(0.3f, 1f, false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

            m_PrizeId = prizeId;

            // The box guide appears only the first time ever, because the ShowBoxGuide preference
            // is set to 1 after it shows.
            if (PlayerPrefs.GetInt("ShowBoxGuide", 0) == 0)
            {
                WorldUIPanel.S.ShowBoxGuide(transform);
                PlayerPrefs.SetInt("ShowBoxGuide", 1);
            }
        }

        public void HideBox()
        {
            m_Showed = false;
            m_Body.DOKill();
            // Hiding moves the whole box to -5000 on every axis instead of disabling it.
            transform.position = Vector3.one * -5000f;
        }
        
        private void Reset()
        {
            m_PrizeId = -1;
            m_Body.DOKill();
            m_Body.localPosition = m_InitPos;
            m_Body.localEulerAngles = m_InitAngle;
            m_Body.localScale = m_InitScale;
        }
        
        private void OnTriggerEnter(Collider other)
        {
            if (!m_Showed)
                return;
            
            BallBase ball = other.GetComponent<BallBase>();
            if (ball != null)
            {
                // Cleared first so that more contacts during the animation are ignored.
                m_Showed = false;
                
                m_Body.DOKill();
                m_Body.DOLocalRotate(Vector3.up * 360f, 0.3f, RotateMode.FastBeyond360);
                m_Body.DOScale(m_InitScale * 1.1f, 0.3f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    // After the 0.3 s pop, the body flies to the world point (0, 10, -7) in 0.2 s,
                    // and the panel opens when it arrives.
                    m_Body.DOMove(new Vector3(0f, 10f, -7f), .2f).OnComplete(() =>
                    {
                        TMonoSingleton<UIMgr>.S.OpenTopPanel(UIID.LevelBoxPrizePanel, null, m_PrizeId);
                        
                        // Only the body is moved away here; the next ShowBox restores its local
                        // position through Reset.
                        m_Body.position = Vector3.one * -5000f;
                        m_PrizeId = -1;
                    });
                });
            }
        }
    }
}
