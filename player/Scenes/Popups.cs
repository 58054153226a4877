// The popups that each scene holds (Popup: a message with 1 to 3 options; SystemPopup: a short
// notice). Their texts sit outside the panels that they show, so the screen prints them.
using TMPro;
using UnityEngine;

public static partial class Game
{
    static void AddPopups(Transform parent = null)
    {
        var popup = Add<Popup>("Popup", parent);
        var panel = Pivot("PopupPanel", popup.transform).gameObject;
        panel.SetActive(false);
        var buttons = new PopupButton[3];
        for (int i = 0; i < buttons.Length; i++)
        {
            var text = Add<TextMeshProUGUI>("PopupButtonText" + i, popup.transform);
            buttons[i] = Add<PopupButton>("PopupButton" + i, panel.transform).Set("texts", new TMP_Text[] { text });
        }
        popup.Set("popupPanel", panel).Set("buttons", buttons);

        Add<SystemPopup>("SystemPopup", parent);
    }

    /// <summary>
    /// An Animation on the object with a blank clip of the given length, with an event at its end that
    /// calls the named method on the object's scripts; played when the object is shown if asked.
    /// </summary>
    static Animation AddClip(GameObject go, string clipName, float length, string endEvent = null, bool playOnShow = false)
    {
        var anim = Clip(go.AddComponent<Animation>(), clipName, length, endEvent);
        anim.playAutomatically = playOnShow;
        return anim;
    }

    // 애니메이션에 빈 클립 하나 더, 끝에 이벤트가 있으면 그 함수를 부름
    static Animation Clip(Animation anim, string clipName, float length, string endEvent = null)
    {
        var clip = new AnimationClip(clipName, length);
        if (endEvent != null) clip.AddEvent(new AnimationEvent { time = length, functionName = endEvent });
        anim.AddClip(clip, clipName);
        return anim;
    }
}
