// Stand-in for the UI kit's (NGUI) UITweener: the base of the tweens, run over frames.
using UnityEngine;

/// <summary>
/// Tween component: after delay, runs over duration seconds of game time (Time.deltaTime), then
/// disables itself and sends callWhenFinished(this tweener) to eventReceiver.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public GameObject eventReceiver;
	public string callWhenFinished;
	private float _elapsed;

	/// <summary>Shows the tween at p_factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float p_factor, bool p_isFinished);

	/// <summary>Takes the current value as the start of the tween.</summary>
	protected abstract void SetStartToCurrentValue();

	private void Update()
	{
		_elapsed += Time.deltaTime;
		if (_elapsed < delay)
		{
			return;
		}
		float l_factor = duration > 0f ? Mathf.Clamp01((_elapsed - delay) / duration) : 1f;
		OnUpdate(l_factor, l_factor >= 1f);
		if (l_factor >= 1f)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>Reuses or adds the T tween of p_go and restarts it from the current value, with no receiver.</summary>
	public static T Begin<T>(GameObject p_go, float p_duration, float p_delay = 0f) where T : UITweener
	{
		T l_tween = p_go.GetComponent<T>();
		if (l_tween == null)
		{
			l_tween = p_go.AddComponent<T>();
		}
		l_tween.SetStartToCurrentValue();
		l_tween.duration = p_duration;
		l_tween.delay = p_delay;
		l_tween._elapsed = 0f;
		l_tween.eventReceiver = null;
		l_tween.callWhenFinished = null;
		l_tween.enabled = true;
		return l_tween;
	}
}
