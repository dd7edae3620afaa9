/*
 * Holds process-wide static flags and integer settings that any code can read or change at
 * runtime.
 */
namespace Castle {

	public class Configuration {
		public static bool EnableMobileMoviePlugin = true;
		public static bool EnableThreads = false;
		public static bool EnableHighResolutionFonts = false;		
		public static int PERSPECTIVE_WINDOW_INSTANCE_WARNING_THRESHOLD = 6;
		public static int PERSPECTIVE_WINDOW_INSTANCE_COUNT = 0;

	}

}
