// Stand-in for the game engine's maths (UnityEngine), only what the mod calls.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
}
