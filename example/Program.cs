/*
 * Plays the game and the loader by hand. Load hooks the events, and LoadRoom raises the entity
 * event and then the level event and reads the berry back through the tracker. A canyon counter of
 * 1 stands for the push, and frames run until the berry leaves the scene. After the transition
 * event, a second room shows whether a berry comes back.
 */
using System;
using Celeste;
using Celeste.Mod;
using GarbeTec;
using Microsoft.Xna.Framework;

// The loader's and the game's part: a room with the berry, a push, the next room.
SYVEVANModule module = new SYVEVANModule();
module.Load();
Level level = new Level { Bounds = new Rectangle(0, 0, 320, 180) };
level.Session.StartedFromBeginning = true;

SYVEVANGoldenBerry LoadRoom(string name, Player.IntroTypes intro) {
    Everest.Events.Level.OnLoadEntity(level, new LevelData { Name = name }, Vector2.Zero,
        new EntityData { Name = SYVEVANGoldenBerry.EntityName, Position = new Vector2(160, 90) });
    Everest.Events.Level.OnLoadLevel(level, intro, false);
    SYVEVANGoldenBerry berry = level.Tracker.GetEntity<SYVEVANGoldenBerry>();
    Console.WriteLine($"Room {name}: " + (berry == null ? "no berry" : "a golden berry"));
    return berry;
}

SYVEVANGoldenBerry berry = LoadRoom("a", Player.IntroTypes.Respawn);
Console.WriteLine("A push block is hit.");
level.Session.SetCounter(SYVEVANPushBlockTracker.CanyonCounterKey, 1);
// Ends at once if no berry was spawned, since Contains(null) is false; otherwise it prints the
// berry's height every tenth frame until the berry is removed.
for (int frame = 1; level.Entities.Contains(berry); frame++) {
    level.Update();
    if (frame % 10 == 0)
        Console.WriteLine($"Frame {frame}: the berry is at y {berry.Y:0}");
}
Console.WriteLine("The berry is gone.");
Everest.Events.Level.OnTransitionTo(level, new LevelData { Name = "b" }, Vector2.UnitX);
LoadRoom("b", Player.IntroTypes.Transition);
module.Unload();
