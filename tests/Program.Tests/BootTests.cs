/*
 * Tests of the boot path and the save bundles through the GameTest harness. Each test first
 * arranges files under dataPath or PlayerPrefs, then boots or loads a scene. The checks cover: the
 * library scan of Music folders including hidden audio files; encrypted saves under each key;
 * import from a SaveData folder; the version check against the client files; the launcher hand-off
 * when the server is newer; and a round trip through UserBundle and UserRecordBundle.
 */
using System.IO;
using System.Linq;
using DALTENIA.Version;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    /// <summary>
    /// The six PlayerPrefs keys that hold saves. Every test that checks storage iterates this list.
    /// </summary>
    static readonly string[] saveKeys = { "USER_CLOSET", "USER_STORY", "USER_RECORD", "USER_ARCHIVEMENT", "USER_SETTING", "USER_INFO" };

    [Fact]
    public void BootLoadsLibraryAndSavesThenTitle()
    {
        // 히든 곡 파일 : 대문자, 2번부터
        var sample = Path.Combine(dataPath, "Music", "Sample01");
        File.Copy(Path.Combine(sample, "Sample01.ogg"), Path.Combine(sample, "Sample01_Hidden2.ogg"));
        Boot("Title");
        // The scan yields two hidden entries for the song, and the copied file lands at index 1.
        var hidden = BundlePackage.allBundles.First(b => b.rootFileName == "Sample01").hidden;
        Assert.Equal(2, hidden.Length);
        Assert.EndsWith("Sample01_Hidden2.ogg", hidden[1].audioUrl);

        var names = BundlePackage.allBundles.Select(b => b.rootFileName).ToArray();
        // The library has as many bundles as there are Music directories, and the first entry is
        // the random one.
        Assert.Equal(Directory.GetDirectories(Path.Combine(dataPath, "Music")).Length, names.Length);
        Assert.Contains("Only You", names);
        Assert.True(BundlePackage.allBundles.First().isRandom);
        Assert.Equal(4, BundlePackage.allBundles.First(b => b.rootFileName == "Sample01").ActiveModes.Length);
        // 옷장은 처음 바뀔 때 저장된다 (ClosetBundle.Load)
        foreach (var key in saveKeys.Where(k => k != "USER_CLOSET"))
        {
            var saved = PlayerPrefs.GetString(key);
            // No raw brace in the stored string, but a JSON object after decrypting: each key is
            // stored encrypted.
            Assert.DoesNotContain("{", saved);
            Assert.StartsWith("{", CryptManager.Decrypt(saved).Trim());
        }
        Assert.NotNull(BundlePackage.user.UserID);
    }

    [Fact]
    public void BingoSongAlreadyGiftedGoesToTitle()
    {
        var from = Path.Combine(dataPath, "Music", "Sample02");
        // A copy of Sample02 renamed to BINGO, with GIFT_BINGO already set. The test passes if
        // Boot still reaches the Title scene.
        var to = Path.Combine(dataPath, "Music", "BINGO");
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file).Replace("Sample02", "BINGO")));
        PlayerPrefs.SetInt("GIFT_BINGO", 1);

        Boot("Title");
    }

    [Fact]
    public void SaveFileInSaveDataIsImported()
    {
        var user = new User();
        user.UserName = "가져온 유저";
        var folder = Path.Combine(dataPath, "SaveData");
        Directory.CreateDirectory(folder);
        // The import file is written encrypted with the same CryptManager as the PlayerPrefs
        // values.
        File.WriteAllText(Path.Combine(folder, "User.lordetra"), CryptManager.Encrypt(JsonUtility.ToJson(user)));

        Boot();

        Assert.Equal("가져온 유저", BundlePackage.user.UserName);
        // After the import the SaveData folder is gone, the imported name is in USER_INFO, and
        // every save key exists, USER_CLOSET included.
        Assert.False(Directory.Exists(folder));
        Assert.Contains("가져온 유저", CryptManager.Decrypt(PlayerPrefs.GetString("USER_INFO")));
        Assert.All(saveKeys, key => Assert.True(PlayerPrefs.HasKey(key)));
    }

    [Fact]
    public void VersionCheckResetsMusicWithoutClientInfoAndFlagsNewerServer()
    {
        // With ClientInfo.txt deleted, Init with server version 0 returns false, empties the music
        // folder and writes ClientInfo.txt again.
        File.Delete(Path.Combine(dataPath, "ClientInfo.txt"));
        var version = new GameObject("Version").AddComponent<VersionBundle>();

        Assert.False(version.Init(new VersionData { versionClient = 0 }));
        Assert.Empty(Directory.GetDirectories(Paths.rootMusicPath));
        Assert.True(File.Exists(Path.Combine(dataPath, "ClientInfo.txt")));

        // 예전 버전 파일이 있으면 음악과 함께 받은 번들 기록도 초기화 : 다시 받음
        var server = new VersionData { versionClient = 0, patchList = { new Patch { bundleName = "Music1", bundleVersion = 1 } } };
        version.Init(server);
        Assert.Single(version.GetPatchList());
        // ApplyUpdate records the bundle version, so the next patch list is empty.
        version.ApplyUpdate();
        Assert.Empty(version.GetPatchList());
        File.WriteAllText(Path.Combine(dataPath, "ClientVersion.txt"), "1");
        version.Init(server);
        Assert.Single(version.GetPatchList());

        // A newer server client version makes Init return true and writes "0" to the flag file.
        Assert.True(version.Init(new VersionData { versionClient = 2 }));
        Assert.Equal("0", File.ReadAllText(VersionBundle.flagPath));
    }

    [Fact]
    public void NewerServerClientStartsLauncherAndQuits()
    {
        // 런처 대역은 플레이어 빌드가 데이터 폴더 옆에 둔다
        var launcher = Path.Combine(Path.GetDirectoryName(dataPath), "DALTENIA_Update");
        Directory.CreateDirectory(launcher);
        // The launcher is copied from the test output folder to a folder beside the data path.
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "DALTENIA_Update", "DALTENIA_Launcher.exe"), Path.Combine(launcher, "DALTENIA_Launcher.exe"));
        // Game.serverVersion is process-wide, so the finally block puts it back to 1 for the tests
        // that follow.
        Game.serverVersion = 2;
        try
        {
            SceneManager.LoadScene("DataLoad");
            // The scene is expected to request a quit within two seconds. The library is never
            // loaded, so allBundles stays null.
            RunUntil(() => Application.isQuitting, 2f);
        }
        finally
        {
            Game.serverVersion = 1;
        }
        Assert.Null(BundlePackage.allBundles);
    }

    [Fact]
    public void SaveRoundTripKeepsEveryField()
    {
        Boot();
        var user = BundlePackage.user;
        user.UserName = "라운드";
        user.UserSpeed = 3.5f;
        user.SyncOffset = -7;
        user.NoteOffset = 4;
        user.BeatSnap = 8;
        // Each kind of field is set: settings, a bought skin, a tutorial mark, a high score and a
        // favorite.
        user.BuyItem(SKIN_ID.LILPA, true);
        user.IsTutorial(TUTORIAL.Shop);
        BundlePackage.userRecord.OnRecord(new Lordetra.UserRecord.ScoreBase(RANK.Pro) { noteScore = { score = 1234, rate = 90.5f } },
            BundlePackage.allBundles[1], true, true);
        BundlePackage.userRecord.SwitchFavority("Sample01");

        // New bundle instances read the two keys back, proving the setters and calls above saved
        // without an explicit save call.
        var userBundle = ScriptableObject.CreateInstance<UserBundle>();
        userBundle.Init("USER_INFO", "User.lordetra");
        var recordBundle = ScriptableObject.CreateInstance<UserRecordBundle>();
        recordBundle.Init("USER_RECORD", "UserRecord.lordetra");

        var loaded = userBundle.value;
        Assert.Equal((user.UserID, "라운드", 3.5f, -7, 4, 8), (loaded.UserID, loaded.UserName, loaded.UserSpeed, loaded.SyncOffset, loaded.NoteOffset, loaded.BeatSnap));
        Assert.True(loaded.IsHaveItem(SKIN_ID.LILPA));
        Assert.True(loaded.IsTutorial(TUTORIAL.Shop));
        var high = recordBundle.value.GetHighScore(BundlePackage.allBundles[1], true);
        // One recorded clear gives clearCount 1 along with the rank, score and rate.
        Assert.Equal((RANK.Pro, 1234, 90.5f, 1), (high.rank, high.noteScore.score, high.noteScore.rate, high.clearCount));
        Assert.True(recordBundle.value.IsFavority("Sample01"));

        // 읽지 못하는 저장은 기본값으로 덮이기 전에 따로 보관 (처음 시작에는 보관할 것이 없음)
        Assert.False(PlayerPrefs.HasKey("USER_CLOSET_BACKUP"));
        // An unreadable string under USER_INFO is copied to USER_INFO_BACKUP when Init falls back
        // to defaults.
        PlayerPrefs.SetString("USER_INFO", "깨진 저장");
        userBundle.Init("USER_INFO", "User.lordetra");
        Assert.Equal("깨진 저장", PlayerPrefs.GetString("USER_INFO_BACKUP"));
    }
}
