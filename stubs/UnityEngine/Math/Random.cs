// Stand-in for Unity's Random (engine math): a seedable generator with Unity's ranges (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Generator = new System.Random();

        /// <summary>
        /// This reseeds System.Random, so a given seed gives a different sequence from Unity's own
        /// generator. Only repeatability within this stub holds.
        /// </summary>
        public static void InitState(int seed) { s_Generator = new System.Random(seed); }

        // In [0, 1], both ends included.
        public static float value { get { return s_Generator.Next(0, 0x1000001) / (float)0x1000000; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return minInclusive + (int)(s_Generator.NextDouble() * ((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive)
                return minInclusive - (int)(s_Generator.NextDouble() * ((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Generator.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(s_Generator.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_Generator.NextDouble() * 2.0 - 1.0;
                double angle = s_Generator.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(s_Generator.NextDouble(), 1.0 / 3.0); }
        }
    }
}
