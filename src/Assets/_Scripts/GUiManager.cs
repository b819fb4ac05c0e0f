/*
 * Singleton that switches the visible panels between main menu, in-game, loading and the chest
 * reward popup. Start shows the main menu with a loading panel, which is hidden after 3 seconds.
 * For the chest, SetChestPopUp first shows the closed chest and records whether the pack came from
 * a mission. OpenChest then runs a coroutine that animates, grants a skin through SkinController
 * and shows its rarity text. For mission packs, it then advances the mission through
 * GameManager.SetMission.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GUiManager : MonoBehaviour 
{
	public GameObject mainMenuPanel;
    public GameObject InGameMenuPanel;

    public GameObject loadingPanel;

    public Text scoreInGameTxt;

	public Text higheScoreEndGameTxt;
	public Text killCountTxt;

    public GameObject videoBtn;

    public GameObject statisticsPanel;
    public GameObject statisticsBg;

    public GameObject lifeTimeGO;
    public GameObject rpmGo;

    public Text lifeTimeTxt;
    public Text maxRpmTxt;
    public Text spinCountTxt;

    public GameObject chestPopUp;
    public GameObject chestOpenBtn;
    public GameObject chestClose;
    public GameObject collectBtn;

    public Image spinnerInChest;
    public Image chestRareFillImage;
    public Text chestRareTxt;
    public Text unlockedAllTxt;
    public Text chestCompleteTxt;
    public GameObject chestSubtitle;

    public static GUiManager instance;
    public Text showCurrentMissionTxt;
    public GameObject showCurrentMissionPopUp;

    public Animator chestOpenAnim;
    /// <summary>
    /// Set by SetChestPopUp and read at the end of the chest coroutine, so only mission packs
    /// advance the mission.
    /// </summary>
    private bool setNewMissiom;
    void Awake()
    {
    	// Set in Awake so that other scripts' Start methods can already reach it.
    	instance = this;
    }
    
	void Start ()
	{
        statisticsPanel.SetActive(false);
        statisticsBg.SetActive(false);
		higheScoreEndGameTxt.text = Items.bestScore.ToString();
        mainMenuPanel.SetActive(true);
        InGameMenuPanel.SetActive(false);
        loadingPanel.SetActive(true);
        // Invoke finds the method by its name string, so renaming DisableLoadingPanel breaks this
        // call.
        Invoke("DisableLoadingPanel", 3f);
	}

    public void SetStartGameUI()
    {
        statisticsPanel.SetActive(true);
        statisticsBg.SetActive(true);
        rpmGo.SetActive(true);
        mainMenuPanel.SetActive(false);
        InGameMenuPanel.SetActive(true);
    }

    public void SetEndGameUI()
    {
        rpmGo.SetActive(false);
        mainMenuPanel.SetActive(true);
        InGameMenuPanel.SetActive(false);
    }

	public void SetVideoButton(bool open)
	{
		videoBtn.SetActive(open);
	}

    void DisableLoadingPanel()
    {
        loadingPanel.SetActive(false);
    }

	public void OpenFace()
    {
        Application.OpenURL("https://social.example/game-page/");
    }

    public void SetChestPopUp(bool open, PackOpenType packOpenType)
    {
        // Passing false does nothing; the popup is not hidden here.
        if(open)
        {
            // Resets the animation flag so that a reopened chest starts closed.
            chestOpenAnim.SetBool("playChestOpen", false);
            chestPopUp.SetActive(true);
            chestOpenBtn.SetActive(true);
            collectBtn.SetActive(false);
            spinnerInChest.gameObject.SetActive(false);
            chestClose.SetActive(true);
            chestRareFillImage.transform.parent.gameObject.SetActive(false);
            unlockedAllTxt.gameObject.SetActive(false);
            if(packOpenType == PackOpenType.packForTime)
            {
                chestSubtitle.SetActive(false);
                chestCompleteTxt.text = "Get your gift every 4 hours";
                setNewMissiom = false;
            }
            else
            {
                chestSubtitle.SetActive(true);
                // Shows the mission that was just completed, taken from GameManager.lastMission.
                chestCompleteTxt.text = GetMissionMessageString(GameManager.instance.lastMission);
                setNewMissiom = true;
            }
        }
    }

    public void OpenChest()
    {
        StartCoroutine(PlayOpenChestAnim());
    }

    IEnumerator PlayOpenChestAnim()
    {
        chestOpenBtn.SetActive(false);
        chestOpenAnim.SetBool("playChestOpen", true);
        // The skin is granted partway into the open animation, after 0.333s; the result is shown
        // 1s later.
        yield return new WaitForSeconds(0.333f);
        SkinController.instance.GivePackKey();
        chestOpenAnim.SetBool("playChestOpen", false);
        yield return new WaitForSeconds(1f);
        chestClose.SetActive(false);
        chestSubtitle.SetActive(false);
        chestCompleteTxt.text = string.Empty;
        // A null lastOpenedSkin means no skin was opened, and the unlocked-all text is shown
        // instead.
        if(SkinController.instance.lastOpenedSkin != null)
        {
            spinnerInChest.sprite = SkinController.instance.lastOpenedSkin.skin.sprite;
            spinnerInChest.gameObject.SetActive(true);
            chestRareFillImage.transform.parent.gameObject.SetActive(true);
            chestRareFillImage.fillAmount = SkinController.instance.lastOpenedSkin.rarenessFillImage.fillAmount;
            // Integer division turns rareness into a percent chance. For example, rareness 25
            // gives 4 and the rarest message, while rareness 8 gives 12 and the third message.
            int percent = 100 / (int) SkinController.instance.lastOpenedSkin.skin.rareness;
            string rarenessTxt = string.Empty;
            if(percent < 5)
            {
                rarenessTxt = "You are so lucky. This is a very rare piece";
            }
            else if(percent <= 10)
            {
                rarenessTxt = "You should play a lottery. Such a rare piece";
            }
            else if(percent <= 20)
            {
                rarenessTxt = "What a chance, it is fantastic!!";
            }
            else if(percent <= 50)
            {
                rarenessTxt = "Ooh, what a good looking piece!!";
            }
            else
            {
                rarenessTxt = "Nice piece, play more for better ones";
            }
            chestRareTxt.text = rarenessTxt;

        }
        else
        {
            unlockedAllTxt.gameObject.SetActive(true);
        }
        collectBtn.SetActive(true);
        // Advances to the next mission only for mission packs, after the reward is shown.
        if(setNewMissiom)
            GameManager.instance.SetMission();
    }

    public void ShowCurrentMission()
    {
        // Marks the first mission as seen as soon as the popup is requested.
        Items.firstMissionHaveSeen = true;
        Mission currentMission = MissionManager.instance.GetCurrentMission();
        if(currentMission != null)
            showCurrentMissionTxt.text = GetMissionMessageString(currentMission);
        else
            showCurrentMissionTxt.text = "You copmleted all missions!!!";
        showCurrentMissionPopUp.SetActive(true);
    }

    public string GetMissionMessageString(Mission mission)
    {
        if(mission.type == MissionType.KillCount)
        {
            // Each message repeats mission.value on a second line in an orange rich-text colour
            // tag.
            return "Kill " + mission.value + " enemies" + '\n' +  "<color=#CA3F00FF> Kill Count: " + mission.value + "</color>";
        }
        else if(mission.type == MissionType.LifeTime)
        {
            return "Live for '" + mission.value + "' seconds" + '\n' +  "<color=#CA3F00FF> Life Time: " + mission.value + "</color>";
        }
        else if(mission.type == MissionType.RPM)
        {
            return "Reach '" + mission.value + "' max RPM in game" + '\n' + "<color=#CA3F00FF> Max RPM: " + mission.value + "</color>";
        }
        else if(mission.type == MissionType.SpinCount)
        {
            return "Spin your spinner '" + mission.value + "' times" + '\n' + "<color=#CA3F00FF> Spin Count: " + mission.value + "</color>";
        }
        return "You copmleted all missions!!!";
    }
}

public enum PackOpenType
{
    packForMission, packForTime
}
