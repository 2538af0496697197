using System;
using System.IO;
using System.Linq;
using Brirario.Tests.Gameplay;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Player
{
    // The garage's car cards get their cars' pictures, shot by each car's snapshot rig (CarShot) in the start's
    // scenes and kept on disk as the cards ask (OnlyDisk); a card made again takes its picture from the disk.
    public class CarPictureTests
    {
        [Fact]
        public void TheGaragesCarCardsShowTheirCarsPicturesKeptOnDiskAndTakenFromThereNextTime()
        {
            ProgressJobTests.NewPlayer();
            GarageBuyTests.Garage(GUI_TopBar.eIndex.garage);
            string kept = Path.Combine(Application.persistentDataPath, "1_.png");
            ModeStartTests.Tap(() => Cards().Length > 1 && Cards().All(card => Picture(card) != null) && File.Exists(kept), "GUI_2D/GUI_NewMenuTutorial/btnClose");
            // Each card has its own car's picture, twice as wide as the cards' resolution.
            Texture[] shots = Cards().Select(Picture).ToArray();
            Assert.Equal(shots.Length, shots.Distinct().Count());
            Assert.All(shots, shot => Assert.Equal(new[] { 512, 256 }, new[] { shot.width, shot.height }));
            DateTime written = File.GetLastWriteTimeUtc(kept);

            // The player's card (car 2) chooses its car; change car lists the cards again, car 1's first, its picture taken
            // from the disk.
            const string garage = "GUI_2D/GUI_Inventory2/GUI_Garage(Clone)/";
            Func<Texture> first = () => Cards().Select(Picture).FirstOrDefault();
            ModeStartTests.Tap(() => first() != null && first() != shots[0],
                garage + "GUI_Garage_CarSelection(Clone)/scrollList/container/GUI_BattleCard_Vehicle(Clone)#2", garage + "goBottomMenusLeft/btn_changecar");
            Assert.Equal(new[] { 512, 256 }, new[] { first().width, first().height });
            Assert.Equal(written, File.GetLastWriteTimeUtc(kept));
            Assert.Empty(TestWorld.Exceptions);
        }

        /// <summary>The car list's cards, car 1's first.</summary>
        static GUI_BattleCard_Vehicle[] Cards()
        {
            GUI_Garage_CarSelection list = UnityEngine.Object.FindObjectOfType<GUI_Garage_CarSelection>();
            return list == null ? new GUI_BattleCard_Vehicle[0] : list.scrollList.container.GetComponentsInChildren<GUI_BattleCard_Vehicle>();
        }

        /// <summary>A card's picture, once its callback has set it.</summary>
        static Texture Picture(GUI_BattleCard_Vehicle card)
        {
            return card.goLoadingFinished.activeSelf ? card.mshCar.material.mainTexture : null;
        }
    }
}
