// Stand-in for UnityEngine's rendering and UI components (Canvas, SpriteRenderer, UI.Button, Events.UnityEvent ...): not the engine; only what this game calls.
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        public Gradient colorGradient;

        public void Clear()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class Button : MonoBehaviour
    {
        /// <summary>
        /// Nothing here invokes onClick when the button is clicked, unlike Unity's Button.
        /// </summary>
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}
