/*
 * Hooks the mod into Everest level events: loading a level makes sure a persistent push-block
 * tracker exists, each room transition pins the running total, and the custom berry spawns only in
 * runs started from the beginning with a zero pin.
 */
using Celeste;
using Celeste.Mod;
using Microsoft.Xna.Framework;

namespace GarbeTec {
    public class SYVEVANModule : EverestModule {
        public static SYVEVANModule Instance { get; private set; }

        public SYVEVANModule() {
            Instance = this;
        }

        public override void Load() {
            Everest.Events.Level.OnLoadEntity += OnLoadEntity;
            Everest.Events.Level.OnLoadLevel += OnLoadLevel;
            Everest.Events.Level.OnTransitionTo += OnTransitionTo;

            StrawberryRegistry.Register(typeof(SYVEVANGoldenBerry), SYVEVANGoldenBerry.EntityName, false, true);
        }

        public override void Unload() {
            Everest.Events.Level.OnLoadEntity -= OnLoadEntity;
            Everest.Events.Level.OnLoadLevel -= OnLoadLevel;
            Everest.Events.Level.OnTransitionTo -= OnTransitionTo;
        }

        private void OnLoadLevel(Level level, Player.IntroTypes intro, bool isFromLoader) {
            // The lookup works because the tracker class is tracked, and the Persistent tag keeps
            // it alive through room transitions, so a new one is added only when none is found.
            if (level.Tracker.GetEntity<SYVEVANPushBlockTracker>() == null)
                level.Add(new SYVEVANPushBlockTracker { Tag = Tags.Persistent });
        }

        private void OnTransitionTo(Level level, LevelData next, Vector2 direction) {
            Session session = level.Session;
            // Copying Total into Pin at each transition resets the berry's baseline, so only hits
            // made in the new room can make it flee.
            session.SetCounter(SYVEVANPushBlockTracker.PinKey, session.GetCounter(SYVEVANPushBlockTracker.TotalKey));
        }

        // Returning true tells vanilla to skip its own spawner.
        private bool OnLoadEntity(Level level, LevelData levelData, Vector2 offset, EntityData entityData) {
            if (entityData.Name != SYVEVANGoldenBerry.EntityName)
                return false;

            Session session = level.Session;
            // A nonzero pin means push blocks were hit before the last transition, so the berry is
            // left out.
            if (session.StartedFromBeginning && session.GetCounter(SYVEVANPushBlockTracker.PinKey) == 0)
                level.Add(new SYVEVANGoldenBerry(entityData, offset, new EntityID(levelData.Name, entityData.ID)));

            // True is returned for this name even when the berry was not added, so a withheld
            // berry stays absent.
            return true;
        }
    }
}
