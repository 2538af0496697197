/*
 * Spawns a guild badge under this object's transform on first access and reuses it afterwards; Set
 * forwards badge data to it, and RemoveCollider destroys the badge's BoxCollider2D, spawning the
 * badge first if it does not exist yet.
 */
using UnityEngine;

public class GUI_GuildBadgeSlot : MonoBehaviour
{
    private GUI_GuildBadge guildBadge;

    public GUI_GuildBadge GuildBadge
    {
        get
        {
            if (guildBadge == null)
            {
                guildBadge = GUI_GuildBadge.Spawn(transform);
            }

            return guildBadge;
        }
    }


    public void Set(DGuildBadge item)
    {
        GuildBadge.Set(item);
    }

    public void RemoveCollider()
    {
        _collider = GuildBadge.GetComponent<BoxCollider2D>();
        if (_collider != null)
            Destroy(_collider);
    }

    private BoxCollider2D _collider;
}
