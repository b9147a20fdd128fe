// Stand-in for the UI kit's (NGUI) UILocalize: keeps the label of its object in the current language.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sets the sibling UILabel's text to Localization.Get(key) on Start, on re-enable and on OnLocalize.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;
	private bool _started;

	/// <summary>Enabled instances, which a language change re-localizes.</summary>
	internal static readonly List<UILocalize> s_enabled = new List<UILocalize>();

	private void OnEnable()
	{
		s_enabled.Add(this);
		if (_started)
		{
			Localize();
		}
	}

	private void OnDisable()
	{
		s_enabled.Remove(this);
	}

	private void Start()
	{
		_started = true;
		Localize();
	}

	private void OnLocalize()
	{
		Localize();
	}

	/// <summary>Shows the text of key in the current language; an empty key leaves the label alone.</summary>
	private void Localize()
	{
		UILabel l_label = GetComponent<UILabel>();
		if (l_label != null && !string.IsNullOrEmpty(key))
		{
			l_label.text = Localization.Get(key);
		}
	}
}
