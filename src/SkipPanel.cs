/*
 * Offers to skip the current level in return for a rewarded ad. The close button appears only 1.5
 * seconds after opening, and closing counts the level as not completed. Skipping shows the ad and
 * starts hiding the panel at once, and the ad result comes back later through OnAdFinishedEvent.
 * The panel closes itself only after its hide animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;

namespace SydaTia.Game
{
    public class SkipPanel : AbstractAnimPanel
    {
        #region UI 事件绑定变量声明，自动生成，请勿手改
        [SerializeField] Button m_BtnClose;
        [SerializeField] Button m_BtnSkip;
        #endregion

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // Closing sends OnLevelComplete with false, so the level ends as not completed as well
            // as the panel hiding.
            m_BtnClose.onClick.AddListener(delegate ()
            {
                CloseSlef();

                TSingleton<EventSystem>.S.Send<EventID>(EventID.OnLevelComplete, false);
            });
            m_BtnSkip.onClick.AddListener(SkipLevel);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            // The close button stays hidden for the first 1.5 seconds, so the player sees the skip
            // offer before they can close it.
            m_BtnClose.gameObject.SetActive(false);

            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            this.CallWithDelay(delegate ()
            {
                m_BtnClose.gameObject.SetActive(true);
            }, 1.5f);
        }

        protected override void OnClose()
        {
             base.OnClose();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }

        private void CloseSlef()
        {
            AudioMgr.S.PlaySound(SoundButton.defaultClickSound);
            HideSelfWithAnim();
        }

        private void SkipLevel()
        {
            AudioMgr.S.PlaySound(SoundButton.defaultClickSound);

            // The panel hides right after asking for the ad and does not wait for its result; any
            // reward comes in through the callback.
            AdDisplayer.Builder().SetOnAdShowResultCallback(OnAdFinishedEvent).SetForceShow(true).SetPlacementID("LevelReward").Show("SkipPanel");

            HideSelfWithAnim();
        }

        //广告播完
        private void OnAdFinishedEvent(bool isShowSuccess, bool isRewardSuccess, string rewardID)
        {
            // Only an ad that was both shown and rewarded completes the level; a failed or skipped
            // ad does nothing.
            if (isShowSuccess && isRewardSuccess)
            {
                TSingleton<EventSystem>.S.Send<EventID>(EventID.OnResetInterTime);
                TSingleton<EventSystem>.S.Send<EventID>(EventID.OnLevelComplete, true);
               
                // 刷新盒盒次数
                if (DataClassHandler<GameData>.data.boxShowCount > 0 && DataClassHandler<GameData>.data.boxShowCount % 3 == 1)
                {
                    // Lowers the box counter only when it is positive and leaves remainder 1 when
                    // divided by 3; for example 4 becomes 3 and 7 becomes 6, while 3 or 5 stay as
                    // they are. SetDataDirty then marks the data as changed.
                    --DataClassHandler<GameData>.data.boxShowCount;
                    DataClassHandler<GameData>.data.SetDataDirty();
                }
            }
        }
    }
}
