/*
 * Holds serializable animation data edited in the inspector. An AnimationSettings groups
 * AnimationSetting entries under a shared default target, timescale option and serial or parallel
 * mode. Each entry describes one fade, move, rotate or scale tween, eased either by a DOTween ease
 * or a custom curve. The ShowIf and HideIf attributes only control which fields the inspector
 * displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class AnimationSettings
{
	[Tooltip("This is the default target for all animations. If target is null, it will be run on the object containing the animation")]
	public GameObject target;
	public bool ignoreTimescale;
	[Tooltip("Run animations one after another in a line")]
	public bool runSerial;
	public List<AnimationSetting> animations = new List<AnimationSetting>();
	
	public bool hasAnimations
	{
		// This check is null-safe, whereas fullDuration expects a non-null list.
		get { return animations != null && animations.Count > 0; }
	}
	
	public float fullDuration
	{
		get
		{
			// In serial mode every delay plus duration adds up, so entries (0.2 delay, 1 s) and
			// (0, 0.5 s) give 1.7. In parallel the longest wins, 1.2. An empty list gives 0.
			if (animations.Count > 0)
			{
				if (runSerial)
				{
					return animations.Sum(a => a.delay + a.duration);
				}
				else
				{
					return animations.Max(a => a.delay + a.duration);	
				}
			}

			return 0;
		}
	}
}

[Serializable]
public class AnimationSetting
{
	public string name = "NEW ANIMATION";
	public AnimationSettingType type;
	[Tooltip("If false: tweens will tween TO a value, if true: tweens go FROM a value")]
	public bool from;
	[ShowIf("type", AnimationSettingType.Move)]
	public Vector3 position;
	[ShowIf("type", AnimationSettingType.Rotate)]
	public Vector3 rotation;
	[ShowIf("type", AnimationSettingType.Scale)]
	public Vector3 scale;
	/// <summary>
	/// The single value a Fade entry tweens to or from, shown only for that type.
	/// </summary>
	[ShowIf("type", AnimationSettingType.Fade)]
	public float value;
	public float duration;
	public float delay;
	[Tooltip("If relative is TRUE, we will add the start value to each value in the animation")]
	public bool relative = true;
	public bool useTweenEase = true;
	[ShowIf("useTweenEase")]
	public Ease ease = DOTween.defaultEaseType;
	[ShowIf("useTweenEase")]
	public float overshootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
	[ShowIf("useTweenEase")]
	public float period = DOTween.defaultEasePeriod;
	[HideIf("useTweenEase")]
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0,0), new Keyframe(1, 1));
	[Tooltip("If target is null, the target will be the parent AnimationSettings target")]
	public GameObject target;
}

public enum AnimationSettingType
{
	Fade,
	Move,
	Rotate,
	Scale
}
