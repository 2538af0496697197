/*
 * Base Unity component for UI layers. It caches its RectTransform on first access, finds the
 * UIService in Awake while playing, and Close asks that service to close this object.
 */
using UnityEngine;

namespace Brirario.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class UILayerObject : MonoBehaviour, IUILayerObject
	{
		[SerializeField]
		protected bool _isBlocking;

		protected UIService _uiService;

		internal bool HidesOthers { get; set; }

		public bool IsBlocking { get { return _isBlocking; } }

		private RectTransform _rectTransform;
		public RectTransform rectTransform
		{
			get
			{
				// Unity's null comparison also treats a destroyed component as null, so the lookup
				// repeats in that case.
				if(null == _rectTransform)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		protected virtual void Awake()
		{
			// Subclasses overriding Awake must call base.Awake. Outside play mode _uiService stays
			// null, so Close works only in a playing scene.
			if(Application.isPlaying)
			{
				_uiService = DradeLio.ServiceLocator.Find<UIService>();
			}
		}

		protected virtual void Start()
		{
		}

		public void Close()
		{
			_uiService.Close( this );
		}

	}
}
