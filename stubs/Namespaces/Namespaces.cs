// Stand-in declarations of outside namespaces that the game only imports and never uses (libraries not rebuilt; see README).
// A namespace from another assembly must hold a type for `using` to compile, so each gets one internal anchor.
namespace XLua { internal static class NamespaceAnchor { } }
namespace Spine.Unity { internal static class NamespaceAnchor { } }
namespace Spine.Unity.Examples { internal static class NamespaceAnchor { } }
namespace Shapes { internal static class NamespaceAnchor { } }
namespace Coffee.UIEffects { internal static class NamespaceAnchor { } }
namespace Coffee.UIExtensions { internal static class NamespaceAnchor { } }
namespace TMPro { internal static class NamespaceAnchor { } }
namespace Pathfinding { internal static class NamespaceAnchor { } }
namespace Obi { internal static class NamespaceAnchor { } }
namespace NaughtyAttributes { internal static class NamespaceAnchor { } }
namespace MoreMountains.Tools { internal static class NamespaceAnchor { } }
namespace UnityEngine.Localization.Settings { internal static class NamespaceAnchor { } }
namespace UnityEngine.Localization.Tables { internal static class NamespaceAnchor { } }
namespace UnityEngine.Analytics { internal static class NamespaceAnchor { } }
namespace UnityEngine.Networking { internal static class NamespaceAnchor { } }
namespace UnityEngine.Playables { internal static class NamespaceAnchor { } }
namespace UnityEngine.Animations { internal static class NamespaceAnchor { } }
namespace UnityEngine.Audio { internal static class NamespaceAnchor { } }
namespace UnityEngine.Serialization { internal static class NamespaceAnchor { } }
namespace UnityEngine.Experimental.PlayerLoop { internal static class NamespaceAnchor { } }
