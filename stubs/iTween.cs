// Stand-in for iTween: every tween completes at once.
using System.Collections;
using UnityEngine;

public static class iTween
{
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	// Sends onUpdate with the end value to onUpdateTarget
	public static void ValueTo(GameObject target, Hashtable args)
	{
		((GameObject)args["onUpdateTarget"]).SendMessage((string)args["onUpdate"], args["to"]);
	}

	// Moves the object by y, then sends onComplete to onCompleteTarget
	public static void MoveBy(GameObject target, Hashtable args)
	{
		RectTransform rect = target.GetComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + (float)args["y"]);
		((GameObject)args["onCompleteTarget"]).SendMessage((string)args["onComplete"]);
	}
}
