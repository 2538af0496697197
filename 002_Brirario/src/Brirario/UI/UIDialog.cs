/*
 * Wraps a panel in a new dialog object that fills its parent and has a dimming backdrop.
 */
using Brirario.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.UI {
	sealed class UIDialog : UILayerObject {
		public static UIDialog Create(UILayerObject content) {
			var dialog_go = new GameObject("UIDialog");
			var dialog = dialog_go.AddComponent<UIDialog>();
			dialog.rectTransform.anchorMin = Vector2.zero;
			dialog.rectTransform.anchorMax = Vector2.one;
			dialog.rectTransform.offsetMin = Vector2.zero;
			dialog.rectTransform.offsetMax = Vector2.zero;

			// Passing false keeps the content's local layout values rather than its world
			// position.
			content.rectTransform.SetParent(dialog.rectTransform, false);
			var image = dialog_go.AddComponent<UIImage>();
			// Black at 40% alpha darkens whatever lies behind the dialog.
			image.color = new Color(0F, 0F, 0F, 0.4F);
			return dialog;
		}
	}
}
