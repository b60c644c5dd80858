/*
 * Shows a guide dialog: localized text placed at a given position, an optional Get button, and up
 * to two arrows that point at UI nodes found through IUINodeFinder objects passed in the open
 * arguments. OnPanelOpen hides every optional part and reads the arguments by position. UpdatePos
 * then applies the stored positions, offsets and rotations to the frame and the arrows. When the
 * hide animation finishes, the panel closes.
 */
namespace SydaTia.Game
{
    using DG.Tweening;
    using Ixberex;
    using UnityEngine;
    using UnityEngine.UI;

    public class GuideWordsPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnMask;

        [SerializeField]
        private Text m_TxtWords;

        [SerializeField]
        protected Transform m_TrsWordsFrame;

        [SerializeField]
        Button m_BtnGet;

        [SerializeField]
        Transform m_TrsArrow;

        [SerializeField]
        Transform m_TrsArrowOps;

        Vector3 m_TarDialogPos;

        Vector3 m_Arrow1Pos = Vector3.zero;
        Vector3 m_Arrow2Pos = Vector3.zero;

        Vector3 m_Arrow1Rot = Vector3.zero;
        Vector3 m_Arrow2Rot = Vector3.zero;

        Vector3 m_Arrow1Off = Vector3.zero;
        Vector3 m_Arrow2Off = Vector3.zero;

        bool   m_ShowArrow1;
        bool   m_ShowArrow2;

        IUINodeFinder m_Finder;

        protected override void OnPanelOpen(params object[] args)
        {
            Debug.Log("open");

            // With fewer than three arguments the panel is left untouched. args[0] is never read,
            // args[1] is a language-table key and args[2] is a text-encoded vector for the frame's
            // local position.
            if (args == null || args.Length < 3)
            {
                return;
            }

            m_BtnGet.gameObject.SetActive(false);
            m_TrsArrow.gameObject.SetActive(false);
            m_TrsArrowOps.gameObject.SetActive(false);
            m_ShowArrow1 = false;
            m_ShowArrow2 = false;
            m_TxtWords.text = TDLanguageTable.Get(args[1].ToString());
            m_TarDialogPos = Helper.String2Vector2(args[2].ToString());
            // args[3], if present, is a bool string that sets whether the Get button shows.
            if (args.Length > 3)
            {
                var isActive = bool.Parse(args[3].ToString());
                m_BtnGet.gameObject.SetActive(isActive);
            }

            // Each arrow block reads three consecutive slots (finder, rotation, offset):
            // args[4..6] for the first arrow and args[7..9] for the second, so callers pass each
            // group together.
            if (args.Length > 4)
            {
                m_ShowArrow1 = true;
                m_Finder = (args[4] as IUINodeFinder);
                m_Arrow1Pos = m_Finder.FindNode().position;
                m_Arrow1Rot = Helper.String2Vector3(args[5].ToString());
                m_Arrow1Off = Helper.String2Vector2(args[6].ToString());
            }

            if (args.Length > 7)
            {
                m_ShowArrow2 = true;
                m_Finder = (args[7] as IUINodeFinder);
                m_Arrow2Pos = m_Finder.FindNode().position;
                m_Arrow2Rot = Helper.String2Vector3(args[8].ToString());
                m_Arrow2Off = Helper.String2Vector2(args[9].ToString());
            }

            UpdatePos();
        }

        private void UpdatePos()
        {
            m_TrsWordsFrame.transform.localPosition = m_TarDialogPos;
            m_TrsArrow.gameObject.SetActive(m_ShowArrow1);
            m_TrsArrowOps.gameObject.SetActive(m_ShowArrow2);
            // The arrow first takes the node's world position, then the offset is added in local
            // space and the rotation replaces its local Euler angles; an offset of (0, 50) moves
            // the arrow 50 local units above the node.
            m_TrsArrow.position = m_Arrow1Pos;
            m_TrsArrow.localPosition += m_Arrow1Off;
            m_TrsArrow.localEulerAngles = m_Arrow1Rot;
            m_TrsArrowOps.position = m_Arrow2Pos;
            m_TrsArrowOps.localPosition += m_Arrow2Off;
            m_TrsArrowOps.localEulerAngles = m_Arrow2Rot;
        }

        /// <summary>
        /// Left empty without calling base, so no base show-complete handling runs for this panel.
        /// </summary>
        protected override void OnPanelShowComplete()
        {
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }
    }
}
