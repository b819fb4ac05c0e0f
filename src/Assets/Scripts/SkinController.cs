/*
 * Builds the skin grid and picks the skins won from free packs. ReOrderSkins sorts the inspector
 * list into display order and fills one pool of still-locked pack skins per rareness, and
 * FillSkinGrid spawns a SkinGridItem for each sorted skin. GivePackKey then draws a rareness,
 * rarest first, and unlocks a skin from that pool through its grid item. The skin is removed from
 * the pool, so it cannot be drawn twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum UnlockType{
	freePack=0,
	anyWay,
	faceLike,
	twitterLike,
	youtubeLike,
	defaultOpen,
	empty
}

// one skin in every N packs: 100 / N percent
public enum RarenessPersentage{
	percent100=1,
	percent50=2,
	percent33=3,
	percent25=4,
	percent20=5,
	percent16=6,
	percent14=7,
	percent12=8,
	percent11=9,
	percent10=10,
	percent8=12,
	percent7=14,
	percent6=16,
	percent5=20,
	percent4=25,
	percent3=33,
	percent2=50,
	/// <summary>
	/// The draw picks 1 to 98, so this divisor matches only when the draw is exactly 98.
	/// </summary>
	percent1=98
}

[Serializable]
public class SkinRarenessGroup
{
	public List<int> skinGroup;

	public 	SkinRarenessGroup()
	{
		this.skinGroup = new List<int>();
	}
}

[Serializable]
public class Skin
{
	public Sprite sprite;
	public RarenessPersentage rareness;
	public UnlockType unlockType;
    public int skinId;
}

public class SkinController : MonoBehaviour {
	public List<Skin> skins;
	private List<Skin> sortedSkins;
	private List<SkinRarenessGroup> skinGroups;
	public GameObject skinGridItemPrefab;
	public List<SkinGridItem> skinGridItemList;
	public RectTransform skinGridTransform;
	public Image skinImageOnMenu;
	public Image skinShadowImageOnMenu;
	public SkinGridItem lastOpenedSkin;
	public static SkinController instance;

	private int skinGridColumn = 4;

	private void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Screens narrower than 1.55:1 (e.g. 4:3 at 1.33) get three columns instead of four.
		if ((float)Screen.width / Screen.height < 1.55f) {
			skinGridColumn = 3;
		}

		sortedSkins = new List<Skin>();
		skinGroups = new List<SkinRarenessGroup>();
		skinGridItemList = new List<SkinGridItem>();
		ReOrderSkins();
		FillSkinGrid();
	}

	/// <summary>
	/// The display order is default-open skins, then twitterLike, youtubeLike and faceLike skins,
	/// then free-pack and any-way skins from the most common rareness to the rarest, then any other
	/// skins that are not empty. Each pass removes what it takes and steps i back, so the next item
	/// is not skipped. Already-unlocked pack skins are still placed but stay out of the pools.
	/// </summary>
	private void ReOrderSkins()
	{
		List<Skin> tempSkins = new List<Skin>();
		for (int i = 0; i < skins.Count; i++)
		{
			tempSkins.Add(skins[i]);
		}

		for (int i = 0; i < tempSkins.Count; i++)
		{
			if (tempSkins[i].unlockType == UnlockType.defaultOpen)
			{
				sortedSkins.Add(tempSkins[i]);
				tempSkins.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < tempSkins.Count; i++)
		{
			if (tempSkins[i].unlockType == UnlockType.twitterLike)
			{
				sortedSkins.Add(tempSkins[i]);
				tempSkins.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < tempSkins.Count; i++)
		{
			if (tempSkins[i].unlockType == UnlockType.youtubeLike)
			{
				sortedSkins.Add(tempSkins[i]);
				tempSkins.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < tempSkins.Count; i++)
		{
			if (tempSkins[i].unlockType == UnlockType.faceLike)
			{
				sortedSkins.Add(tempSkins[i]);
				tempSkins.RemoveAt(i);
				i--;
			}
		}

		// skinGroups gets one entry per rareness, even an empty one, so its index matches the
		// rareness's position in the enum, which UnLockRandomSkinOnFreePack relies on.
		int rarenessNum = Enum.GetNames(typeof(RarenessPersentage)).Length;
		for (int i = 0; i < rarenessNum; i++)
		{
			SkinRarenessGroup skinGroup = new SkinRarenessGroup();
			for (int j = 0; j < tempSkins.Count; j++)
			{
				if (tempSkins[j].unlockType == UnlockType.freePack || tempSkins[j].unlockType == UnlockType.anyWay)
				{
					if (Array.IndexOf(Enum.GetValues(typeof(RarenessPersentage)), tempSkins[j].rareness) == i)
					{
						if(!Items.unlockedSkinIds.Contains("_"+tempSkins[j].skinId+"_"))
						{
							skinGroup.skinGroup.Add(tempSkins[j].skinId);
						}
						
						sortedSkins.Add(tempSkins[j]);
						tempSkins.RemoveAt(j);
						j--;
					}
				}
			}
			skinGroups.Add(skinGroup);
		}

		for (int i = 0; i < tempSkins.Count; i++)
		{
			if(tempSkins[i].unlockType != UnlockType.empty)
			{
				sortedSkins.Add(tempSkins[i]);
				tempSkins.RemoveAt(i);
				i--;
			}
		}
	}

	private void FillSkinGrid()
	{
		float col = 0;
		// Height starts at -850 and grows by 520 for each row started: 10 skins in 4 columns make
		// 3 rows, so -850 + 3 × 520 = 710.
		skinGridTransform.sizeDelta = new Vector2(skinGridTransform.sizeDelta.x, -850);
		for (int i = 0; i < sortedSkins.Count; ++i){
			GameObject skin = Instantiate(skinGridItemPrefab);
			skin.transform.SetParent(skinGridTransform);
			skin.transform.localScale = Vector2.one;
			SkinGridItem item = skin.GetComponent<SkinGridItem>();
			item.FillItem(sortedSkins[i]);
			skinGridItemList.Add(item);
			if (col == 0)
			{
				skinGridTransform.sizeDelta += new Vector2(0, 520);
			}
			col++;
			if (col >= skinGridColumn)
			{
				col = 0;
			}
        }
	}

	public void GivePackKey()
	{
        tryCount = 0;
        UnLockRandomSkinOnFreePack();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            tryCount = 0;
            UnLockRandomSkinOnFreePack();
        }
    }


	private int tryCount;
	private void UnLockRandomSkinOnFreePack()
	{	
        tryCount++;
		// An int Range excludes its maximum, so randNum is 1 to 98. Divisors are tested from the
		// rarest (98) down to 1, and the first one whose pool still holds a skin wins; for 50, 98
		// fails and 50 divides it, so the percent2 pool is used. Divisor 1 always matches, so the
		// draw fails only when the most common pool is empty too.
		int randNum = UnityEngine.Random.Range(1, 99);
		string[] names = Enum.GetNames(typeof(RarenessPersentage));
		int index = names.Length - 1;
		bool skinUnlocked = false;
		for (int i = 0; i < names.Length; i++)
		{
			if (randNum % ((int)Enum.Parse(typeof(RarenessPersentage), names[index-i])) == 0)
			{
				SkinRarenessGroup skinGroup = skinGroups[index - i];
				if (skinGroup.skinGroup.Count > 0)
				{
					int skinIndex = UnityEngine.Random.Range(0, skinGroup.skinGroup.Count);
					int skinId = skinGroup.skinGroup[skinIndex];
					UnlockSkinWithId(skinId);
					skinGroups[index - i].skinGroup.RemoveAt(skinIndex);
					skinUnlocked = true;
					break;
				}
			}
		}
		// A failed draw retries up to 15 tries in total. After that, the first skin of the most
		// common non-empty pool is taken, and lastOpenedSkin is cleared only when every pool is
		// empty.
		if (!skinUnlocked)
		{
			Debug.Log("no skin "+tryCount);
			if(tryCount < 15)
			{
				UnLockRandomSkinOnFreePack();
			}else
			{
				for (int i = 0; i < skinGroups.Count; i++)
				{
					if (skinGroups[i].skinGroup.Count > 0)
					{
						int skinId = skinGroups[i].skinGroup[0];
						UnlockSkinWithId(skinId);
						skinGroups[i].skinGroup.RemoveAt(0);
						skinUnlocked = true;
						break;
					}
				}
				if (!skinUnlocked)
				{
					Debug.Log("all skins unlocked");
					lastOpenedSkin = null;

				}
			}
		}
	}

	private void UnlockSkinWithId(int openId)
	{
		for (int i = 0; i < skinGridItemList.Count; i++)
		{
			if (skinGridItemList[i].skin.skinId == openId)
			{
				skinGridItemList[i].UnlockWithFreePack();
				break;
			}
		}
	}
	
	public Sprite GetRandomSkin()
	{

		int rand = UnityEngine.Random.Range(0, skins.Count);
		while (skins [rand].unlockType == UnlockType.empty) {
			rand = UnityEngine.Random.Range(0, skins.Count);
		}
		return skins[rand].sprite;
	}

}
