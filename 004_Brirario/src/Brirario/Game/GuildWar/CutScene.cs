/*
 * Keeps a static registry of cut scenes, each pairing an ID with an animation clip. Every
 * constructed CutScene registers itself until ClearUp empties the list, and GetRandomCutSceneByID
 * picks one registered scene for an ID at random.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brirario.Game.GuildWar
{
    public class CutScene
    {
        static List<CutScene> _instance = new List<CutScene>();

        public readonly DradeLix.Enums.eCutScene CutSceneID;
        public readonly AnimationClip Clip;

        public CutScene(DradeLix.Enums.eCutScene cutSceneID, AnimationClip clip)
        {
            this.CutSceneID = cutSceneID;
            this.Clip = clip;
            _instance.Add(this);
        }

        public static void ClearUp()
        {
            _instance.Clear();
        }

        public static CutScene GetRandomCutSceneByID(DradeLix.Enums.eCutScene cutSceneID)
        {
            // SUDDEN_DEATH logs an error and falls back to IDLE scenes.
            if (cutSceneID == DradeLix.Enums.eCutScene.SUDDEN_DEATH)
            {
                Debug.LogError("TODO: SUDDEN DEATH");
                cutSceneID = DradeLix.Enums.eCutScene.IDLE;
            }

            List<CutScene> list = _instance.FindAll(
                delegate(CutScene scene)
                {
                    return scene.CutSceneID == cutSceneID;
                }
            );
            // Int Random.Range excludes its upper bound, so any match can be picked. At least one
            // scene with the ID must be registered, because an empty match list makes list[0]
            // throw.
            return list[Random.Range(0, list.Count)];
        }
    }
}
