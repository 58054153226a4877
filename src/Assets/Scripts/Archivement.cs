/*
 * Holds the serialized achievement progress list and the stone balance earned from it.
 * GetArchiveData is the single access path to an entry: it merges duplicates and creates missing
 * ones, so Init and OnCheck can rely on one entry per id. Init configures every id below COUNT and
 * sorts the list by id. OnCheck advances progress, pays each reached tier's reward into the stone
 * balance, and saves through the callback given by RegisterEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lordetra.Archive;

[Serializable]
public class Archivement : IBundle
{
    // Property
    public ArchiveData[] archiveDatas => save.ToArray();
    public int GamramStone => gamramStone;

    // Value
    [SerializeField] private bool isStoneRollback;

    [SerializeField] private List<ArchiveData> save;
    [SerializeField] private int gamramStone;

    // Event
    private Action onSave;
    private Action onLoad;

    // Constructor
    public Archivement()
    {
        save = new List<ArchiveData>();
    }

    // Utility
    private ArchiveData GetArchiveData(ARCHIVEMENT id)
    {
        // Duplicated ids keep only the entry with the highest progress; with equal progress the
        // earlier one in the list wins, since OrderByDescending keeps list order for ties.
        // Example: two entries at 3 and 7 leave just the 7.
        if (save.Count(archive => archive.id == id) > 1)
        {
            ArchiveData[] tmpDatas = save.FindAll(archive => archive.id == id).ToArray();
            ArchiveData archiveData = tmpDatas.OrderByDescending(data => data.progress).First();

            foreach (var data in tmpDatas)
            {
                if (data == archiveData)
                    continue;

                save.Remove(data);
                Debug.Log("중복 값 제거 : " + id);
            }
        }

        // An id with no entry yet gets a fresh ArchiveData appended, so the method never returns
        // null.
        var tmpSave = save.Find(archive => archive.id == id);
        if (tmpSave == null)
        {
            tmpSave = new ArchiveData(id);
            save.Add(tmpSave);
        }

        return tmpSave;
    }

    /// <summary>
    /// Walks every enum value from 0 up to but not including COUNT, so an id before COUNT gets an
    /// entry even without a case below. Each case passes a flag, a title, a description with an
    /// optional {0} slot, and one to three Conditions. The list is sorted by id at the end.
    /// </summary>
    public void Init()
    {
        // 등록된 업적 갯수만큼만 돌려서 만들어주기
        for (ARCHIVEMENT i = 0; i < ARCHIVEMENT.COUNT; i++)
        {
            var tmpData = GetArchiveData(i);
            switch (i)
            {
                case ARCHIVEMENT.Ninety_nine:
                    tmpData.Init(false, "99맥스", "99%이상의 정확도 {0}개 획득", new Condition(5, 50), new Condition(30, 100), new Condition(50, 200));
                    break;

                case ARCHIVEMENT.RandomPlayer:
                    tmpData.Init(false, "예열 들어갈게요", "랜덤곡 {0}회 이상 클리어", new Condition(10, 50), new Condition(40, 100), new Condition(80, 200));
                    break;

                case ARCHIVEMENT.FailMother:
                    tmpData.Init(false, "실패는 성공의 어머니", "클리어 실패 {0}회", new Condition(1, 50), new Condition(10, 100), new Condition(30, 200));
                    break;

                case ARCHIVEMENT.AlsoWakgood:
                    tmpData.Init(false, "역시 왁굳님이십니다", "왁굳 난이도 {0}회 클리어", new Condition(10, 50), new Condition(30, 100), new Condition(50, 200));
                    break;

                case ARCHIVEMENT.SoManyMinsu:
                    tmpData.Init(false, "민수가 너무 많아", "민수 난이도 {0}회 클리어", new Condition(5, 100), new Condition(15, 200), new Condition(30, 300));
                    break;

                case ARCHIVEMENT.HideOnLordetra:
                    tmpData.Init(false, "형 은신이야", "히든 브가 {0}회 보기", new Condition(1, 50), new Condition(10, 100), new Condition(20, 200));
                    break;

                case ARCHIVEMENT.Thats_It:
                    tmpData.Init(false, "바로 이겁니다!", "풀 콤보 {0}회 달성", new Condition(10, 100), new Condition(30, 200), new Condition(50, 300));
                    break;

                case ARCHIVEMENT.SuperRepeat:
                    tmpData.Init(false, "뒤졌어 깰때까지 간다", "같은 노래를 연속으로 {0}회 클리어", new Condition(3, 100), new Condition(5, 200), new Condition(10, 300));
                    break;

                case ARCHIVEMENT.Snail:
                    tmpData.Init(false, "깜찍이", "노트 속도 1.0으로 {0}회 클리어", new Condition(5, 100), new Condition(10, 200), new Condition(20, 300));
                    break;

                case ARCHIVEMENT.Waksrada:
                    tmpData.Init(false, "왁스라다", "노트 속도 8.0으로 {0}회 클리어", new Condition(5, 100), new Condition(10, 200), new Condition(20, 300));
                    break;

                case ARCHIVEMENT.OhMyEye:
                    tmpData.Init(false, "어우 눈 빠질 거 같아", "오차 범위 1%내로 정확도 {0}%에 맞춰 클리어", new Condition(90, 300), new Condition(80, 400), new Condition(70, 500));
                    break;

                case ARCHIVEMENT.WhyClear:
                    tmpData.Init(false, "깨라고 만든거 아닌데...", "스토리모드 히든 스테이지 1회 클리어", new Condition(0, 200));
                    break;

                case ARCHIVEMENT.ThankYou:
                    tmpData.Init(false, "감사합니다.", "스토리모드 1회 클리어", new Condition(0, 100));
                    break;

                case ARCHIVEMENT.PointRich:
                    tmpData.Init(false, "포인트 부자", "총 획득 점수 {0}만점", new Condition(50, 100), new Condition(200, 200), new Condition(500, 300));
                    break;

                case ARCHIVEMENT.WJStreamer:
                    tmpData.Init(false, "종합 왁맥 스트리머", "{0}곡의 일반+플러스 모드 클리어", new Condition(200, 500));
                    break;

                case ARCHIVEMENT.WJPlayer:
                    tmpData.Init(false, "왁맥 중독자", "{0}곡의 일반 모드 클리어", new Condition(100, 300));
                    break;

                case ARCHIVEMENT.RhythmGhost:
                    tmpData.Init(false, "리듬 왁귀", "{0}곡의 플러스 모드 클리어", new Condition(100, 300));
                    break;

                case ARCHIVEMENT.RankCollector:
                    tmpData.Init(false, "랭크 수집가", "해커 이상 랭크 {0}개 획득", new Condition(50, 300));
                    break;

                case ARCHIVEMENT.PerfectPlay:
                    tmpData.Init(false, "무결점 플레이", "리카게 랭크 {0}개 획득", new Condition(30, 300));
                    break;

                case ARCHIVEMENT.HereIsItLink:
                    tmpData.Init(true, "형 여기 링크야", "결과창에서 원곡 보러가기", new Condition(0, 50));
                    break;

                case ARCHIVEMENT.HelpMe:
                    tmpData.Init(true, "살려주세요!", "갈려나간 사람들 모두 확인하기", new Condition(0, 50));
                    break;

                case ARCHIVEMENT.Noooo:
                    tmpData.Init(true, "아니 이럴수가", "판정 1개로 풀콤보 실패하기", new Condition(0, 200));
                    break;

                case ARCHIVEMENT.Hentai:
                    tmpData.Init(true, "헨타이", "헨타이 음성 2회 듣기", new Condition(0, 50));
                    break;

                case ARCHIVEMENT.GoodBye:
                    tmpData.Init(true, "침바~", "침바 음성 듣기", new Condition(0, 50));
                    break;

                case ARCHIVEMENT.AreYouThere:
                    tmpData.Init(true, "계심?", "일반모드에서 3분간 가만히 있기", new Condition(0, 50));
                    break;
            }
        }

        // 정렬
        save = save.OrderBy(archive => archive.id).ToList();
    }

    /// <summary>
    /// Recomputes the entry's progress, then pays out and levels up while the current tier is
    /// cleared. With isShowPopup false it levels up silently, as ArchivementBundle.Init does at
    /// startup.
    /// </summary>
    public void OnCheck(ARCHIVEMENT id, bool isShowPopup = true)
    {
        var archive = GetArchiveData(id);
        UserRecord record = BundlePackage.userRecord;

        bool isUpdate = false;
        switch (id)
        {
            // 조건 다르게
            case ARCHIVEMENT.OhMyEye:
                // Stores the note accuracy as a whole percentage: a rate of 0.874 becomes 87.
                string noteRate = Mathf.RoundToInt(Judgement.result.noteScore.rate * 100f).ToString();
                if (!int.TryParse(noteRate, out int rate))
                {
                    rate = 0;
                }

                archive.SetProgress(rate);
                break;

            // 특정 값의 연산을 요구하는 업적들
            case ARCHIVEMENT.PointRich:
                // These cases overwrite progress with a total read from the user record instead of
                // adding to it, so repeated checks do not double-count.
                archive.SetProgress(record.GetTotalScoreOfExp());
                break;

            case ARCHIVEMENT.WJStreamer:
                archive.SetProgress(record.GetClearCount(true) + record.GetClearCount(false));
                break;

            case ARCHIVEMENT.WJPlayer:
                archive.SetProgress(record.GetClearCount(false));
                break;

            case ARCHIVEMENT.RhythmGhost:
                archive.SetProgress(record.GetClearCount(true));
                break;

            case ARCHIVEMENT.RankCollector:
                archive.SetProgress(record.GetRankCount(RANK.Hacker));
                break;

            case ARCHIVEMENT.PerfectPlay:
                archive.SetProgress(record.GetRankCount(RANK.Kagae));
                break;

            // 단순 증가 업적
            default:
                // Every other id goes through AddProgress on each call, so each call should match
                // one qualifying event.
                archive.AddProgress();
                break;
        }

        // At most three tiers are paid in one call, matching the most Conditions any entry gets in
        // Init. Reward is added before LevelUp is called, and one popup is queued per tier.
        for (int i = 0; i < 3; i++)
        {
            if (archive.isComplete || !archive.IsClear())
                break;

            gamramStone += archive.Reward;
            archive.LevelUp();
            isUpdate = true;

            if (isShowPopup)
            {
                ArchivementPopup.Instance.ShowPopup(archive);
            }
        }

        // Saves only when a tier was paid, so a progress change alone is not written here.
        if (isUpdate)
        {
            onSave?.Invoke();
        }
    }

    /// <summary>
    /// Only SuperRepeat is affected, and its count restarts at 1; a save is triggered for any id.
    /// </summary>
    public void OnResetArchive(ARCHIVEMENT id)
    {
        if (id == ARCHIVEMENT.SuperRepeat)
        {
            this.GetArchiveData(id).progress = 1;
        }

        onSave?.Invoke();
    }

    public bool isEnoughStone(int amount)
    {
        return gamramStone >= amount;
    }

    /// <summary>
    /// Returns false and leaves the balance untouched when it is short; on success the new balance
    /// is saved at once. Example: a balance of 300 with a cost of 500 fails, while a cost of 200
    /// leaves 100.
    /// </summary>
    public bool UseStone(int amount)
    {
        if (gamramStone < amount)
            return false;

        gamramStone -= amount;
        onSave?.Invoke();

        return true;
    }

    /// <summary>
    /// Runs once per save data. It replaces the stone balance with the sum of GetClearStone over
    /// all entries, so stones spent or earned in other ways are not kept. It does not save;
    /// ArchivementBundle.Init saves right after calling it.
    /// </summary>
    public void RollbackStone()
    {
        if (isStoneRollback)
            return;

        isStoneRollback = true;

        gamramStone = save.Select(archive => archive.GetClearStone()).Sum();
        Debug.Log("ROLLBACK : " + gamramStone);
    }

    /// <summary>
    /// Keeps only the latest pair of callbacks; a second call replaces the first rather than adding
    /// to it.
    /// </summary>
    void IBundle.RegisterEvent(Action save, Action load)
    {
        this.onSave = save;
        this.onLoad = load;
    }

    /// <summary>
    /// Lets code outside the class trigger the registered save callback.
    /// </summary>
    public void Save()
    {
        onSave?.Invoke();
    }
}
