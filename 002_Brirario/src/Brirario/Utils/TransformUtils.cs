/*
 * Destroys every child of a transform, walking the child indices from last to first.
 */
using UnityEngine;

namespace Brirario.Utils {
    public static class TransformUtils {
		public static void DestroyChildren(this Transform transform) {
			int i = transform.childCount - 1;
			while(0 <= i) {
				UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
				i--;
			}
		}
    }
}
