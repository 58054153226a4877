/*
 * Starts up the saved achievement data. After the base load it hands ArchiveData the resource
 * lookups for frames and icons, then configures every entry. It silently re-evaluates the six
 * achievements derived from the user record, applies the one-time stone recalculation, and saves.
 */
using UnityEngine;
using Lordetra.Archive;

[CreateAssetMenu(fileName = "Archivement")]
public class ArchivementBundle : SaveBundle<Archivement>
{
    public override void Init(string key, string beforeFile)
    {
        base.Init(key, beforeFile);

        // UI에서 프레임과 아이콘을 불러올 수 있게 만들어주는 함수 넘겨주기
        ArchiveData.getRankFrame += BundlePackage.resourceBundle.GetArchiveFrame;
        ArchiveData.getIcons += BundlePackage.resourceBundle.GetArchiveSprite;

        value.Init();

        value.OnCheck(ARCHIVEMENT.PointRich, false);
        value.OnCheck(ARCHIVEMENT.WJStreamer, false);
        value.OnCheck(ARCHIVEMENT.WJPlayer, false);
        value.OnCheck(ARCHIVEMENT.RhythmGhost, false);
        value.OnCheck(ARCHIVEMENT.RankCollector, false);
        value.OnCheck(ARCHIVEMENT.PerfectPlay, false);

        value.RollbackStone();
        Save();
    }
}
