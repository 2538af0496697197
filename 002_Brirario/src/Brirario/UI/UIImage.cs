/*
 * An Image subclass that looks up its RectTransform once and then returns the cached result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.UI {
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public class UIImage : Image {
		RectTransform _rectTransform;

		public RectTransform rectTransform {
			get {
				if(null == _rectTransform) {
					_rectTransform = base.GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}
	}
}
