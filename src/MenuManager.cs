/*
 * Keeps the coin count in a static field, loaded from PlayerPrefs at Start and saved back on each
 * ChangeCoin.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour 
{
	public static int currentCoin;

	// Use this for initialization
	void Start () 
	{
		currentCoin = PlayerPrefs.GetInt ("currentCoin");
	}

	public void ChangeCoin(int amount)
	{
		currentCoin += amount;
		PlayerPrefs.SetInt ("currentCoin", currentCoin);
	}
}
