using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchHidesLoadingShowsBestScoreFillsGridAndSpawnsRoamingAI()
    {
        Game.Load();
        // The prefs are written after a fresh load and then reloaded without wiping them, as a
        // second launch.
        PlayerPrefs.SetInt("bestScore", 321);
        Game.Load(false);
        // Right after loading, the panel is still up; it goes within the three seconds run below.
        Assert.True(GUiManager.instance.loadingPanel.activeSelf);
        Assert.Equal("321", GUiManager.instance.higheScoreEndGameTxt.text);
        Assert.Equal(Enumerable.Range(1, 22), SkinController.instance.skinGridItemList.Select(i => i.skin.skinId));
        Assert.Equal(1, GameManager.instance.selectedSkin.skin.skinId);
        Assert.Same(GameManager.instance.selectedSkin.skin.sprite, SkinController.instance.skinImageOnMenu.sprite);
        var ai = GameManager.instance.allPlayers;
        Assert.Equal(30, ai.Count);
        var before = ai.Select(p => p.Position).ToList();
        Game.Run(3f);
        Assert.False(GUiManager.instance.loadingPanel.activeSelf);
        // More than 20 of the 30 must have moved, which leaves room for a few standing still.
        Assert.True(ai.Count(p => p.Position != before[ai.IndexOf(p)]) > 20);
    }
}
