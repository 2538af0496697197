/*
 * Shows guilds suggested by GuildManager on a fixed set of cards. Showing the page and tapping
 * refresh both hide the cards, disable input and request a new list. The reply reveals the cards
 * one after another with a scale animation, then turns input back on. Because input stays off
 * until the reply is finished, refreshes cannot overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Guild_RecommendationPage : GUI_TabPage
{
    public Transform btn_refresh;
    public GUI_Guild_InfoCard[] guildCards;

    public override IEnumerator Show(params object[] values)
    {
        inputEnabled = false;
        HideCards();
        GuildManager.GetOfferedGuilds(OnOfferedGuildsArrived);

        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_refresh)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

                inputEnabled = false;
                HideCards();
                GuildManager.GetOfferedGuilds(OnOfferedGuildsArrived);
            }
        }
    }

    private void HideCards()
    {
        for (int i = 0; i < guildCards.Length; i++)
        {
            if (guildCards[i] != null)
            {
                guildCards[i].gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator OnOfferedGuildsArrived(params object[] values)
    {
        // Unity's equality treats a destroyed object as null, so a reply that arrives after this
        // page is gone ends here.
        if (this == null || gameObject == null)
        {
            yield break;
        }

        if (values != null &&
            values.Length > 0 &&
            values[0] != null &&
            values[0] is List<Guild>)
        {
            List<Guild> guilds = values[0] as List<Guild>;
            if (guilds != null)
            {
                // Extra guilds beyond the card count are ignored, and unused cards stay hidden.
                // The 0.05 s wait applies to every index, even a skipped one.
                for (int i = 0; i < guilds.Count && i < guildCards.Length; i++)
                {
                    if (guilds[i] != null && guildCards[i] != null)
                    {
                        guildCards[i].gameObject.SetActive(true);
                        guildCards[i].Init(guilds[i]);
                        // Scaling from zero width to full size unfolds each card horizontally.
                        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayScale(guildCards[i].gameObject, new Vector3(0f, 1f, 1f), V3.one, 10f));
                    }
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        // Input is re-enabled even when the reply is not a list, in which case all cards stay
        // hidden.
        yield return null;

        inputEnabled = true;
    }
}
