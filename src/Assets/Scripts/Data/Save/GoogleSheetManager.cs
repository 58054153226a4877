/*
 * Uploads the local user record to a web app as a form post. UploadUserRecord starts the Upload
 * coroutine on the given owner, so the request runs only while that owner can run coroutines.
 * Upload turns the record into a UserRecordLow copy and serializes it to JSON. It cuts that JSON
 * into 4500-character pieces with SplitCount and places the pieces, with the user id, inside a
 * WebMessage. The WebMessage is then serialized into a single form field named json, and the
 * response is awaited but not read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 구글 스프레드 시트와 연동하여 데이터 베이스를 구축
/// </summary>
public class GoogleSheetManager : MonoBehaviour
{

    /// <summary>
    /// 해당 웹 앱에서 할 수 있는 작업 번호
    /// </summary>
    enum DO_WORK
    {
        READ, WRITE, APPEND, CODE
    };
    /// <summary>
    /// Outer envelope sent as JSON; code keeps its default and msg is set to the action text.
    /// </summary>
    [Serializable]
    private class WebMessage
    {
        public int code;
        public string msg;
        public UserRecordSheet value;
    }
    /// <summary>
    /// Payload of the envelope, holding the user id and the record JSON pieces in the order they
    /// occur in the JSON.
    /// </summary>
    [Serializable]
    private class UserRecordSheet
    {
        public string id;
        public string[] jsons;
    }
    const string URL = "https://script.google.com/macros/s/YOUR_DEPLOYMENT_ID/exec";
    // 업로드 주소 : 기본은 웹 앱, 실행이나 테스트에서 바꿀 수 있음
    public static string uploadUrl = URL;


    public static void UploadUserRecord(MonoBehaviour owner)
    {
        owner.StartCoroutine(Upload());
    }

    static IEnumerator Upload()
    {
        UserRecordSheet sheet = new UserRecordSheet();
        sheet.id = BundlePackage.user.UserID;
        sheet.jsons = SplitCount(JsonUtility.ToJson(new UserRecordLow(BundlePackage.userRecord)), 4500);

        WebMessage webMessage = new WebMessage();
        webMessage.msg = "Upload";
        webMessage.value = sheet;

        WWWForm form = new WWWForm();
        form.AddField("json", JsonUtility.ToJson(webMessage));

        // The using block disposes the request once sending has finished.
        using (var request = UnityWebRequest.Post(uploadUrl, form))
        {
            yield return request.SendWebRequest();
        }
        yield break;
    }

    /// <summary>
    /// 주어지는 크기로 스트링 나누기
    /// </summary>
    /// <returns>분리된 개수</returns>
    static string[] SplitCount(string json, int MAX_SIZE)
    {
        // Empty input gives an empty array rather than one empty piece.
        if(json.Length <= 0)
        {
            return new string[0];
        }

        List<string> result = new List<string>();
        // Piece count: for a 10000-character string and MAX_SIZE 4500, total is 3 and the pieces
        // are 4500, 4500 and 1000 characters, the last one taking the remainder.
        int total = (json.Length / MAX_SIZE) + 1;
        for (int i = 0; i < total; i++)
        {
            int start = MAX_SIZE * i;
            int length = start + MAX_SIZE >= json.Length ? json.Length - start : MAX_SIZE;
            result.Add(json.Substring(start, length));
        }

        return result.ToArray();
    }



    /// <summary>
    /// Copy of a user record whose high scores are rebuilt as HighScoreDataLow entries in rowList.
    /// </summary>
    [Serializable]
    class UserRecordLow : UserRecord
    {
        public List<HighScoreDataLow> rowList;

        public UserRecordLow(UserRecord record)
        {
            isConvertData = record.isConvertData;
            isRecoverFullCombo = record.isRecoverFullCombo;
            storyClearCount = record.storyClearCount;
            playTime = record.playTime;
            rowList = new List<HighScoreDataLow>();
            foreach (var item in record.highscoreList)
            {
                rowList.Add(new HighScoreDataLow(item));
            }
        }
    }

    [Serializable]
    class HighScoreDataLow : HighScoreData
    {
        /// <summary>
        /// Fills the base fields through Setup first, then copies the listed fields from the source
        /// entry.
        /// </summary>
        public HighScoreDataLow(HighScoreData data)
        {
            Setup(data);
            rootFileName = data.rootFileName;
            mode = data.mode;
            isPlusMode = data.isPlusMode;
            playCount = data.playCount;
            clearCount = data.clearCount;
            failCount = data.failCount;
        }
    }
}
