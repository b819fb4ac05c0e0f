/*
 * Shows a rate prompt at most once per session, from the third launch onward, until the player
 * accepts. Start counts launches in PlayerPrefs, GameOver decides whether to show the panel, and
 * OnRatePopUpClose hides it and, on yes, stores the rated flag and opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MonoBehaviour {
	public GameObject RateUsPanel;
	public GameObject androidPopUp;
	public GameObject iosPopUp;

	public Text androidTitle;
	public Text androidBody;
	public Text androidYes;
	public Text androidNo;
	public Text androidLater;

	public Text iosTitle;
	public Text iosBody;
	public Text iosYes;
	public Text iosNo;
	public Text iosLater;

	string androidUrl = "https://play.google.com/store/apps/details?id=com.example.game";
	string iosUrl = "https://itunes.apple.com/app/id0000000000";

	private int openCount;
	private int gameOverCount;
	public static RateUs instance;

	private void Awake(){
		instance = this;
	}

	void Start () {
		gameOverCount = 0;
		openCount = PlayerPrefs.GetInt("gameOpenCount",0);
		openCount = openCount + 1;
		PlayerPrefs.SetInt("gameOpenCount",openCount);
	}

	public void GameOver(){
		gameOverCount++;
		// Only the first game over in a session can show the prompt.
		if (gameOverCount > 1) {
			return;
		}

		
		if (openCount > 2 && PlayerPrefs.GetInt("isRate", 0) == 0)
		{
			androidTitle.text = "Like this game?";
			androidBody.text = "Please rate us to support future updates!";
			androidLater.text = "LATER";
			androidNo.text = "NO";
			androidYes.text = "YES";

			androidPopUp.SetActive(true);
			RateUsPanel.SetActive(true);
		}
	}

	public void OnRatePopUpClose(int result)
	{
		RateUsPanel.SetActive(false);
		androidPopUp.SetActive(false);
		iosPopUp.SetActive(false);

		// Later and No store nothing, so the prompt can come back in a later session.
		switch (result)
		{
			case -1: // Later pressed
				{
					break;
				}
			case 0: // No Pressed
				{
					break;
				}
			case 1: // Yes Pressed
				{
					PlayerPrefs.SetInt("isRate", 1); // do not show panel again
					if (!string.IsNullOrEmpty(androidUrl))
					{
						Application.OpenURL(androidUrl);
					}
					break;
				}
		}
	}
}
