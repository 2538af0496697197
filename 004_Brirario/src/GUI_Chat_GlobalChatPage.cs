/*
 * Tab page that fills the guild labels when shown and can display the user's avatar. Show writes
 * the labels before the base page shows, so they are already set when it appears. RefreshAvatar
 * creates the avatar picture once, at 1.5 times its size under avatar_pic_parent. On every later
 * call it reuses that picture, loads User.Me.AvatarID into it and writes that avatar's
 * description.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Chat_GlobalChatPage : GUI_TabPage
{
    [Header("Avatar")]
    public GameObject   go_avatar;
    public Transform    btn_avatar;
    public Transform    btn_avatarSelection;
    public Transform    btn_left;
    public Transform    btn_right;
    public Transform    avatar_pic_parent;
    public GUI_Avatar   p_avatar_pic;
    private GUI_Avatar avatar_pic;
    public TextMesh     lbl_avatar_description;

    [Header("User")]
    public TextMesh     lbl_guildName;
    public TextMesh     lbl_clanName;
    public Transform    btn_change_name;
    public Transform    btn_select_age;
    public TextMesh     lbl_userID;
    public TextMesh     lbl_prestige;
    public TextMesh     lbl_vipLevel;
    public TextMesh     lbl_vipPoints;

    private int lastAvatarId = -1;

    public override IEnumerator Show(params object[] values)
    {

        InitLabels();

        yield return base.Show(values);
    }
    protected override void Update()
    {
        base.Update();
    }

    private void    InitLabels()
    {
        lbl_guildName.SetText(User.Me.guildData.name, eFont.Font1);
        lbl_prestige.SetText(Util.FormatCash(User.Me.guildData.id), eFont.Font1);
    }
    private void    RefreshAvatar()
    {
        // The picture is created only on the first call; later calls just load the current avatar
        // into it again.
        if (avatar_pic == null)
        {
            avatar_pic = Instantiate(p_avatar_pic, avatar_pic_parent);
            avatar_pic.transform.localPosition  = V3.zero;
            avatar_pic.transform.localScale     = new Vector3(1.5f, 1.5f, 1f);
        }
        avatar_pic.Init(User.Me.AvatarID);

        AvatarDatas  ad   = AvatarDatas.GetAvatar(User.Me.AvatarID);
        
        lbl_avatar_description.SetText(ad.Description(), eFont.Font1);
    }
}
