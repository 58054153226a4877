// Scene Archivement (additive, F9 in Main): ArchiveBase with its opening and closing clips, and
// ArchiveManager listing one ArchivementPanel per achievement (↑/↓), Escape closes.
using UnityEngine;
using UnityEngine.Events;

public static partial class Game
{
    static void BuildArchivement()
    {
        var archive = Add<ArchiveBase>("Archivement");
        var manager = Add<ArchiveManager>("ArchiveManager", archive.transform)
            .Set("prefab", GameObject.CreatePrefab("ArchivementPanel").AddComponent<ArchivementPanel>());

        var close = new UnityEvent();
        close.AddListener(archive.OnCloseArchivement);
        archive.Set("anim", OpenCloseClips(archive.gameObject, "CloseArchive", nameof(ArchiveBase.OnEndClose)))
            .Set("buttons", new UIButton[] { manager })
            .Set("onClose", close);
    }

    // 여는 클립 (효과음, 끝나면 입력 풀기) 은 켜질 때 재생, 닫는 클립은 끝에 씬을 내린다
    static Animation OpenCloseClips(GameObject window, string closeName, string onEndClose)
    {
        var anim = window.AddComponent<Animation>();
        var open = new AnimationClip("Open", 0.5f);
        open.AddEvent(new AnimationEvent { time = 0.1f, functionName = "OnImpact" });
        open.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnEndShow" });
        anim.AddClip(open, open.name);

        Clip(anim, closeName, 0.4f, onEndClose);
        anim.playAutomatically = true;
        return anim;
    }
}
