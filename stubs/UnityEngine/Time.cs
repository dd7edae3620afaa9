// Stands in for the Unity engine: only the members the project calls.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;
		internal static float s_UnscaledTime;
		internal static float s_LevelLoadTime;
		internal static int s_FrameCount;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = -1f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float deltaTime { get { return EngineHost.FrameStep * s_TimeScale; } }
		public static float unscaledDeltaTime { get { return EngineHost.FrameStep; } }
		/// <summary>
		/// Unsmoothed here, unlike Unity, which averages recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return s_Time; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float fixedTime { get { return s_Time; } }
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		public static float fixedDeltaTime
		{
			// Until set, this follows the scaled frame step in this stub, unlike Unity's fixed
			// 0.02 default.
			get { return s_FixedDeltaTime >= 0f ? s_FixedDeltaTime : EngineHost.FrameStep * s_TimeScale; }
			set { s_FixedDeltaTime = value; }
		}

		internal static void Advance()
		{
			s_Time += deltaTime;
			s_UnscaledTime += EngineHost.FrameStep;
			s_FrameCount++;
		}

		internal static void ResetClock()
		{
			s_Time = 0f;
			s_UnscaledTime = 0f;
			s_LevelLoadTime = 0f;
			s_FrameCount = 0;
			s_TimeScale = 1f;
			s_FixedDeltaTime = -1f;
		}
	}
}
