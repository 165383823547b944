/*
 * Tests the module, the golden berry and the push-block tracker through the loader's events, on a
 * stub level whose bounds start at y 40. xUnit builds a fresh instance for every test, with its
 * own level and loaded module, and calls Dispose afterwards to unhook the events. Push sets the
 * canyon counter and then runs one frame so the change is seen.
 */
using System;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod;
using GarbeTec;
using Microsoft.Xna.Framework;
using Xunit;
using static GarbeTec.SYVEVANPushBlockTracker;

public class ModTests : IDisposable {
    private readonly SYVEVANModule module = new SYVEVANModule();
    private readonly Level level = new Level { Bounds = new Rectangle(0, 40, 320, 180) };
    /// <summary>
    /// Position plus LoadRoom's offset (8, 16) gives (48, 116), the berry position and height that
    /// the tests expect.
    /// </summary>
    private readonly EntityData entry = new EntityData { Name = SYVEVANGoldenBerry.EntityName, ID = 3, Position = new Vector2(40, 100) };

    public ModTests() {
        level.Session.StartedFromBeginning = true;
        module.Load();
    }

    public void Dispose() {
        module.Unload();
    }

    private SYVEVANGoldenBerry Berry => level.Tracker.GetEntity<SYVEVANGoldenBerry>();

    /// <summary>
    /// A counter that was never set reads as 0, so this is 0 before any rise is counted.
    /// </summary>
    private int Total => level.Session.GetCounter(TotalKey);

    // As the game loads a room: each entry, then the level.
    private bool LoadRoom() {
        bool claimed = Everest.Events.Level.OnLoadEntity(level, new LevelData { Name = "a" }, new Vector2(8, 16), entry);
        Everest.Events.Level.OnLoadLevel(level, Player.IntroTypes.Respawn, false);
        return claimed;
    }

    private void Frames(int count) {
        for (int i = 0; i < count; i++)
            level.Update();
    }

    private void Push(int hits) {
        level.Session.SetCounter(CanyonCounterKey, hits);
        Frames(1);
    }

    [Fact]
    public void LoadHooksTheEventsAndRegistersTheBerryUnloadUnhooks() {
        // Registered is static and every test's Load appends to it, so only its last entry is
        // checked.
        Assert.Equal((typeof(SYVEVANGoldenBerry), "GarbeTec/SYVEVANGoldenBerry", false, true), StrawberryRegistry.Registered.Last());
        module.Unload();
        Assert.Null(Everest.Events.Level.OnLoadEntity);
        Assert.Null(Everest.Events.Level.OnLoadLevel);
        Assert.Null(Everest.Events.Level.OnTransitionTo);
    }

    [Fact]
    public void EachRiseOfTheCounterIsAddedToTheTotal() {
        level.Session.SetCounter(CanyonCounterKey, 3);
        // The counter is already 3 when the room loads, so only the rise from 3 to 5 is expected
        // in the total: 2, not 5.
        LoadRoom();
        Push(5);
        Assert.Equal(2, Total);
    }

    [Fact]
    public void ASecondLoadAddsNoSecondTrackerAndADropAddsNothing() {
        LoadRoom();
        LoadRoom();
        // The game drops the old room's untagged entities.
        level.Entities.RemoveAll(e => e.Tag == 0);
        Assert.Single(level.Entities.OfType<SYVEVANPushBlockTracker>());
        // Rising from 0 to 4 adds 4, dropping from 4 to 1 adds nothing, and rising from 1 to 2
        // adds 1, for a total of 5; a second tracker would double it.
        Push(4);
        Push(1);
        Push(2);
        Assert.Equal(5, Total);
    }

    [Fact]
    public void LeavingARoomPinsTheTotal() {
        level.Session.SetCounter(TotalKey, 2);
        // The room data is null, so pinning is expected to use the session alone.
        Everest.Events.Level.OnTransitionTo(level, null, Vector2.UnitX);
        Assert.Equal(2, level.Session.GetCounter(PinKey));
    }

    [Fact]
    public void TheEntrySpawnsAGoldenBerryFromACopy() {
        LoadRoom();
        Assert.True(Berry.Golden);
        Assert.Equal(new EntityID("a", 3), Berry.ID);
        Assert.Equal(new Vector2(48, 116), Berry.Position);
        Assert.Equal(SYVEVANGoldenBerry.EntityName, entry.Name);
    }

    [Fact]
    public void NoBerryUnlessStartedFromTheBeginningWithNoPinYetTheNameIsClaimed() {
        level.Session.StartedFromBeginning = false;
        Assert.True(LoadRoom());
        level.Session.StartedFromBeginning = true;
        level.Session.SetCounter(PinKey, 1);
        Assert.True(LoadRoom());
        Assert.Null(Berry);
        entry.Name = "strawberry";
        // An entry with another name is left unclaimed, for the game to load itself.
        Assert.False(LoadRoom());
    }

    [Fact]
    public void APushMakesTheBerryLaughAndFlyOutOfTheLevel() {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        LoadRoom();
        Push(1);
        // The push frame plus 36 more keep the berry in the scene; the 38th frame after the push
        // removes it.
        Frames(36);
        Assert.NotNull(Berry);
        Frames(1);
        Assert.Null(Berry);
        Assert.Equal("event:/game/general/strawberry_laugh\nevent:/game/general/strawberry_flyaway\n", output.ToString());
    }

    [Fact]
    public void ACollectedOrCarriedBerryStays() {
        LoadRoom();
        SYVEVANGoldenBerry berry = Berry;
        level.Session.Strawberries.Add(berry.ID);
        Push(1);
        Frames(2);
        level.Session.Strawberries.Clear();
        // A leader on the follower stands for the player carrying the berry; with the collected
        // mark cleared, the berry is still expected to stay at 116.
        berry.Follower.Leader = new Leader();
        Frames(60);
        Assert.Equal(116, berry.Y);
    }
}
