/*
 * Shows one skin cell in the grid and handles selecting and unlocking it. FillItem sets the
 * sprite, the rareness bar and the visible buttons, based on whether the skin's id is in
 * Items.unlockedSkinIds and on its unlock type. Each unlock path appends the id to that string and
 * swaps the lock for a select button. Select moves the selected mark between cells through
 * GameManager.instance.selectedSkin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkinGridItem : MonoBehaviour {
	public Skin skin;
	public GameObject faceBtn;
	public GameObject twitterBtn;
	public GameObject youtubeBtn;
	public GameObject lockImage;
	public GameObject selectBtn;
	public Image rarenessFillImage;
	public Image spinnerImage;

	public void FillItem(Skin _skin)
	{
		skin = _skin;
		spinnerImage.sprite = skin.sprite;
		// Keeps x centred and takes y from the sprite's own pivot in pixels divided by its height;
		// a pivot of 64 in a 256 px sprite gives 0.25.
		spinnerImage.GetComponent<RectTransform>().pivot = new Vector2(0.5f, spinnerImage.sprite.pivot.y / spinnerImage.sprite.rect.height);
		DisableAll();
		// Maps the rareness position 0–17 to a fill of 0.1 + 0.9 × (position + 1) / 18, so
		// percent100 gives 0.15 and percent1 gives 1.0.
		int index = Array.IndexOf(Enum.GetValues(typeof(RarenessPersentage)), skin.rareness);
		index = index + 1;
		float rarenessFillAmount = (1f / 18) * index;
		rarenessFillAmount = rarenessFillAmount * 0.9f;
		rarenessFillAmount = rarenessFillAmount + 0.1f;
		rarenessFillImage.fillAmount = rarenessFillAmount;
		if (IsUnlocked())
		{
			// The selected skin shows no select button; instead it registers itself and the menu
			// images.
			if (skin.skinId == Items.selectedSkinId)
			{
				GameManager.instance.selectedSkinUiImageInMenu = spinnerImage;
				GameManager.instance.selectedSkin = this;
				SkinController.instance.skinImageOnMenu.sprite = spinnerImage.sprite;
                SkinController.instance.skinShadowImageOnMenu.sprite = spinnerImage.sprite;
            }
			else
			{
				selectBtn.SetActive(true);
			}
		}
		else
		{
			switch (skin.unlockType)
			{
				case UnlockType.freePack:
					{
						lockImage.SetActive(true);
						break;
					}
				case UnlockType.anyWay:
					{
						lockImage.SetActive(true);
						break;
					}
				case UnlockType.faceLike:
					{
						lockImage.SetActive(true);
						faceBtn.SetActive(true);
						break;
					}
				case UnlockType.twitterLike:
					{
						lockImage.SetActive(true);
						twitterBtn.SetActive(true);
						break;
					}
				case UnlockType.youtubeLike:
					{
						lockImage.SetActive(true);
						youtubeBtn.SetActive(true);
						break;
					}
				// Default-open skins are selectable even when their id is not stored.
				case UnlockType.defaultOpen:
					{
						selectBtn.SetActive(true);
						break;
					}
				default:
					{
						lockImage.SetActive(true);
						break;
					}
			}
		}
	}

	public bool IsUnlocked()
	{
		if (Items.unlockedSkinIds.Contains("_" + skin.skinId + "_"))
		{
            return true;   
		}
		return false;
	}

	private void DisableAll()
	{
		selectBtn.SetActive(false);
		faceBtn.SetActive(false);
		twitterBtn.SetActive(false);
		youtubeBtn.SetActive(false);
		lockImage.SetActive(false);
	}

	public void UnlockFace()
	{
		Application.OpenURL("https://www.facebook.com/example-page/");
		// The id is stored at once, but the buttons change only after 1 s through UnlockAfterTime.
		// Appending id + "_" keeps the "_id_" pattern that IsUnlocked searches for.
		Items.unlockedSkinIds = Items.unlockedSkinIds + skin.skinId.ToString() + "_";
        Invoke("UnlockAfterTime",1);

    }

	public void UnlockTwitter()
	{
		Application.OpenURL("https://twitter.com/example_account");
        Items.unlockedSkinIds = Items.unlockedSkinIds + skin.skinId.ToString() + "_";
        Invoke("UnlockAfterTime", 1);
	}

	public void UnlockYoutube()
	{
		Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
        Items.unlockedSkinIds = Items.unlockedSkinIds + skin.skinId.ToString() + "_";
        Invoke("UnlockAfterTime", 1);
	}

    private void UnlockAfterTime()
    {
        faceBtn.SetActive(false);
        twitterBtn.SetActive(false);
        youtubeBtn.SetActive(false);
        lockImage.SetActive(false);
        selectBtn.SetActive(true);
    }

	public void Select()
	{
		// The previously selected cell gets its select button back before this one takes over.
		if (GameManager.instance.selectedSkin != null) {
			GameManager.instance.selectedSkin.selectBtn.SetActive (true);
		}
		GameManager.instance.selectedSkin = this;
		GameManager.instance.selectedSkinUiImageInMenu = spinnerImage;
		SkinController.instance.skinImageOnMenu.sprite = spinnerImage.sprite;
        SkinController.instance.skinShadowImageOnMenu.sprite = spinnerImage.sprite;
        selectBtn.SetActive(false);
		Items.selectedSkinId = skin.skinId;
	}

	public void UnlockWithFreePack()
	{
		lockImage.SetActive(false);
		selectBtn.SetActive(true);
        Items.unlockedSkinIds = Items.unlockedSkinIds + skin.skinId.ToString() + "_";
		SkinController.instance.lastOpenedSkin = this;
	}

    /// <summary>
    /// Shows the select button once the id is stored; it never puts a cell back to locked.
    /// </summary>
    public void CheckAfterIcloud()
    {
        if (IsUnlocked())
        {
            UnlockAfterTime();
        }
    }
}
