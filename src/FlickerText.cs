/*
 * Animates a floating score label. On enable it drifts the object up by a relative offset and
 * fades the text to transparent black, then destroys the object when the move finishes. Until
 * fadeOffset seconds have passed, Update multiplies the starting color by Perlin noise so the text
 * flickers. All tweens and timing use unscaled time, so the effect keeps running when the
 * timescale is zero.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class FlickerText : MonoBehaviour
{
    #region Variables
    
    #region Public
    public float flickerSpeed = 20f;
    public float minColor = 0.5f;
    public Ease ease = DOTween.defaultEaseType;
    public float duration = 2f;
    public float fadeOffset = 1.5f;
    public Ease fadeEase = DOTween.defaultEaseType;
    public float verticalOffset = 1f;
    #endregion
    #region Private
    private TextMeshPro m_text;
    private Color m_startColor;
    private float m_startTime;
    #endregion
    #endregion

    #region Methods
    #region Unity Functions

    private void Awake()
    {
        m_text = GetComponent<TextMeshPro>();
        // Captured once so each flicker frame scales the original color instead of compounding on
        // the last frame.
        m_startColor = m_text.color;
    }
    #endregion
	#region Public

    public void SetScore(int score)
    {
        m_text.text = string.Format(DataManager.SharedInstance.floatingScoreTextFormat, score);
    }
	#endregion
    #region Private

    private void OnEnable()
    {
        transform.DOMoveY(verticalOffset,duration).SetUpdate(true).SetRelative(true).SetEase(ease).OnComplete(() =>
        {
            Destroy(gameObject);
        });
        // The fade starts after fadeOffset and lasts duration minus fadeOffset; with the defaults
        // it runs from 1.5 s to 2 s, ending with the move.
        m_text.DOColor(new Color(0f, 0f, 0f, 0f), duration - fadeOffset).SetUpdate(true).SetEase(fadeEase).SetDelay(fadeOffset);
        m_startTime = Time.unscaledTime;
    }
    
    private void Update()
    {
        if ((Time.unscaledTime - m_startTime) <= fadeOffset)
        {
            
            // The factor ranges from minColor to 1 and multiplies alpha too; with minColor 0.5 and
            // noise 0.4 the color is scaled by 0.7.
            m_text.color = m_startColor * ((1 - minColor) * Mathf.Clamp01(Mathf.PerlinNoise(Time.unscaledTime * flickerSpeed, 0f)) + minColor);
        }
    }
    #endregion
    #endregion
}
