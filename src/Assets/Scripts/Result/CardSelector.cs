/*
 * Runs the reward pick as a coroutine. Each round draws a set of cards and lets the player move
 * between the non-null ones with the arrow keys. Return confirms, and the chosen card is applied
 * to the story save. Rounds go on until pickCount picks have counted or a draw has no cards. It
 * then saves, closes the window, fires onEndSelect and unloads the scene.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 스토리 클리어 보상 카드 고르기 ("SelectCard" 씬, Additive 로 불러옴)
/// 3장 중 좌우로 골라 Enter, pickCount 번 고르면 씬을 닫음
/// </summary>
public class CardSelector : MonoBehaviour
{
    /// <summary>
    /// Static, so subscribers outlive the scene. It is cleared before being invoked, so each
    /// subscription fires at most once and a handler may subscribe again for the next selection.
    /// </summary>
    public static event Action onEndSelect;
    public static int pickCount = 1;

    // 산펠레그리노 : 최대 체력의 20% 회복
    private const float WATER_RECOVERY_RATE = 0.2f;

    [SerializeField] private EquipCardObject[] cardObjects = null;

    private Card[] cards;
    private int current;

    private IEnumerator Start()
    {
        Windows.OpenWindow(gameObject);

        int pick = 0;
        while (pick < pickCount)
        {
            SetupCards();
            // An empty draw ends the picking early, so current, which is -1 when every card is
            // null, is never used.
            if (cards.All(c => c == null))
                break;

            // Gives the new draw a short pause before any key is read.
            yield return new WaitForSeconds(0.5f);

            while (!Input.GetKeyDown(KeyCode.Return))
            {
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                    MoveCursor(-1);
                else if (Input.GetKeyDown(KeyCode.RightArrow))
                    MoveCursor(1);

                yield return null;
            }

            AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);

            // 고멤무스메는 다시 뽑기라 횟수에 들어가지 않음
            if (PickCard(cards[current]))
                pick++;

            yield return null;
        }

        // Saving comes before the callback, so whatever runs next reads the updated hp, maxHp and
        // cards.
        BundlePackage.story.SaveStory();
        Windows.CloseWindow(gameObject);

        var callback = onEndSelect;
        onEndSelect = null;
        callback?.Invoke();

        SceneManager.UnloadSceneAsync("SelectCard");
    }

    private void SetupCards()
    {
        cards = BundlePackage.resourceBundle.GetCardGacha();
        // The cursor starts on the first non-null card, because index 0 may be empty.
        current = Array.FindIndex(cards, c => c != null);

        for (int i = 0; i < cardObjects.Length; i++)
        {
            bool isExist = i < cards.Length && cards[i] != null;
            cardObjects[i].gameObject.SetActive(isExist);
            if (isExist)
                cardObjects[i].Setup(cards[i]);
        }

        UpdateSelected();
        AudioManager.Instance.PlaySe(AudioManager.SE.Card);
    }

    private void MoveCursor(int direction)
    {
        // Walks from the cursor in the given direction, skipping null slots, and stops at the
        // first card. If there is no card that way, the cursor stays and no sound plays. Example:
        // cards [A, null, C], current 0, direction 1: i=1 is null, i=2 holds C, so current becomes
        // 2.
        for (int i = current + direction; 0 <= i && i < cards.Length && i < cardObjects.Length; i += direction)
        {
            if (cards[i] != null)
            {
                current = i;
                UpdateSelected();
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
                return;
            }
        }
    }

    private void UpdateSelected()
    {
        for (int i = 0; i < cardObjects.Length; i++)
            cardObjects[i].SwitchSelected(i == current);
    }

    /// <summary>
    /// 고른 카드를 얻거나 바로 사용, 다시 뽑아야 하면 false
    /// </summary>
    private bool PickCard(Card card)
    {
        var story = BundlePackage.story;
        var save = story.value;

        switch (card.id)
        {
            case CARD.Gomem:
                return false;
            case CARD.Pop:
                // Pop changes nothing here but still counts as a pick.
                break;
            case CARD.Water:
                // Example: maxHp 100, hp 90: 90 + 20 = 110, capped to 100.
                save.hp = Mathf.Min(save.hp + Mathf.RoundToInt(save.maxHp * WATER_RECOVERY_RATE), save.maxHp);
                break;
            case CARD.Thief:
                // If no card is below max level, the pick is used up with no effect.
                var targets = save.haveCards.Where(c => !c.isMaxLevel).ToArray();
                if (targets.Length > 0)
                    LevelUp(targets[UnityEngine.Random.Range(0, targets.Length)]);
                break;
            case CARD.Drops:
                foreach (var have in save.haveCards)
                    LevelUp(have);
                break;
            default:
                // A card not yet owned is added and still goes through OnChangeLevel, so its HP
                // bonus applies.
                var haveCard = story.GetHaveCard(card.id);
                if (haveCard != null)
                {
                    LevelUp(haveCard);
                }
                else
                {
                    haveCard = new HaveCard(card);
                    save.haveCards.Add(haveCard);
                    OnChangeLevel(haveCard);
                }
                break;
        }

        return true;
    }

    private void LevelUp(HaveCard haveCard)
    {
        if (haveCard.isMaxLevel)
            return;

        haveCard.level++;
        OnChangeLevel(haveCard);
    }

    /// <summary>
    /// 페리도트그린 : 레벨마다 최대 체력 증가 (StoryBundle 의 최대 체력 계산과 같음)
    /// </summary>
    private void OnChangeLevel(HaveCard haveCard)
    {
        if (haveCard.id != CARD.Bmw)
            return;

        // The bonus goes to both maxHp and hp, so current HP rises along with the cap.
        var increase = BundlePackage.resourceBundle.GetCard(CARD.Bmw, haveCard.level).Value;
        BundlePackage.story.value.maxHp += increase;
        BundlePackage.story.value.hp += increase;
    }
}
