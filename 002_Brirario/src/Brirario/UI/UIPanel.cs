/*
 * Layer object whose constructor sets _isBlocking to true.
 */
using UnityEngine;

namespace Brirario.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public class UIPanel : UILayerObject, IUIPanel
	{
		public UIPanel()
		{
			_isBlocking = true;
		}
	}
}
