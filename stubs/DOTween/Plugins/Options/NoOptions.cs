// Stands in for DOTween's DG.Tweening.Plugins.Options namespace. The game imports it and uses
// none of its option types; this empty options struct (DOTween's NoOptions) gives the namespace
// a type, so the import resolves.
namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }
}
