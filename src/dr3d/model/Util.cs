/*
 * Converts between floats and ints scaled by 1000.
 */
namespace dr3d.model {
	public static class Util {
        /// <summary>
        /// The cast truncates, so 1.2345f becomes 1234.
        /// </summary>
        public static int ToInt(float f) {
			return (int)(f * 1000);
		}

		public static float ToFloat(int i) {
			return i / 1000F;
		}
	}
} // DR3D.model
