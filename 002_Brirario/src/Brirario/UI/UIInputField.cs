/*
 * An InputField subclass that caches its RectTransform on first use. The RequireComponent
 * attribute guarantees that the lookup finds one.
 */
using UnityEngine;
using UnityEngine.UI;
using UIText = UnityEngine.UI.Text;

namespace Brirario.UI {
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public class UIInputField : InputField {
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
