/*
 * Wraps loaded songs for the selection screen, runs the chart editor's save and load flow, and
 * scans the music folder on disk to build playable bundles. MainMusicBundle forwards reads to a
 * PlayMusicBundle, and MainMusicBundleAlone pins the wrapped bundle to one mode so each chart can
 * be its own list entry. EditMusicBundle chains popups: an unsaved-changes prompt can route
 * through SaveSheet before a new or loaded sheet replaces the current one. MusicDB reads each
 * folder's files, decrypting the .info and .txt JSON through CryptManager and loading images and
 * audio with UnityWebRequest, and passes results back through callbacks because its loaders are
 * async void.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class MainMusicBundle
{
    /// <summary>
    /// Threshold for halving the reported tempo: a stored bpm of 240 is shown as 120, while 230
    /// itself is returned unchanged.
    /// </summary>
    public static readonly int MAX_BPM = 230;

    /// <summary>
    /// Every property of this class reads through this reference, so the wrapper holds no song data
    /// of its own.
    /// </summary>
    protected PlayMusicBundle bundle;

    public string rootFileName
    {
        get { return bundle.rootFileName; }
    }
    public string title
    {
        get { return bundle.info.title; }
    }
    public string artist
    {
        get { return bundle.info.artist; }
    }
    public string url
    {
        get { return bundle.info.url; }
    }
    public string previewUrl
    {
        get { return bundle.previewUrl; }
    }
    public bool isRandom
    {
        get { return bundle.isRandom; }
    }
    public float bpm
    {
        get
        {
            if(bundle.info.bpm > MAX_BPM)
            {
                return (float)bundle.info.bpm / 2;
            }
            else
            {
                return bundle.info.bpm;
            }
        }
    }
    public int time
    {
        get { return bundle.info.time; }
    }
    public string made
    {
        get { return bundle.info.version; }
    }
    public bool isStory
    {
        // True for every story category except DontShow.
        get { return bundle.info.storyCategory != global::STORY_CATEGORY.DontShow; }
    }

    public Sprite album
    {
        get { return bundle.album; }
    }
    public virtual MODE mode
    {
        get { return bundle.mode; }
    }
    public virtual PlayMusicBundle Bundle
    {
        get
        {
            return bundle;
        }
    }

    public MainMusicBundle(PlayMusicBundle bundle)
    {
        this.bundle = bundle;
    }

    public virtual bool ContainsMode(MODE mode)
    {
        return bundle.ActiveModes.Contains(mode);
    }
    public virtual bool ChangeMode(bool isLeft)
    {
        return bundle.ChangeMode(isLeft);
    }
    public virtual bool ChangeMode(MODE mode)
    {
        return bundle.ChangeMode(mode);
    }
    /// <summary>
    /// Matches by root file name only, so two entries for different modes of the same song compare
    /// equal here.
    /// </summary>
    public virtual bool Predicate(MainMusicBundle target)
    {
        return rootFileName == target.rootFileName;
    }
    public virtual bool Predicate(Lordetra.UserRecord.LastSelectedMusic target)
    {
        return rootFileName == target.musicName;
    }
}
/// <summary>
/// Presents a single chart mode of a song as its own entry; mode switching is disabled and equality
/// also compares mode.
/// </summary>
public class MainMusicBundleAlone : MainMusicBundle
{
    private MODE aloneMode;
    public override MODE mode
    {
        get { return aloneMode; }
    }
    /// <summary>
    /// Switches the wrapped bundle back to aloneMode on every read, so whatever mode it was left in
    /// elsewhere, the caller gets it in this entry's mode.
    /// </summary>
    public override PlayMusicBundle Bundle
    {
        get
        {
            bundle.ChangeMode(aloneMode);
            return bundle;
        }
    }
    public int Level { get; }
    public int LevelMode { get; }

    public MainMusicBundleAlone(PlayMusicBundle bundle, MODE mode) : base(bundle)
    {
        aloneMode = mode;
        // The mode is switched first so that bundle.sheet, read on the next line, is taken after
        // the switch.
        bundle.ChangeMode(mode);
        Level = bundle.sheet.level;
        // Shifting left by 2 multiplies the mode's numeric value by 4, e.g. a mode value of 3
        // gives 12.
        LevelMode = (int)mode << 2;
    }

    public override bool ContainsMode(MODE mode)
    {
        return aloneMode == mode;
    }
    /// <summary>
    /// Always refuses and leaves the mode unchanged, because this entry stands for one fixed mode.
    /// </summary>
    public override bool ChangeMode(bool isLeft)
    {
        return false;
    }
    public override bool ChangeMode(MODE mode)
    {
        return false;
    }
    /// <summary>
    /// Against another single-mode entry both name and mode must match; against a plain wrapper
    /// only the name is compared.
    /// </summary>
    public override bool Predicate(MainMusicBundle target)
    {
        MainMusicBundleAlone aloneTarget = target as MainMusicBundleAlone;
        if (aloneTarget != null)
        {
            return rootFileName == aloneTarget.rootFileName &&
                mode == aloneTarget.mode;
        }
        else
        {
            return rootFileName == target.rootFileName;
        }
    }
    /// <summary>
    /// A remembered selection restores to this entry only when its mode also matches, so other
    /// modes of the same song are not picked.
    /// </summary>
    public override bool Predicate(Lordetra.UserRecord.LastSelectedMusic target)
    {
        return rootFileName == target.musicName && aloneMode == target.mode;
    }
}
/// <summary>
/// Editor-side bundle: it is built with an empty MusicPack and a fresh MusicSheet, and keeps the
/// audio clip handed in by LoadEditBundle.
/// </summary>
public class EditMusicBundle : MusicBundle
{
    public EditMusicBundle(string folder, string rootFileName, MusicInfo info, AudioClip audioClip) :
        base(folder, rootFileName, new MusicBundle.MusicPack(string.Empty, string.Empty), info)
    {
        this.audioClip = audioClip;
        sheet = new MusicSheet();
    }

    /// <summary>
    /// Serializes info as indented JSON, encrypts it and overwrites the info file (append is
    /// false); LoadJsonFile reverses these steps.
    /// </summary>
    private void SaveMusicInfo()
    {        
        using (StreamWriter writer = new StreamWriter(Paths.GetMusicFilePath(folder, rootFileName, "info"), false))
        {
            string encryptFile = JsonUtility.ToJson(info, true);
            encryptFile = CryptManager.Encrypt(encryptFile);
            writer.Write(encryptFile);
        }
    }

    /// <summary>
    /// With unsaved changes a three-button popup appears: index 0 saves first, 1 discards and
    /// creates, 2 cancels; without changes the sheet is reset right away.
    /// </summary>
    public void CreateNewSheet()
    {
        if (sheet.IsChange)
        {
            Popup.Instance.Show("새로 만들기\n변경 내용을 저장하시겠습니까?", "저장", "저장 안 함", "취소", (int index) =>
            {
                switch (index)
                {
                    case 0:
                        // If validation fails or the save-as dialog is cancelled, isSave is false
                        // and the current edits are kept instead of being replaced.
                        SaveSheet((bool isSave) =>
                        {
                            if (isSave)
                            {
                                CreateNewSheetHandler();
                            }
                            return;
                        });
                        return;
                    case 1:
                        CreateNewSheetHandler();
                        return;
                    case 2:
                        return;
                }
            });
            return;
        }
        CreateNewSheetHandler();
    }

    /// <summary>
    /// Resets the sheet, then rebuilds the info panel and the generator so both show the empty
    /// sheet.
    /// </summary>
    private void CreateNewSheetHandler()
    {
        sheet.NewSheet();
        EditInfoUI.Instance.Setup(this);
        EditGenerator.Instance.SetupGenerator(this);
        SystemPopup.Instance.Show("파일을 새로 만들었습니다.");
    }

    /// <summary>
    /// Opens the info dialog and writes the info file only on confirm; for an existing song it also
    /// refreshes the generator and panel. onEnd runs whether the dialog was confirmed or cancelled.
    /// </summary>
    public void ChangeMusicInfo(bool isNew, Action onEnd = null)
    {
        EditMusicInfo.Instance.Show(isNew, this, (bool isConfirm) =>
        {
            if (isConfirm)
            {
                SaveMusicInfo();
                if (!isNew)
                {
                    EditGenerator.Instance.UpdateGenerator();
                    EditInfoUI.Instance.Setup(this);
                    SystemPopup.Instance.Show("기본 정보를 성공적으로 변경했습니다.");
                }
            }
            onEnd?.Invoke();
            return;
        });
    }

    /// <summary>
    /// Checks run in order and each failure shows a popup and reports false; a sheet that has never
    /// been named goes on to the save-as dialog instead of saving in place.
    /// </summary>
    public void SaveSheet(Action<bool> onEndSave = null)
    {
        if(string.IsNullOrEmpty(sheet.Maker))
        {
            Popup.Instance.Show("저장 실패\n제작자 이름이 비었습니다.");
            onEndSave?.Invoke(false);
            return;
        }
        // Minsu mode needs a level above 15 and every other mode at most 15: a Normal sheet at
        // level 16 and a Minsu sheet at level 15 are both rejected.
        if(sheet.mode != MODE.Minsu && sheet.level > 15)
        {
            Popup.Instance.Show("저장 실패\n일반 난이도의 레벨은\n민수가 될 수 없습니다.");
            onEndSave?.Invoke(false);
            return;
        }
        if (sheet.mode == MODE.Minsu && sheet.level <= 15)
        {
            Popup.Instance.Show("저장 실패\n민수 난이도의 레벨을\n민수1~민수5로 설정해주세요.");
            onEndSave?.Invoke(false);
            return;
        }
        if (sheet.notes.Length == 0)
        {
            Popup.Instance.Show("저장 실패\n노트 정보가 없습니다.");
            onEndSave?.Invoke(false);
            return;
        }
        // The callback is passed along so the caller's continuation still fires once the save-as
        // dialog finishes.
        if(string.IsNullOrEmpty(sheet.fileName))
        {
            AnotherSaveSheet(onEndSave);
            return;
        }
        sheet.Save(folder);
        EditInfoUI.Instance.Setup(this);
        SystemPopup.Instance.Show("파일 저장 완료");
        onEndSave?.Invoke(true);
    }
    /// <summary>
    /// Checks the maker name and note count, then asks for a file name; the mode and level rules
    /// are applied in SaveSheet.
    /// </summary>
    public void AnotherSaveSheet(Action<bool> onEndSave = null)
    {
        if (string.IsNullOrEmpty(sheet.Maker))
        {
            Popup.Instance.Show("저장 실패\n제작자 이름이 비었습니다.");
            onEndSave?.Invoke(false);
            return;
        }
        if (sheet.notes.Length == 0)
        {
            Popup.Instance.Show("저장 실패\n노트 정보가 없습니다.");
            onEndSave?.Invoke(false);
            return;
        }
        // Suggested name is the root file name, a space and the mode name, e.g. "Song Hard".
        string filename = string.Format("{0} {1}", rootFileName, sheet.mode);
        EditDirectory.Instance.Open("다른 이름으로 저장", "저장", folder, filename, EditDirectory.TYPE.Save,
            EditDirectory.EXTENTION.File, true, (string fileName) =>
            {
                // An empty name means the dialog was dismissed, so nothing is written and false is
                // reported.
                if (string.IsNullOrEmpty(fileName))
                {
                    onEndSave?.Invoke(false);
                    return;
                }
                // The chosen name is stored on the sheet so later plain saves from SaveSheet reuse
                // it.
                sheet.ChangeFileName(fileName);
                sheet.Save(folder);
                EditInfoUI.Instance.Setup(this);
                SystemPopup.Instance.Show("파일 저장 완료");
                onEndSave?.Invoke(true);
            });
    }

    /// <summary>
    /// Same save-first prompt as CreateNewSheet; a failed or cancelled save leaves the current
    /// sheet open.
    /// </summary>
    public void LoadSheet(Action<bool> onLoad = null)
    {
        if(sheet.IsChange)
        {
            Popup.Instance.Show("파일 열기\n변경 내용을 저장하시겠습니까?", "저장", "저장 안 함", "취소", (int index) =>
            {
                switch (index)
                {
                    case 0:
                        SaveSheet((bool isSave) =>
                        {
                            if (isSave)
                            {
                                LoadSheetHandler(onLoad);
                            }
                            return;
                        });
                        return;
                    case 1:
                        LoadSheetHandler(onLoad);
                        return;
                    case 2:
                        return;
                }
            });
            return;
        }
        LoadSheetHandler(onLoad);
    }
    /// <summary>
    /// Opens the file picker on the song folder; an empty name or a failed sheet.Load reports
    /// false, and only a successful load refreshes the panel and generator.
    /// </summary>
    private void LoadSheetHandler(Action<bool> onLoad = null)
    {
        EditDirectory.Instance.Open("불러오기", "열기", folder, EditDirectory.TYPE.Load,
            EditDirectory.EXTENTION.File, true,
            (string fileName) =>
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    onLoad?.Invoke(false);
                    return;
                }
                if (sheet.Load(folder, fileName))
                {
                    SystemPopup.Instance.Show("파일 열기 완료");
                    EditInfoUI.Instance.Setup(this);
                    EditGenerator.Instance.SetupGenerator(this);
                    onLoad?.Invoke(true);
                    return;
                }
                onLoad?.Invoke(false);
            });
    }
}
/// <summary>
/// A song's root file name together with the modes whose sheet level fell inside the requested
/// range.
/// </summary>
public class RandomMusicBundle
{
    public string rootFileName;
    public MODE[] mode;

    public RandomMusicBundle(string rootFileName, MODE[] mode)
    {
        this.rootFileName = rootFileName;
        this.mode = mode;
    }
}
public static class BundleHandler
{
    /// <summary>
    /// Bounds are inclusive: with min 5 and max 10, sheets at levels 4, 7 and 10 yield the modes of
    /// the 7 and 10 sheets. Bundles flagged isRandom and songs with no matching sheet are left out.
    /// </summary>
    public static List<RandomMusicBundle> Extract(PlayMusicBundle[] allBundles, int minLevel, int maxLevel)
    {
        List<RandomMusicBundle> randomList = new List<RandomMusicBundle>();
        foreach (var bundle in allBundles)
        {
            if (!bundle.isRandom)
            {
                List<MODE> tempMode = new List<MODE>();
                foreach (var sheet in bundle.MusicSheets)
                {
                    if (minLevel <= sheet.level && sheet.level <= maxLevel)
                    {
                        tempMode.Add(sheet.mode);
                    }
                }
                if (tempMode.Count > 0)
                {
                    randomList.Add(new RandomMusicBundle(bundle.rootFileName, tempMode.ToArray()));
                }
            }
        }
        return randomList;
    }
}

public class MusicDB : MonoBehaviour
{
    /// <summary>
    /// Makes sure the root music folder exists before any member of MusicDB is first used.
    /// </summary>
    static MusicDB()
    {
        if (!Directory.Exists(Paths.rootMusicPath))
        {
            Directory.CreateDirectory(Paths.rootMusicPath);
        }
    }

    /// <summary>
    /// Deletes the root folder with all contents and recreates it empty, so later scans find no
    /// songs.
    /// </summary>
    public static void ClearMusicFolder()
    {
        if (Directory.Exists(Paths.rootMusicPath))
        {
            Directory.Delete(Paths.rootMusicPath, true);
        }
        Directory.CreateDirectory(Paths.rootMusicPath);
    }
    /// <summary>
    /// Returns bare folder names, not full paths, and only for subfolders that hold at least one
    /// .ogg file.
    /// </summary>
    public static string[] GetFolderNames()
    {
        if (!Directory.Exists(Paths.rootMusicPath))
        {
            Directory.CreateDirectory(Paths.rootMusicPath);
        }
        return Directory.GetDirectories(Paths.rootMusicPath)
            .Where(directory => Directory.GetFiles(directory, "*.ogg").Count() > 0)
            .Select((path) => Path.GetFileName(path)).ToArray();
    }
    /// <summary>
    /// Lists .txt files without their extension, skipping any whose path contains "_$info".
    /// </summary>
    public static string[] GetSheetNames(string folder)
    {
        return Directory.GetFiles(Paths.GetMusicFolderPath(folder), "*.txt")
            .Where(file => !file.Contains("_$info"))
            .Select((path) => Path.GetFileNameWithoutExtension(path)).ToArray();
    }
    /// <summary>
    /// Being async void, the result reaches the caller only through the callback; an empty folder
    /// name yields null. With no matching files the bundle gets a default MusicInfo, a null clip
    /// and an empty root name.
    /// </summary>
    public async static void LoadEditBundle(string folder, Action<EditMusicBundle> callback)
    {
        if (string.IsNullOrEmpty(folder))
        {
            callback?.Invoke(null);
            return;
        }
        string[] paths = Directory.GetFiles(Paths.GetMusicFolderPath(folder));
        MusicInfo info = new MusicInfo();
        AudioClip audio = null;
        string rootFileName = string.Empty;
        foreach (var path in paths)
        {
            switch (Path.GetExtension(path))
            {
                // Info
                case ".info":
                    // Unlike LoadPlaybundles, this test is case-sensitive and looks for "_hidden";
                    // if several files match, the last one enumerated wins.
                    if (!path.Contains("_hidden"))
                        info = LoadJsonFile<MusicInfo>(path);
                    break;
                // Audio
                case ".ogg":
                    if (!path.Contains("_hidden"))
                    {
                        // Awaiting here lets the file loop resume on later frames while the clip
                        // downloads.
                        audio = await LoadAudioHandler(path);
                        rootFileName = Path.GetFileName(path).Replace(".ogg", string.Empty);
                    }
                    break;
            }
        }
        callback?.Invoke(new EditMusicBundle(folder, rootFileName, info, audio));
    }
    /// <summary>
    /// Folders are processed in name order; a bundle is added only when its folder has an info
    /// file, a non-hidden .ogg and at least one sheet. Progress is reported after every folder,
    /// including skipped ones.
    /// </summary>
    public async static void LoadPlaybundles(Action<PlayMusicBundle[]> callback, Action<float, bool> onProgress)
    {
        List<PlayMusicBundle> bundleList = new List<PlayMusicBundle>();

        var folders = GetFolderNames().OrderBy(name => name).ToArray();
        int current = 0;
        // Kept as float so current / max is a fraction, e.g. 3 of 4 folders gives 0.75 with the
        // finished flag still false.
        float max = folders.Length;
        foreach (var folder in folders)
        {
            string[] paths = Directory.GetFiles(Paths.GetMusicFolderPath(folder));

            Sprite sprite = null;
            MusicInfo info = null;
            List<MusicSheet> sheetList = new List<MusicSheet>();
            string audioPath = string.Empty;
            string videoUrl = string.Empty;
            string previewUrl = string.Empty;
            string rootFileName = string.Empty;
            bool isAudio = false;
            foreach (var path in paths)
            {
                switch (Path.GetExtension(path))
                {
                    // Album
                    case ".jpg":
                    case ".jpeg":
                    case ".png":
                        sprite = await LoadSpriteHandler(path);
                        break;
                    // Sheet
                    case ".txt":
                        MusicSheet.SheetData sheet = LoadJsonFile<MusicSheet.SheetData>(path);
                        if (sheet == null)
                        {
                            // Inside the switch, continue moves to the next file, so an unreadable
                            // sheet is simply ignored.
                            continue;
                        }
                        sheetList.Add(new MusicSheet(sheet));
                        break;
                    // Info
                    case ".info":
                        info = LoadJsonFile<MusicInfo>(path);
                        break;
                    // Video
                    case ".mp4":
                        // Both tests ignore case and preview is checked first, so a name
                        // containing both words counts as the preview.
                        if (path.ToLower().Contains("preview"))
                        {
                            previewUrl = path;
                        }
                        else if (!path.ToLower().Contains("hidden"))
                        {
                            videoUrl = path;
                        }
                        break;
                    // Audio
                    case ".ogg":
                        if (!path.ToLower().Contains("hidden"))
                        {
                            isAudio = true;
                            audioPath = path;
                            rootFileName = Path.GetFileName(path).Replace(".ogg", string.Empty);
                        }
                        break;
                }
            }
            // Hidden files are sorted by path before their numbers are read, so the order of
            // assignment is stable.
            var videoFileCollection = paths.Where(path => path.ToLower().Contains("hidden") && Path.GetExtension(path) == ".mp4")
                .OrderBy(path => path);
            var audioFileCollection = paths.Where(path => path.ToLower().Contains("hidden") && Path.GetExtension(path) == ".ogg")
                .OrderBy(path => path);
            int videoCount = videoFileCollection != null ? videoFileCollection.Count() : 0;
            int audioCount = audioFileCollection != null ? audioFileCollection.Count() : 0;
            // Pack count is the larger of the two hidden counts, e.g. 2 hidden videos and 3 hidden
            // audios give 3 packs, each starting with the main video and audio so a missing file
            // falls back to the main one.
            int maxLength = videoCount > audioCount ? videoCount : audioCount;
            MusicBundle.MusicPack[] musicPacks = new MusicBundle.MusicPack[maxLength];
            for(int i = 0; i < musicPacks.Length; i++)
            {
                musicPacks[i] = new MusicBundle.MusicPack(videoUrl, audioPath);
            }
            // 번호가 비거나 건너뛰면 그 자리까지 원곡 팩으로 채움
            MusicBundle.MusicPack Pack(int index)
            {
                if (index >= musicPacks.Length)
                    musicPacks = musicPacks.Concat(Enumerable.Range(0, index + 1 - musicPacks.Length).Select(_ => new MusicBundle.MusicPack(videoUrl, audioPath))).ToArray();
                return musicPacks[Mathf.Max(index, 0)];
            }
            string hiddenTag = "hidden";
            foreach (var path in videoFileCollection)
            {
                // The number is the text between the last "hidden" (any case) and ".mp4":
                // "song_hidden2.mp4" gives "2" and slot 1, while "song_hidden.mp4" has no text
                // between them and keeps slot 0. Non-numeric text makes int.Parse throw.
                int startIndex = path.LastIndexOf(hiddenTag, StringComparison.OrdinalIgnoreCase) + hiddenTag.Length;
                int finalIndex = path.IndexOf(".mp4");
                int index = 0; // 원본은 무조건 0번째이니
                if (startIndex < finalIndex)
                {
                    var substr = path.Substring(startIndex, finalIndex - startIndex);
                    // "hidden1" lands in slot 0 like an unnumbered file, and "hidden0" gives -1,
                    // which Pack clamps to slot 0.
                    index = int.Parse(substr) - 1;
                }
                Pack(index).videoUrl = path;
            }
            foreach (var path in audioFileCollection)
            {
                // Same numbering rule as the videos, so "hiddenN.ogg" and "hiddenN.mp4" fill the
                // same pack.
                int startIndex = path.LastIndexOf(hiddenTag, StringComparison.OrdinalIgnoreCase) + hiddenTag.Length;
                int finalIndex = path.IndexOf(".ogg");
                int index = 0; // 원본은 무조건 0번째이니
                if (startIndex < finalIndex)
                {
                    var substr = path.Substring(startIndex, finalIndex - startIndex);
                    index = int.Parse(substr) - 1;
                }
                Pack(index).audioUrl = path;
            }
            // With no hidden files the bundle receives null rather than an empty array.
            if (musicPacks.Length == 0)
            {
                musicPacks = null;
            }

            if (info != null && isAudio && sheetList.Count > 0)
            {
                // Sheets are ordered by the numeric value of their mode.
                bundleList.Add(new PlayMusicBundle(folder, rootFileName,
                    new MusicBundle.MusicPack(videoUrl, audioPath),
                    info, musicPacks, previewUrl, sprite,
                    sheetList.OrderBy(sheet => (int)sheet.mode).ToArray()));
            }
            current++;
            onProgress(current / max, current >= max);
            info = null;
        }
        callback?.Invoke(bundleList.ToArray());
    }
    /// <summary>
    /// Polls the request, yielding once per pass until done; only a connection error counts as
    /// failure, giving a null sprite.
    /// </summary>
    private async static Task<Sprite> LoadSpriteHandler(string path)
    {
        Sprite sprite = null;

        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(path))
        {
            request.SendWebRequest();
            while (!request.isDone)
            {
                await Task.Yield();
            }
            if (request.result != UnityWebRequest.Result.ConnectionError)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // The sprite covers the whole texture with a centered pivot.
                sprite = Sprite.Create(texture,
                    new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = "Album";
            }
            else
            {
                Debug.Log("이미지 파일이 없습니다!!");
            }
        }

        return sprite;
    }
    /// <summary>
    /// Reads the whole file, trims whitespace, decrypts and parses; the class constraint lets
    /// callers test the result for null.
    /// </summary>
    private static T LoadJsonFile<T>(string path) where T : class
    {
        using (StreamReader reader = new StreamReader(path))
        {
            string decryptFile = reader.ReadToEnd().Trim();
            decryptFile = CryptManager.Decrypt(decryptFile);
            return JsonUtility.FromJson<T>(decryptFile);
        }
    }
    /// <summary>
    /// The callback receives null when the request ends in a connection error.
    /// </summary>
    public async static void LoadAudioClip(string audioPath, Action<AudioClip> callback)
    {
        var clip = await LoadAudioHandler(audioPath);
        callback(clip);
    }
    /// <summary>
    /// Requests the path as OGG Vorbis and polls with Task.Yield like LoadSpriteHandler; a
    /// connection error is logged and returns null.
    /// </summary>
    private async static Task<AudioClip> LoadAudioHandler(string path)
    {
        AudioClip audioClip = null;
        using UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.OGGVORBIS);
        request.SendWebRequest();
        while (!request.isDone)
        {
            await Task.Yield();
        }
        if (request.result != UnityWebRequest.Result.ConnectionError)
        {
            audioClip = DownloadHandlerAudioClip.GetContent(request);
            audioClip.name = "Audio";
        }
        else
        {
            Debug.Log("오디오 파일이 없습니다!! : " + path);
        }
        return audioClip;
    }
}

/// <summary>
/// Serializable skin data set in the inspector: gear visuals, preview and judge bar sprites, note
/// sprite arrays and the skin's sounds.
/// </summary>
[Serializable]
public class GearBundle
{
    [Header("Gear")]
    public SKIN_ID gearID;
    public GearBack gearBasement;
    public GearBase gearBase;

    [Header("Preview")]
    public Sprite previewLine;
    public Sprite previewCharacter;

    [Header("JudgeBar")]
    public Sprite judgeBarNormal;
    public Sprite judgeBarCircle;

    [Header("Note")]
    public Sprite[] singleNote;
    public Sprite[] longNote;
    public Sprite[] singleNoteC;
    public Sprite[] longNoteC;

    [Header("Audio")]
    public GearAudio audio;

    [Serializable]
    public class GearAudio
    {
        public AudioClip equip;
        public AudioClip fullCombo;
        public AudioClip[] gameOver;

        /// <summary>
        /// Selection among the gameOver clips is delegated to the GetRandom extension.
        /// </summary>
        public AudioClip GetGameOver()
        {
            return gameOver.GetRandom();
        }
    }
}
