using System.Linq;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void BootShowsOneSaveTagPerCampaignWithItsPositionAndDate()
        {
            TestGame.Boot();
            SaveTag[] tags = Object.FindObjectsOfType<SaveTag>();

            SaveTag tag = Assert.Single(tags);
            Assert.Equal(Run.Boot.FirstCampaign().newGameEnrtanCode, tag.savedPosText.text);
            Assert.NotEqual("", tag.saveDateText.text);
            Assert.Empty(TestGame.Errors);
        }
    }
}
