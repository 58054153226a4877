/*
 * Modal picker that returns a name to save or load under. Open fills the list with one EditFile
 * entry per sheet name or folder name from MusicDB, registers the window and starts a coroutine
 * that checks Enter and Escape each frame. A click on an entry copies its name into the input
 * field. A double click or Enter runs the Save or Load rule for the chosen TYPE, and when that
 * rule accepts the name the onSelectFile callback receives it and Close tears the list down.
 * Cancel, where allowed, reports an empty string instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditDirectory : Singleton<EditDirectory>
{
    /// <summary>
    /// Picks the rule OnConfirm applies: Save accepts new names and asks before reusing a listed
    /// one, while Load accepts only listed names.
    /// </summary>
    public enum TYPE { Save, Load }
    /// <summary>
    /// Picks where the listed names come from: sheet names inside the given directory, or folder
    /// names.
    /// </summary>
    public enum EXTENTION { File, Directory }

    [SerializeField] private GameObject panel;

    [Header("File Bar")]
    [SerializeField] private Transform fileParent;
    [SerializeField] private EditFile filePrefab;

    [Header("Context")]
    [SerializeField] private Text titleText;
    [SerializeField] private TMP_Text confirmText;
    [SerializeField] private TMP_InputField inputField;
    
    private Action<string> onSelectFile;
    private Coroutine update;

    private TYPE type;
    private string[] names;
    private List<EditFile> fileList;
    private bool isCancel;

    private void Awake()
    {
        base.Awake();

        // The template stays hidden, and each copy made in Open is activated, so only the copies
        // appear.
        filePrefab.gameObject.SetActive(false);
        fileList = new List<EditFile>();
    }

    /// <summary>
    /// Both shorter overloads forward to the full one, filling the directory and/or the initial
    /// input text with empty strings.
    /// </summary>
    public void Open(string titleName, string confirm, TYPE type, EXTENTION extention, bool isCancel, Action<string> onSelectFile)
    {
        Open(titleName, confirm, string.Empty, string.Empty, type, extention, isCancel, onSelectFile);
    }

    public void Open(string titleName, string confirm, string directory, TYPE type, EXTENTION extention, bool isCancel, Action<string> onSelectFile)
    {
        Open(titleName, confirm, directory, string.Empty, type, extention, isCancel, onSelectFile);
    }

    public void Open(string titleName, string confirm, string directory, string fieldName, TYPE type, EXTENTION extention, bool isCancel, Action<string> onSelectFile)
    {
        inputField.text = fieldName;
        titleText.text = titleName;
        confirmText.text = confirm;

        this.onSelectFile = onSelectFile;

        this.type = type;
        this.isCancel = isCancel;

        switch (extention)
        {
            case EXTENTION.File : names = MusicDB.GetSheetNames(directory); break;
            case EXTENTION.Directory : names = MusicDB.GetFolderNames(); break;
        }

        foreach (var name in names)
        {
            EditFile fileUI = Instantiate(filePrefab, fileParent);
            fileUI.gameObject.SetActive(true);
            fileUI.Setup(name, OnSelected);

            fileList.Add(fileUI);
        }

        inputField.text = fieldName;
        Windows.OpenWindow(gameObject);
        panel.SetActive(true);

        // The handle is kept so Close can stop exactly this loop.
        update = StartCoroutine(IEUpdate());
    }

    private void Close()
    {
        foreach (var file in fileList) 
            Destroy(file.gameObject);
        fileList.Clear();
        // The callback is dropped here, so every accepting path invokes onSelectFile before
        // calling Close.
        onSelectFile = null;

        Windows.CloseWindow(gameObject);
        
        StopCoroutine(update);
        panel.SetActive(false);
    }

    private IEnumerator IEUpdate()
    {
        while (true)
        {
            // Enter is checked first, so if Enter and Escape arrive in the same frame only the
            // confirm runs.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnConfirm();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCancel();
            }
            yield return null;
        }
    }

    /// <summary>
    /// A single click only fills the field; a double click confirms at once through the same checks
    /// as Enter.
    /// </summary>
    private void OnSelected(string fileName, bool isDoubleClick)
    {
        inputField.text = fileName;

        if (isDoubleClick)
            OnConfirm();
    }

    public void OnConfirm()
    {
        var fileName = inputField.text;
        // An empty input does nothing and leaves the window open.
        if (string.IsNullOrEmpty(fileName)) return;

        switch (type)
        {
            case TYPE.Save : Save(fileName); break;
            case TYPE.Load : Load(fileName); break;
        }
    }

    public void OnCancel()
    {
        if (isCancel)
        {
            // string.Empty is the one value OnConfirm never passes on, so a cancel stays distinct
            // from a real choice.
            onSelectFile?.Invoke(string.Empty);
            Close();
        }
    }

    private void Save(string fileName)
    {
        // 해당 이름의 파일이 이미 있음
        if (names.Contains(fileName))
        {
            // Returning right after this leaves the picker open while the popup waits. Only button
            // index 0 hands the name on and closes; any other answer keeps the picker open for
            // another name.
            Singleton<Popup>.Instance.Show($"{fileName}이(가) 이미 있습니다.\n바꾸시겠습니까?", "예", "아니요",
            (index) =>
            {
                if (index == 0)
                {
                    onSelectFile?.Invoke(fileName);
                    this.Close();
                }
            }
            );
            return;
        }

        onSelectFile?.Invoke(fileName);
        Close();
    }

    private void Load(string fileName)
    {
        // 해당 이름이 목록에 있음
        if (names.Contains(fileName))
        {
            // Names.Contains is an exact string match against the names listed at Open time.
            onSelectFile?.Invoke(fileName);
            Close();
            return;
        }

        // 해당 이름이 목록에 없음
        Singleton<SystemPopup>.Instance.Show($"{fileName}은(는) 존재하지 않습니다.");
    }
}
