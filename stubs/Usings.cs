// Stand-in for namespaces (and `using static` types) that src/ only names in a `using` line:
// nothing is taken from them. A namespace reaches another assembly only through a type in it, so
// each holds one empty internal marker class.

namespace Decalicious { internal static class NamespaceMarker { } }
namespace EntityStates.ClayBruiser.Weapon { internal static class NamespaceMarker { } }
namespace EntityStates.Merc { internal static class NamespaceMarker { } }
namespace EntityStates.Quail { internal static class NamespaceMarker { } }
namespace EntityStates.VagrantMonster { internal static class NamespaceMarker { } }
namespace HG { internal static class NamespaceMarker { } }
namespace HarmonyLib { internal static class NamespaceMarker { } }
namespace Mono.Cecil.Cil { internal static class NamespaceMarker { } }
namespace MonoMod.Cil { internal static class NamespaceMarker { } }
namespace R2API.AddressReferencedAssets { internal static class NamespaceMarker { } }
namespace Rewired.UI.ControlMapper { internal static class NamespaceMarker { } }
namespace RoR2.CharacterAI { internal static class NamespaceMarker { } }
namespace RoR2.ConVar { internal static class NamespaceMarker { } }
namespace RoR2.ExpansionManagement { internal static class NamespaceMarker { } }
namespace RoR2.Hologram { internal static class NamespaceMarker { } }
namespace RoR2.HudOverlay { internal static class NamespaceMarker { } }
namespace RoR2.Networking { internal static class NamespaceMarker { } }
namespace RoR2.Orbs { internal static class NamespaceMarker { } }
namespace Unity { internal static class NamespaceMarker { } }
namespace UnityEngine.AI { internal static class NamespaceMarker { } }
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
namespace UnityEngine.PlayerLoop { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering.PostProcessing { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }

namespace Rewired
{
    public static class InputMapper { }
}

namespace RoR2
{
    public static class BaseWarCryOnHitAuraIndicatorController { }
    public static class SurvivorIconController { }
}

namespace UnityEngine
{
    /// <summary>
    /// Unity's GraphicsBuffer is an instantiable class with constructors and buffer methods; this
    /// stub is an empty static class, so nothing here can create or use one.
    /// </summary>
    public static class GraphicsBuffer { }
}
