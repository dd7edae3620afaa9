/*
 * Declares an empty class with only a no-argument constructor.
 */
namespace Castle {
	public class dtObject {
		public dtObject() {
		}
	}
}
