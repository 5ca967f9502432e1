// Stand-ins for outside libraries whose namespaces the game imports without using any of their
// types: UniRx and UniRx.Triggers (Slot/SlotReel.cs), SmartLocalization (Slot/SSPaytable.cs,
// Slot/SSFreespin.cs), Doozy.Engine and Doozy.Engine.Progress (Slot/BCSlot.cs), Candlelight.UI
// (Slot/LFReel.cs), Coffee.UIExtensions (CDealLayer.cs) and UnityEngine.UI.Extensions
// (CMysterySlotListLayer.cs, CPopupLayer.cs); and Unity's UnityEngine.SocialPlatforms
// (CGiftSendTableView.cs). Each namespace holds one internal, empty class,
// only so that it exists.
namespace UniRx
{
    internal static class NamespaceMarker
    {
    }
}

namespace UniRx.Triggers
{
    internal static class NamespaceMarker
    {
    }
}

namespace SmartLocalization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Doozy.Engine
{
    internal static class NamespaceMarker
    {
    }
}

namespace Doozy.Engine.Progress
{
    internal static class NamespaceMarker
    {
    }
}

namespace Candlelight.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Coffee.UIExtensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker
    {
    }
}
