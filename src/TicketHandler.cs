/*
 * Opens the reward panel on top, passing the amount as its argument.
 */
using Ixberex;

namespace SydaTia.Game
{
	public class TicketHandler : IBaseHandler
	{
		public void handler(int amount, params object[] param)
		{
			TMonoSingleton<UIMgr>.S.OpenTopPanel<UIID>(UIID.RewardPanel, null, amount);
		}
	}
}
