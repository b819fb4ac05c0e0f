/*
 * Cycles through a plain sprite list by index, wrapping at both ends, and keeps the choice in
 * Items.selectedSkinIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinManager : MonoBehaviour {

	public List<Sprite> skins;
	int selectedSkinIdex = 0;
	public Image skinImage;
    public Image skinShadowImage;

	public static SkinManager instance;

	private void Awake()
	{
		instance = this;
	}

    void Start() {
		selectedSkinIdex = Items.selectedSkinIndex;
		skinImage.sprite = skins[Items.selectedSkinIndex];
        skinShadowImage.sprite = skins[Items.selectedSkinIndex];
    }

    public Sprite GetRandomSkin(){
		return skins[UnityEngine.Random.Range(0, skins.Count)];
	}

	public Sprite GetMySkin(){
		return skins[Items.selectedSkinIndex];
	}

	public void ChangeSkin(int direction)
	{
		// Stepping past either end lands on the opposite end: +1 on the last skin gives 0, and -1
		// on the first gives the last.
		selectedSkinIdex = selectedSkinIdex + direction;
		if (selectedSkinIdex >= skins.Count)
		{
			selectedSkinIdex = 0;
		}
		if (selectedSkinIdex < 0)
		{
			selectedSkinIdex = skins.Count - 1;
		}
		Items.selectedSkinIndex = selectedSkinIdex;
		skinImage.sprite = skins[Items.selectedSkinIndex];
        skinShadowImage.sprite = skins[Items.selectedSkinIndex];
    }
}
