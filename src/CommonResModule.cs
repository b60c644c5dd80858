/*
 * Adds the default button sound to the shared resource holder when the module wakes, then loads
 * everything the holder has registered, synchronously, through its loader.
 */
using Ixberex;

namespace SydaTia.Game
{
    public class CommonResModule : AbstractModule
    {
        public CommonResModule()
        {

        }

        protected override void OnComAwake()
        {
            HolderCommondAudio();
            TSingleton<ResHolder>.S.loader.LoadSync();
        }

        private void HolderCommondAudio()
        {
            TSingleton<ResHolder>.S.AddRes(TDConstTable.QueryString<ConstType>(ConstType.SOUND_DEFAULT_BUTTON));
        }
    }
}
