/*
 * Keeps a static table of part rows parsed from semicolon-separated text. The table is filled from
 * a local "partList" resource the first time it is read, and each later LoadDatas call, such as
 * one for a bundle's own list, appends its rows. The lookups scan the whole list by vehicle or
 * part id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brirario.Game.ResourceManaging
{
    public class PartResourceData
    {
        /// <summary>
        /// Stays null until Datas is first read; LoadLocalDatas then replaces it with a list that
        /// every later LoadDatas call appends to.
        /// </summary>
        private static List<PartResourceData> _datas;

        public readonly string AssetBundleName;
        public readonly int VehicleID;
        public readonly int PartID;
        public readonly ePartPlacement PartPlacement;
        public readonly string PrefabName;
        public readonly string ParticleName;
        public readonly string TextureName;

        public PartResourceData(string assetBundleName, int vehicleID, int partID, ePartPlacement partPlacement, string prefabName, string particleName, string textureName)
        {
            this.AssetBundleName = assetBundleName;
            this.VehicleID = vehicleID;
            this.PartID = partID;
            this.PartPlacement = partPlacement;
            this.PrefabName = prefabName;
            this.ParticleName = particleName;
            this.TextureName = textureName;
        }

        public static List<PartResourceData> Datas
        {
            get
            {
                // LoadLocalDatas sets _datas before it parses, so its own LoadDatas call reads the
                // new list through Datas and does not load again.
                if (_datas == null)
                {
                    LoadLocalDatas();
                }
                return _datas;
            }
        }

        private static void LoadLocalDatas()
        {
            _datas = new List<PartResourceData>();
            TextAsset textAsset = Resources.Load<TextAsset>("partList");
            if (textAsset != null)
            {
                LoadDatas(textAsset.text, null);
            }
        }

        public static void LoadDatas(string str_data, string assetBundleName = null)
        {
            string[] lines = str_data.Split(new char[]
            {
                '\n'
            });
            for (int i = lines.Length, j = 1; j < i; j++)
            {
                string[] fields = lines[j].Split(new char[]
                {
                    ';'
                });
                if (fields.Length >= 6)
                {
                    int partID = int.Parse(fields[0]);
                    ePartPlacement partPlacement = (ePartPlacement)Enum.Parse(typeof(ePartPlacement), fields[1]);
                    int vehicleID = int.Parse(fields[2]);
                    string prefabName = (!(fields[3] == "null")) ? fields[3] : null;
                    string particleName = (!(fields[4] == "null")) ? fields[4] : null;
                    // Splitting on '\n' leaves the '\r' of CRLF text on the last field only, so it
                    // is stripped here before the "null" check.
                    string lastField = fields[5].Replace("\r", string.Empty);
                    string textureName = (!(lastField == "null")) ? lastField : null;
                    // Going through Datas makes sure the local rows are loaded first, so a bundle
                    // list that is parsed first still follows them.
                    PartResourceData.Datas.Add(new PartResourceData(assetBundleName, vehicleID, partID, partPlacement, prefabName, particleName, textureName));
                }
            }
        }

        public static List<PartResourceData> GetPartResourcesDatasByVehicleID(int vehicleID)
        {
            return Datas.FindAll((data) =>
            {
                // Weapon parts match every vehicle id.
                return data.VehicleID == vehicleID || data.PartPlacement == ePartPlacement.Weapon;
            });
        }

        public static PartResourceData GetPartResourcesDataByPartID(int partID)
        {
            // Find returns the first row with that id, so an earlier row (the local rows come
            // first) shadows a later duplicate; it returns null if there is none.
            return Datas.Find((data) =>
            {
                return data.PartID == partID;
            });
        }

        public bool IsWeapon()
        {
            // Both bounds are exclusive, so ids 2001 to 2099 count as weapons.
            return this.PartID > 2000 && this.PartID < 2100;
        }
    }
}
