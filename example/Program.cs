// The Unity player's part: builds the scene, runs the frames, passes typed taps to the
// handlers and prints the screen.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CompleteProject;

public static class Program
{
	/// <summary>
	/// Scene sets this on every Engine.Load, so after a reload it names the new GameController; the
	/// tests read it through Program.game.
	/// </summary>
	public static GameController game;
	public static Purchaser purchaser;

	/// <summary>
	/// The first Frame runs every MonoBehaviour's Start before anything is printed; after that each
	/// input line is one command and one print, until ReadLine returns null at end of input.
	/// </summary>
	public static void Main()
	{
		// Engine keeps Scene so that Application.LoadLevel can rebuild the same objects later.
		Engine.Load(Scene);
		Engine.Frame();
		Print();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Command(line);
			Print();
		}
	}

	// The objects that GameController's serialized fields point at
	public static void Scene()
	{
		// The name matters: ButtonController and RevealerScript reach the controller with
		// GameObject.Find("GameController").
		GameObject root = new GameObject("GameController");
		game = root.AddComponent<GameController>();
		// The 14 here and the array size below are kept equal; the tests expect 14 letter buttons.
		game.suggestionNumber = 14;
		game.letterButton = new GameObject[14];
		for (int i = 0; i < 14; i++)
		{
			game.letterButton[i] = new GameObject("Letter");
			game.letterButton[i].AddComponent<Button>();
			game.letterButton[i].AddComponent<ButtonController>();
			// The Text sits on a child, and ButtonController and Print read it with
			// GetComponentInChildren.
			Child("Text", game.letterButton[i]).AddComponent<Text>();
		}
		game.blankButtonObject = new RectTransform[8];
		for (int i = 0; i < 8; i++)
		{
			// The GameObject constructor already adds a RectTransform, so GetComponent finds one
			// without AddComponent.
			game.blankButtonObject[i] = new GameObject("Blank").GetComponent<RectTransform>();
		}
		game.spriteImage = new GameObject("Picture");
		game.spriteImage.AddComponent<Image>();
		game.levelText = new GameObject("Level").AddComponent<Text>();
		game.revealLeftText = new GameObject("RevealLeft").AddComponent<Text>();
		game.coinText = new GameObject("Coin").AddComponent<Text>();
		game.nextLevelButton = new GameObject("NextLevel");
		game.nextLevelButton.AddComponent<Button>();
		game.scoreContainer = new GameObject("Score");
		game.scoreBody = Child("ScoreBody", game.scoreContainer);
		// Both menus start hidden; Print shows them only while activeSelf is true, and Frame skips
		// the behaviours of inactive objects.
		game.scoreContainer.SetActive(false);
		game.endMenuContainer = new GameObject("EndMenu");
		game.endMenuBody = Child("EndMenuBody", game.endMenuContainer);
		game.endMenuContainer.SetActive(false);
		game.adContainer = new GameObject("Ads");
		game.adContainer.AddComponent<AdManager>();
		game.adContainer.AddComponent<ChartboostEdit>();
		game.quizContainer = new GameObject("Quiz");
		game.blankObject = new GameObject("BlankObject");
		game.revealerObject = new GameObject("Revealer");
		game.revealerObject.AddComponent<RevealerScript>();
		game.revealerObject.AddComponent<Button>();
		game.scoreAnswerObject = new GameObject("ScoreAnswer");
		Child("Text", game.scoreAnswerObject).AddComponent<Text>();
		// MenuManager's Start, run on the first frame, loads the saved coins that Print shows.
		new GameObject("MenuManager").AddComponent<MenuManager>();
		purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	// One typed command, then one frame
	public static void Command(string line)
	{
		string[] word = line.Split(' ');
		// A buy command is matched on the whole line because the product is its second word, so
		// "buy coin_500" hits its case while "buy coin_500 x" falls to default.
		switch (word[0] == "buy" ? line : word[0])
		{
			case "letter":
				// word[1] must be a letter index from 0 to 13; a missing, non-numeric or
				// out-of-range index throws.
				GameObject letter = game.letterButton[int.Parse(word[1])];
				Tap(letter, letter.GetComponent<ButtonController>().OnClick);
				break;
			case "block":
				// The index is into revealerContainer as it stands after earlier removals.
				GameObject block = GameController.revealerContainer[int.Parse(word[1])];
				Tap(block, block.GetComponent<RevealerScript>().OnClick);
				break;
			// These commands call GameController directly, so no Button.interactable check applies
			// to them.
			case "hint": game.RevealOneWord(0.25f); break;
			case "word": game.RevealWholeWord(); break;
			case "extra": game.RemoveExtraLetter(); break;
			case "reveals": game.RemoveBlock(int.Parse(word[1])); break;
			case "video": game.AddVideoBonus(); break;
			case "next": Tap(game.nextLevelButton, game.StartNextLevel); break;
			case "reset": game.ResetLevel(); break;
			case "buy coin_500": purchaser.BuyConsumable(); break;
			case "buy coin_1000": purchaser.BuyMyConsumable(); break;
			case "buy remove_add": purchaser.BuyNonConsumable(); break;
			case "buy subscription": purchaser.BuySubscription(); break;
			case "restore": purchaser.RestorePurchases(); break;
			// Engine.Wait already runs the frames, and returning skips the extra frame below; an
			// unknown command likewise runs no frame.
			case "wait":
				Engine.Wait(float.Parse(word[1]));
				return;
			default:
				Console.WriteLine("unknown command: " + line);
				return;
		}
		// One frame after each command lets Update, due coroutine steps and due destroys run
		// before Print.
		Engine.Frame();
	}

	// As in Unity, a button that is not interactable takes no tap
	static void Tap(GameObject button, Action onClick)
	{
		// ButtonController.OnClick still makes its own check of gameController.buttonInteractable
		// after this one.
		if (button.GetComponent<Button>().interactable)
		{
			onClick();
		}
	}

	static void Print()
	{
		Console.WriteLine("level {0} | {1} | coins {2} | picture {3} | blocks {4}", game.levelText.text, game.revealLeftText.text,
			MenuManager.currentCoin, game.spriteImage.GetComponent<Image>().sprite.name, GameController.revealerContainer.Count);
		// A removed letter has empty text and prints as "-".
		Console.WriteLine("letters: " + string.Join(" ", game.letterButton.Select(b => b.GetComponentInChildren<Text>().text).Select(t => t == "" ? "-" : t)));
		// A slot whose buttonText is null is empty and prints as "_".
		Console.WriteLine("answer: " + string.Join(" ", game.blankContainers.Select(c => c.buttonText ?? "_")));
		if (game.scoreContainer.activeSelf)
		{
			// The score letters are the ScoreBody children's texts in child order.
			Console.WriteLine("score: " + game.coinText.text + " " + string.Concat(game.scoreBody.transform.children.Select(t => t.GetComponentInChildren<Text>().text)));
		}
		if (game.endMenuContainer.activeSelf)
		{
			Console.WriteLine("end menu");
		}
	}
}
