// Part of the stand-ins for the outside services: joins MainThreadQueue to the engine stand-in's
// frame (StandIn.Engine.AfterLateUpdate), so posted callbacks run on the main thread.
namespace StandInServices
{
    internal static partial class MainThreadQueue
    {
        static partial void HookEngine()
        {
            StandIn.Engine.AfterLateUpdate += RunPending;
        }
    }
}
