// The assets (ScriptableObjects) that the game's scenes point at, and the audio mixer that it loads
// from Resources: one instance each per run, as Unity keeps an asset loaded across scenes. Art is
// blank: sprites are 1x1 placeholders named as the game looks them up.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Static holder of the seven shared bundles. Each field stays null until Create runs, and
/// BuildDataLoad and BuildEditor hand these same instances to their packages, so both scenes work
/// on one set of objects.
/// </summary>
public static class GameAssets
{
    public static ResourceBundle resource;
    public static SettingBundle setting;
    public static ClosetBundle closet;
    public static ArchivementBundle archivement;
    public static UserRecordBundle userRecord;
    public static StoryBundle story;
    public static UserBundle user;

    /// <summary>
    /// Each call replaces all seven bundles, so a second call drops whatever the earlier instances
    /// held. It reads the Story folder under Application.dataPath, where Directory.GetFiles throws
    /// if that folder is missing, and the story assets keep the order GetFiles returns.
    /// </summary>
    public static void Create()
    {
        resource = ScriptableObject.CreateInstance<ResourceBundle>();
        setting = ScriptableObject.CreateInstance<SettingBundle>();
        closet = ScriptableObject.CreateInstance<ClosetBundle>();
        archivement = ScriptableObject.CreateInstance<ArchivementBundle>();
        userRecord = ScriptableObject.CreateInstance<UserRecordBundle>();
        story = ScriptableObject.CreateInstance<StoryBundle>();
        user = ScriptableObject.CreateInstance<UserBundle>();

        // Resources/Mixer: its exposed parameters are the volumes that Setting sets
        Resources.Register("Mixer", new AudioMixer(new[] { "Master", "BGM", "HIT", "SE", "Voice" }) { name = "Mixer" });

        // 스토리 CSV (intro 와 멤버별), 멤버 그림과 목소리 (<key>01, <key>09)
        story.storys = Directory.GetFiles(Path.Combine(Application.dataPath, "Story"), "*.csv")
            .Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        // One key per STORY_CATEGORY value from 0 up to and including the category the range
        // names. If that value were 5, the range is 0..5 and gives six keys. Each key is used once
        // for a character sprite (key + "01") and once for a voice (key + "09").
        var members = Enumerable.Range(0, (int)STORY_CATEGORY.WAKGOOD + 1).Select(i => ((STORY_CATEGORY)i).ToKey()).ToArray();

        // Card sprite names as they stand; their order here is the order of the cardSprites array.
        string[] cards = { "break", "tree", "noobpro", "trueeye", "falseeye", "penchi", "snail", "tool", "bmw", "wakcho", "subscribe", "water", "gomem", "pop", "thief", "drops" };
        // cardFrames and cardTypeColors come from the same CARD_TYPE names, so both have one entry
        // per name and match by index. archiveFrames takes the first Count names in value order,
        // which leaves out Count and any later name. icons joins a prefix to the lowercased name,
        // so a HIT_ID name X becomes "hit_x". voices holds a01..a06 first, then one clip per
        // member key, so member n's voice sits at index 6 + n.
        resource
            .Set("backgrounds", Blanks("b00", "b01", "b02"))
            .Set("characters", Blanks(members.Select(k => k + "01").ToArray()))
            .Set("cardSprites", Blanks(cards))
            .Set("cardFrames", Blanks(Enum.GetNames(typeof(CARD_TYPE))))
            .Set("cardTypeColors", Enum.GetNames(typeof(CARD_TYPE)).Select(_ => Color.white).ToArray())
            .Set("modeSprites", Enumerable.Range(0, (int)MODE.None).Select(_ => new ResourceBundle.ModeSprite
            {
                normalOff = Blank("normalOff"), normalOn = Blank("normalOn"), plusOff = Blank("plusOff"), plusOn = Blank("plusOn"),
            }).ToArray())
            .Set("archiveFrames", Blanks(Enum.GetNames(typeof(Lordetra.Archive.ARCHIVE_RANK)).Take((int)Lordetra.Archive.ARCHIVE_RANK.Count).ToArray()))
            .Set("archiveSprites", Blanks(Enum.GetNames(typeof(ARCHIVEMENT)).Select(n => n.ToLower()).ToArray()))
            .Set("icons", Blanks(new[] { ("icon", typeof(ICON_ID)), ("hit", typeof(HIT_ID)), ("skin", typeof(SKIN_ID)) }
                .SelectMany(t => Enum.GetNames(t.Item2).Select(n => t.Item1 + "_" + n.ToLower())).ToArray()))
            .Set("voices", Enumerable.Range(1, 6).Select(i => Clip("a0" + i)).Concat(members.Select(k => Clip(k + "09"))).ToArray()) // 결과 코멘트 (등급별), 멤버
            .Set("gearBundles", Enumerable.Range(0, (int)SKIN_ID.MAX).Select(i => Gear((SKIN_ID)i)).ToArray());
    }

    /// <summary>
    /// A skin's gear: the GearBack prefab with its four judge lines, the GearBase prefab with its
    /// four lane buttons, note sprites per lane and the skin's voices.
    /// </summary>
    static GearBundle Gear(SKIN_ID id)
    {
        var back = GameObject.CreatePrefab("GearBack_" + id).AddComponent<GearBack>();
        back.Set("judgeLines", Enumerable.Range(0, 4).Select(i =>
        {
            var line = new GameObject("JudgeLine" + i).AddComponent<JudgeLine>();
            // With worldPositionStays false, the localPosition set next is relative to back, so
            // IndexToLocalX(i) alone places lane i.
            line.transform.SetParent(back.transform, false);
            line.transform.localPosition = new Vector3(GearBack.IndexToLocalX(i), 0, 0);
            // Set must hand back the line, since that returned value is what the judgeLines array
            // holds.
            return line.Set("index", i);
        }).ToArray());

        var gearBase = GameObject.CreatePrefab("GearBase_" + id).AddComponent<GearBase>();
        gearBase.Set("gearButtons", Enumerable.Range(0, 4).Select(i =>
        {
            var button = new GameObject("GearButton" + i).AddComponent<UnityEngine.UI.Toggle>();
            button.transform.SetParent(gearBase.transform, false);
            return button;
        }).ToArray());

        // The lowercased skin name prefixes every sprite and clip name; a skin X gives
        // "x_note0".."x_note3" for its single notes.
        string name = id.ToString().ToLower();
        return new GearBundle
        {
            gearID = id,
            gearBasement = back,
            gearBase = gearBase,
            previewLine = Blank(name + "_line"),
            previewCharacter = Blank(name + "_character"),
            judgeBarNormal = Blank(name + "_judge"),
            judgeBarCircle = Blank(name + "_judgeC"),
            singleNote = Blanks(Lanes(name + "_note")),
            longNote = Blanks(Lanes(name + "_long")),
            singleNoteC = Blanks(Lanes(name + "_noteC")),
            longNoteC = Blanks(Lanes(name + "_longC")),
            audio = new GearBundle.GearAudio
            {
                equip = Clip(name + "_equip"),
                fullCombo = Clip(name + "_fullcombo"),
                gameOver = new[] { Clip(name + "_gameover") },
            },
        };
    }

    static string[] Lanes(string name) => Enumerable.Range(0, 4).Select(i => name + i).ToArray();

    /// <summary>
    /// One-second mono clip: 44100 samples at 44100 Hz, not streamed.
    /// </summary>
    public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    public static Sprite Blank(string name)
    {
        // A 1x1 texture, with the rect covering all of it and a centre pivot. The name is set
        // afterwards because Sprite.Create takes none.
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static Sprite[] Blanks(params string[] names) => names.Select(Blank).ToArray();
}
