/*
 * Scrollbar that requires RectTransform and CanvasRenderer and caches its RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public class UIScrollbar : Scrollbar
	{
		private RectTransform _rectTransform;
		public RectTransform rectTransform
		{
			get
			{
				// The lookup runs on first use and again whenever the cached reference compares as
				// null.
				if(null == _rectTransform)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}
	}
}
