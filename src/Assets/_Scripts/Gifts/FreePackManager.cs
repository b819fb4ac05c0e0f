/*
 * Runs a four-hour free pack timer that waits for a server time from TimeManager. The last and
 * next pack times are stored as strings in PlayerPrefs. Until onTimeSet delivers a time other than
 * MinValue, the text reads "No Connection" and Update does nothing. After that, remainingSecond
 * counts down by frame time and is shown as hh:mm:ss, and the pack becomes available at zero.
 * OpenPack grants the reward at once and stores the new times when the server date request calls
 * back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For Free packs.
/// You will only get free packs in every 4h if you want to upgrade your game without iap.
/// </summary>
public class FreePackManager : MonoBehaviour
{
	public Text infoText;
	
	/// <summary>
	/// Written with DateTime.ToString and read with TryParse, both in the current culture. An empty
	/// or unparsable value gives MinValue.
	/// </summary>
	public DateTime LastFreePackTime {
		get {
			string dateTimeString = PlayerPrefs.GetString("lastFreePackTime", string.Empty);
			DateTime dt = DateTime.Now;

			if(string.IsNullOrEmpty(dateTimeString)) {
				return DateTime.MinValue;
			}

			if(DateTime.TryParse(dateTimeString, out dt)) {
				return dt;
			}

			return DateTime.MinValue;
		}
		private set {
			PlayerPrefs.SetString("lastFreePackTime", value.ToString());
		}
	}

	/// <summary>
	/// A missing or unparsable value gives MaxValue, which OnGetServerData treats as a pack never
	/// taken.
	/// </summary>
	public DateTime NextFreePackTime {
		get {
			string dateTimeString = PlayerPrefs.GetString("nextFreePackTime", string.Empty);
			DateTime dt = DateTime.Now;

			if(DateTime.TryParse(dateTimeString, out dt)) {
				return dt;
			}

			return DateTime.MaxValue;
		}
		private set {
			PlayerPrefs.SetString("nextFreePackTime", value.ToString());
		}
	}

	bool canOpenPack;

	double remainingSecond;

	bool noConnection;

	// Use this for initialization
	void Awake ()
	{	
		// Subscribes in Awake and unsubscribes in OnDestroy, so a destroyed manager stops
		// receiving server times.
		TimeManager.onTimeSet += OnGetServerData;

		canOpenPack = false;
		infoText.text = "No Connection";
		noConnection = true;
	}

	void OnDestroy ()
	{
		TimeManager.onTimeSet -= OnGetServerData;
	}

	void Update ()
	{
		if(noConnection)
			return;

		remainingSecond -= Time.deltaTime;

		// Once the count is at or below zero, this runs every frame; it only sets the flag and the
		// text again.
		if(remainingSecond <= 0) {
			PackAvailable ();
		}

		if(!canOpenPack)
			infoText.text = SecondToText();
	}

	void OnGetServerData(DateTime time)
	{
		if(time == DateTime.MinValue)
			return;
		
		noConnection = false;

		if(LastFreePackTime == DateTime.MinValue || NextFreePackTime == DateTime.MaxValue) {
			PackAvailable();
			return;
		}

		// Remaining time is the stored next time minus the server time. A past next time makes the
		// count negative, so the pack becomes available on the next Update.
		TimeSpan timeSpan = NextFreePackTime - time;
		remainingSecond = timeSpan.TotalSeconds;

		// Four hours or more left is also treated as available.
		if(timeSpan.TotalMinutes >= 60 * 4) {
			PackAvailable ();
		}
	}


	/// <summary>
	/// this method connected to unity button on editor
	/// </summary>
	public void OpenPack()
	{
		if(!canOpenPack)
			return;

		// setting last and next free pack times.
		TimeManager.instance.GetServerDate((dt)=>{
			// These values are written only when the server reply arrives, while the reward below
			// is granted immediately.
			LastFreePackTime = dt;
			NextFreePackTime = dt.AddHours(4);	
		});

		// give items
		GetReward();
	}

	void GetReward()
	{
		// Restarts the local countdown at 14400 seconds, which is four hours.
		remainingSecond = (60 * 4 * 60);
		canOpenPack = false;

		GUiManager.instance.SetChestPopUp(true, PackOpenType.packForTime);
	}

	void PackAvailable()
	{
		canOpenPack = true;

		infoText.text = "Open Pack";
	}

	string SecondToText()
	{
		// For example, 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
		int hour = (int) remainingSecond / 3600;
		int min = (int) ((remainingSecond - 3600 * hour) / 60);
		int sec = (int) (remainingSecond - 3600 * hour - 60 * min);

		string hourTxt = hour > 9 ? hour.ToString() : "0" + hour.ToString();
		string minTxt = min > 9 ? min.ToString() : "0" + min.ToString();
		string secTxt = sec > 9 ? sec.ToString() : "0" + sec.ToString();

		return hourTxt + ":" + minTxt + ":" + secTxt;
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(Items.NotificationPermitionAsked == false)
			return;

		if(pauseStatus == true) // game go background
		{
			if(canOpenPack == false && noConnection == false)
			{
				// Schedules the notification in whole minutes plus one. For example, 90 seconds
				// left gives 2 minutes.
				NotificationManager.instance.SetNotification("Come back for free pack!", (int) remainingSecond / 60 + 1);
			}
		}
		else // game go foreground
		{
			if(NotificationManager.instance != null)
				NotificationManager.instance.CancelAllNotification();
		}
	}
}
