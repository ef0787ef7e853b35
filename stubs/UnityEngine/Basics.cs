// Stand-in for Unity's small value types and static services: Vector3, Mathf, Random, Time,
// Debug, Screen. Time runs at a fixed 60 frames a second.
using System;

namespace UnityEngine
{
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

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static void InitState(int seed)
		{
			_random = new System.Random(seed);
		}

		// The upper bound is excluded.
		public static int Range(int min, int max)
		{
			return _random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}
	}

	public static class Time
	{
		public static float deltaTime {
			get { return 1f / 60; }
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Zero until SetResolution runs, which then updates it at once. Unity's Screen reports the
		/// real window size, and its SetResolution takes effect only after the current frame.
		/// </summary>
		public static int width { get; private set; }
		public static int height { get; private set; }

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
		}
	}
}
