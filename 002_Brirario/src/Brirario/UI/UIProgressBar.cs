/*
 * Progress bar component. Setting Percent clamps it to 0–1, sizes FillMask from its parent's left
 * edge, and shows a whole-number percentage in FillText. Awake reapplies the stored value so the
 * visuals match it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CanvasRenderer))]
	[RequireComponent(typeof(RectTransform))]
	public class UIProgressBar : MonoBehaviour
	{
		[SerializeField]
		public UIText FillText;

		[SerializeField]
		public Mask FillMask;

		[SerializeField]
		public float Inset;

		private RectTransform _rectTransform;
		public RectTransform rectTransform
		{
			get
			{
				if (null == _rectTransform)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		private Vector3[] _corners = new Vector3[4];

		private float _percent;

		void Awake()
		{
			Percent = Percent;
		}

		public float Percent
		{
			get
			{
				return _percent;
			}
			set
			{
				_percent = Mathf.Clamp01( value );

				if( null != FillMask )
				{
					 var parent = FillMask.rectTransform.parent as RectTransform;
					parent.GetLocalCorners( _corners );

					// GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so
					// corners 2 and 0 span the parent's width.
					float maxWidth = _corners[2].x - _corners[0].x;

					// Example: parent width 200, Inset 10 and Percent 0.5 give a fill 90 wide,
					// starting 10 from the left.
					FillMask.rectTransform.SetInsetAndSizeFromParentEdge(
						RectTransform.Edge.Left, Inset, _percent * (maxWidth - 2.0f * Inset) );
				}

				if( null != FillText )
				{
					// The value is truncated, so 0.999 shows 99%.
					FillText.text = string.Format( "{0}%", (int)( _percent * 100.0f ) );
				}

			}
		}
	}
}
