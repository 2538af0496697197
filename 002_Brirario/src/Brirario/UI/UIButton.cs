/*
 * A Button subclass that caches its RectTransform lookup. RequireComponent ensures a RectTransform
 * exists when the getter first runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.UI {
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public class UIButton : Button {
		RectTransform _rectTransform;

		public RectTransform rectTransform {
			get {
				if(null == _rectTransform) {
					_rectTransform = base.GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		public string text {
			get {
				return "";
			}
			set {
			}
		}
	}
}
