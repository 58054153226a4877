/*
 * Option window that asks in a popup whether to delete the save data. Only the first choice (index
 * 0) deletes the story save key and re-initialises the story data from its save path.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionSystemManager : MenuWindow
{
    [SerializeField]
    private Popup popup;

    public void OnSystemRemoved()
    {
        popup.Show("<경고>\n데이터 파일을 삭제할까요?", "예", "아니오", (index) =>
        {
            if(index == 0)
            {
                PlayerPrefs.DeleteKey(Paths.KEY_SAVE_STORY);
                BundlePackage.story.Init(Paths.KEY_SAVE_STORY, Paths.SAVE_STORY);
            }
        });
    }
}
