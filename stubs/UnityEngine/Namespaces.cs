// Stand-in for the UnityEngine.PostProcessing and UnityEngine.SocialPlatforms types that the
// game names.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour { }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }
}
