using UnityEngine;

namespace Brirario.UI
{
	/// <summary>
	/// A window that UIService stacks in a layer; UILayerObject is the implementation.
	/// </summary>
	public interface IUILayerObject
	{
		bool IsBlocking { get; }

		RectTransform rectTransform { get; }

		void Close();
	}

	/// <summary>
	/// A window pushed with PushPanel.
	/// </summary>
	public interface IUIPanel : IUILayerObject
	{
	}

	/// <summary>
	/// A window pushed with PushHUD.
	/// </summary>
	public interface IUIHUD : IUILayerObject
	{
	}
}
