/*
 * Lazily builds a static character list on first read, holding one entry, and hands back that same
 * list on every later read.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDatas : MonoBehaviour
{
    private static List<CharacterInfo> _characterInfos = null;

    public static List<CharacterInfo> CharacterInfos
    {
        get
        {
            // Built only once, so anything a caller adds to the returned list is seen by every
            // other caller.
            if (_characterInfos == null)
            {
                _characterInfos = new List<CharacterInfo>();

                _characterInfos.Add(new CharacterInfo(eCharacterId.me, eTier.tier1, "Me", 0));
            }

            return _characterInfos;
        }
    }
}
