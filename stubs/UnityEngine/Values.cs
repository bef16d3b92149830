// A stand-in for the Unity engine, not the engine: the value types and maths the scripts call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal Vector3 scaled(float factor)
        {
            return new Vector3(x * factor, y * factor, z * factor);
        }
    }

    /// <summary>
    /// A rotation about z only, the one axis of a 2D game: z is the sine and w the cosine of half
    /// the angle.
    /// </summary>
    public struct Quaternion
    {
        public float z;
        internal float w;

        public static Quaternion identity
        {
            get { return new Quaternion { w = 1.0f }; }
        }

        internal static Quaternion aboutZ(float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            return new Quaternion { z = (float)Math.Sin(half), w = (float)Math.Cos(half) };
        }

        internal Quaternion then(Quaternion next)
        {
            return new Quaternion { z = w * next.z + z * next.w, w = w * next.w - z * next.z };
        }

        internal Quaternion inverse()
        {
            return new Quaternion { z = -z, w = w };
        }

        internal Vector3 turn(Vector3 v)
        {
            float cos = w * w - z * z;
            float sin = 2.0f * w * z;
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    public static class Mathf
    {
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    /// <summary>
    /// StandInHost.Seed makes a run repeatable.
    /// </summary>
    public static class Random
    {
        internal static System.Random source = new System.Random();

        /// <summary>
        /// From min up to but not including max.
        /// </summary>
        public static int Range(int min, int max)
        {
            return source.Next(min, max);
        }

        public static float value
        {
            get { return (float)source.NextDouble(); }
        }
    }
}
