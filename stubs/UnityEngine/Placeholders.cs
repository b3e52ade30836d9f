// Stand-in for the Unity engine: placeholder types so that the imported namespaces UnityEngine.Assertions and UnityEngine.SocialPlatforms exist.
namespace UnityEngine.Assertions
{
    internal static class AssertionsPlaceholder
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsPlaceholder
    {
    }
}
