/*
 * Displays one turret level card. Refresh binds a GMTurret and fills in its name, requirement
 * text, background texture, lock overlay and reward slots. PlayUnlockAnim plays the unlock clip.
 * OnStart makes the level current and opens weapon selection, but only if the level is unlocked.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GUI_Turret_Panel : MonoBehaviour
{
	public Transform btnBgr;
	public TextMesh lblName;
	public GameObject goLocked;
    public TextMesh lblLockInfo;
    public MeshRenderer bgr_image;
    public Animation animUnlock;

    [Header("Rewards")]
    public List<TextMesh> reward_count;
    public List<ZZSprite> reward_sprite;

	GMTurret gameMode;
    bool isLocked;

    /// <summary>
    /// Returns -1 until Refresh has bound a game mode.
    /// </summary>
    public int LevelID { get { return gameMode!=null ? gameMode.levelID : -1; } }

    public void Refresh(GMTurret gm,bool isJustUnlocked)
    {
        gameMode = gm;
        lblName.SetText(gm.Name);
        lblLockInfo.SetText( RC4.LocalizeFormatted("LBL_chapter_stage",(int)gm.RequiredTier,gm.RequiredLevel) );
        // A just-unlocked level is drawn locked so that its unlock animation can reveal it.
        isLocked = !gameMode.IsUnlocked() || isJustUnlocked;
        bgr_image.material.mainTexture= Resources.Load<Texture2D>(gm.GetTexturePath());

        // Locked?
        goLocked.SetActive(isLocked);

        // Rewards
        var rewards = gm.GetRewards();
        if(rewards!=null && rewards.Count>0)
        {
            int cnt = 0;
            foreach (var reward in rewards)
            {
                foreach( var kvp in reward.Items )
                {
                    // Zero counts and empty item IDs are skipped. Items from all rewards fill the
                    // slots in order, up to reward_count.Count; this code does not clear any slots
                    // left unused.
                    if(kvp.Value>0 && kvp.Key.ItemID != eItemID.none && cnt<reward_count.Count)
                    {
                        GUI_2D.Instance.SetRewardGUI(kvp.Key,kvp.Value, reward_sprite[cnt], reward_count[cnt]);
                        cnt++;
                    }
                }
            }
        }
    }
    public IEnumerator PlayUnlockAnim()
	{
		if(animUnlock!=null)
		{
			float len = animUnlock.GetClip( "GUI_Turret_Unlock_Card" ).length;
			animUnlock.Play( "GUI_Turret_Unlock_Card" );
			yield return new WaitForSeconds(len);
		}
        // Cleared even without an animation component, so the card always ends up unlocked.
        isLocked = false;
    }

    public IEnumerator OnStart()
    {
        if(gameMode.IsUnlocked())
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            User.Me.SetActualMissionLevel(eTier.gm_turret,gameMode.levelID,true);

            User.Me.AddTiersToBulk();

            // The flag is set before the menu highlight closes and the weapon selection popup
            // opens for this game mode.
            CGame.needToLoadNewScreen = true;
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return GUI_2D.Instance.ShowIE<GUI_WeaponSelect_Popup>(gameMode,true);
        }
    }
}
