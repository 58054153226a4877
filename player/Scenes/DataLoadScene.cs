// Scene DataLoad: the game's first scene. BundlePackage with the save bundles, the persistent
// Fader, AudioManager, DirectWav and ArchivementPopup, the version check and the loading UI.
using DALTENIA.Version;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Game
{
    // the version data the scene holds: the same client version as the shipped ClientInfo.txt
    public static int serverVersion = 1;
    // the patch notes page that the server gives (none unless a run or a test sets one)
    public static string patchUrl;

    static void BuildDataLoad()
    {
        Add<BundlePackage>("BundlePackage")
            .Set("_resourceBundle", GameAssets.resource)
            .Set("_userClosetBundle", GameAssets.closet)
            .Set("_archivementBundle", GameAssets.archivement)
            .Set("_userRecordBundle", GameAssets.userRecord)
            .Set("_storyBundle", GameAssets.story)
            .Set("_settingBundle", GameAssets.setting)
            .Set("_userBundle", GameAssets.user);
        Add<Fader>("Fader");
        Add<AudioManager>("AudioManager");
        Add<DirectWav>("DirectWav").Set("hitClips", new[] { GameAssets.Clip("snare"), GameAssets.Clip("clap"), GameAssets.Clip("kick") });
        // 업적 팝업 : 이후 모든 씬에 남음, 한 번 뜨는 데 3 초
        var archivement = Add<ArchivementPopup>("ArchivementPopup");
        archivement.Set("anim", AddClip(archivement.gameObject, "ArchivementPopup", 3f));

        // 서버 데이터의 패치 목록 : 실린 곡들(version 1)이 나온 패치 하나, 신규 분류가 이것을 보인다
        var version = Add<VersionBundle>("VersionBundle");
        Add<DataLoad>("DataLoad")
            .Set("versionBundle", version)
            .Set("serverData", new VersionData { versionClient = serverVersion, patchUrl = patchUrl, patchList = { new Patch { applyVersion = 1 } } });
    }
}
