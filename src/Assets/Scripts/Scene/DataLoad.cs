using System.Collections;
using DALTENIA.Version;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 첫 씬 : 버전 확인 후 곡과 저장 데이터를 불러옴 (끝나면 BundlePackage 가 다음 씬으로)
/// </summary>
public class DataLoad : MonoBehaviour
{
    [SerializeField] private VersionBundle versionBundle;
    [SerializeField] private VersionData serverData;

    [Header("Loading")]
    [SerializeField] private Image progressFill;
    [SerializeField] private TMP_Text progressText;

    private IEnumerator Start()
    {
        yield return null;

        // 업데이트가 필요하면 런처 실행 후 종료
        if (versionBundle.Init(serverData))
        {
            Windows.StartUpdater();
            Application.Quit();
            yield break;
        }

        Singleton<BundlePackage>.Instance.StartInitialize(OnProgress);
    }

    private void OnProgress(float progress, bool isDone)
    {
        progressFill.fillAmount = progress;
        progressText.text = isDone ? "불러오기 완료" : $"곡 불러오는 중... {progress * 100f:N0}%";
    }
}
