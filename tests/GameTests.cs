/*
 * Drives the game with Program.Command and Engine.Wait and checks GameController, MenuManager and
 * PlayerPrefs afterwards. Expected letters, answer lengths and reveal counts come from the
 * answers.json book, read once and indexed by level from 0. Every test begins with Start, which
 * clears the saved prefs and rebuilds the scene. Since the engine lists, Program.game,
 * MenuManager.currentCoin, UnityPurchasing.approvePurchases and the prefs file are all static or
 * shared, the assembly attribute turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scene that example/ builds, through the engine stand-in's player loop
public class GameTests
{
	/// <summary>
	/// Each book entry has an "answer" string and a "reveal" count.
	/// </summary>
	static readonly JsonData book = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/answers.json")))["book"];

	/// <summary>
	/// Read fresh on each use, so after a reset or reload it gives the new controller.
	/// </summary>
	static GameController game
	{
		get { return Program.game; }
	}

	static string Answer(int level)
	{
		return book[level]["answer"].ToString();
	}

	static int Reveal(int level)
	{
		return (int)book[level]["reveal"];
	}

	// A new player with these saved coins and level, after the first frame
	static void Start(int coins = 0, int level = 0)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("currentCoin", coins);
		PlayerPrefs.SetInt("currentLevel", level);
		Engine.Load(Program.Scene);
		Engine.Frame();
	}

	static string Text(GameObject button)
	{
		return button.GetComponentInChildren<Text>().text;
	}

	static string Slots()
	{
		return string.Concat(game.blankContainers.Select(c => c.buttonText ?? "_"));
	}

	// Taps a button that holds this letter and is not placed
	static void Tap(char letter)
	{
		// Buttons already targeted by a slot are skipped, so a letter repeated in the answer picks
		// a second button; with no match FindIndex gives -1 and Command throws on the index.
		int i = Array.FindIndex(game.letterButton, b => Text(b) == letter.ToString()
			&& !game.blankContainers.Any(c => c.targetButtonTransform == b.transform));
		Program.Command("letter " + i);
	}

	static void Spell(string word)
	{
		foreach (char letter in word)
		{
			Tap(letter);
		}
	}

	static string Output(Action act)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			act();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void NewPlayerStartsAtLevelOne()
	{
		Start();
		string[] letters = game.letterButton.Select(Text).ToArray();
		Assert.Equal("1", game.levelText.text);
		Assert.Equal("You Have " + Reveal(0) + " Reveals Left", game.revealLeftText.text);
		Assert.Equal(14, letters.Length);
		// The buttons carry exactly the answer's letters with their counts; an answer "ABA" needs
		// two "A" buttons and one "B".
		Assert.Equal(Answer(0).OrderBy(c => c), letters.Where(l => Answer(0).Contains(l)).Select(l => l[0]).OrderBy(c => c));
		// The other buttons hold distinct letters not in the answer; a 5-letter answer leaves 9 of
		// them.
		Assert.Equal(14 - Answer(0).Length, letters.Where(l => !Answer(0).Contains(l)).Distinct().Count());
		Assert.Equal(new string('_', Answer(0).Length), Slots());
		Assert.Equal(16, GameController.revealerContainer.Count);
		Assert.Equal("0", game.spriteImage.GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void LetterGoesToFirstFreeSlotAndBack()
	{
		Start();
		string answer = Answer(0);
		Spell(answer.Substring(0, 2));
		Assert.Equal(answer.Substring(0, 2) + new string('_', answer.Length - 2), Slots());
		// The first letter's button is already placed, so tapping it sends it back and frees slot
		// 0.
		Program.Command("letter " + Array.FindIndex(game.letterButton, b => Text(b) == answer.Substring(0, 1)));
		Assert.Equal("_" + answer[1] + new string('_', answer.Length - 2), Slots());
		// The next letter fills the first free slot, slot 0, not the end.
		Tap(answer[2]);
		Assert.Equal(answer.Substring(2, 1) + answer[1] + new string('_', answer.Length - 2), Slots());
	}

	[Fact]
	public void RightAnswerShowsScoreAndAddsCoins()
	{
		Start();
		Spell(Answer(0));
		Assert.Empty(GameController.revealerContainer);
		// Wait(1.9) runs 57 frames and Wait(0.1) runs 3 more, so the score appears at the 60th
		// frame, 2 seconds after the last letter.
		Engine.Wait(1.9f);
		Assert.False(game.scoreContainer.activeSelf);
		Engine.Wait(0.1f);
		Assert.True(game.scoreContainer.activeSelf);
		// The reward is 10 plus the reveals left; with 4 unused reveals the text is "+14".
		Assert.Equal("+" + (10 + Reveal(0)), game.coinText.text);
		Assert.Equal(Answer(0), string.Concat(game.scoreBody.transform.children.Select(t => t.GetComponentInChildren<Text>().text)));
		Assert.Equal(10 + Reveal(0), MenuManager.currentCoin);
		Assert.Equal(10 + Reveal(0), PlayerPrefs.GetInt("currentCoin"));
	}

	[Fact]
	public void WrongAnswerSendsLettersBackAndFullSlotsTakeNoTap()
	{
		Start();
		string wrong = string.Concat(Answer(0).Reverse());
		Spell(wrong);
		// With every slot full, an extra letter is not placed, and the placed letter tapped next
		// also stays while the wrong answer is handled.
		Tap(game.letterButton.Select(Text).First(l => !Answer(0).Contains(l))[0]);
		Program.Command("letter " + Array.FindIndex(game.letterButton, b => Text(b) == wrong.Substring(0, 1)));
		Assert.Equal(wrong, Slots());
		Engine.Wait(0.5f);
		Assert.Equal(new string('_', wrong.Length), Slots());
		Assert.False(game.scoreContainer.activeSelf);
		Spell(Answer(0));
		Assert.Empty(GameController.revealerContainer);
	}

	[Fact]
	public void BlockTapSpendsARevealUntilNoneIsLeft()
	{
		Start();
		// One tap more than the reveals: the last one, with none left, removes no block.
		for (int i = 0; i <= Reveal(0); i++)
		{
			Program.Command("block 0");
		}
		Assert.Equal(16 - Reveal(0), GameController.revealerContainer.Count);
		Assert.Equal(0, GameController.revealNumber);
		Assert.Equal("You Have 0 Reveals Left", game.revealLeftText.text);
		// The blocks are children of the picture, so the child count follows the removals.
		Assert.Equal(16 - Reveal(0), game.spriteImage.transform.children.Count);
	}

	[Fact]
	public void RevealsCostTenCoins()
	{
		// 19 coins pay for one purchase of two reveals at 10; the second is refused with 9 left.
		Start(coins: 19);
		Program.Command("reveals 2");
		Program.Command("reveals 2");
		Assert.Equal(Reveal(0) + 2, GameController.revealNumber);
		Assert.Equal(9, MenuManager.currentCoin);
	}

	[Fact]
	public void HintPlacesTheNextRightLetterForThirtyCoins()
	{
		// 59 coins pay for one hint at 30; the second is refused with 29 left, and only the first
		// letter is placed.
		Start(coins: 59);
		Program.Command("hint");
		Program.Command("hint");
		Assert.Equal(Answer(0).Substring(0, 1) + new string('_', Answer(0).Length - 1), Slots());
		Assert.Equal(29, MenuManager.currentCoin);
	}

	[Fact]
	public void VideoBonusRevealsALetterMovingItFromAWrongSlot()
	{
		Start();
		string answer = Answer(0);
		// answer[1] lands in slot 0, the wrong slot; the video bonus moves it to slot 1, so one
		// letter counts as answered at no cost.
		Tap(answer[1]);
		Program.Command("video");
		Assert.Equal("_" + answer[1] + new string('_', answer.Length - 2), Slots());
		Assert.Equal(1, game.answeredLetter);
		Assert.Equal(0, MenuManager.currentCoin);
	}

	[Fact]
	public void WholeWordIsPlacedForOneHundredFiftyCoins()
	{
		Start(coins: 150);
		Tap(game.letterButton.Select(Text).First(l => !Answer(0).Contains(l))[0]);
		Program.Command("word");
		// The word fills in over one frame per letter, replacing the wrong letter tapped into slot
		// 0; the 150 coins are all spent.
		Engine.Wait(Answer(0).Length * Engine.frameTime);
		Assert.Equal(Answer(0), Slots());
		Assert.Equal(0, MenuManager.currentCoin);
		Engine.Wait(2);
		Assert.True(game.scoreContainer.activeSelf);
	}

	[Fact]
	public void ExtraLetterIsRemovedForFifteenCoins()
	{
		Start(coins: 29);
		Program.Command("extra");
		Program.Command("extra");
		// The second removal is refused with 14 coins left; the removed button keeps empty text
		// and takes no taps, and every answer letter stays.
		GameObject removed = game.letterButton.Single(b => Text(b) == "");
		Assert.False(removed.GetComponent<Button>().interactable);
		Assert.Equal(Answer(0).Length, game.letterButton.Count(b => Text(b) != "" && Answer(0).Contains(Text(b))));
		Assert.Equal(14, MenuManager.currentCoin);
	}

	[Fact]
	public void NextLevelStartsFromScoreMenuAndIsSaved()
	{
		Start();
		Spell(Answer(0));
		// 2.5 seconds is past the 2-second score delay.
		Engine.Wait(2.5f);
		Program.Command("next");
		Assert.False(game.scoreContainer.activeSelf);
		Assert.Equal("2", game.levelText.text);
		Assert.Equal(new string('_', Answer(1).Length), Slots());
		Assert.Equal("1", game.spriteImage.GetComponent<Image>().sprite.name);
		Assert.Equal(16, GameController.revealerContainer.Count);
		// The saved level is 0-based: level text "2" is saved as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
		Spell(Answer(1));
		Engine.Wait(2);
		Assert.True(game.scoreContainer.activeSelf);
	}

	[Fact]
	public void LastLevelShowsTheEndMenu()
	{
		int last = book.Count - 1;
		Start(level: last);
		Spell(Answer(last));
		Engine.Wait(2);
		Assert.True(game.endMenuContainer.activeSelf);
		Assert.False(game.scoreContainer.activeSelf);
	}

	[Fact]
	public void ResetGoesBackToLevelOneOnlyFromALaterLevel()
	{
		Start(coins: 5, level: 1);
		Program.Command("reset");
		// From level 1, reset rebuilds the scene with a new controller and keeps the coins; the
		// second reset, at level 0, leaves the same controller.
		GameController reloaded = game;
		Assert.Equal("1", game.levelText.text);
		Assert.Equal(0, PlayerPrefs.GetInt("currentLevel"));
		Assert.Equal(5, MenuManager.currentCoin);
		Program.Command("reset");
		Assert.Same(reloaded, game);
	}

	[Fact]
	public void NewStartResumesSavedLevelAndCoins()
	{
		Start();
		Spell(Answer(0));
		Engine.Wait(2.5f);
		Program.Command("next");
		// A fresh load reads the saved level and coins from PlayerPrefs.
		Engine.Load(Program.Scene);
		Engine.Frame();
		Assert.Equal("2", game.levelText.text);
		Assert.Equal(new string('_', Answer(1).Length), Slots());
		Assert.Equal(10 + Reveal(0), MenuManager.currentCoin);
	}

	[Fact]
	public void StorePurchasesFailUnpaidAndPayOutWhenApproved()
	{
		Start();
		string refused = Output(() => Program.Command("buy coin_500"));
		Assert.Contains("OnPurchaseFailed", refused);
		Assert.Equal(0, MenuManager.currentCoin);
		// The flag is static, so the finally restores declines for every later test.
		UnityPurchasing.approvePurchases = true;
		try
		{
			Program.Command("buy coin_500");
			Program.Command("buy coin_1000");
			Program.Command("buy subscription");
			// 500 plus 1000 coins; the subscription adds none.
			Assert.Equal(1500, MenuManager.currentCoin);
			Assert.Equal(0, PlayerPrefs.GetInt("showAds"));
			Program.Command("buy remove_add");
			Assert.Equal(1, PlayerPrefs.GetInt("showAds"));
		}
		finally
		{
			UnityPurchasing.approvePurchases = false;
		}
	}

	[Fact]
	public void RestoreIsNotSupportedHere()
	{
		Start();
		// Application.platform reports LinuxPlayer, so the purchaser answers that restore is
		// unsupported.
		Assert.Contains("Not supported on this platform", Output(() => Program.Command("restore")));
	}

	[Fact]
	public void AdsShowAtStartAndScoreMenuUntilRemoved()
	{
		Assert.Contains("Full-screen ad", Output(() => Start()));
		Spell(Answer(0));
		// The ad shows again when the score menu opens 2 seconds after the answer; with showAds
		// set to 1, a reload shows none.
		Assert.Contains("Full-screen ad", Output(() => Engine.Wait(2)));
		PlayerPrefs.SetInt("showAds", 1);
		Assert.DoesNotContain("Full-screen ad", Output(() =>
		{
			Engine.Load(Program.Scene);
			Engine.Frame();
		}));
	}
}
