// Stand-in for namespaces the scripts import without using anything from them (UnityEngine.Serialization, .AI, .Playables, .SocialPlatforms(.GameCenter), UnityEditor).
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
namespace UnityEngine.AI { internal static class NamespaceMarker { } }
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class NamespaceMarker { } }
namespace UnityEditor { internal static class NamespaceMarker { } }
