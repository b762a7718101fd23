/*
 * Serializable pair of an option type string and its sprite.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ActionOption
{
	public string type;
	public Sprite icon;

	public ActionOption(string _type, Sprite _icon)
	{
		type = _type;
		icon = _icon;
	}
}
