// Stand-in for the game, its engine and its mod loader: only what the mod calls, doing the plain minimum.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Monocle;

namespace Monocle {
    public class Component {
        public virtual void Update() {
        }
    }

    public class Coroutine(IEnumerator routine, bool removeOnComplete) : Component {
        /// <summary>
        /// Advances one step per frame whatever the routine yields, so a yielded wait in seconds
        /// lasts a single frame here, unlike Monocle, which counts it down; removeOnComplete is
        /// ignored.
        /// </summary>
        public override void Update() {
            routine.MoveNext();
        }
    }

    public class Entity {
        public Vector2 Position;
        public Scene Scene;
        public int Tag;
        private readonly List<Component> components = new();

        public float Y { get => Position.Y; set => Position.Y = value; }

        public void Add(Component component) {
            components.Add(component);
        }

        public virtual void Added(Scene scene) {
            Scene = scene;
        }

        public virtual void Update() {
            foreach (Component component in components.ToArray())
                component.Update();
        }

        public void RemoveSelf() {
            Scene.Entities.Remove(this);
        }

        public T SceneAs<T>() where T : Scene {
            return Scene as T;
        }
    }

    public class Scene {
        public readonly List<Entity> Entities = new();

        public Tracker Tracker => new(this);

        /// <summary>
        /// Adds the entity at once, unlike Monocle, which adds entities when the scene next updates
        /// its lists.
        /// </summary>
        public void Add(Entity entity) {
            Entities.Add(entity);
            entity.Added(this);
        }

        // One frame; a copy: an entity may remove itself meanwhile.
        public void Update() {
            foreach (Entity entity in Entities.ToArray())
                entity.Update();
        }
    }

    public class Tracker(Scene scene) {
        public T GetEntity<T>() where T : Entity {
            return scene.Entities.OfType<T>().FirstOrDefault();
        }
    }

    public class TrackedAttribute(bool inherited) : Attribute {
    }

    public static class Calc {
        public static float Approach(float value, float target, float maxMove) {
            return value < target ? Math.Min(value + maxMove, target) : Math.Max(value - maxMove, target);
        }
    }

    public static class Engine {
        /// <summary>
        /// Fixed here; in Monocle it is a property set each frame.
        /// </summary>
        public const float DeltaTime = 1f / 60f;
    }
}

namespace Celeste {
    public static class Tags {
        public const int Persistent = 1;
    }

    public class Level : Scene {
        public Session Session = new();
        public Rectangle Bounds;
    }

    public class Session {
        public HashSet<EntityID> Strawberries = new();
        public bool StartedFromBeginning;
        private readonly Dictionary<string, int> counters = new();

        public int GetCounter(string counter) {
            return counters.GetValueOrDefault(counter);
        }

        public void SetCounter(string counter, int value) {
            counters[counter] = value;
        }
    }

    public class LevelData {
        public string Name;
    }

    public class EntityData {
        public string Name;
        public LevelData Level;
        public int ID, Width, Height;
        public Vector2 Position, Origin;
        public Vector2[] Nodes;
        public Dictionary<string, object> Values;
    }

    public record struct EntityID(string Level, int ID);

    public class Player {
        public enum IntroTypes { Respawn, Transition }
    }

    public class Strawberry : Entity {
        public EntityID ID;
        public bool Golden;
        public Follower Follower = new();

        public Strawberry(EntityData data, Vector2 offset, EntityID gid) {
            ID = gid;
            Position = data.Position + offset;
            Golden = data.Name == "goldenBerry";
            Add(Follower);
        }
    }

    public class Follower : Component {
        public Leader Leader;
    }

    public class Leader : Component {
    }

    public static class Audio {
        /// <summary>
        /// Only prints the event path, where the game plays the sound.
        /// </summary>
        public static void Play(string path, Vector2 position) {
            Console.WriteLine(path);
        }
    }
}

namespace Celeste.Mod {
    public abstract class EverestModule {
        public abstract void Load();

        public abstract void Unload();
    }

    public static class Everest {
        public static class Events {
            public static class Level {
                public static Func<Celeste.Level, LevelData, Vector2, EntityData, bool> OnLoadEntity;
                public static Action<Celeste.Level, Player.IntroTypes, bool> OnLoadLevel;
                public static Action<Celeste.Level, LevelData, Vector2> OnTransitionTo;
            }
        }
    }

    public static class StrawberryRegistry {
        public static readonly List<(Type, string, bool, bool)> Registered = new();

        public static void Register(Type type, string name, bool tracked, bool blocksCollection) {
            Registered.Add((type, name, tracked, blocksCollection));
        }
    }
}
