/*
 * Spawns a guild flag under this object's transform on first access and reuses it afterwards; Set
 * passes the item's data and the tap callback to it, and the other methods remove the flag's lock
 * or destroy its BoxCollider2D.
 */
using UnityEngine;

public class GUI_GuildFlagSlot : MonoBehaviour
{
    private GUI_MyGuild_FlagProp guildFlag;

    public GUI_MyGuild_FlagProp GuildFlag
    {
        get
        {
            if (guildFlag == null)
            {
                guildFlag = GUI_MyGuild_FlagProp.Spawn(transform);
            }

            return guildFlag;
        }
    }


    public void Set(DGuildFlagItem item, System.Action<int, Vector3> onTapped)
    {
        GuildFlag.Set(item.GetData(), onTapped);
    }

    public void RemoveLock()
    {
        // Reading GuildFlag here spawns the flag first when none exists yet.
        if (GuildFlag != null)
        {
            GuildFlag.RemoveLock();
        }
    }

    public void RemoveCollider()
    {
        _collider = GuildFlag.GetComponent<BoxCollider2D>();
        if (_collider != null)
            Destroy(_collider);
    }

    private BoxCollider2D _collider;
}
