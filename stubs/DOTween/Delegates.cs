// Stand-in for DOTween's delegates: TweenCallback and the DG.Tweening.Core getter/setter pair that DOTween.To takes.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}
