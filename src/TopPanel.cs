/*
 * Runs the top bar, which shows the coin balance and plays the coin-fly effect. On open it
 * subscribes to coin-add, coin-fly and purchase events and shows the coin sub-element; on close it
 * unsubscribes from the same three. A coin fly adds its coins only when the effect arrives, and
 * the back button sends a global back event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ixberex;

namespace SydaTia.Game
{
	public class TopPanel : AbstractAnimPanel
	{
		#region UI 事件绑定变量声明，自动生成，请勿手改
		[SerializeField] Image m_ImgTop;
		[SerializeField] Button m_BtnMask;
		[SerializeField] Text m_TxtLevel;
		[SerializeField] Text m_TxtTitle;
		[SerializeField] Text m_TxtCoins;
		[SerializeField] ParticleSystem m_ParticleCoins;
		[SerializeField] Button m_BtnCoins;
		[SerializeField] Image m_ImgPortrait;
		[SerializeField] Image m_ImgCircle;
		[SerializeField] GameObject m_ObjBtnsParent;
		[SerializeField] Button m_BtnShop;
		[SerializeField] Button m_BtnBack;
		[SerializeField] Button m_BtnSetting;
		[SerializeField] Button m_BtnChallenge;
		[SerializeField] Button m_BtnSign;
		[SerializeField] Toggle m_ToggleMenu;
		#endregion

		string m_SubEle_Info = "TopPanel_Info";
		string m_SubEle_Coins = "TopPanel_Coins";

		Animation m_MenuAnim;
		string m_MenuAnimName;
		bool m_MenuState = false;
		
		protected override void OnUIInit()
		{
			// Sets the menu toggle to closed and copies that into m_MenuState so the two start out
			// matching.
			m_ToggleMenu.isOn = false;
			m_MenuState = m_ToggleMenu.isOn;
			
			m_BtnMask.gameObject.SetActive(false);

			// The coin particles stay hidden until the first coin fly turns them on.
			m_ParticleCoins.gameObject.SetActive(false);

			m_BtnBack.onClick.AddListener(OnBack);
		}

		protected override void OnPanelOpen(params object[] param)
		{
            // These three registrations are matched one for one in OnClose, which keeps handlers
            // from piling up across repeated open and close.
            TSingleton<EventSystem>.S.Register<EventID>(EventID.OnCoinsAdd, UpdateCoins);
            TSingleton<EventSystem>.S.Register<EventID>(EventID.OnCoinsFly, OnCoinsFly);
            TSingleton<EventSystem>.S.Register<EventID>(EventID.OnItemPurchased, UpdateCoins);

            ShowSubElements(m_SubEle_Coins);

            // Fills in the balance right away on open; the key argument is ignored by UpdateCoins.
            UpdateCoins(0);
        }

        protected override void OnClose()
        {
            base.OnClose();

            TSingleton<EventSystem>.S.UnRegister<EventID>(EventID.OnCoinsAdd, UpdateCoins);
            TSingleton<EventSystem>.S.UnRegister<EventID>(EventID.OnCoinsFly, OnCoinsFly);
            TSingleton<EventSystem>.S.UnRegister<EventID>(EventID.OnItemPurchased, UpdateCoins);
        }

        void UpdateCoins(int key, params object[] param)
        {
            // In infinity mode the label reads "Infinity"; otherwise the coin count is shortened
            // by BigIntToShortHelper.
            m_TxtCoins.text = DataClassHandler<GameData>.data.infinityMaster ? "Infinity" : BigIntToShortHelper.BigToShortString(DataClassHandler<GameData>.data.GetCoins());
        }

        /// <summary>
        /// The parameters are a position string, then an optional coin count (default 0), then an
        /// optional delay in seconds (default 0.5). For example, a position plus "50" flies 50
        /// coins with a 0.5-second delay.
        /// </summary>
        void OnCoinsFly(int key, params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                Vector3 targetPos = Helper.String2Vector3(param[0].ToString());
                int coins = 0;
                float delayTime = 0.5f;
                if (param.Length > 1)
                {
                    coins = int.Parse(param[1].ToString());
                }
                if (param.Length > 2)
                {
                    delayTime = float.Parse(param[2].ToString());
                }

                // The coins are added inside the completion callback, so the balance rises only
                // when the effect reaches the counter, and a count of 0 plays the effect without
                // adding anything.
                TMonoSingleton<EffectControl>.S.PlayGetBigCoinsEffect(m_TxtCoins.transform, targetPos, 
                    m_ParticleCoins.transform.localPosition,
                    delegate () {
                        AudioMgr.S.PlaySound(TDConstTable.QueryString<ConstType>(ConstType.SOUND_GAIN_COIN));
                        m_ParticleCoins.gameObject.SetActive(true);
                        m_ParticleCoins.Play();

                        if (coins > 0)
                        {
                           PlayerInfoMgr.AddCoins(coins);
                        }
                    },
                delayTime);
            }
        }

        private void OnBack()
        {
            AudioMgr.S.PlaySound("Effect_cancel");

            // Only sends the event; whichever panel handles OnBack decides what happens next.
            TSingleton<EventSystem>.S.Send<EventID>(EventID.OnBack);
        }
    }
}
