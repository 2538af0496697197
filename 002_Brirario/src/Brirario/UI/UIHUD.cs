/*
 * A concrete HUD component type that the non-generic PushHUD looks for on prefabs.
 */
using Brirario.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.UI {
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public class UIHUD : UILayerObject, IUIHUD {

	}
}
