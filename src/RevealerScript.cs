/*
 * A tap with reveals left spends one through GameController, drops this block from
 * revealerContainer and destroys it; RemoveButton destroys it after a delay.
 */
using UnityEngine;
using System.Collections;

public class RevealerScript : MonoBehaviour 
{
	public void OnClick()
	{
		//Spend one reveal to remove this block
		if (GameController.revealNumber > 0)
		{
			GameObject.Find ("GameController").GetComponent<GameController> ().UpdateRevealNumber (-1);
			GameController.revealerContainer.Remove (gameObject);
			Destroy (gameObject);
		}
	}

	public void RemoveButton(float delayTime)
	{
		Destroy (gameObject, delayTime);
	}
}
