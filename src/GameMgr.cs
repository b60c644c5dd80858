using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Starts the game once the application is set up, and turns the back buttons' OnBack into
    /// OnManagedBack for the panel on top.
    /// </summary>
    public class GameMgr : TSingleton<GameMgr>
    {
        /// <summary>
        /// Called once by ApplicationMgr.StartGame. The main menu is opened here only.
        /// </summary>
        public void InitGameMgr()
        {
            TSingleton<EventSystem>.S.Register(EventID.OnBack, OnBack);

            TMonoSingleton<GameplayMgr>.S.InitGameplay();

            TMonoSingleton<UIMgr>.S.OpenPanel(UIID.MainPanel);
        }

        /// <summary>
        /// Names the top panel below the top layer, so only that panel hides itself.
        /// </summary>
        private void OnBack(int key, params object[] param)
        {
            AbstractPanel panel = TMonoSingleton<UIMgr>.S.GetTopPanel();
            if (panel != null)
            {
                TSingleton<EventSystem>.S.Send(EventID.OnManagedBack, panel.uiID);
            }
        }
    }
}
