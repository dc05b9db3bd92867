// Stand-in for the ad network's components: no ad is fetched, a full-screen ad is only logged.
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public void ShowFullScreen()
	{
		// showAds is set to 1 when remove_add is bought
		if (PlayerPrefs.GetInt("showAds") != 1)
		{
			Debug.Log("Full-screen ad");
		}
	}
}

public class ChartboostEdit : MonoBehaviour
{
}
