/*
 * Checks the edge cases behind the job tests: a scene past the song-length table, the last and
 * sixth story levels, a repeated cheat, and the limits on what one wave of items may hold. The
 * wave tests turn waves off and call the private GenerateItems of LineControllerV2 by reflection,
 * so each call is exactly one wave. OnlyObstacles fixes the spawn odds at an obstacle every time
 * and no notes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void PastTheLengthTableTheClipGivesTheLengthAndTheNextSceneWrapsToTheFirst()
    {
        Start("Level2", GameMode.Story);
        // Index 8 lies past the song-length table, so songLength should fall back to the song
        // clip's length, and the scene after the last one wraps to the first, MainMenu.
        SceneManager.scenesInBuild = Scenes.BuildList.Take(8).Append("Level2").ToArray();
        SceneManager.LoadScene(8);
        // LoadScene only records the index; the load runs later in the frame, so a wait is needed.
        Do("wait 0.04");
        Assert.Equal(8, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(Scenes.Song.length, (float)Get(typeof(GameManager), Level.gameManager, "songLength"));
        Do("key E", "wait 1.7");
        Assert.Equal("MainMenu", SceneName);
    }

    [Fact]
    public void TheLastStoryLevelLastsItsTableLengthAndGoesToTheMenuForCredits()
    {
        Start("Level7_ElMejorLugar", GameMode.Story);
        Assert.Equal(190f, (float)Get(typeof(GameManager), Level.gameManager, "songLength"));
        Do("key E", "wait 1.7");
        Assert.Equal("MainMenu", SceneName);
        // The last story level returns to MainMenu with GoToCredits set, instead of loading a next
        // level.
        Assert.True(PlayerState.Instance.GoToCredits);
    }

    [Fact]
    public void Level6FadesInPlaysTheOutroThenLoadsTheNextScene()
    {
        Start("Level6_Yendo", GameMode.Story);
        Do("key E", "wait 2");
        Assert.Equal("Level6_Yendo", SceneName);
        Assert.Equal("outro", Level.videoPlayer.clip.name);
        Assert.True(Level.screen.activeSelf);
        Do("wait 5.1");
        Assert.Equal("Level7_ElMejorLugar", SceneName);
    }

    [Fact]
    public void TheSongEndsOnlyOnceWhenTheCheatComesAgain()
    {
        Start();
        int birds = 0;
        Scenes.PlayBirdAnimation.Subscribe(() => birds++);
        Scenes.EndGameCheat.RaiseEvent();
        Scenes.EndGameCheat.RaiseEvent();
        Assert.Equal(1, birds);
    }

    [Fact]
    public void AFacilWaveHoldsAtMostOneNote()
    {
        Start(waves: false);
        for (int wave = 0; wave < 50; wave++)
        {
            int before = Count<Coin>();
            Call(Level.lanes, "GenerateItems");
            Assert.InRange(Count<Coin>() - before, 0, 1);
        }
    }

    [Fact]
    public void DificilAddsAnExtraNoteAtMostEvery175Seconds()
    {
        Start(difficulty: Difficulty.Dificil, waves: false);
        OnlyObstacles();
        Call(Level.lanes, "GenerateItems");
        Assert.Equal(1, Count<Coin>());
        Call(Level.lanes, "GenerateItems");
        Assert.Equal(1, Count<Coin>());
        // The second wave, run straight away, gets no extra note; after 1.8 seconds the third one
        // does.
        Do("wait 1.8");
        Call(Level.lanes, "GenerateItems");
        Assert.Equal(2, Count<Coin>());
    }

    [Fact]
    public void ALaneTakesObstaclesInARowUpToTheRepeatLimit()
    {
        Start(waves: false);
        OnlyObstacles();
        Level.lanes.lines = new[] { Level.lanes.lines[0] };
        for (int wave = 0; wave < 4; wave++)
        {
            Call(Level.lanes, "GenerateItems");
        }
        // With a single lane, four waves leave only MaxRepeatedObstaclesCount obstacles.
        Assert.Equal(Level.lanes.MaxRepeatedObstaclesCount, Count<Item>());
    }

    private static void OnlyObstacles()
    {
        Set(typeof(LineControllerV2), Level.lanes, "obstacleSpawnChance", 1f);
        Set(typeof(LineControllerV2), Level.lanes, "noteSpawnChance", 0f);
    }
}
