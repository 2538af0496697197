/*
 * Maps a global flag sprite index to the atlas texture that holds it, plus the UV scale and offset
 * that select that sprite's cell. Atlases are treated as consecutive index ranges in list order,
 * each holding spriteCount sprites in a columns-by-rows grid.
 */
using UnityEngine;
using System.Collections.Generic;

#region FlagAtlas
[System.Serializable]
public class FlagAtlas
{
    public Texture2D texture;
    public int columns  = 8;
    public int rows     = 4;
    public int spriteCount = 10;
}
#endregion

#region TextureInfo

public class TextureInfo
{
    public Texture2D texture;
    public Vector2 scale;
    public Vector2 offset;

    /// <summary>
    /// Walks the atlases summing their spriteCounts. With counts 10 and 10, index 13 misses the
    /// first range but 13 &lt; 20 selects the second atlas with relative index 3. An index past
    /// every range gives null.
    /// </summary>
    public static TextureInfo GetTextureInfo(byte index, List<FlagAtlas> atlases)
    {
        byte lastIndex = 0;
        for (int i = 0; i < atlases.Count; i++)
        {
            if (index < atlases[i].spriteCount + lastIndex)
            {
                byte relativeIndex = (byte)(index - lastIndex);
                return GetTextureInfo(relativeIndex, atlases[i]);
            }
            lastIndex += (byte)atlases[i].spriteCount;
        }
        return null;
    }
    private static TextureInfo GetTextureInfo(byte relativeIndex, FlagAtlas atlas)
    {
        byte column = (byte)(relativeIndex % atlas.columns);
        byte row    = (byte)(relativeIndex / atlas.columns);

        // Flips the row because UV y grows upward. Index 3 on an 8x4 grid is column 3, row 0,
        // which becomes row 3, giving offset (0.375, 0.75) and scale (0.125, 0.25).
        row = (byte)(atlas.rows - 1 - row);

        TextureInfo info = new TextureInfo();
        info.scale  = new Vector2(1f / atlas.columns, 1f / atlas.rows);
        info.offset = new Vector2( info.scale.x * column, info.scale.y * row);
        info.texture= atlas.texture;
        return info;
    }
}
#endregion
