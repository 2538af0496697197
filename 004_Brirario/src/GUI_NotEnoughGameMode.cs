/*
 * Shows a game mode as a shortage-popup row and, when tapped, closes the popup and opens that
 * mode's screen. The level mode picks both the icon setup in Init and the destination in
 * OnGoThere.
 */
using System.Collections;
using UnityEngine;

public class GUI_NotEnoughGameMode : GUI_NotEnoughPopupItem
{
    public ZZSprite zzIcon;
    public TextMesh lblName;

    GameMode gameMode;

    public void Init(eItemID itemID, GameMode gameMode)
    {
        this.itemID = itemID;
        this.gameMode = gameMode;

        lblName.SetText("\\ " + gameMode.Name);
        // Only explore modes set the icon, from the mode's texture offset; the cast holds because
        // the level mode says explore. Other modes leave the icon as it was.
        switch (gameMode.LevelMode)
        {
            case eLevelMode.explore:
                {
                    GMExplore gmExplore = (GMExplore)gameMode;
                    zzIcon.offset = gmExplore.TextureOffset;
                    zzIcon.Init();
                    break;
                }
        }
    }

    protected override IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        yield return base.OnGoThere();

        // Any level mode not listed here does nothing beyond closing the popup.
        switch(gameMode.LevelMode)
        {
            case eLevelMode.explore:
                yield return GUI_2D.Instance.OnScavenge((GMExplore)gameMode);
                break;
            case eLevelMode.level:
                yield return GUI_2D.Instance.OnStory();
                break;
            case eLevelMode.challenge:
                // Challenge, endurance and turret each raise ForceShowGameMode and set this mode's
                // level as the current mission for their tier, so both are in place before the
                // screen opens.
                GUI_NotEnoughPopup.ForceShowGameMode = true;
                User.Me.SetActualMissionLevel(eTier.gm_challenge, gameMode.levelID, true);
                yield return GUI_2D.Instance.OnChallenge();
                break;
            case eLevelMode.endurance:
                GUI_NotEnoughPopup.ForceShowGameMode = true;
                User.Me.SetActualMissionLevel(eTier.gm_endurance, gameMode.levelID, true);
                yield return GUI_2D.Instance.OnEndurance();
                break;
            case eLevelMode.turret:
                GUI_NotEnoughPopup.ForceShowGameMode = true;
                User.Me.SetActualMissionLevel(eTier.gm_turret, gameMode.levelID, true);
                yield return GUI_2D.Instance.OnTurret();
                break;

        }

    }
}
