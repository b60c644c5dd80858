// Stands in for the system share sheet (SocialMgr) and the Facebook SDK (FacebookSocialAdapter).
namespace Ixberex
{
    public class SocialMgr : TSingleton<SocialMgr>
    {
        public void Init()
        {
        }

        public void ShareTextWithURL(string title, string text, string url)
        {
            Log.i("Share: {0} {1}", title, url);
        }
    }

    public class FacebookSocialAdapter : TSingleton<FacebookSocialAdapter>
    {
        public void Init()
        {
        }
    }
}
