/*
 * A one-shot tool that re-encrypts music data. For each subfolder of the Music folder under
 * Application.dataPath, it reads every .txt file as a sheet and every .info file as music info.
 * Each one is written encrypted to an output subfolder under the same file name. Afterwards it
 * shows a completion message with the file count and quits the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;

public class Converter : MonoBehaviour
{
    private const string folder = "Music";

    [SerializeField] private TMP_Text commantText;
    [SerializeField] private GameObject loading;

    IEnumerator Start()
    {
        yield return StartCoroutine(ConvertSheet());
    }

    IEnumerator ConvertSheet()
    {
        int totalCount = 0;

        // Only first-level subfolders are scanned and GetFiles does not recurse, so files already
        // in an output folder are not read again.
        string[] directories = Directory.GetDirectories(Application.dataPath + "/" + folder);
        for (int index = 0; directories.Length > index; index++)
        {
            string rootDirectory = directories[index];

            // 파일 읽어서 변환
            string[] filePaths = Directory.GetFiles(directories[index], "*.txt");
            totalCount += filePaths.Length;
            for (int i = 0; i < filePaths.Length; i++)
            {
                MusicSheet.SheetData datas = Load<MusicSheet.SheetData>(filePaths[i]);

                string name = Path.GetFileName(filePaths[i]);
                string outputPath = rootDirectory + "/output";
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                string path = outputPath + "/" + name;
                Save(path, datas);

                yield return null;
            }

            // 파일 읽어서 변환
            filePaths = Directory.GetFiles(directories[index], "*.info");
            totalCount += filePaths.Length;
            for (int i = 0; i < filePaths.Length; i++)
            {
                MusicInfo datas = Load<MusicInfo>(filePaths[i]);

                string name = Path.GetFileName(filePaths[i]);
                string outputPath = rootDirectory + "/output";
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                string path = outputPath + "/" + name;
                Save(path, datas);

                yield return null;
            }
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(1.6f, 2.2f));
        commantText.text = "암호화 진행중...";
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.6f, 2.2f));

        loading.SetActive(false);
        // totalCount is the number of .txt and .info files found, and each of them has been
        // written before this point.
        commantText.text = string.Format("총 {0}의 파일을\n성공적으로 변환했습니다.", totalCount);
        yield return new WaitForSeconds(3f);
        // Application.Quit has no effect inside the editor, so there the tool just stops at the
        // final message.
        Application.Quit();
    }


    IEnumerator ConvertCategory()
    {
        yield return null;
    }

    public T Load<T>(string path)
    {
        using (StreamReader sr = new StreamReader(path))
        {
            string json = sr.ReadToEnd().Trim();
            // Text containing none of the four key names is treated as encrypted and decrypted
            // first; plain JSON containing any of them is parsed as is, so both forms are
            // accepted.
            if (!json.Contains("title") && !json.Contains("beatMeter") && !json.Contains("fileName") && !json.Contains("mode"))
            {
                json = CryptManager.Decrypt(json);
            }

            return JsonUtility.FromJson<T>(json);
        }
    }

    public void Save<T>(string path, T data)
    {
        using (StreamWriter sw = new StreamWriter(path))
        {
            // The JSON is pretty-printed before encryption, and any existing file at the path is
            // overwritten.
            string json = JsonUtility.ToJson(data, true);
            json = CryptManager.Encrypt(json);
            sw.Write(json);
        }
    }
}
