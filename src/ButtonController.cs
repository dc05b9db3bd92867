using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonController : MonoBehaviour 
{
	private GameController gameController;
	private RectTransform buttonTransform;
	private Vector2 startPosition;
	private int slotID;
	private bool isPlaced;

	// Use this for initialization
	void Start () 
	{
		gameController = GameObject.Find ("GameController").GetComponent<GameController> ();
		buttonTransform = GetComponent<RectTransform> ();
		startPosition = buttonTransform.anchoredPosition;
	}

	public void OnClick()
	{
		//Nothing while the game is busy
		if (!gameController.buttonInteractable)
		{
			return;
		}
		if (isPlaced)
		{
			backToPosition ();
		}
		else if (gameController.answeredLetter < gameController.answerLength)
		{
			RevealLetter ();
		}
	}

	public void RevealLetter()
	{
		//Move into the first free slot, freeing the slot it stood in, then add the letter
		string letter = GetComponentInChildren<Text> ().text;
		int oldSlotID = slotID;
		buttonTransform.anchoredPosition = gameController.GetTargetPosition (buttonTransform, letter);
		slotID = GameController.currentLetterCount;
		if (isPlaced)
		{
			gameController.RemoveFromList (oldSlotID);
		}
		isPlaced = true;
		gameController.AddText (letter);
	}

	public void backToPosition()
	{
		buttonTransform.anchoredPosition = startPosition;
		isPlaced = false;
		gameController.RemoveFromList (slotID);
	}
}
