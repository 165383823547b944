/*
 * A golden strawberry that, while neither collected nor carried, compares two session counters
 * every frame and, once push blocks have been hit in the current room, laughs and flies off the
 * top of the room before removing itself.
 */
using System.Collections;
using Celeste;
using Microsoft.Xna.Framework;
using Monocle;

namespace GarbeTec {
    public class SYVEVANGoldenBerry : Strawberry {
        public const string EntityName = "GarbeTec/SYVEVANGoldenBerry";
        /// <summary>
        /// Set once the escape starts, so Update stops checking and the sounds and coroutine are
        /// started only once.
        /// </summary>
        private bool flyingAway;

        // data must already claim to be a Golden; CloneAsGolden guarantees that.
        public SYVEVANGoldenBerry(EntityData data, Vector2 offset, EntityID gid)
            : base(CloneAsGolden(data), offset, gid) {
        }

        /// <summary>
        /// Copies every field of the source but forces Name to "goldenBerry", so the base
        /// Strawberry is built as a golden while keeping this entity's ID and placement.
        /// </summary>
        private static EntityData CloneAsGolden(EntityData src) {
            return new EntityData {
                ID = src.ID,
                Name = "goldenBerry",
                Level = src.Level,
                Position = src.Position,
                Origin = src.Origin,
                Width = src.Width,
                Height = src.Height,
                Nodes = src.Nodes,
                Values = src.Values
            };
        }

        public override void Update() {
            base.Update();
            if (flyingAway)
                return;

            Level level = SceneAs<Level>();
            Session session = level.Session;
            if (session.Strawberries.Contains(ID) || Follower.Leader != null)
                return;

            // Pin holds Total as it was at the last room transition, so any hit in this room makes
            // Total larger: pin 3 and total 4 starts the escape.
            if (session.GetCounter(SYVEVANPushBlockTracker.TotalKey) > session.GetCounter(SYVEVANPushBlockTracker.PinKey)) {
                flyingAway = true;
                Audio.Play("event:/game/general/strawberry_laugh", Position);
                Add(new Coroutine(FlyAwayRoutine(), true));
            }
        }

        private IEnumerator FlyAwayRoutine() {
            Audio.Play("event:/game/general/strawberry_flyaway", Position);
            // Speed eases from 60 toward 240 px/s at 400 px/s², and the berry climbs until it is
            // 24 px above the room's top edge.
            float speed = 60f;
            while (Y > SceneAs<Level>().Bounds.Top - 24) {
                speed = Calc.Approach(speed, 240f, 400f * Engine.DeltaTime);
                Y -= speed * Engine.DeltaTime;
                yield return null;
            }
            RemoveSelf();
        }
    }
}
