/*
 * Runs a round with one human spinner and a fixed crowd of AI spinners. Start spawns the AIs, and
 * StartGame later builds the human from the same prefab. Each frame, Update moves every player and
 * asks CollisionSystem to resolve hits and pickups. It then respawns dead AIs in place, ends the
 * game when the human dies, copies logical positions onto transforms and checks the active
 * mission. All players live in the shared allPlayers list, which CollisionSystem and
 * LeaderboardManager also read, and the static instance lets other components reach this object.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class GameManager : MonoBehaviour
{
    public Camera myCamera;
    public static GameManager instance;
    public GameState gameState;
    public Transform playerTransform;
    public List<Player> allPlayers;
    public Player myPlayer;
    public GameObject aiPrefab;
    public nameScript names;
    public LeaderboardManager leaderboard;
    public Image selectedSkinUiImageInMenu;
    public SkinGridItem selectedSkin;
    /// <summary>
    /// Number of AI spinners created in Start; LeaderboardManager sizes its table from this value
    /// plus one for the human.
    /// </summary>
    public static int enemyCount = 30;
    /// <summary>
    /// Next ID handed to an AI by Player.MyStart. ID 1 is kept for the human, so AI IDs start at 2
    /// and grow with every spawn and respawn.
    /// </summary>
    public static int LastPlayerID = 2;
    Mission currentMission;
    /// <summary>
    /// Check for the active mission type, run once per frame while in game. It is set to null on
    /// completion, so completion fires only once.
    /// </summary>
    Action missionAction;
    bool missionIsComplete;
    public Mission lastMission;


    private void Awake()
    {
        Application.targetFrameRate = 60;
        instance = this;
        gameState = GameState.MainMenu;
    }

    // Start is called before the first frame update
    void Start()
    {

        Application.targetFrameRate = 60;
        allPlayers = new List<Player>();

        for (int i = 0; i < enemyCount; i++)
        {
            SpawnAI();
        }

        // The camera keeps its z and is placed at (50, 50) while in the menu.
        myCamera.transform.position = new Vector3(50f, 50f, myCamera.transform.position.z);
    }

    public void StartGame(bool isRewarded)
    {
        myCamera.orthographicSize = 9;

        // The human uses the same prefab as the AIs: child 0 must be the spinner sprite, child 1
        // the name label and child 2 the rpm label.
        myPlayer = new PlayerControl();
        Vector2 pos = GetUniquePosition();
        var g = Instantiate(aiPrefab, pos, Quaternion.identity);
        myPlayer.headTransform = g.transform;
        myPlayer.spinnerTransform = g.transform.GetChild(0);
        myPlayer.rpm = myPlayer.startRPM;
        myPlayer.Position = pos;
        myPlayer.sprite = myPlayer.spinnerTransform.GetComponent<SpriteRenderer>();
        myPlayer.sprite.sprite = selectedSkin.skin.sprite;
        myPlayer.score = 0;

        names.setPlayerName();
        myPlayer.nameTxt = g.transform.GetChild(1).GetComponent<TextMeshPro>();
        myPlayer.rpmTxt = g.transform.GetChild(2).GetComponent<TextMeshPro>();
        myPlayer.name = names.getPlayerName();
        myPlayer.nameTxt.text = myPlayer.name;
        myPlayer.MyStart();
        gameState = GameState.InGame;
        allPlayers.Add(myPlayer);

        // The rewarded bonus is added after MyStart, because MyStart resets rpm to startRPM and
        // would wipe it.
        if (isRewarded)
        {
            myPlayer.EarnRPM(400f);
        }

        GUiManager.instance.SetStartGameUI();

        // Mission tracking starts only after the player exists, since every mission check reads
        // myPlayer.
        SetMission();
    }

    public void SetMission()
    {
        currentMission = MissionManager.instance.GetCurrentMission();
        missionIsComplete = false;

        // Picks one check method by mission type; any other type leaves no check, so no mission
        // can complete this round.
        if (currentMission.type == MissionType.KillCount)
        {
            missionAction = MissionKillCount;
        }
        else if (currentMission.type == MissionType.RPM)
        {
            missionAction = MissionRPM;
        }
        else if (currentMission.type == MissionType.LifeTime)
        {
            missionAction = MissionLifeTime;
        }
        else if (currentMission.type == MissionType.SpinCount)
        {
            missionAction = MissionSpinCount;
        }
        else
        {
            missionAction = null;
        }
    }

    void MissionKillCount()
    {
        if (currentMission == null)
        {
            return;
        }

        if (myPlayer.killCount >= currentMission.value)
        {
            MissionCompleted();
        }
    }

    void MissionRPM()
    {
        if (currentMission == null)
        {
            return;
        }

        if (myPlayer.rpm >= currentMission.value)
        {
            MissionCompleted();
        }
    }

    void MissionLifeTime()
    {
        if (currentMission == null)
        {
            return;
        }

        if (myPlayer.lifeTime >= currentMission.value)
        {
            MissionCompleted();
        }
    }

    void MissionSpinCount()
    {
        if (currentMission == null)
        {
            return;
        }

        if (myPlayer.SpinCount >= currentMission.value)
        {
            MissionCompleted();
        }
    }

    void MissionCompleted()
    {
        // Keeps the finished mission, flags the round so ShowAd opens the chest pop-up, and
        // advances the saved mission index.
        lastMission = currentMission;
        missionIsComplete = true;
        currentMission = null;
        missionAction = null;
        MissionManager.instance.SetMissionCompleted();
    }

    // Update is called once per frame
    void Update()
    {
        // The human moves before its rpm drain, while AIs below run CommonUpdate first. All
        // movement is done before collisions are checked this frame.
        if (gameState == GameState.InGame)
        {
            myPlayer.MyUpdate();
            myPlayer.CommonUpdate();
            CameraUpdate();
        }

        for (int i = 0; i < allPlayers.Count; i++)
        {
            Player player = allPlayers[i];
            // The human is skipped here because it was already updated above, and only while in
            // game.
            if (player.IsPlayer() == false)
            {
                player.CommonUpdate();
                player.MyUpdate();
            }
        }

        // Hits between spinners are resolved first, then pickups, both on the positions updated
        // this frame.
        CollisionSystem.instance.CheckPlayerCollisions(allPlayers);
        CollisionSystem.instance.CheckPlayerToStaticEatableCollision(allPlayers);

        for (int i = 0; i < allPlayers.Count; i++)
        {
            Player player = allPlayers[i];

            // A dead player is handled only after its knockback timer runs out, so the final push
            // plays out before respawn or game over.
            if (player.isDead && player.getHitTime <= 0)
            {
                if (player.IsPlayer())
                {
                    // The human is removed and i stepped back so the next entry is not skipped;
                    // AIs stay in the list and are reused.
                    allPlayers.Remove(myPlayer);
                    i--;
                    GameOver();
                }
                else
                {
                    ReStartEnemy(player);
                }
            }
        }

        // Copies each logical Position to its transform once all movement and knockback for the
        // frame are done.
        SetPlayers();

        if (gameState == GameState.InGame)
        {
            leaderboard.MyUpdate();
        }

        if (selectedSkinUiImageInMenu != null && gameState != GameState.InGame)
        {
            // Spins the chosen skin preview at 2000 degrees per second outside of play.
            selectedSkinUiImageInMenu.transform.Rotate(Vector3.forward, -2000f * Time.deltaTime);
        }

        if (missionAction != null && gameState == GameState.InGame)
        {
            missionAction();
        }
    }

    void CameraUpdate()
    {
        // A z of -10 keeps the camera in front of the sprites at z 0.
        myCamera.transform.position = (Vector3)myPlayer.Position + new Vector3(0, 0, -10f);
    }

    void SpawnAI()
    {
        Player ai = new EnemyControl();

        Vector2 pos = GetUniquePosition();

        var g = Instantiate(aiPrefab, pos,
            Quaternion.identity);

        ai.headTransform = g.transform;
        ai.spinnerTransform = g.transform.GetChild(0);
        ai.Position = pos;
        ai.sprite = ai.spinnerTransform.GetComponent<SpriteRenderer>();
        ai.sprite.sprite = SkinController.instance.GetRandomSkin();
        ai.name = names.getRandomName(false);
        ai.nameTxt = g.transform.GetChild(1).GetComponent<TextMeshPro>();
        ai.rpmTxt = g.transform.GetChild(2).GetComponent<TextMeshPro>();
        ai.nameTxt.text = ai.name;
        ai.MyStart();
        // r runs from 0 to 99. Values 91-99 (9%) add 300-999 rpm, 81-90 (10%) add 100-599, 51-80
        // (30%) add 100-299, and the remaining 51% start with none. EarnRPM scales AI gains by
        // 1.75, so 300 becomes 525.
        int r = UnityEngine.Random.Range(0, 100);
        
        if(r > 90)
        {
            ai.EarnRPM(UnityEngine.Random.Range(300, 1000));
        }
        else if (r > 80)
        {
            ai.EarnRPM(UnityEngine.Random.Range(100, 600));
        }
        else if (r > 50)
        {
            ai.EarnRPM(UnityEngine.Random.Range(100, 300));
        }
        

        allPlayers.Add(ai);
    }

    void ReStartEnemy(Player deadEnemy)
    {
        // Parks the dead AI far off the map first, so its old Position no longer blocks the spot
        // search in GetUniquePosition.
        deadEnemy.headTransform.position = new Vector3(-1000, 1000, 1000);
        deadEnemy.nameTxt.text = string.Empty;
        deadEnemy.Position = new Vector2(-1000, 1000);
        deadEnemy.Position = GetUniquePosition();
        deadEnemy.sprite.sprite = SkinController.instance.GetRandomSkin();
        deadEnemy.name = names.getRandomName(false);
        deadEnemy.nameTxt.text = deadEnemy.name;
        deadEnemy.MyStart();
        // Same starting-rpm odds as in SpawnAI.
        int r = UnityEngine.Random.Range(0, 100);
        if (r > 90)
        {
            deadEnemy.EarnRPM(UnityEngine.Random.Range(300, 1000));
        }
        else if (r > 80)
        {
            deadEnemy.EarnRPM(UnityEngine.Random.Range(100, 600));
        }
        else if (r > 50)
        {
            deadEnemy.EarnRPM(UnityEngine.Random.Range(100, 300));
        }
    }

    void GameOver()
    {
        gameState = GameState.GameOver;
        myPlayer.headTransform.position = new Vector3(-1000, 1000, 1000);
        myPlayer.nameTxt.text = string.Empty;
        Destroy(myPlayer.headTransform.gameObject);
        // The score is the peak rpm truncated to an integer. The high-score text is written only
        // when the stored best is beaten.
        int playerMaxScore = (int)myPlayer.maxRPM;
        if (Items.bestScore < myPlayer.maxRPM)
        {
            GUiManager.instance.higheScoreEndGameTxt.text = playerMaxScore.ToString();
            Items.bestScore = playerMaxScore;
        }
        GUiManager.instance.maxRpmTxt.text = playerMaxScore.ToString();
        GUiManager.instance.lifeTimeTxt.text = ((int)myPlayer.lifeTime).ToString();
        GUiManager.instance.InGameMenuPanel.SetActive(false);
        // Result screens appear 1.5 seconds later.
        Invoke(nameof(ShowAd), 1.5f);
    }

    void ShowAd()
    {
        GUiManager.instance.SetEndGameUI();
        // If the first mission has not been seen and none was completed, the current mission is
        // shown. A completed mission opens the chest pop-up; otherwise the rating prompt gets its
        // game-over call. An ad is requested in every case.
        if (!Items.firstMissionHaveSeen && !missionIsComplete)
        {
            GUiManager.instance.ShowCurrentMission();
        }
        else if (missionIsComplete)
        {
            GUiManager.instance.SetChestPopUp(true, PackOpenType.packForMission);
        }
        else
        {
            RateUs.instance.GameOver();
        }
        adController.current.showAd();
    }

    public Vector2 GetUniquePosition()
    {
        // Tries up to 2500 random points, each kept 10 units inside every map edge. Returns the
        // first point at least 6 units (squared distance 36) from every player in allPlayers.
        for (int i = 0; i < 2500; i++)
        {
            bool isUnique = true;
            Vector2 newPosition;
            newPosition.x = UnityEngine.Random.Range(10f, CollisionSystem.mapSize - 10);
            newPosition.y = UnityEngine.Random.Range(10f, CollisionSystem.mapSize - 10);
            for (int j = allPlayers.Count - 1 ; j >= 0; j--)
            {
                if ((allPlayers[j].Position - newPosition).sqrMagnitude < 6 * 6)
                {
                    isUnique = false;
                    break;
                }
            }

            if (isUnique) return newPosition;
        }

        // If every try is crowded, a random point is returned without the spacing check.
        return new Vector2(UnityEngine.Random.Range(10, CollisionSystem.mapSize - 10),
            UnityEngine.Random.Range(10, CollisionSystem.mapSize - 10));
    }

    void SetPlayers()
    {
        for (int i = 0; i < allPlayers.Count; i++)
        {
            var player = allPlayers[i];
            player.headTransform.position = player.Position;
            // The name label sits half the body size plus 0.5 above the center, which is 2 units
            // for the default bodyScale of 3.
            player.nameTxt.transform.position = player.headTransform.position + new Vector3(0, player.bodyScale / 2f + 0.5f, 0);
        }
    }
}

public enum GameState
{
    MainMenu, InGame, GameOver
}
