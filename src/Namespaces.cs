// Namespaces that some files name in a `using` line but whose types they do not use. They are
// declared here, empty, so those `using` lines resolve. SytaTo.Scene is left out on purpose: inside
// namespace SytaTo the simple name `Scene` (UnityEngine.SceneManagement.Scene) would then mean the
// namespace.
namespace SytaTo.Common { }
namespace SytaTo.Config { }
namespace SytaTo.Networking { }
namespace SytaTo.PayTable { }
namespace SytaTo.Server { }
namespace SytaTo.SlotNSpin { }
namespace SytaTo.Slot.Net { }
namespace SytaTo.Protocol { }
namespace SytaTo.Util { }
namespace SytaTo.Uni { }
namespace SytaTo.com.Scripts.Slot { }
namespace SytaTo.OBTARO.Constant { }
namespace SYTATO.Protocol { }
namespace OBTARO.Utils { }
namespace template { }
namespace VelbeVex { }
namespace ProtocolPacket { }
namespace Cdk.Util { }
namespace App.Protocols { }
namespace CWebReq { }
namespace Stover.Core { }
