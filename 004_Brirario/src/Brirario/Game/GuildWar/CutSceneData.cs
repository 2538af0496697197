/*
 * Immutable setup for a guild war cut scene: the scene ID, both cars' HP and each car's dodge,
 * crit and counter chances, with a Hashtable form that carries only the ID and HP.
 */
using System;
using System.Collections;

namespace Brirario.Game.GuildWar
{
    public class CutSceneData
    {
        public readonly DradeLix.Enums.eCutScene CutSceneID;
        public readonly int CarA_HP;
        public readonly int CarB_HP;
        public readonly int CarA_dodgeChance;
        public readonly int CarA_critChance;
        public readonly int CarA_counterChance;
        public readonly int CarB_dodgeChance;
        public readonly int CarB_critChance;
        public readonly int CarB_counterChance;

        /// <summary>
        /// Short form with all six chance values set to zero.
        /// </summary>
        public CutSceneData(DradeLix.Enums.eCutScene cutSceneID, int carA_HP, int carB_HP)
            : this(cutSceneID, carA_HP, carB_HP, 0, 0, 0, 0, 0, 0)
        {
        }

        public CutSceneData(  DradeLix.Enums.eCutScene cutSceneID, 
                            int carA_HP, int carB_HP,
                            int carA_dodge, int carA_crit, int carA_counter,
                            int carB_dodge, int carB_crit, int carB_counter)
        {
            this.CutSceneID         = cutSceneID;
            this.CarA_HP            = carA_HP;
            this.CarB_HP            = carB_HP;
            this.CarA_dodgeChance   = carA_dodge;
            this.CarA_critChance    = carA_crit;
            this.CarA_counterChance = carA_counter;
            this.CarB_dodgeChance   = carB_dodge;
            this.CarB_critChance    = carB_crit;
            this.CarB_counterChance = carB_counter;
        }

        /// <summary>
        /// Reads only the ID and HP keys, so the chance fields stay 0. HP values go through
        /// ToString and int.Parse, so both numbers and numeric strings are accepted, and a missing
        /// HP key throws.
        /// </summary>
        public CutSceneData(Hashtable htData)
        {
            this.CutSceneID = (DradeLix.Enums.eCutScene)Convert.ToInt32(htData["cutSceneID"]);
            this.CarA_HP    = int.Parse(htData["carA_HP"].ToString());
            this.CarB_HP    = int.Parse(htData["carB_HP"].ToString());
        }

        public Hashtable ToHashtable()
        {
            Hashtable data = new Hashtable();
            // The ID is stored as the enum value, which the Hashtable constructor turns back with
            // Convert.ToInt32. Chances are not written, so a round trip resets them to 0.
            data["cutSceneID"]  = CutSceneID;
            data["carA_HP"]     = CarA_HP;
            data["carB_HP"]     = CarB_HP;
            return data;
        }
    }
}
