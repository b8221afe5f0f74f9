// Stand-in for Unity's post-processing package: not the package; only what this game calls.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1;
    }
}
