// Stand-in for game server namespaces that the plug-in imports but takes nothing from: one anchor type each.
namespace Eco.Core.Controller { public static class NamespaceAnchor { } }
namespace Eco.Core.Systems { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Environment { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Housing { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Minimap { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Occupancy { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Properties { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Systems.Tooltip { public static class NamespaceAnchor { } }
namespace Eco.Gameplay.Systems.Unlock { public static class NamespaceAnchor { } }
namespace Eco.Shared.Events { public static class NamespaceAnchor { } }
namespace Eco.Shared.Operations.Models { public static class NamespaceAnchor { } }
namespace Eco.Simulation.Types { public static class NamespaceAnchor { } }
namespace Eco.World.Blocks { public static class NamespaceAnchor { } }
