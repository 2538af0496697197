/*
 * Keeps a static table of vehicle id to prefab name, loaded lazily from a local "vehicleList"
 * resource and extended with rows from every LoadDatas call that names an asset bundle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brirario.Game.ResourceManaging
{
    public class VehicleResourceData
    {
        /// <summary>
        /// Stays null until Datas is first read; LoadLocalDatas creates the list before parsing
        /// into it.
        /// </summary>
        private static List<VehicleResourceData> _datas;

        public readonly string AssetBundleName;
        public readonly string PrefabName;
        public readonly int VehicleID;

        public VehicleResourceData(string assetBundleName, string prefabName, int vehicleID)
        {
            this.AssetBundleName = assetBundleName;
            this.PrefabName = prefabName;
            this.VehicleID = vehicleID;
        }

        public static List<VehicleResourceData> Datas
        {
            get
            {
                if (_datas == null)
                {
                    LoadLocalDatas();
                }
                return _datas;
            }
        }

        private static void LoadLocalDatas()
        {
            _datas = new List<VehicleResourceData>();
            TextAsset textAsset = Resources.Load<TextAsset>("vehicleList");
            if (textAsset != null)
            {
                LoadDatas(textAsset.text, null);
            }
        }

        /// <summary>
        /// The first line is a header and is skipped; rows with fewer than two fields are dropped,
        /// and fields after the second are ignored. For example, "7;hotrod\r" gives VehicleID 7 and
        /// prefab "hotrod", and "null" gives a null prefab.
        /// </summary>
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
                if (fields.Length >= 2)
                {
                    int vehicleID = int.Parse(fields[0]);
                    string lastField = fields[1].Replace("\r", string.Empty);
                    string prefabName = (!(lastField == "null")) ? lastField : null;
                    // Adding through Datas loads the local rows first if nothing has been read
                    // yet.
                    VehicleResourceData.Datas.Add(new VehicleResourceData(assetBundleName, prefabName, vehicleID));
                }
            }
        }

        public static VehicleResourceData GetVehicleResourceDataByVehicleID(int vehicleID)
        {
            // The first row with the id wins, so local rows shadow bundle rows with the same id;
            // the result is null if none matches.
            return Datas.Find((a) =>
            {
                return a.VehicleID == vehicleID;
            });
        }
    }
}
