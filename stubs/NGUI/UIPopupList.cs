// Stand-in for the UI kit's (NGUI) UIPopupList: a list of choices with one selected.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Choice list; a change of value sends functionName(value) to eventReceiver.</summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	private string _selection;

	public void AddItem(string p_text)
	{
		items.Add(p_text);
	}

	public string value
	{
		get { return _selection; }
		set
		{
			if (_selection != value)
			{
				_selection = value;
				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				{
					eventReceiver.SendMessage(functionName, _selection, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
