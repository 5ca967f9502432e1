// Stands in for DOTween's getter and setter delegates (DG.Tweening.Core.DOGetter/DOSetter),
// the first two arguments of DOTween.To.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
