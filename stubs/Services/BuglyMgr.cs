// Stands in for the crash reporting SDK (BuglyMgr) and the studio's SDK bootstrap (SDKMgr).
namespace Ixberex
{
    public class BuglyMgr : TSingleton<BuglyMgr>
    {
        public void Init()
        {
        }
    }

    public class SDKMgr : TSingleton<SDKMgr>
    {
        public void Init()
        {
        }
    }
}
