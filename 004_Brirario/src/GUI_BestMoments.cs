/*
 * Shows a captured screenshot in a popup that grows out of a given point and lets the player close
 * it or share it. Show takes the start position and the texture, fills the labels and the image,
 * then yields to the base Show. While inputEnabled is true, Update reads GUI_2D's tapped object
 * each frame and starts the close or share coroutine. PlayHideAnim shrinks the panel back to the
 * same _startPos, so that field must stay set from show to hide.
 */
using System.Collections;



using UnityEngine;



public class GUI_BestMoments : GUI_Base{    
    //---------------------------------------------------------
    // Vars
    //---------------------------------------------------------
    public Transform tr_anim_comp;
    public Transform btn_close;
    public Transform btn_share;

    public TextMesh lbl_share_title;
    public TextMesh lbl_share;

    public MeshRenderer img_shot;

	public MeshRenderer img_share_reward;
	public TextMesh lbl_share_reward;

    private Vector3 _startPos;
    private Texture2D _texture;

    //---------------------------------------------------------
    // Lifecycle
    //---------------------------------------------------------
    public override IEnumerator Show(params object[] values) {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        inputEnabled = false;
        // values must hold a Vector3 at index 0 and a Texture2D at index 1; any other type in
        // those slots makes the casts throw.
        _startPos = (Vector3)values[0];
        _texture = (Texture2D)values[1];
        InitLabels();
        InitTexture();
        yield return base.Show();
    }

    protected override void Update() {
        base.Update();
        // Coroutines are started on GUI_2D rather than on this object, so they keep running if
        // this popup's GameObject is deactivated while closing.
        if ((GUI_2D.Instance.tappedObject != null) && inputEnabled) {
            if (GUI_2D.Instance.tappedObject == btn_close) {
                GUI_2D.Instance.StartCoroutine(OnClose());
            } else if (GUI_2D.Instance.tappedObject == btn_share) {
                GUI_2D.Instance.StartCoroutine(OnShare());
            }
        }
    }

    //---------------------------------------------------------
    // Animation
    //---------------------------------------------------------
    public override IEnumerator PlayShowAnim() {
        // Tween from 1% scale at _startPos to full size at the local origin. actualTime rises by
        // deltaTime*2.5 per frame, so it takes about 0.4 s: at 60 fps each step is about 0.0417,
        // or about 24 frames.
        Vector3 startScale = new Vector3(0.01f, 0.01f, 0.01f);
        Vector3 endScale = new Vector3(1.0f, 1.0f, 1.0f);
        Vector3 endPos = new Vector3(0.0f, 0.0f, 0.0f);
        float actualTime = 0.0f;
        bool isRunning = true;
        while (isRunning) {
            tr_anim_comp.localScale = Vector3.Lerp(startScale, endScale, actualTime);
            tr_anim_comp.localPosition = Vector3.Lerp(_startPos, endPos, actualTime);
            yield return 0;
            if (actualTime >= 1.0f) {
                isRunning = false;
            }
            else {
                actualTime += (Time.deltaTime * 2.5f);
            }
        }
        tr_anim_comp.localPosition = endPos;
        tr_anim_comp.localScale = endScale;
    }

    public override IEnumerator PlayHideAnim() {
        // Same timing as the show tween with the Lerp ends swapped. It ends at 1% scale at
        // _startPos and leaves the object active.
        Vector3 startScale = new Vector3(0.01f, 0.01f, 0.01f);
        Vector3 endScale = new Vector3(1.0f, 1.0f, 1.0f);
        Vector3 endPos = new Vector3(0.0f, 0.0f, 0.0f);
        float actualTime = 0.0f;
        bool isRunning = true;
        while (isRunning) {
            tr_anim_comp.localScale = Vector3.Lerp(endScale, startScale, actualTime);
            tr_anim_comp.localPosition = Vector3.Lerp(endPos, _startPos, actualTime);
            yield return 0;
            if (actualTime >= 1.0f) {
                isRunning = false;
            }
            else {
                actualTime += (Time.deltaTime * 2.5f);
            }
        }
        tr_anim_comp.localPosition = _startPos;
        tr_anim_comp.localScale = startScale;
    }

	//---------------------------------------------------------
	// Other
	//---------------------------------------------------------
	private void InitLabels() {
		lbl_share.SetText("SHARE", eFont.Font1, true, true);
		lbl_share_reward.SetText("+ bronz crate", eFont.Font1, true, true);
		// With share_reward_exists false, the short title is used, and the reward label and icon
		// are switched off below, although the reward text is still set.
		bool share_reward_exists = false;
		if (share_reward_exists) {
			lbl_share_title.SetText("Share your best moment and get a reward!", eFont.Font1, true, true);
		} else {
			lbl_share_title.SetText("Share your best moment!", eFont.Font1, true, true);
		}
		lbl_share_reward.gameObject.SetActive(share_reward_exists);
        img_share_reward.gameObject.SetActive(share_reward_exists);
	}

    //---------------------------------------------------------
    private void InitTexture() {
        // Reading .material gives this renderer its own material instance, so changing its colour
        // and texture does not affect other renderers that share the asset.
        img_shot.material.color = Color.white;
        img_shot.material.mainTexture = _texture;
    }

    
    //---------------------------------------------------------
    public IEnumerator OnShare()
    {
        // Calls the social plugin's Share with an empty parameter dictionary. Input is not turned
        // off here, so each tap on btn_share while input is on calls Share again.
        var pars = new System.Collections.Generic.Dictionary<string, string>();
        PluginManager.social.Share(pars);
        yield return 0;
    }

    private IEnumerator OnClose() {
		// Clearing inputEnabled before waiting on CloseIE means a second tap or close request
		// returns at once instead of closing twice.
		if (inputEnabled) {
	        inputEnabled = false;
	        yield return GUI_2D.Instance.CloseIE(this);
		}
    }
} //End-of-class
