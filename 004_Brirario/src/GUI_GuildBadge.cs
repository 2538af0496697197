/*
 * Spawns the guild badge prefab under a parent and shows a DGuildBadge's type and event sprites on
 * two icons through Set.
 */
using UnityEngine;

public class GUI_GuildBadge : MonoBehaviour
{
    public ZZSprite icon1;
    public ZZSprite icon2;

    private DGuildBadge item;

    public static GUI_GuildBadge Spawn(Transform parent)
    {
        GUI_GuildBadge result = Instantiate(CGame.Instance.storage.pGuildBadge, parent);
        result.transform.localPosition = V3.zero;
        result.transform.localScale = V3.one;
        return result;
    }

    public DGuildBadge Item
    {
        get
        {
            return item;
        }
    }

    public void Set(DGuildBadge item)
    {
        this.item = item;

        // When GetData returns null the item is still stored, but both icons keep whatever sprites
        // they showed before.
        if (item.GetData() != null)
        {
            icon1.Set(item.GetData().GetTypeSprite());
            icon2.Set(item.GetData().GetEventSprite());
        }
    }
}
