/*
 * Base for a page inside a tab: Show enables input, has GUI_2D update the 3D camera, backgrounds
 * and the top bar for gmTier, then hides the cross-fader that GUI_TabBase.OnClose shows.
 */
using System.Collections;
using UnityEngine;
using GameMessages;

public class GUI_TabPage : MonoBehaviour {

	[UnityEngine.NonSerialized]
	public bool inputEnabled;

	public dOnIEnumerator	OnCloseAction;

    public bool Enable3DCamera;

	[Space(20)]
	public eTier		gmTier;

	/// <summary>
	/// Show this instance.
	/// </summary>
	/// <param name="values">Values.</param>
	public virtual IEnumerator Show(params object[] values) {
		this.inputEnabled = true;

        GUI_2D.Instance.Check3DCamera();
		GUI_2D.Instance.CheckBackgrounds();
		GUI_2D.Instance.InitTopBarEnegy(this.gmTier);

		GUI_CrossFader.Hide(false);
		
		yield break;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected virtual void Update() {
	}
	
	protected virtual void OnDestroy() {
		// Runs whenever a page object is destroyed, releasing assets nothing references any more.
		Resources.UnloadUnusedAssets();
	}

	public virtual void OnReactivate() {
	}

	public virtual void Refresh() {
	}
}
