// Stand-in hooks of DOTween's update loop in the engine's frame: not the library; only what this game calls.
namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void UpdateTweens() => DG.Tweening.DOTween.Update();
        static partial void ResetTweens() => DG.Tweening.DOTween.tweens.Clear();
    }
}
