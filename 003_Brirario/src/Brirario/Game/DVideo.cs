/*
 * Models a watchable video entry as an item whose kind comes from eType, pairing it with a DReward
 * and a VIP tier; the base item is always created with eItemID.video.
 */
namespace Brirario.Game
{
    public class DVideo : DItem
    {
        public enum eType
        {
            coin,
            gold,
            energy_story,
            energy_challenge,
            energy_endurance,
            energy_pvp,
            energy_turret,
            energy_guild
        }

        protected eType _type;
        public eType Type { get { return _type; } }

        /// <summary>
        /// The initializer of 1 never survives construction, because the only constructor shown
        /// always overwrites it with its vipTier argument.
        /// </summary>
        protected int _vipTier= 1;
        public int VipTier { get { return _vipTier; } }

        protected DReward _reward;
        public DReward Reward { get { return _reward; } set { _reward = value; } }

        public DVideo(eType type, string name, DReward reward, int vipTier)
                :base(eItemID.video, 0, name, null)
        {
            _type = type;
            _reward = reward;
            _vipTier = vipTier;
        }
    }
}
