/*
 * Celebrates a weapon evolution by comparing the old weapon with the new one. The panel shows both
 * names, level labels, and a separately loaded image for each, plus an icon and particles textured
 * from the new weapon. Show looks up WeaponDatas for both IDs, hides the icon and starts loading
 * the new weapon's image. Init then hides both meshes and starts two more loads keyed on partID.
 * Each callback reactivates its object, so nothing appears before its texture is set. Show me also
 * selects the new weapon before opening the weapons screen.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Brirario.Game.WeaponManaging;

public class GUI_Evolve_Weapon : GUI_Base
{
    public TextMesh lblName1;
    public TextMesh lblName2;

    public MeshRenderer mshWeapon1;
    public MeshRenderer mshWeapon2;

    public TextMesh lblLvl1;
    public TextMesh lblLvl2;

    public Transform btn_ok;
    public Transform btn_show_me;

    public Animation animShow;
    public Animation animEvolve;

    public GameObject weapon_icon;
    public List<ParticleSystem> particles;

    int oldWeaponID;
    WeaponDatas oldWeaponData;

    int newWeaponID;
    WeaponDatas newWeaponData;

    int oldLevel;
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        inputEnabled = false;
        OnCloseAction = OnOk;

        // Value order: new weapon ID first, then old weapon ID, then old level.
        newWeaponID = (int)values[0];
        newWeaponData = WeaponDatas.GetDatas(newWeaponID);

        oldWeaponID = (int)values[1];
        oldWeaponData = WeaponDatas.GetDatas(oldWeaponID);

        oldLevel = (int)values[2];

        // Stays hidden until OnWeaponImageLoaded activates it.
        weapon_icon.gameObject.SetActive(false);

        // This load uses newWeaponID, whereas Init loads by each WeaponDatas' partID.
        GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(newWeaponID, OnWeaponImageLoaded));
        Init(oldWeaponData, newWeaponData, oldLevel);
        yield return base.Show();

        while (this.isShown) yield return 0;
    }

    void OnWeaponImageLoaded(Sprite sprite)
    {
        weapon_icon.gameObject.SetActive(true);

        Renderer rend = weapon_icon.GetComponent<Renderer>();
        // The split-alpha shader takes colour as the main texture and transparency from a separate
        // "_Alpha" texture.
        rend.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablendedAlphaSplit");
        rend.material.mainTexture = sprite.GetTextureRGB();
        rend.material.SetTexture("_Alpha", sprite.GetTextureA());

        foreach (var item in particles)
        {
            if (item != null)
            {

                item.startSize = sprite.scale.x;
                Renderer rend1 = item.GetComponent<Renderer>();
                rend1.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAdditiveAlphaSplit");
                rend1.material.mainTexture = sprite.GetTextureRGB();
                rend1.material.SetTexture("_Alpha", sprite.GetTextureA());
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok)
                GUI_2D.Instance.StartCoroutine(OnOk());
            else if (GUI_2D.Instance.tappedObject == btn_show_me)
                GUI_2D.Instance.StartCoroutine(OnShowMe());
        }
    }
    /// <summary>
    /// wd1 fills the left name, mesh and level; wd2 fills the right ones.
    /// </summary>
    public void Init(WeaponDatas wd1, WeaponDatas wd2, int oldLevel)
    {
        lblName1.SetText(wd1.Name(), eFont.Font1);
        lblName2.SetText(wd2.Name(), eFont.Font1);
        mshWeapon1.gameObject.SetActive(false);
        mshWeapon2.gameObject.SetActive(false);


        // The two loads run independently and may finish in either order. Each callback touches
        // only its own mesh.
        GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(wd1.partID, OnWeapon1ImageLoaded));
        GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(wd2.partID, OnWeapon2ImageLoaded));

        // For example, oldLevel 2 gives labels for levels 3 and 4.
        var newLevel = oldLevel + 1;
        lblLvl1.SetText(RC4.LocalizeFormatted("UPGRADE_completed_level", newLevel), eFont.Font1);
        lblLvl2.SetText(RC4.LocalizeFormatted("UPGRADE_completed_level", (newLevel + 1)), eFont.Font1);
    }

    private void OnWeapon1ImageLoaded(Sprite sprite)
    {
        mshWeapon1.gameObject.SetActive(true);
        mshWeapon1.material.mainTexture = sprite.GetTextureRGB();
        mshWeapon1.material.SetTexture(ShProperties._Alpha, sprite.GetTextureA());
    }

    private void OnWeapon2ImageLoaded(Sprite sprite)
    {
        mshWeapon2.gameObject.SetActive(true);
        mshWeapon2.material.mainTexture = sprite.GetTextureRGB();
        mshWeapon2.material.SetTexture(ShProperties._Alpha, sprite.GetTextureA());
    }

    private IEnumerator OnOk()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // Closes by type through the generic CloseIE rather than passing this instance.
            yield return GUI_2D.Instance.CloseIE<GUI_Evolve_Weapon>();
            GUI_2D.Instance.ShowTopBar(null, false);
        }
    }
    private IEnumerator OnShowMe()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE<GUI_Evolve_Weapon>();
            GUI_2D.Instance.ShowTopBar(null, false);

            // Both the flag and the selected weapon are set before OnWeapons starts, so the
            // weapons screen opens with the new weapon already chosen.
            GUI_Weapons.isFirstVisit = false;
            User.Me.SelectedWeapon = newWeaponData.partID;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());
        }
    }
}
