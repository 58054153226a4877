// The assets (ScriptableObjects) that the game's scenes point at: one instance each per run, as
// Unity keeps an asset loaded across scenes. Art is blank: sprites are 1x1 placeholders named as
// the game looks them up.
using System;
using System.Linq;
using UnityEngine;

public static class GameAssets
{
    public static ResourceBundle resource;
    public static SettingBundle setting;
    public static ClosetBundle closet;
    public static ArchivementBundle archivement;
    public static UserRecordBundle userRecord;
    public static StoryBundle story;
    public static UserBundle user;

    public static void Create()
    {
        resource = ScriptableObject.CreateInstance<ResourceBundle>();
        setting = ScriptableObject.CreateInstance<SettingBundle>();
        closet = ScriptableObject.CreateInstance<ClosetBundle>();
        archivement = ScriptableObject.CreateInstance<ArchivementBundle>();
        userRecord = ScriptableObject.CreateInstance<UserRecordBundle>();
        story = ScriptableObject.CreateInstance<StoryBundle>();
        user = ScriptableObject.CreateInstance<UserBundle>();

        string[] cards = { "break", "tree", "noobpro", "trueeye", "falseeye", "penchi", "snail", "tool", "bmw", "wakcho", "subscribe", "water", "gomem", "pop", "thief", "drops" };
        resource
            .Set("backgrounds", Blanks("b00", "b01", "b02"))
            .Set("cardSprites", Blanks(cards))
            .Set("cardFrames", Blanks(Enum.GetNames(typeof(CARD_TYPE))))
            .Set("cardTypeColors", Enum.GetNames(typeof(CARD_TYPE)).Select(_ => Color.white).ToArray())
            .Set("modeSprites", Enumerable.Range(0, (int)MODE.None).Select(_ => new ResourceBundle.ModeSprite
            {
                normalOff = Blank("normalOff"), normalOn = Blank("normalOn"), plusOff = Blank("plusOff"), plusOn = Blank("plusOn"),
            }).ToArray())
            .Set("archiveFrames", Blanks(Enum.GetNames(typeof(Lordetra.Archive.ARCHIVE_RANK)).Take((int)Lordetra.Archive.ARCHIVE_RANK.Count).ToArray()))
            .Set("archiveSprites", Blanks(Enum.GetNames(typeof(ARCHIVEMENT)).Select(n => n.ToLower()).ToArray()))
            .Set("icons", Blanks(Enum.GetNames(typeof(ICON_ID)).Select(n => "icon_" + n.ToLower()).ToArray()))
            .Set("gearBundles", Enumerable.Range(0, (int)SKIN_ID.MAX).Select(i => new GearBundle { gearID = (SKIN_ID)i }).ToArray());
    }

    public static Sprite Blank(string name)
    {
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static Sprite[] Blanks(params string[] names) => names.Select(Blank).ToArray();
}
