/*
 * Wraps one SheetData chart and tracks unsaved edits for the editor. Each property setter writes
 * into data and raises IsChange. The IsChange setter also asks the EditInfoUI singleton, when
 * present, to refresh the editor title. Save, Load, NewSheet and OnEndLoad clear the flag, and
 * Save and Load move the chart as encrypted JSON in a .txt file under the music folder.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 음악 시트 번들
/// </summary>
[System.Serializable]
public class MusicSheet
{

    private SheetData data;
    
    private bool isChange;
    /// <summary>
    /// Any assignment, true or false, triggers the title refresh, including the ones made by the
    /// constructors.
    /// </summary>
    public bool IsChange
    {
        get => isChange;
        private set
        {
            isChange = value;
            var editInfo = Singleton<EditInfoUI>.Instance;
            if (editInfo != null)
            {
                editInfo.OnChangedEditorTitle();
            }
            return;
        }
    }

    public string fileName => data.fileName;
    public string Maker 
    {
        get => data.maker;
        set
        {
            data.maker = value;
            IsChange = true;
            return;
        }
    }
    public KEY key 
    {
        get => data.key;
        set
        {
            data.key = value;
            IsChange = true;
            return;
        }
    }
    public MODE mode 
    {
        get => data.mode;
        set
        {
            data.mode = value;
            IsChange = true;
            return;
        }
    }
    public int level 
    {
        get => data.level;
        set
        {
            data.level = value;
            IsChange = true;
            return;
        }
    }
    public NoteData[] notes 
    {
        get => data.notes;
        set
        {
            // A null assignment is stored as an empty array, so notes read back non-null after
            // this setter.
            if(value == null)
            {
                data.notes = new NoteData[0];
            }
            else
            {
                data.notes = value;
            }
            IsChange = true;
            return;
        }
    }

    #region 생성자

    public MusicSheet()
    {
        data = new SheetData();
        data.notes = new NoteData[0];
        IsChange = false;
    }
    public MusicSheet(SheetData data)
    {
        this.data = data;
        IsChange = false;
    }
    #endregion

    /// <summary>
    /// 새로운 시트 생성
    /// </summary>
    public void NewSheet()
    {
        // Keeps maker, key, mode and level; only the file name and notes are cleared.
        this.data.fileName = string.Empty;
        this.data.notes = new NoteData[0];
        IsChange = false;
    }
    /// <summary>
    /// Renames without raising IsChange.
    /// </summary>
    public void ChangeFileName(string fileName)
    {
        this.data.fileName = fileName;
    }
    public void Save(string folder)
    {
        // Overwrites any existing file because append is false; IsChange clears only once Write
        // has returned without throwing.
        using (StreamWriter writer = new StreamWriter(Paths.GetMusicFilePath(folder, this.data.fileName, "txt"), false))
        {
            var json = JsonUtility.ToJson(this.data, true);
            json = CryptManager.Encrypt(json);
            writer.Write(json);
            IsChange = false;
            return;
        }
    }
    /// <summary>
    /// 시트 불러오기 실패시 : false
    /// 성공시 : true
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool Load(string folder, string fileName)
    {
        var file = Paths.GetMusicFilePath(folder, fileName, "txt");
        
        // Kept so the sheet can fall back to its old data if a step after the assignment below
        // throws.
        var previousData = this.data;
        try
        {
            using (StreamReader reader = new StreamReader(file))
            {
                var json = reader.ReadToEnd().Trim();
                json = CryptManager.Decrypt(json);
                this.data = JsonUtility.FromJson<SheetData>(json);
                // The file name passed in replaces whatever name the stored JSON held.
                this.data.fileName = fileName;
                this.IsChange = false;
            }
        }
        catch
        {
            // Any exception while reading, decrypting or parsing shows a popup with the path,
            // restores the previous data and returns false.
            Singleton<SystemPopup>.Instance.Show($"시트 일기 실패!\n 경로가 잘못되었습니다. {file}");
            this.data = previousData;
            return false;
        }
        return true;
    }
    public void OnEndLoad()
    {
        // Clears the change flag without touching data.
        IsChange = false;
    }


    /// <summary>
    /// 데이터 베이스에 들어갈 수 있는 시트 정보
    /// level이 2 이하 일때만 히든 곡 모드 가능
    /// </summary>
    [System.Serializable]
    public class SheetData
    {
        /// <summary>
        /// 파일 이름
        /// </summary>
        public string fileName;
        /// <summary>
        /// 채보 제작자 (Optional)
        /// </summary>
        public string maker;
        /// <summary>
        /// 노트 덩어리 주기
        /// </summary>
        public KEY key;
        /// <summary>
        /// 음악의 모드
        /// </summary>
        public MODE mode;
        /// <summary>
        /// 난이도 설정
        /// </summary>
        public int level;
        /// <summary>
        /// 음악 시트들
        /// </summary>
        public NoteData[] notes;
    }
}
