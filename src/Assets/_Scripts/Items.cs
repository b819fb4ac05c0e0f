/*
 * Static properties that wrap PlayerPrefs keys, so every read and write goes straight to stored
 * preferences and lasts across sessions. Each key has a default for the first run.
 * restoreIcloudWarning is the only setter that calls PlayerPrefs.Save; the others leave saving to
 * Unity's normal timing.
 */
using UnityEngine;

public class Items  
{
	/// <summary>
	/// Stored as 0 or 1; any non-zero stored value reads as true.
	/// </summary>
	public static bool NotificationPermitionAsked
	{
		get
		{
			if(PlayerPrefs.GetInt("NotificationPermitionAsked", 0) == 0)
				return false;
			
			return true;
		}
		set
		{
			if(value)
				PlayerPrefs.SetInt("NotificationPermitionAsked", 1);
			else
				PlayerPrefs.SetInt("NotificationPermitionAsked", 0);
		}
	}

	public static int bestScore
	{
		get
		{
			return PlayerPrefs.GetInt("bestScore", 0);
		}
		set
		{
			PlayerPrefs.SetInt("bestScore", value);
		}
	}

	public static int selectedSkinIndex
	{
		get
		{
			return PlayerPrefs.GetInt("selectedSkinIndex", 0);
		}
		set
		{
			PlayerPrefs.SetInt("selectedSkinIndex", value);
		}
	}

	/// <summary>
	/// Stored under a key whose name differs from the property name, with "_1_" as the default. The
	/// setter also calls SetPremium01 on a shared instance.
	/// </summary>
	public static string unlockedSkinIds
	{
		get
		{
			return PlayerPrefs.GetString("bannedUserIds", "_1_");
		}
		set
		{
			PlayerPrefs.SetString("bannedUserIds", value);
			iCloudUse.instance.SetPremium01();
		}
	}

	/// <summary>
	/// The default id 1 matches the only id in the default unlocked string.
	/// </summary>
	public static int selectedSkinId
	{
		get
		{
			return PlayerPrefs.GetInt("selectedUserIds", 1);
		}
		set
		{
			PlayerPrefs.SetInt("selectedUserIds", value);
		}
	}

	public static int restoreIcloudWarning
	{
		get
		{
			return PlayerPrefs.GetInt("restoreIcloudWarning", 0);
		}
		set
		{
			PlayerPrefs.SetInt("restoreIcloudWarning", value);
			PlayerPrefs.Save();
		}
	}

	public static bool firstMissionHaveSeen
	{
		get
		{
			return PlayerPrefs.GetInt("firstMissionHaveSeen", 0) == 0 ? false : true;
		}
		set
		{
			PlayerPrefs.SetInt("firstMissionHaveSeen", value ? 1 : 0);
		}
	}
}
