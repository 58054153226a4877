/*
 * Central place for music folder paths, storage key names and save file names, all kept as static
 * fields that can be reassigned.
 */
using UnityEngine;

public static class Paths
{
    /// <summary>
    /// Built once from Application.dataPath; GetMusicFilePath("A", "b", "txt") yields rootMusicPath
    /// + "/A/b.txt".
    /// </summary>
    public static string rootMusicPath = Application.dataPath + "/Music";

    public static string GetMusicFolderPath(string directory)
    {
        return rootMusicPath + "/" + directory;
    }
    public static string GetMusicFilePath(string directory, string fileName, string extention)
    {
        return GetMusicFolderPath(directory) + "/" + fileName + "." + extention;
    }

    public static string KEY_SAVE_CLOSET = "USER_CLOSET";
    public static string KEY_SAVE_STORY = "USER_STORY";
    public static string KEY_SAVE_RECORD = "USER_RECORD";
    public static string KEY_SAVE_ARCHIVEMENT = "USER_ARCHIVEMENT";
    public static string KEY_SAVE_SETTING = "USER_SETTING";
    public static string KEY_SAVE_USER = "USER_INFO";

    public static string SAVE_RECORD = "UserRecord.lordetra";
    public static string SAVE_CLOSET = "UserCloset.lordetra";
    public static string SAVE_STORY = "Story.lordetra";
    public static string SAVE_ARCHIVE = "Archivement.lordetra";
    public static string SAVE_SETTING = "Setting.lordetra";
    public static string SAVE_USER = "User.lordetra";

    /// <summary>
    /// SaveBundle puts this folder under Application.dataPath when importing old save files, but
    /// under its parent folder when exporting.
    /// </summary>
    public static string FOLDER_SAVE_DATA = "SaveData";
}
