// Stand-in for Unity's Random: one System.Random behind it; setting `seed` restarts the sequence, and
// reading it reseeds from the sequence, so setting the read value back later resumes from there.
namespace UnityEngine {
    public static class Random {
        static int _seed = System.Environment.TickCount;
        static System.Random _rng = new System.Random(_seed);

        public static int seed {
            get { seed = _rng.Next(); return _seed; }
            set { _seed = value; _rng = new System.Random(value); }
        }

        // Both ends inclusive.
        public static float value => (float)(_rng.Next(0, 0x1000001) / (double)0x1000000);

        public static float Range(float min, float max) => min + (max - min) * value;

        // max exclusive (min when max <= min).
        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);
    }
}
