/*
 * One cell of the ball skin list. Init binds the cell to the ball at position id in the
 * shown-balls list, rewires its buttons and its ball-change event, then calls UpdateUI. UpdateUI
 * shows the name and icon, plus a start button or a selected label for unlocked balls, or the
 * progress and an ad button for locked ones. A rewarded ad adds an unlock count and redraws the
 * cell, and any ball-change event also redraws it.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class MainItemSkin : UListItemView
    {
        [SerializeField]
        Text m_TxtProgress;

        [SerializeField]
        Text m_TxtSelected;

        [SerializeField]
        Button m_BtnAd;

        [SerializeField]
        Button m_BtnStart;

        [SerializeField]
        Text m_TxtName;

        [SerializeField]
        Image m_ImgBallIcon;

        int m_Id;

        MainPanel m_Panel;

        int m_BallId;

        public void Init(int id,MainPanel panel)
        {
            // Init can run again on the same cell, so old listeners and the event registration are
            // removed before rebinding; otherwise handlers would fire twice.
            m_BtnAd.onClick.RemoveAllListeners();
            m_BtnStart.onClick.RemoveAllListeners();

            EventSystem.S.UnRegister(EventID.OnBallChange, OnBallChange);

            m_Id = id;
            // m_Id is the position in the shown list and m_BallId is the ball's table id; both
            // depend on GetShowBalls, so id must be within its count.
            m_BallId = DataClassHandler<GameData>.data.ballData.GetShowBalls()[m_Id].id;
            m_Panel = panel;

            m_BtnAd.onClick.AddListener(OnClickAd);
            m_BtnStart.onClick.AddListener(OnClickStart);

            EventSystem.S.Register(EventID.OnBallChange, OnBallChange);

            UpdateUI();
        }

        void UpdateUI()
        {
            BallUnlockInfo unlockInfo = DataClassHandler<GameData>.data.ballData.GetShowBalls()[m_Id];
            if (unlockInfo != null)
            {
                m_TxtName.text = TDBallTable.GetData(m_BallId).name;

                m_ImgBallIcon.sprite = m_Panel.FindSprite(TDBallTable.GetData(m_BallId).icon);
                m_ImgBallIcon.SetNativeSize();

                // Unlocked: the selected ball shows the label and hides start, while other balls
                // show start. Locked: progress reads rewardCount/rewardNeed, e.g. 2/5, next to the
                // ad button.
                if (unlockInfo.unlock)
                {
                    bool isSelected = DataClassHandler<GameData>.data.ballData.ballId == m_BallId;
                    m_BtnStart.gameObject.SetActive(!isSelected);
                    m_BtnAd.gameObject.SetActive(false);
                    m_TxtSelected.gameObject.SetActive(isSelected);
                }
                else
                {
                    m_TxtProgress.text = string.Format("{0}/{1}",unlockInfo.rewardCount, unlockInfo.rewardNeed);
                    m_BtnStart.gameObject.SetActive(false);
                    m_BtnAd.gameObject.SetActive(true);
                    m_TxtSelected.gameObject.SetActive(false);
                }
            }
        }

        void OnClickStart()
        {
            DataClassHandler<GameData>.data.ballData.SetBallId(m_BallId, false);
        }

        public void OnClickAd()
        {
            // Shows a forced ad under the SkinReward placement, tagged with the ball id, e.g.
            // BallSkin_7.
            AdDisplayer.Builder().
                SetOnAdShowResultCallback(OnAdFinishedEvent).
                SetForceShow(true).
                SetPlacementID("SkinReward").
                Show("BallSkin_" + m_BallId);
        }

        private void OnAdFinishedEvent(bool isShowSuccess, bool isRewardSuccess, string rewardID)
        {
            // The unlock count rises only when the ad was both shown and rewarded.
            if (isShowSuccess && isRewardSuccess)
            {
                DataClassHandler<GameData>.data.ballData.AddBallUnlockCount(m_BallId);
                UpdateUI();
            }
        }

        void OnBallChange(int key,params object[] param)
        {
            UpdateUI();
        }
    }
}
