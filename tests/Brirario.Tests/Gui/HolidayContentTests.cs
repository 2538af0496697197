using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The live-ops rows of the server's balance switch the screens' holiday and sale parts on and off.
    public class HolidayContentTests
    {
        static GUI_HolidayContent Part(Transform parent, string name, bool active, bool turnOn, GameDatas.HolidayContent which)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(active);
            GUI_HolidayContent part = go.AddComponent<GUI_HolidayContent>();
            part.turnOn = turnOn;
            part.whichHoliday = which;
            return part;
        }

        [Fact]
        public void TheRunningSaleShowsItsPartsAndHidesWhatItReplaces()
        {
            ProfileTests.NewPlayer();
            // The balance the server ships runs a 20% sale and no Christmas.
            GameDatas.holidayContentsEnabled = new GameDatas.HolidayContent();
            CGame.Instance.StartCoroutine(ServerCommunication.Instance.GetBalance());
            Assert.True(TestWorld.StepUntil(() => GameDatas.holidayContentsEnabled.isSale20));
            Assert.False(GameDatas.holidayContentsEnabled.isChristmas);

            // A screen's banner as the scene holds it: parts hidden until their event, one shown outside the sale.
            GameObject banner = new GameObject("banner");
            banner.SetActive(false);
            banner.AddComponent<GUI_HolidayContentManager>();
            GUI_HolidayContent sale = Part(banner.transform, "sale", false, true, new GameDatas.HolidayContent { isSale20 = true });
            GUI_HolidayContent christmas = Part(banner.transform, "christmas", false, true, new GameDatas.HolidayContent { isChristmas = true });
            GUI_HolidayContent noSale = Part(banner.transform, "noSale", true, false, new GameDatas.HolidayContent { isSale20 = true });

            banner.SetActive(true);
            TestWorld.Step();

            Assert.True(sale.gameObject.activeInHierarchy);
            Assert.False(christmas.gameObject.activeSelf);
            Assert.True(noSale == null);
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
