using System;
using System.Collections;
using System.IO;

namespace Brirario.Tests.Data
{
    // Loads the balance text the game-server stand-in serves, as the client's loaders read it.
    // Sections [4] vehicles, [5] weapons, [7] general and [21] items are read by Balance.Init;
    // [0] parts, [1] mystery boxes, [2] bundles and [3] live-ops by the client-side loaders.
    public static class ShippedBalance
    {
        public static string Text
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "stubs", "GameServer", "Data", "balance.txt")))
                    dir = Path.GetDirectoryName(dir);
                return File.ReadAllText(Path.Combine(dir, "stubs", "GameServer", "Data", "balance.txt"));
            }
        }

        public static Hashtable Table(string balanceString)
        {
            return new Hashtable { { "balanceID", "1" }, { "version", "1" }, { "platformID", "1" }, { "balanceString", balanceString }, { "lt", "0" } };
        }

        public static string[] Sections { get { return Text.Split(new[] { "|||" }, StringSplitOptions.None); } }

        public static void Load(DateTime now)
        {
            Balance.Instance.Init(Table(Text));
            string[] s = Sections;
            PartDatas.LoadPartDatas(s[0]);
            MysteryBoxDatas.LoadMysteryBoxDatas(s[1]);
            BundleDatas.LoadBundleDatas(s[2]);
            LiveOpsDatas.LoadBalance(s[3], now);
        }

        public static void Load() { Load(new DateTime(2030, 1, 1, 12, 0, 0)); }
    }
}
