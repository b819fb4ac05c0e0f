/*
 * Picks the player's display name. setPlayerName stores the input field's text under "playerName"
 * in PlayerPrefs. getPlayerName returns that stored name, or, when it is empty or unset, a random
 * one from the fixed list of thirty. With unique set, names already used by
 * GameManager.instance.allPlayers are removed first, and the full list comes back if all thirty
 * are taken.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class nameScript : MonoBehaviour
{
    public InputField nameField;

    string[] names = {
        "Spinny", "Whirl", "Tornado", "Cyclone", "Vortex", "Twister", "Gyro", "Rotor",
        "Blade", "Comet", "Orbit", "Turbo", "Swirl", "Drift", "Nova", "Pulse",
        "Bolt", "Zephyr", "Eddy", "Storm", "Rocket", "Ninja", "Ace", "Dash",
        "Flash", "Hurricane", "Typhoon", "Propeller", "Wheel", "Dynamo"
    };

    public void setPlayerName()
    {
        PlayerPrefs.SetString("playerName", nameField.text);
    }

    public string getPlayerName()
    {
        string playerName = PlayerPrefs.GetString("playerName", string.Empty);
        if (string.IsNullOrEmpty(playerName))
        {
            return getRandomName(true);
        }
        return playerName;
    }

    public string getRandomName(bool unique)
    {
        List<string> freeNames = new List<string>(names);
        if (unique)
        {
            foreach (Player player in GameManager.instance.allPlayers)
            {
                freeNames.Remove(player.name);
            }
            if (freeNames.Count == 0)
            {
                freeNames.AddRange(names);
            }
        }
        return freeNames[Random.Range(0, freeNames.Count)];
    }
}
