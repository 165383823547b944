/*
 * Keeps a push-block total in the session that only grows, fed from the level's own counter, for
 * the module and berry to compare against the pinned value.
 */
using Celeste;
using Monocle;

namespace GarbeTec {
    /// Mirrors the visited canyon's "pushBlocksHit" counter into a sticky "pushBlocksHitTotal" one.
    [Tracked(false)]
    public class SYVEVANPushBlockTracker : Entity {
        public const string CanyonCounterKey = "pushBlocksHit";
        public const string TotalKey = "GarbeTec/pushBlocksHitTotal";
        public const string PinKey = "GarbeTec/pushBlocksHitPin";

        private int lastSeen;

        public override void Added(Scene scene) {
            base.Added(scene);
            // Starting from the current value keeps hits counted before the tracker existed out of
            // the total.
            lastSeen = (Scene as Level)?.Session.GetCounter(CanyonCounterKey) ?? 0;
        }

        public override void Update() {
            base.Update();

            if (Scene is not Level level)
                return;

            Session session = level.Session;
            int current = session.GetCounter(CanyonCounterKey);
            // Only rises are added, e.g. lastSeen 2 and current 5 add 3; a drop only moves the
            // baseline, so Total never shrinks.
            if (current > lastSeen)
                session.SetCounter(TotalKey, session.GetCounter(TotalKey) + (current - lastSeen));
            lastSeen = current;
        }
    }
}
