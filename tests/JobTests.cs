/*
 * Runs the game through GameTest.Start and Program.Do commands, then checks scene objects, static
 * game state and audio sources after given waits. Each test begins a fresh run with no save file,
 * so state from an earlier test does not carry over. Most tests pass waves: false so that only
 * items placed with Spawn are on the lanes, which lets positions, hits and timings be asserted
 * exactly. Private fields and methods are reached through the reflection helpers Get, Set and
 * Call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job in the job list, in its order.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartFadesOutEntersThePlayerPlaysTheSongAndAppliesTheDifficulty()
    {
        Start("Level2", GameMode.Story, Difficulty.Dificil);
        Assert.True(Level.fadePanel.activeSelf && Level.fadeAnimator.state == "FadeOut");
        Assert.True(Lane == 2 && Level.hint.activeSelf);
        Assert.True(Music.isPlaying && Music.clip == Scenes.Song && GameManager.isGamePlaying);
        // 6.25 is the Facil speed of 5, checked later in this class, raised by a quarter, so
        // Dificil is already in force when the level starts.
        Assert.Equal(6.25f, Level.lanes.coinSpeed);
    }

    [Fact]
    public void StoryIntroPlaysOnceInsteadOfTheFadeAndPlayBeginsAtItsEnd()
    {
        Start("Level1_Victimas", GameMode.Story);
        Assert.Equal("intro", Level.videoPlayer.clip.name);
        Assert.True(Level.screen.activeSelf && !Level.fadePanel.activeSelf && !GameManager.isGamePlaying);
        Do("wait 5");
        Assert.True(!Level.screen.activeSelf && GameManager.isGamePlaying);
        // A retry in the same session sets no clip and starts play at once, so the intro plays
        // only the first time.
        Do("retry", "wait 0.02");
        Assert.True(Level.videoPlayer.clip == null && GameManager.isGamePlaying);
    }

    [Fact]
    public void KeysAndSwipesChangeLaneWithinTheOuterLanesWhilePlaying()
    {
        Start(waves: false);
        Do("key UpArrow");
        Assert.True(Lane == 3 && !Level.hint.activeSelf);
        // Further up keys and these swipes leave the player at lane 3, which the test treats as
        // the upper bound.
        Do("key UpArrow", "key UpArrow", "swipe 100 50", "swipe 50 50");
        Assert.Equal(3, Lane);
        // From lane 3, one swipe and five down keys are more moves than needed, and the lane stops
        // at 0.
        Do("swipe 0 50", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow");
        Assert.Equal(0, Lane);
        // While paused, neither a key nor a swipe moves the player.
        Do("pause", "key UpArrow", "swipe 0 50");
        Assert.Equal(0, Lane);
    }

    [Fact]
    public void WavesSpawnObstaclesAndNotesWithTheirLaneSoundAndASprite()
    {
        Start();
        Do("wait 3");
        var notes = UnityEngine.Object.FindObjectsOfType<Coin>();
        // There must be more items than notes, so at least one obstacle spawned as well; notes are
        // counted among the items.
        Assert.True(notes.Length > 0 && Count<Item>() > notes.Length);
        foreach (var note in notes)
        {
            Assert.Same(Scenes.LaneSounds[Level.LaneOf(note.transform)], note.sound);
            Assert.Contains(note.GetComponent<SpriteRenderer>().sprite, Scenes.NoteSprites);
        }
    }

    [Fact]
    public void ItemsMoveLeftFreezeWhileStoppedAndGoPastTheEndPoint()
    {
        Start(waves: false);
        var item = Spawn(false, 0);
        Do("wait 1", "pause", "wait 1");
        // Only the first, unpaused second moves the item, so it is expected at x = 5 to two
        // decimal places; the paused second must add nothing.
        Assert.Equal(5f, item.transform.position.x, 2);
        Do("resume", "wait 3");
        // Three more seconds carry it past the end point, where it is expected to be gone.
        Assert.True(item == null);
    }

    [Fact]
    public void NotesTouchingEachOtherThinOutToOne()
    {
        Start(waves: false);
        var first = Spawn(true, 0);
        var second = Spawn(true, 0);
        var apart = Spawn(true, 4);
        Do("wait 0.02");
        // Exactly one of the two touching notes in lane 0 survives, and which one is not fixed, so
        // the test only asks that their null states differ; the note in lane 4 touches neither and
        // stays.
        Assert.True((first == null) != (second == null) && apart != null);
    }

    [Fact]
    public void CatchingANoteScoresOnceClearsItsColourAndPlaysItsLaneSound()
    {
        Start(waves: false);
        var note = Spawn(true, 2);
        // The player has not moved from its starting lane 2, so the note reaches it within these
        // four seconds.
        Do("wait 4");
        Assert.True(note.hasCollided && note.GetComponent<SpriteRenderer>().material.color.a == 0);
        // A score of exactly one shows that the catch counted once, even though the note meets the
        // player over several frames.
        Assert.Equal(1f, GameManager.score);
        Assert.Same(Scenes.LaneSounds[2], Level.player.GetComponent<AudioSource>().lastOneShot);
    }

    [Fact]
    public void HittingAnObstacleStopsPlayAndFadesInThenShowsTheLoseVideoAndGameOver()
    {
        Start(waves: false);
        Spawn(false, 2);
        // After 3.5 seconds the obstacle in lane 2 has reached the player; the fade-in comes first
        // and the lose video follows a second later.
        Do("wait 3.5");
        Assert.True(!GameManager.isGamePlaying && !Music.isPlaying && Level.fadeAnimator.state == "FadeIn");
        Do("wait 1");
        Assert.True(Level.videoPlayer.clip.name == "lose" && Level.screen.activeSelf && !Level.canvases[3].activeSelf);
        // The game-over canvas, index 3, appears only after the lose video has run for a few more
        // seconds.
        Do("wait 3");
        Assert.True(Level.canvases[3].activeSelf);
    }

    [Fact]
    public void TheSongFadesOutAndEndsAtTheLevelLengthThenTheNextStoryLevelLoads()
    {
        Start("Level2", GameMode.Story, waves: false);
        // With the 0.02 from Start, this is 147.52 seconds in, when the song is expected to be
        // fading out, with its volume already lowered to between 0.5 and 0.95.
        Do("wait 147.5");
        Assert.True(SoundManager.Instance.isFadingOut);
        Assert.InRange(Music.volume, 0.5f, 0.95f);
        Do("wait 2.4");
        Assert.True(GameManager.isGamePlaying);
        // Play is still on at 149.92 seconds and over at 150.02, so the level ends at about 150
        // seconds.
        Do("wait 0.1");
        Assert.True(!GameManager.isGamePlaying && !Music.isPlaying);
        Assert.Equal("Bird", Level.player.GetComponent<Animator>().state);
        Do("wait 0.8");
        Assert.Equal("Level2", SceneName);
        // The next story level, Level3, is expected between 0.8 and 1.62 seconds after the song
        // ends.
        Do("wait 0.82");
        Assert.Equal("Level3", SceneName);
    }

    [Fact]
    public void TheCheatKeyEndsTheSongAndASingleLevelReturnsToTheMenu()
    {
        Start();
        Do("key E");
        // The E key ends the song at once, shown by the player's Bird animation; in Single mode
        // the level then returns to MainMenu within 1.7 seconds.
        Assert.Equal("Bird", Level.player.GetComponent<Animator>().state);
        Do("wait 1.7");
        Assert.Equal("MainMenu", SceneName);
    }

    [Fact]
    public void PauseAndResumeHoldTheMusicAndPlayAndShowThePauseCanvas()
    {
        Start();
        Do("wait 1", "pause");
        // The music time is recorded at the pause; the assertions expect it unchanged a second
        // later and past it after resuming.
        float paused = Music.time;
        Do("wait 1");
        Assert.True(!Music.isPlaying && Music.time == paused && !GameManager.isGamePlaying && Level.canvases[1].activeSelf);
        Do("resume");
        Assert.True(Music.isPlaying && Music.time > paused && GameManager.isGamePlaying && !Level.canvases[1].activeSelf);
    }

    [Fact]
    public void RetryReloadsTheLevelWithTheTutorialOn()
    {
        Start();
        // The lane is moved to 3 before the retry so the test can see it reset to 2.
        Do("key UpArrow", "retry", "wait 0.02");
        Assert.True(SceneName == "Level2" && Lane == 2 && Level.hint.activeSelf);
    }

    [Fact]
    public void TheMenuButtonAndTheCreditsSceneGoBackToTheMainMenu()
    {
        Start();
        Do("menu");
        Assert.Equal("MainMenu", SceneName);
        Start("Credits");
        // Counting Start's 0.02, Credits is still shown at 3.92 seconds and gone by 4.12, so it
        // returns to the menu after about four seconds.
        Do("wait 3.9");
        Assert.Equal("Credits", SceneName);
        Do("wait 0.2");
        Assert.Equal("MainMenu", SceneName);
    }

    [Fact]
    public void DificilRaisesOnceSpeedsItemsUpWithoutCompoundingAndChangesTheOdds()
    {
        Start();
        // Two seconds with waves on leave at least one item on the lanes, which the speed check
        // below reads.
        Do("wait 2");
        int raised = 0;
        PlayerState.Instance.OnDifficultyChanged += _ => raised++;
        Level.lanes.noItemsChance = 0.5f;
        // Setting Dificil twice raises OnDifficultyChanged only once, so an unchanged value is not
        // reported again.
        Do("difficulty Dificil", "difficulty Dificil");
        Assert.Equal((1, 0f, 0.7f, 0.35f), (raised, Level.lanes.noItemsChance, Odd("obstacleSpawnChance"), Odd("noteSpawnChance")));
        // An item already on the lanes takes the new speed of 6.25.
        Assert.Equal(6.25f, (float)Get(typeof(Item), UnityEngine.Object.FindObjectsOfType<Item>()[0], "speed"));
        Do("difficulty Facil");
        Assert.Equal((5f, 0.43f, 0.27f), (Level.lanes.obstacleSpeed, Odd("obstacleSpawnChance"), Odd("noteSpawnChance")));
        Do("difficulty Dificil");
        // Going Dificil, Facil, Dificil ends at 6.25, not 7.8125 as two quarter rises in a row
        // would give, so the rises do not compound.
        Assert.Equal((6.25f, 6.25f), (Level.lanes.obstacleSpeed, Level.lanes.coinSpeed));
    }

    /// <summary>
    /// Reads one of the lanes' private spawn chances by reflection.
    /// </summary>
    private static float Odd(string field) => (float)Get(typeof(LineControllerV2), Level.lanes, field);

    [Fact]
    public void ASavedDifficultyComesBackOnTheNextRunWithTheIntroNotPlayed()
    {
        Start();
        // IntroPlayed is set before saving so the test can see that it does not come back.
        PlayerState.Instance.IntroPlayed = true;
        Do("difficulty Dificil", "save");
        // Dropping the cached instance makes the next PlayerState.Instance read build a new one,
        // which is expected to take the difficulty from the saved file but not the intro flag.
        NewSession();
        Assert.True(PlayerState.Instance.Difficulty == Difficulty.Dificil && !PlayerState.Instance.IntroPlayed);
        // With the save file gone, a new session falls back to Facil.
        File.Delete(Application.persistentDataPath + "/playerState.json");
        NewSession();
        Assert.Equal(Difficulty.Facil, PlayerState.Instance.Difficulty);
    }

    [Fact]
    public void GameDataKeepsTheModeAcrossLoadsAndLaterCopiesGo()
    {
        Start("Level2", GameMode.Story);
        var data = GameData.Instance;
        // The same GameData instance survives the reload, and no second copy remains.
        Do("retry", "wait 0.02");
        Assert.True(GameData.Instance == data && Count<GameData>() == 1 && data.gameMode == GameMode.Story);
        // SetStoryMode writes through to the surviving instance.
        GameManager.SetStoryMode(GameMode.Single);
        Assert.Equal(GameMode.Single, data.gameMode);
    }

    [Fact]
    public void AFadeShowsThePanelAndItsEndPlaysEmptyHidesThePanelAndNotifies()
    {
        Start();
        int ended = 0;
        Level.fadeAnimator.GetComponent<FadeEventHandler>().OnAnimationEnd += () => ended++;
        Assert.True(Level.fadePanel.activeSelf);
        Do("wait 1");
        // One second covers the fade; its end should leave the animator on Empty, hide the panel
        // and raise OnAnimationEnd exactly once.
        Assert.True(Level.fadeAnimator.state == "Empty" && !Level.fadePanel.activeSelf && ended == 1);
    }

    [Fact]
    public void HoverScalesThePauseButtonUpAndBackEachStoppingTheOther()
    {
        Start();
        Do("hover on", "wait 0.5");
        // Half a second of hover scales the pause button to 1.2, checked to three decimals.
        Assert.Equal(1.2f, Level.pauseButton.transform.localScale.x, 3);
        Do("hover off", "wait 0.1");
        Assert.Equal(1f, Level.pauseButton.transform.localScale.x, 3);
        // Hover off straight after hover on must stop the growth, so the button settles back at 1.
        Do("hover on", "hover off", "wait 0.5");
        Assert.Equal(1f, Level.pauseButton.transform.localScale.x, 3);
    }

    /// <summary>
    /// Closed subclasses of the one- and two-value generic channels, so that CreateInstance can
    /// make them.
    /// </summary>
    private class NumberChannel : ChannelSO<int> { }
    private class PairChannel : ChannelSO<int, int> { }

    [Fact]
    public void ChannelsCallHandlersInOrderAndWarnWithNoneButTheOneValueChannel()
    {
        var calls = new List<string>();
        var channel = ScriptableObject.CreateInstance<VoidChannelSO>();
        Action first = () => calls.Add("first");
        channel.Subscribe(first);
        channel.Subscribe(() => calls.Add("second"));
        channel.RaiseEvent();
        channel.Unsubscribe(first);
        channel.RaiseEvent();
        // The handlers run in the order they were subscribed, and after first is removed only
        // second runs.
        Assert.Equal(new[] { "first", "second", "second" }, calls);
        // Output captures standard output, where the stub Debug writes, so the no-subscriber
        // warning can be matched.
        Assert.Contains("No subscribers", Output(ScriptableObject.CreateInstance<VoidChannelSO>().RaiseEvent));
        Assert.Contains("No subscribers", Output(() => ScriptableObject.CreateInstance<PairChannel>().RaiseEvent(1, 2)));
        // The one-value channel prints nothing when raised without subscribers.
        Assert.Equal("", Output(() => ScriptableObject.CreateInstance<NumberChannel>().RaiseEvent(1)));
    }
}
