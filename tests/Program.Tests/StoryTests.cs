using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests : GameTest
{
    static StoryBundle Story => BundlePackage.story;

    [Theory]
    [InlineData(STORY_DIFFICULT.Easy, 350)]
    [InlineData(STORY_DIFFICULT.Hard, 300)]
    [InlineData(STORY_DIFFICULT.Trials, 250)]
    [InlineData(STORY_DIFFICULT.Hell, 50)]
    public void NewSaveHasSixStagesWithEveryModeTheLevelsNeed(STORY_DIFFICULT difficult, int hp)
    {
        Boot();
        Story.NewSaveFile(difficult);

        var save = Story.value;
        Assert.Equal((-1, hp, hp, true), (save.storyLevel, save.hp, save.maxHp, save.isStoryData));
        Assert.Equal(difficult == STORY_DIFFICULT.Easy ? new[] { CARD.Tree, CARD.Snail } : new CARD[0], save.haveCards.Select(c => c.id));
        Assert.Equal(4, save.stages.Take(4).Select(s => s.category).Distinct().Count(s => s < STORY_CATEGORY.ISEDOL));
        Assert.Equal((STORY_CATEGORY.ISEDOL, STORY_CATEGORY.WAKGOOD), (save.stages[4].category, save.stages[5].category));
        if (difficult >= STORY_DIFFICULT.Trials)
            Assert.Equal("Rewind", save.stages[4].readyList[0]);
        if (difficult == STORY_DIFFICULT.Hell)
            Assert.Equal("Only You", save.stages[5].readyList[0]);

        // 레벨마다 그 곡에 그 모드의 채보가 있다 (13, 14 는 건너뜀)
        var modes = Story.GetModes(difficult);
        foreach (int level in Enumerable.Range(0, 13).Append(15))
        {
            var name = save.stages[level / 3].readyList[level % 3];
            var bundle = BundlePackage.allBundles.Single(b => b.rootFileName == name);
            Assert.True(bundle.IsContains(modes[level].Item1), $"{name} {modes[level].Item1}");
        }
    }
}
