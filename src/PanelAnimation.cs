/*
 * Plays configurable show and hide tween sequences on a panel and its child objects, and puts them
 * back in their starting poses before each show. OnRouteWillBeLoaded records, once, the local
 * transform, anchored position and CanvasGroup alpha of every object that the show and hide lists
 * animate, then writes that record back. OnRouteLoad and OnRouteUnLoad run Animate with the show
 * or hide settings. Animate starts one RunAnimation per entry, either waiting for each in turn or
 * starting them together. The coroutines share the target, component and tween fields, which hold
 * meaningful values only while a sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Ensures this object has a CanvasGroup, which Fade entries tween when they fall back to this
/// object as their target.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class PanelAnimation : MonoBehaviour
{
	#region Variables
	#region Public
	public AnimationSettings showSettings;
	public AnimationSettings hideSettings;
	#endregion
	#region Private

	/// <summary>
	/// Snapshot of one animated object's local position, rotation and scale, plus its anchored
	/// position and alpha when it has a RectTransform or CanvasGroup; fields for a missing
	/// component keep their default values.
	/// </summary>
	private class AnimatedObjectState
	{
		public GameObject target;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public Vector2 anchoredPosition;
		public float alpha;
	}
	
	private CanvasGroup m_cg;
	private Route m_route;
	private RectTransform m_rect;
	private Transform m_transform;
	private bool m_initialStateSaved;
	private AnimatedObjectState m_aos;
	/// <summary>
	/// Snapshots are stored with all show entries first, then hide entries, and an object animated
	/// by several entries gets one snapshot per entry.
	/// </summary>
	private List<AnimatedObjectState> m_animationState = new List<AnimatedObjectState>();
	private int m_stateCounter;
	private AnimatedObjectState m_tempAos;
	private int m_counter;
	private GameObject m_target;
	/// <summary>
	/// Together with m_prevAnimationType this is the key of the last completed RunAnimation; when
	/// the next entry has the same target and type, the components found by that run are reused
	/// instead of looked up again.
	/// </summary>
	private GameObject m_prevAnimationTarget;
	private AnimationSettingType m_prevAnimationType;
	private GameObject m_animationTarget;
	private TweenParams m_params;
	private Tweener m_tween;
	#endregion
	#endregion
	#region Methods
	#region Unity Functions
	
	private void Awake()
	{
		InitComponents();
	}

	private void InitComponents()
	{
		m_route = GetComponent<Route>();
	}

	/// <summary>
	/// Save runs before restore, so the first call records the pose as authored and every later
	/// call only restores it; a panel moved or faded by its hide tween therefore starts its next
	/// show from the original pose.
	/// </summary>
	public void OnRouteWillBeLoaded()
	{
		SaveInitialState();
		
		LoadInitialState();
	}
	private void OnRouteLoad()
	{
		StartCoroutine(AnimateLoad());
	}

	private IEnumerator AnimateLoad()
	{
		yield return StartCoroutine(Animate(showSettings));
	}

	private void OnRouteWillBeUnLoaded()
	{
		
	}
	
	private void OnRouteUnLoad()
	{
		// The hide coroutine is kept on the Route's WaitBeforeUnload field rather than only
		// started.
		m_route.WaitBeforeUnload = StartCoroutine(AnimateUnload());
	}

	public void OnRouteUnLoaded()
	{
		
	}
	#endregion
	#region Private

	private void SaveInitialState()
	{
		// The snapshot is taken once per component instance, so later calls never overwrite it
		// with a pose left behind by an animation.
		if (m_initialStateSaved) return;

		m_initialStateSaved = true;
		
		if (showSettings.hasAnimations)
		{
			// Target resolution used throughout: the entry's own target, else the settings'
			// target, else this GameObject.
			if (showSettings.target == null)
			{
				m_target = gameObject;
			}
			else
			{
				m_target = showSettings.target;
			}
			
			foreach (AnimationSetting setting in showSettings.animations)
			{
				if (setting.target == null)
				{
					m_animationTarget = m_target;
				}
				else
				{
					m_animationTarget = setting.target;
				}
				
				m_aos = new AnimatedObjectState();
				m_aos.target = m_animationTarget;
				m_aos.position = m_animationTarget.transform.localPosition;
				m_aos.rotation = m_animationTarget.transform.localRotation;
				m_aos.scale = m_animationTarget.transform.localScale;

				// Anchored position is recorded separately because for a RectTransform it depends
				// on the anchors as well as on localPosition.
				m_rect = m_animationTarget.GetComponent<RectTransform>();
				if (m_rect != null)
				{
					m_aos.anchoredPosition = m_rect.anchoredPosition;
				}
				
				m_cg = m_animationTarget.GetComponent<CanvasGroup>();
				if (m_cg != null)
				{
					m_aos.alpha = m_cg.alpha;
				}
				
				m_animationState.Add(m_aos);
			}
		}
		
		if (hideSettings.hasAnimations)
		{
			if (hideSettings.target == null)
			{
				m_target = gameObject;
			}
			else
			{
				m_target = hideSettings.target;
			}
			
			foreach (AnimationSetting setting in hideSettings.animations)
			{
				if (setting.target == null)
				{
					m_animationTarget = m_target;
				}
				else
				{
					m_animationTarget = setting.target;
				}
				
				m_aos = new AnimatedObjectState();
				m_aos.target = m_animationTarget;
				m_aos.position = m_animationTarget.transform.localPosition;
				m_aos.rotation = m_animationTarget.transform.localRotation;
				m_aos.scale = m_animationTarget.transform.localScale;
				
				m_rect = m_animationTarget.GetComponent<RectTransform>();
				if (m_rect != null)
				{
					m_aos.anchoredPosition = m_rect.anchoredPosition;
				}
				
				m_cg = m_animationTarget.GetComponent<CanvasGroup>();
				if (m_cg != null)
				{
					m_aos.alpha = m_cg.alpha;
				}
				
				m_animationState.Add(m_aos);
			}
		}
		
		m_aos = null;
		m_rect = null;
		m_cg = null;
		m_target = null;
		m_animationTarget = null;
	}

	private void LoadInitialState()
	{
		m_stateCounter = 0;
		
		// Snapshots are applied in list order, and anchoredPosition is written after
		// localPosition, so for UI objects the anchored value is the one that holds.
		while (m_stateCounter < m_animationState.Count)
		{
			m_tempAos = m_animationState[m_stateCounter];
			m_tempAos.target.transform.localPosition = m_tempAos.position;
			m_tempAos.target.transform.localRotation = m_tempAos.rotation;
			m_tempAos.target.transform.localScale = m_tempAos.scale;
			
			m_rect = m_tempAos.target.GetComponent<RectTransform>();
			if (m_rect != null)
			{
				m_rect.anchoredPosition = m_tempAos.anchoredPosition;
			}
				
			m_cg = m_tempAos.target.GetComponent<CanvasGroup>();
			if (m_cg != null)
			{
				m_cg.alpha = m_tempAos.alpha;
			}

			m_stateCounter++;
		}

		m_rect = null;
		m_cg = null;
	}

	private IEnumerator AnimateUnload()
	{
		yield return StartCoroutine(Animate(hideSettings));
	}

	private IEnumerator Animate(AnimationSettings settings)
	{
		// Settings without animations finish at once but still clear the shared target fields
		// below.
		if (settings.hasAnimations)
		{
			if (settings.target == null)
			{
				m_target = gameObject;
			}
			else
			{
				m_target = settings.target;
			}
			
			m_counter = 0;
			
			while (m_counter < settings.animations.Count)
			{
				// In serial mode each entry is awaited until its tween completes; otherwise all
				// entries start in the same frame.
				if (settings.runSerial)
				{
					yield return StartCoroutine(RunAnimation(settings.animations[m_counter], settings.ignoreTimescale));
				}
				else
				{
					StartCoroutine(RunAnimation(settings.animations[m_counter], settings.ignoreTimescale));
				}

				m_counter++;
			}

			// In parallel mode the wait is fullDuration, not the longest tween: with entries
			// lasting 0.3 and 0.8 seconds and fullDuration 0.5, Animate ends after 0.5 seconds
			// while the second tween is still playing.
			if (!settings.runSerial)
			{
				if (settings.ignoreTimescale)
				{
					yield return new WaitForSecondsRealtime(settings.fullDuration);
				}
				else
				{
					yield return new WaitForSeconds(settings.fullDuration);
				}
			}
		}

		m_prevAnimationTarget = null;
		m_animationTarget = null;
		m_target = null;
	}

	private IEnumerator RunAnimation(AnimationSetting setting, bool ignoreTimescale)
	{
		// One TweenParams object is reused and cleared on each call, so no setting carries over
		// from the previous entry.
		if (m_params == null)
		{
			m_params = new TweenParams();
		}
		else
		{
			m_params.Clear();	
		}

		if (setting.target == null)
		{
			m_animationTarget = m_target;
		}
		else
		{
			m_animationTarget = setting.target;
		}
		
		// Fade only fetches the CanvasGroup. Other types prefer the RectTransform and fall back to
		// the plain Transform only when there is none, leaving m_rect null so the tween calls
		// below take their Transform branches.
		if (m_prevAnimationTarget != m_animationTarget || m_prevAnimationType != setting.type)
		{
			if (setting.type == AnimationSettingType.Fade)
			{
				m_cg = m_animationTarget.GetComponent<CanvasGroup>();
			}
			else
			{
				m_rect = m_animationTarget.GetComponent<RectTransform>();
				if (m_rect == null)
				{
					m_transform = m_animationTarget.GetComponent<Transform>();
				}
			}
		}

		
		// With useTweenEase a built-in ease with overshoot or amplitude and period is used;
		// otherwise the AnimationCurve shapes the tween.
		if (setting.useTweenEase)
		{
			m_params.SetEase(setting.ease, setting.overshootOrAmplitude, setting.period);
		}
		else
		{
			m_params.SetEase(setting.curve);
		}

		// SetUpdate(true) runs the tween on unscaled time, matching the realtime wait in Animate;
		// relative makes the value an offset from the current one.
		m_params.SetDelay(setting.delay).SetRelative(setting.relative).SetUpdate(ignoreTimescale);
		
		switch (setting.type)
		{
			case AnimationSettingType.Fade:
				// From reverses direction: the object jumps to the given value and tweens back to
				// its current one, treating the value as an offset when relative is set.
				if (setting.from)
				{
					m_tween = m_cg.DOFade(setting.value, setting.duration).SetAs(m_params).From(setting.relative);
				}
				else
				{
					m_tween = m_cg.DOFade(setting.value, setting.duration).SetAs(m_params);
				}
				break;
			// Without a RectTransform, DOMove changes the world position, not the local position
			// recorded in the snapshot.
			case AnimationSettingType.Move:
				if (setting.from)
				{
					if (m_rect != null)
					{
						m_tween = m_rect.DOAnchorPos(setting.position, setting.duration).SetAs(m_params).From(setting.relative);
					}
					else
					{
						m_tween = m_transform.DOMove(setting.position, setting.duration).SetAs(m_params).From(setting.relative);
					}
				}
				else
				{
					if (m_rect != null)
					{
						m_tween = m_rect.DOAnchorPos(setting.position, setting.duration).SetAs(m_params);
					}
					else
					{
						m_tween = m_transform.DOMove(setting.position, setting.duration).SetAs(m_params);
					}
				}
				break;
			case AnimationSettingType.Rotate:
				if (setting.from)
				{
					if (m_rect != null)
					{
						m_tween = m_rect.DORotate(setting.rotation, setting.duration).SetAs(m_params).From(setting.relative);
					}
					else
					{
						m_tween = m_transform.DORotate(setting.rotation, setting.duration).SetAs(m_params).From(setting.relative);
					}
				}
				else
				{
					if (m_rect != null)
					{
						m_tween = m_rect.DORotate(setting.rotation, setting.duration).SetAs(m_params);
					}
					else
					{
						m_tween = m_transform.DORotate(setting.rotation, setting.duration).SetAs(m_params);
					}
				}
				break;
			case AnimationSettingType.Scale:
				if (setting.from)
				{
					if (m_rect != null)
					{
						m_tween = m_rect.DOScale(setting.scale, setting.duration).SetAs(m_params).From(setting.relative);
					}
					else
					{
						m_tween = m_transform.DOScale(setting.scale, setting.duration).SetAs(m_params).From(setting.relative);
					}
				}
				else
				{
					if (m_rect != null)
					{
						m_tween = m_rect.DOScale(setting.scale, setting.duration).SetAs(m_params);
					}
					else
					{
						m_tween = m_transform.DOScale(setting.scale, setting.duration).SetAs(m_params);
					}
				}
				break;
		}

		// Waiting for completion here is what lets serial mode in Animate hold each entry until
		// its tween ends.
		yield return m_tween.WaitForCompletion();

		// The cache key is set only after the tween completes.
		m_prevAnimationTarget = m_animationTarget;
		m_prevAnimationType = setting.type;
		m_animationTarget = null;
	}
	#endregion
	#endregion
}
