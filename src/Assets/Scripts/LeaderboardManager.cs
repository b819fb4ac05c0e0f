/*
 * Keeps a live top-five list for the in-game leaderboard. Once per second while in game, MyUpdate
 * copies each GameManager player's name and score into a reused PlayerInfo table and sorts it by
 * score. It then records the human's rank and writes five lines into a UI Text, with the human's
 * line highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : System.IComparable<PlayerInfo>
{
    public string username;
    public int score;
    public bool isPlayer;

    public PlayerInfo()
    {
    }

    public PlayerInfo(string username, int score, bool isPlayer)
    {
        this.username = username;
        this.score = score;
        this.isPlayer = isPlayer;
    }

    public int CompareTo(PlayerInfo other)
    {
        // Compares other to this, reversing the natural order, so List.Sort puts the highest score
        // first.
        return other.score.CompareTo(score);
    }
}

public class LeaderboardManager : MonoBehaviour
{
    public Text leaderList;
    List<PlayerInfo> playerList = null;
    private float updateTime = 1f;
    private System.Text.StringBuilder sb;
    public int playerRank;

    void Start()
    {
        // One entry per AI plus one for the human, allocated once and overwritten on every
        // refresh.
        playerList = new List<PlayerInfo>();
        for (int i = 0; i < GameManager.enemyCount + 1; i++)
        {
            playerList.Add(new PlayerInfo());
        }

        sb = new System.Text.StringBuilder();
        playerRank = GameManager.enemyCount + 1;
    }

    public void MyUpdate()
    {
        if(GameManager.instance.gameState != GameState.InGame)
        {
            return;
        }

        updateTime -= Time.deltaTime;

        if (updateTime <= 0f)
        {
            updateTime = 1f;
            var players = GameManager.instance.allPlayers;
            // Clears the builder for reuse rather than allocating a new one.
            sb.Remove(0, sb.Length);

            for (int i = 0; i < players.Count; i++)
            {
                playerList[i].username = players[i].name;
                playerList[i].score = players[i].score;
                if (players[i].IsPlayer())
                {
                    playerList[i].isPlayer = true;
                }
                else
                {
                    playerList[i].isPlayer = false;
                }
            }

            playerList.Sort();
            // Rank is 1-based; if no entry is the human, FindIndex gives -1 and the rank becomes
            // 0.
            playerRank = playerList.FindIndex(p => p.isPlayer) + 1;

            for (int i = 0; i < 5; i++)
            {
                if (playerList[i].isPlayer)
                {

                    // The human's line gets a color tag and shows no score.
                    sb.AppendLine("<color=#DE4D4EFF>" + playerList[i].username + "</color>");
                    playerRank = i + 1;
                }
                else
                {
                    sb.AppendLine(playerList[i].username + " " + playerList[i].score);
                }
            }

            leaderList.text = sb.ToString();
        }
    }
}
