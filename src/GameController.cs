/*
 * Runs one word-guessing level at a time and moves between levels. Start loads the "Data/answers"
 * JSON text, reads the saved level and calls StartLevel, which fills the letter buttons, lays out
 * one blank per answer letter, covers the picture with a 4x4 grid of revealer blocks and loads the
 * level's image. Placing a letter goes through GetTargetPosition then AddText, and removing one
 * goes through RemoveFromList. When every blank is filled, AddText compares the word with the
 * answer; a match leads to RemoveRevealer, WaitBeforeMenu and then the score or end menu. Hints
 * spend coins through MenuManager, and revealNumber stays static between levels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour 
{
	public int currentLevel;
	public int answeredLetter;

	public GameObject scoreContainer, scoreBody, endMenuContainer, endMenuBody;
	public GameObject quizContainer, adContainer;
	public GameObject[] letterButton;
	public int suggestionNumber = 10, boxConstant = 90;
	public GameObject nextLevelButton, spriteImage;
	public RectTransform[] blankButtonObject;
	public GameObject blankObject, revealerObject, scoreAnswerObject;

	/// <summary>
	/// One WordContainer per answer letter, in left-to-right order; index i is the blank for answer
	/// letter i.
	/// </summary>
	public List<WordContainer> blankContainers;
	public static List<GameObject> revealerContainer;

	public Text levelText, revealLeftText, coinText;
	private Text buttonText;
	private ChartboostEdit ce;
	private AdManager ads;

	private string answer;
	public int answerLength;
	public bool buttonInteractable;
	private bool revealStarted;
	private int revealCount;
	private string jsonString;
	public static int revealNumber;
	private int totalLevel, currentSpriteNumber;

	private char[] answerLetter;
	/// <summary>
	/// Letter per button slot; null marks a slot that is still free while ReadySuggestion fills it.
	/// </summary>
	private char?[] suggestedLetter;
	/// <summary>
	/// answerPosition[i] is the button slot holding answer letter i; extraLetterPosition holds the
	/// slots given filler letters.
	/// </summary>
	private List<int> answerPosition, extraLetterPosition;
	private List<GameObject> answerObjectList;

	public static int currentLetterCount;
	private string estimatedWord;
	/// <summary>
	/// Maps each uppercase letter to whether it already sits on a button, so filler letters never
	/// repeat an answer letter or each other.
	/// </summary>
	private Hashtable alphabet;
	private char[] alphabetArray;
	private bool revealingWord;

	/// <summary>
	/// One blank slot: its own position, plus the letter button and text placed on it, or null
	/// while empty.
	/// </summary>
	public class WordContainer
	{
		public RectTransform emptyButtonTransform;
		public RectTransform targetButtonTransform;
		public bool inUse;
		public string buttonText;

		public WordContainer(RectTransform blankButton)
		{
			emptyButtonTransform = blankButton;
			targetButtonTransform = null;
			buttonText = null;
			inUse = false;
		}
	}

	// Use this for initialization
	void Start () 
	{
		// The JSON is read once; ProcessData parses it again for each level.
		TextAsset textAsset = (TextAsset) Resources.Load ("Data/answers", typeof(TextAsset)); 
		ce = adContainer.GetComponent<ChartboostEdit>();
		ads = adContainer.GetComponent<AdManager>();
		ads.ShowFullScreen();
		revealNumber = 0;
		jsonString = textAsset.text;
		alphabet = new Hashtable();
		alphabetArray = new char[26];

		blankContainers = new List<WordContainer> ();
		answerPosition = new List<int>();
		extraLetterPosition = new List<int>();
		revealerContainer = new List<GameObject>();
		answerObjectList = new List<GameObject>();

		currentLevel = PlayerPrefs.GetInt ("currentLevel");
		// The saved level is zero-based and is written back by SetLevel.
		StartLevel (currentLevel);
	}

	// Update is called once per frame
	void Update () 
	{
		//Start Revealing Letter-by-Letter
		if (revealStarted && buttonInteractable)
		{
			// Runs once per frame only while the buttons are free, so a whole-word reveal places
			// one letter at a time.
			RevealCounter();
		}
	}

	private void StartLevel(int loadLevel)
	{
		currentLevel = loadLevel;
		//adjust the reveal count, 0 backtracking
		UpdateRevealNumber (0 - revealNumber);

		//SetLevel
		SetLevel (currentLevel);

		// Extract data from the answers resource, stored in jsonString
		ProcessData();

		//Clear the hash init
		initHashtable();

		// A fresh array leaves every slot null, so ReadySuggestion can see which ones are free.
		suggestedLetter = new char?[suggestionNumber];
		ReadySuggestion ();
		PlaceWordSpace();
		PlaceRevealer ();

		//Start interaction
		buttonInteractable = true;
		// Allows one whole-word reveal again on the new level.
		revealingWord = false;

		//Load image based on level
		LoadImage(loadLevel);

		//reset word estimation count
		currentLetterCount = 0;
		estimatedWord = string.Empty;
		answeredLetter = 0;
	}

	private void ProcessData()
	{
		// Expects "total_level" and a "book" array whose entries have "answer" and "reveal"; a
		// value that fails to parse becomes 0.
		var jsonData = LitJson.JsonMapper.ToObject (jsonString);

		string totalLevelString = jsonData["total_level"].ToString();
		int.TryParse (totalLevelString, out totalLevel);
		answer = jsonData ["book"] [currentLevel] ["answer"].ToString ();
		// Upper case matches the A–Z table and the upper-case comparison in AddText.
		answer = answer.ToUpper ();

		string revealString = jsonData ["book"][currentLevel]["reveal"].ToString();
		int parseRevealString = 0;
		int.TryParse (revealString, out parseRevealString);
		UpdateRevealNumber (parseRevealString);

		answerLength = answer.Length;
		answerLetter = new char[answerLength];
	}

	/// <summary>
	/// Revealer blocks sit in columns i and rows j 100 units apart: x from -150 to 150, y from 150
	/// to -150, 16 blocks in all.
	/// </summary>
	private void PlaceRevealer()
	{
		//Sprite Area from X: -175 --> 175 || Y: 175 --> -175 || Have to fill 16 Spaces
		Vector2 placingPosition = new Vector2 (-150, 150);
		for (int i = 0; i < 4; i++) 
		{
			for (int j = 0; j < 4; j++) 
			{
				GameObject newObject = Instantiate (revealerObject, Vector3.zero, Quaternion.identity) as GameObject;
				newObject.transform.SetParent(spriteImage.transform);
				newObject.transform.localScale = new Vector3(1,1,1);
				Vector2 targetPosition = new Vector2(placingPosition.x + i*100, placingPosition.y - j * 100);
				newObject.GetComponent<RectTransform>().anchoredPosition = targetPosition;
				revealerContainer.Add(newObject);
			}
		}
	}

	/// <summary>
	/// Each sprite sheet holds 25 level images, e.g. level 53 uses Sprite_2, image 3.
	/// </summary>
	private void LoadImage(int loadLevel)
	{
		//Load images sprite resources
		int spriteNumber = loadLevel / 25;
		int levelNumber = loadLevel % 25;

		Sprite[] imageSprite = Resources.LoadAll<Sprite> ("Sprites/Sprite_" + spriteNumber); 
		Image spriteRenderer = spriteImage.GetComponent<Image>();
		spriteRenderer.sprite = imageSprite [levelNumber];

	}

	/// <summary>
	/// Each answer letter goes to a random free slot, retrying until one is free; duplicate letters
	/// get separate slots. Slots still empty then get random letters not yet marked in the alphabet
	/// table, and every button gets its text and is made clickable again.
	/// </summary>
	private void ReadySuggestion ()
	{
		//Learn all the Letters
		int count = 0;
		answerPosition.Clear ();
		extraLetterPosition.Clear ();
		foreach (char letter in answer) 
		{
			//Store all the answer letter
			answerLetter[count] = letter;

			//Put all the letters in the button
			bool isSearching = true;
			while (isSearching)
			{
				//generate a random position
				int position = (int)Random.Range(0.0f, 13.99f);
				if (!suggestedLetter[position].HasValue)
				{
					suggestedLetter[position] = letter;
					answerPosition.Add (position);
					alphabet [letter] = true;
					isSearching = false;
				}
			}
			count++;
		}

		//Get Other Letters
		count = 0;
		while (count < suggestionNumber) 
		{
			if (!suggestedLetter[count].HasValue)
			{
				bool isSearching = true;
				while (isSearching)
				{
					// The float range cast to int gives 0 to 25, so any of the 26 letters can be
					// drawn.
					int position = (int)Random.Range(0.0f, 25.9f);
					char newLetter = alphabetArray[position];
					bool isUsed = (bool) alphabet[newLetter];
					if (!isUsed)
					{
						suggestedLetter[count] = newLetter;
						extraLetterPosition.Add(count);
						alphabet[newLetter] = true;
						isSearching = false;
					}
				}
			}

			//Change the text
			buttonText = letterButton[count].GetComponentInChildren<Text>();
			buttonText.text = suggestedLetter[count].ToString();

			if (!letterButton[count].GetComponent<Button>().interactable) 
			{
				letterButton[count].GetComponent<Button>().interactable = true;
			}

			count++;
		}
	}

	/// <summary>
	/// Centres the row of blanks on x = 0: with boxConstant 90 and 4 letters the start is 45 - 180
	/// = -135, giving -135, -45, 45, 135.
	/// </summary>
	private void PlaceWordSpace ()
	{
		//compute the starting position of the word space
		float distance = boxConstant / 2f - boxConstant * (answerLength / 2.0f);
		blankContainers.Clear ();

		//Activate the required one
		for (int i = 0; i < blankButtonObject.Length; i++) 
		{
			//change the position
			Vector2 constructedPos = new Vector2(distance, -200);
			blankButtonObject[i].anchoredPosition = constructedPos;
			blankButtonObject[i].gameObject.SetActive(true);
			if (i < answerLength)
			{
				// Only the first answerLength blanks get containers; later blanks are still moved
				// but then hidden.
				blankContainers.Add(new WordContainer(blankButtonObject[i]));
			}
			else 
			{
				blankButtonObject[i].gameObject.SetActive(false);
			}

			//increment position
			distance += boxConstant;
		}
	}

	/// <summary>
	/// Rebuilds the table with every letter marked unused and fills alphabetArray with A to Z in
	/// order.
	/// </summary>
	private void initHashtable()
	{
		//clear the hashtable
		alphabet.Clear ();

		//Fill the Hashtable again
		int count = 0;
		for (char c = 'A'; c <= 'Z'; c++) 
		{
			alphabet.Add(c, false);
			alphabetArray[count] = c;
			count++;
		}
	}

	/// <summary>
	/// Books the leftmost empty blank for the placed button and returns that blank's position.
	/// Clicks are blocked until AddText sets buttonInteractable back to true.
	/// </summary>
	public Vector2 GetTargetPosition(RectTransform targetButton, string currentText)
	{
		UpdateLetterCount ();
		buttonInteractable = false;
		Vector2 targetPosition = blankContainers [currentLetterCount].emptyButtonTransform.anchoredPosition;
		blankContainers [currentLetterCount].inUse = true;
		blankContainers [currentLetterCount].targetButtonTransform = targetButton;
		blankContainers [currentLetterCount].buttonText = currentText;
		return targetPosition;
	}
	
	/// <summary>
	/// Picks the first blank not in use, so a gap left by a removed letter fills first; if none is
	/// free the previous value stays.
	/// </summary>
	public void UpdateLetterCount()
	{
		for (int i = 0; i < blankContainers.Count; i++) 
		{
			if (blankContainers[i].inUse == false)
			{
				currentLetterCount = i;
				break;
			}
		}
	}

	/// <summary>
	/// listID is the blank's index; the placed-letter count drops by one.
	/// </summary>
	public void RemoveFromList(int listID)
	{
		blankContainers [listID].inUse = false;
		blankContainers [listID].targetButtonTransform = null;
		blankContainers [listID].buttonText = null;
		answeredLetter -= 1;
	}

	/// <summary>
	/// Counts a placed letter. When all blanks are full, joins their texts in order and compares
	/// them with the answer. A wrong word sends the buttons back after 0.5 s and clears the guess;
	/// a right one removes the revealers and sends them back after 2.5 s.
	/// </summary>
	public void AddText(string clickedText)
	{
		//Change GameController Status
		buttonInteractable = true;
		answeredLetter += 1;

		//If all letters are placed, check for the correct answer
		if (answeredLetter == answerLength) 
		{
			//Create estimated word
			for (int i = 0; i < answerLength; i++)
			{
				estimatedWord += blankContainers[i].buttonText;
			}

			//Send Message
			if (estimatedWord == answer)
			{
				RemoveRevealer();
				StartCoroutine(ReturnButtons(2.5f));
				buttonInteractable = false;
			}
			else 
			{
				StartCoroutine(ReturnButtons(0.5f));
				buttonInteractable = false;
				currentLetterCount = 0;
				estimatedWord = string.Empty;
			}
		}
	}

	/// <summary>
	/// Costs 30 coins, or nothing during a whole-word reveal. It reveals the button holding the
	/// correct letter for the leftmost empty blank, via answerPosition.
	/// </summary>
	public void RevealOneWord(float animDuration)
	{
		if (MenuManager.currentCoin > 29 || revealStarted)
		{
			if (answeredLetter < answerLength && buttonInteractable)
			{
				UpdateLetterCount();
				int buttonId = answerPosition[currentLetterCount];
				letterButton[buttonId].GetComponent<ButtonController>().RevealLetter();
				if (!revealStarted)
				{
					GameObject.Find("MenuManager").GetComponent<MenuManager>().ChangeCoin(-30);
				}
			}
		}
	}

	/// <summary>
	/// Needs at least 150 coins and runs once per level, since revealingWord is reset only by
	/// StartLevel. Letters already placed are sent back before Update starts revealing.
	/// </summary>
	public void RevealWholeWord()
	{
		if (MenuManager.currentCoin > 149 && !revealingWord) 
		{
			revealingWord = true;

			//Clear the existing block
			for (int i = 0; i < answerLength; i++) 
			{
				if (blankContainers [i].buttonText != null)
				{
					blankContainers[i].targetButtonTransform.SendMessage("backToPosition");
				}

			}
			currentLetterCount = 0;
			estimatedWord = string.Empty;

			//Start reveal process
			revealStarted = true;
			GameObject.Find("MenuManager").GetComponent<MenuManager>().ChangeCoin(-150);
			revealCount = 0;

		}
	}

	/// <summary>
	/// Needs at least 10 coins; num is added to revealNumber, which later raises the level reward.
	/// </summary>
	public void RemoveBlock(int num)
	{
		if (MenuManager.currentCoin > 9) 
		{
			UpdateRevealNumber(num);
			GameObject.Find("MenuManager").GetComponent<MenuManager>().ChangeCoin(-10);
		}
	}

	/// <summary>
	/// Makes answerLength reveal calls, then ends the reveal.
	/// </summary>
	private void RevealCounter()
	{
		if (revealCount < answerLength) 
		{
			RevealOneWord(0.1f);
			revealCount++;
		} 
		else 
		{
			revealStarted = false;
		}
	}

	IEnumerator ReturnButtons(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		for (int i = 0; i < answerLength; i++) 
		{
			// Every blank is filled when this runs, so each targetButtonTransform is set.
			blankContainers[i].targetButtonTransform.SendMessage("backToPosition");
		}
		buttonInteractable = true;
	}

	/// <summary>
	/// Needs at least 15 coins. It clears and disables a random filler button and drops it from the
	/// list so it is not picked again; nothing is charged once no filler is left.
	/// </summary>
	public void RemoveExtraLetter()
	{
		if (MenuManager.currentCoin > 14) 
		{
			int length = extraLetterPosition.Count;
			if (length > 0)
			{
				// Truncating a float below length gives an index from 0 to length - 1.
				int removeNumber = (int)Random.Range(0, length - 0.01f);
				int removeID = extraLetterPosition[removeNumber];
				RectTransform buttonNow = letterButton[removeID].GetComponent<RectTransform>();
				buttonNow.GetComponentInChildren<Text>().text = string.Empty;
				buttonNow.GetComponent<Button>().interactable = false;
				extraLetterPosition.RemoveAt (removeNumber);
				GameObject.Find("MenuManager").GetComponent<MenuManager>().ChangeCoin(-15);
			}
		}
	}

	IEnumerator WaitBeforeLoad(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		StartLevel (currentLevel + 1);
	}

	public void RemoveRevealer()
	{
		//Remove the revealer blocks
		int amount = revealerContainer.Count;
		//Remove them one by one
		for (int i = 0; i < amount; i++) 
		{
			RevealerScript revealerScript = revealerContainer[i].GetComponent<RevealerScript>();
			// Staggers removal 0.1 s per block, so 16 blocks finish starting at 1.5 s, before the
			// 2 s menu wait.
			float delayTime = 0.1f * i;
			revealerScript.RemoveButton(delayTime);
		}
		revealerContainer.Clear ();

		//Wait for 2 seconds
		StartCoroutine(WaitBeforeMenu(2));
	}

	IEnumerator WaitBeforeMenu(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// Levels are zero-based, so with total_level 50 levels 0 to 48 show the score menu and
		// level 49 shows the end menu.
		if (currentLevel < totalLevel - 1) 
		{
			ShowMenu ();
		} 
		else 
		{
			ShowEndMenu();
		}
	}

	public void ShowMenu()
	{
		//Add score, interactable and show menu
		scoreContainer.SetActive(true);
		nextLevelButton.GetComponent<Button>().interactable = true;
		ads.ShowFullScreen();

		//place answer log
		float distance = boxConstant / 2f - boxConstant * (answerLength / 2.0f);
		for (int i = 0; i < answerLength; i++) 
		{
			//change the position
			Vector2 constructedPos = new Vector2(distance, 0);
			GameObject newObject = Instantiate(scoreAnswerObject, Vector3.zero, Quaternion.identity) as GameObject;
			newObject.transform.SetParent(scoreBody.transform);
			newObject.transform.localScale = new Vector3(1,1,1);
			newObject.GetComponent<RectTransform>().anchoredPosition = constructedPos;
			newObject.GetComponentInChildren<Text>().text = answer[i].ToString();
			answerObjectList.Add(newObject);
			
			//update distance
			distance += boxConstant;
		}

		//Add money
		int total = 10 + revealNumber;
		coinText.text = "+" + total.ToString();
		GameObject.Find("MenuManager").GetComponent<MenuManager>().ChangeCoin(total);
		
		//Iteween to that position
		float topNow = 1280;
		float topTarget = 0;
		// iTween calls ChangeScoreMenuPosition by name each step, sliding the panel from 1280 to
		// 0, so that method must keep its name and stay public.
		iTween.ValueTo(scoreBody, iTween.Hash("from", topNow, "to", topTarget, "easeType", "easeOutBounce", "loopType", "none", "onUpdateTarget", gameObject, "onUpdate", "ChangeScoreMenuPosition"));
	}

	public void ChangeScoreMenuPosition(float top)
	{
		RectTransform menuPanelRect = scoreBody.GetComponent<RectTransform>();
		menuPanelRect.anchoredPosition = new Vector2(menuPanelRect.anchoredPosition.x, top);
	}

	public void ShowEndMenu()
	{
		//Show the endMenu
		endMenuContainer.SetActive(true);

		//Iteween to that position
		float topNow = 1280;
		float topTarget = 0;
		iTween.ValueTo(endMenuBody, iTween.Hash("from", topNow, "to", topTarget, "easeType", "easeOutBounce", "loopType", "none", "onUpdateTarget", gameObject, "onUpdate", "ChangeEndMenuPosition"));
	}

	public void ChangeEndMenuPosition(float top)
	{
		RectTransform menuPanelRect = endMenuBody.GetComponent<RectTransform>();
		menuPanelRect.anchoredPosition = new Vector2(menuPanelRect.anchoredPosition.x, top);
	}

	public void StartNextLevel()
	{
		//Move the score menu out
		nextLevelButton.GetComponent<Button>().interactable = false;
		// The next level is built at once, behind the score panel, which then slides up by the
		// screen height before HideScoreMenu runs.
		StartLevel(currentLevel+1);
		float move = Screen.height;
		iTween.MoveBy(scoreBody, iTween.Hash("y", move, "easeType", "easeInQuart", "loopType", "none", "onCompleteTarget", gameObject, "onComplete", "HideScoreMenu"));
	}

	public void AddVideoBonus()
	{
		GameObject.Find("MenuManager").GetComponent<MenuManager>().ChangeCoin(30);
		// The 30 coins added first cover the 30 that RevealOneWord charges when it reveals a
		// letter.
		RevealOneWord(0.25f);
	}

	/// <summary>
	/// Destroys the answer tiles made by ShowMenu so the next level's menu starts empty.
	/// </summary>
	public void HideScoreMenu()
	{
		//Destroy it
		for (int i = 0; i < answerObjectList.Count; i++) 
		{
			Destroy(answerObjectList[i]);
		}
		answerObjectList.Clear ();

		//Change to inactive
		scoreContainer.SetActive(false);
	}

	/// <summary>
	/// value is a signed change, so negative values lower the count.
	/// </summary>
	public void UpdateRevealNumber(int value)
	{
		revealNumber += value;
		revealLeftText.text = "You Have " + revealNumber.ToString() + " Reveals Left";
	}

	public void SetLevel(int levelNumber)
	{
		// Shown one-based; saved zero-based for Start to read.
		levelText.text = (levelNumber + 1).ToString();
		PlayerPrefs.SetInt ("currentLevel", levelNumber);
	}

	public void ResetLevel()
	{
		if (currentLevel != 0)
		{
			SetLevel(0);
			// Reloading the scene runs Start again, which reads the saved level 0.
			Application.LoadLevel(Application.loadedLevel);
		}
	}
}
