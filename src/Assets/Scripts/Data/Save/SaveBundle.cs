using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 저장 기능을 관리하는 번들 제네릭
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class SaveBundle<T> : ScriptableObject where T : class, IBundle, new()
{
    #region 인스펙터

    public T value;

    // 아래 두 변수는 초기 한 번만 호출됨

    /// <summary>
    /// 레지스트리 키
    /// </summary>
    protected string key;
    /// <summary>
    /// 이전 버전의 저장 파일 이름
    /// 새 버전이 들어오면 레지스트리에 저장 해준 후, 이전 버전은 삭제함
    /// </summary>
    protected string fileName;

    #endregion

    /// <summary>
    /// 현재 저장된 정보를 파일로 내보냄
    /// </summary>
    public virtual void ExportSaveFile()
    {
        // Reloads from PlayerPrefs first, so the export matches what is stored and not unsaved
        // edits.
        Load();

        // Exports go to SaveData beside the Application.dataPath folder. Init reads SaveData
        // inside it.
        var path = Path.Combine(Path.GetDirectoryName(Application.dataPath), Paths.FOLDER_SAVE_DATA);
        var file = Path.Combine(path, fileName);

        var json = JsonUtility.ToJson(value);

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        using (var stream = new StreamWriter(file))
        {
            // Encrypted the same way as the PlayerPrefs value, so the file holds the same format
            // Save writes.
            json = CryptManager.Encrypt(json);
            stream.Write(json);
        }
    }


    /// <summary>
    /// 초기화 함수
    /// 키는 한 번만 추가해야 됨, 파일 이름은 변경해도 됨
    /// 또한 게임 실행시 단 한번만 호출 하시기 바람
    /// </summary>
    /// <param name="key">레지스트리 키</param>
    /// <param name="fileName">변경될 수 있는 파일 명칭</param>
    public virtual void Init(string key, string fileName)
    {
        // A legacy file is copied into PlayerPrefs unchanged, then deleted. It must already be in
        // the encrypted form LoadFromJson decrypts.
        this.key = key;
        this.fileName = fileName;
        var path = Path.Combine(Application.dataPath, Paths.FOLDER_SAVE_DATA, fileName);
        if (File.Exists(path))
        {
            using (var stream = new StreamReader(path))
            {
                var json = stream.ReadToEnd().Trim();
                PlayerPrefs.SetString(key, json);
            }
            File.Delete(path);
        }
        Load();
    }

    /// <summary>
    /// 클래스를 JSON 형식으로 정보 저장
    /// </summary>
    protected virtual void Save()
    {
        var json = JsonUtility.ToJson(value, true);
        json = CryptManager.Encrypt(json);
        PlayerPrefs.SetString(key, json);
    }

    /// <summary>
    /// 따로 Save 함수를 호출 해줄 필요 없음
    /// JSON에 저장된 정보를 다시 클래스로 불러옴
    /// </summary>
    protected virtual void Load()
    {
        // On first run, defaults are saved and then read straight back, so value always comes from
        // the stored JSON.
        if (!PlayerPrefs.HasKey(key))
        {
            Debug.Log("Create new save file : " + typeof(T).FullName);
            value = CreateNewFile();
            Save();
        }

        value = LoadFromJson();
        // Registering here makes value.Save and value.Load go through this bundle's key.
        value.RegisterEvent(Save, Load);
    }

    /// <summary>
    /// 아직 아무런 정보가 없을 때 한 번만 호출 됨
    /// 여기에 기본 설정을 해주시면 됩니다
    /// </summary>
    protected virtual T CreateNewFile() => new T();

    /// <summary>
    /// 레지스트리 키를 사용해서 T 형식으로 로드해주는 함수
    /// </summary>
    /// <returns></returns>
    protected T LoadFromJson()
    {
        return LoadFromJson<T>(key);
    }
    protected static TType LoadFromJson<TType>(string key) where TType : class, new()
    {
        try
        {
            // Any failure in decrypting or parsing yields a fresh TType with default fields.
            return JsonUtility.FromJson<TType>(CryptManager.Decrypt(PlayerPrefs.GetString(key)));
        }
        catch (Exception e)
        {
            // 읽지 못한 저장은 다음 저장에 덮이지 않게 따로 둠 (아직 저장이 없으면 둘 것도 없음)
            if (PlayerPrefs.HasKey(key))
            {
                Debug.LogError($"{key} 불러오기 실패, {key}_BACKUP 에 보관 : {e.Message}");
                // A single backup slot, so each later failure overwrites the previous backup.
                PlayerPrefs.SetString(key + "_BACKUP", PlayerPrefs.GetString(key));
            }
            return new TType();
        }
    }
}

[System.Serializable]
public class MinMax
{
    public int min;
    public int max;

    public MinMax()
    {
        min = 0;
        max = 0;
    }
    public MinMax(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
    /// <summary>
    /// Returns an independent instance, so the copy and the original can change apart.
    /// </summary>
    public MinMax Copy()
    {
        return new MinMax { min = min, max = max };
    }
}
