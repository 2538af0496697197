/*
 * Serializable tuning values for guild war cut scenes, so Unity can show and save these public
 * fields with the defaults given.
 */
using System;

namespace Brirario.Game.GuildWar
{
    [Serializable] 
    public class CutSceneSettings
    {
        public float AnimDelay;
        public float Speed = 30;
        public float RifleRate = 0.5f;
        public float ShotgunRate = 0.5f;
        public float MinigunRate = 0.1F;
        public float CameraFOV = 40;
        public float TurnLength = 3;
    }
}
