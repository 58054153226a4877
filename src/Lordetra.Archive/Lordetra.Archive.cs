/*
 * Tracks one achievement's multi-level progress: each Condition is one level with a threshold and
 * a stone reward, and currentLevel points at the level being worked on, reaching conditions.Length
 * once every level is done. Only id, currentLevel and progress are serialized, while title,
 * description, conditions and sprites are rebuilt by Init, which must run before any property that
 * reads conditions. Progress arrives through AddProgress or SetProgress, IsClear tests it, and
 * LevelUp advances the level and refreshes the rank frame from the static getRankFrame provider.
 */
using System;
using UnityEngine;

namespace Lordetra.Archive
{
    public enum ARCHIVE_RANK
    {
        Noob = 0,
        Pro = 1,
        Hacker = 2,

        Count
    }

    [Serializable]
    public class Condition
    {
        public int value;
        public int reward;

        public Condition(int value, int reward)
        {
            this.value = value;
            this.reward = reward;
        }
    }

    [Serializable]
    public class ArchiveData
    {
        #region [PROPERTY] 업적 완료 여부    
        public bool isComplete => currentLevel >= conditions.Length;
        #endregion

        #region [PROPERTY] 업적 이벤트 여부    
        public bool IsEvent => maxProgress <= 0;
        #endregion

        #region [PROPERTY] 발동 수치
        public int maxProgress
        {
            get
            {
                // Clamping lets the last level's threshold still be returned after completion,
                // when currentLevel equals conditions.Length.
                int levelIndex = Mathf.Clamp(currentLevel, 0, conditions.Length - 1);
                return conditions[levelIndex].value;
            }
        }
        #endregion

        #region [PROPERTY] 스톤 보상   
        public int Reward
        {
            get
            {
                if (isComplete) return 0;
                return conditions[currentLevel].reward;
            }
        }
        #endregion

        #region [PROPERTY] 업적 타이틀
        public string Title
        {
            get
            {
                // Title example: three conditions at currentLevel 1 give "title Lv.2"; a
                // single-condition achievement never shows a level, only MAX once complete.
                if (isComplete) return title + $" <size=80%>MAX</size>";
                if (conditions.Length == 1) return title;
                return $"{title} <size=80%>Lv.{currentLevel + 1}</size>";
            }
        }
        #endregion

        #region [PROPERTY] 업적 조건 내용
        public string Description
        {
            get
            {
                if (IsEvent) return description;
                int levelIndex = Mathf.Clamp(currentLevel, 0, conditions.Length - 1);
                return string.Format(description, conditions[levelIndex].value);
            }
        }
        #endregion

        #region [PROPERTY] 업적 보상 내용
        public string ClearDescription
        {
            get
            {
                if (IsEvent) return description;
                // Uses the previous level, the one last cleared: currentLevel 2 formats with
                // conditions[1].value, and level 0 is clamped to conditions[0].
                int levelIndex = Mathf.Clamp(currentLevel - 1, 0, conditions.Length - 1);
                return string.Format(description, conditions[levelIndex].value);
            }
        }
        #endregion

        #region [STATIC] 아이콘 스프라이트
        /// <summary>
        /// If no handler is attached, Init and SetRankFrame leave icon and rankFrame null.
        /// </summary>
        public static event Func<ARCHIVEMENT, Sprite> getIcons;
        #endregion

        #region [STATIC] 랭크 프레임 스프라이트
        public static event Func<int, Sprite> getRankFrame;
        #endregion

        [NonSerialized] public string title;
        [NonSerialized] private string description;
        [NonSerialized] public Sprite icon;
        [NonSerialized] public Sprite rankFrame;
        [NonSerialized] public bool isHidden;


        [NonSerialized] private Condition[] conditions;

        public ARCHIVEMENT id;
        public int currentLevel;
        public int progress;

        public ArchiveData(ARCHIVEMENT id)
        {
            this.id = id;

            progress = 0;
            currentLevel = 0;

            conditions = null;
            title = string.Empty;
            description = string.Empty;
            icon = null;
            isHidden = false;
        }

        /// <summary>
        /// Needed after construction or loading because conditions is null until then; getIcons
        /// must already have a handler, since the icon is looked up only here.
        /// </summary>
        public void Init(bool isHidden, string title, string description, params Condition[] conditions)
        {
            this.title = title;
            this.description = description;
            icon = getIcons?.Invoke(id);
            this.isHidden = isHidden;

            this.conditions = conditions;

            SetRankFrame();
        }

        public void AddProgress() => progress++;

        public void SetProgress(int amount) => progress = amount;

        public bool IsClear()
        {
            if (isComplete) return false;

            switch (id)
            {
                // Scaled threshold: maxProgress 5 clears at progress 50000 or more.
                case ARCHIVEMENT.PointRich:
                    return progress >= maxProgress * 10000;

                case ARCHIVEMENT.OhMyEye:
                    // Window check: maxProgress 50 clears only for progress from 4900 to 5100
                    // inclusive.
                    return progress >= (maxProgress - 1) * 100 && progress <= (maxProgress + 1) * 100;

                default:
                    return progress >= maxProgress;
            }
        }

        public void LevelUp()
        {
            if (isComplete) return;
            currentLevel++;
            SetRankFrame();
        }

        private void SetRankFrame()
        {
            if (isComplete)
            {
                rankFrame = getRankFrame?.Invoke((int)ARCHIVE_RANK.Hacker);
            }
            else
            {
                // Offsets the index so the last level maps to Hacker: with three conditions levels
                // 0, 1, 2 give 0, 1, 2; with two, levels 0, 1 give 1, 2; with one, level 0 gives
                // 2.
                rankFrame = getRankFrame?.Invoke((int)ARCHIVE_RANK.Noob + currentLevel - conditions.Length + (int)ARCHIVE_RANK.Count);
            }
        }

        /// <summary>
        /// Sums rewards of the cleared levels, indices below currentLevel: rewards 10, 20, 30 at
        /// currentLevel 2 give 30, and level 0 gives 0.
        /// </summary>
        public int GetClearStone()
        {
            int sum = 0;
            for (int i = 0; i < conditions.Length; ++i)
            {
                int reward = conditions[i].reward;

                if (currentLevel - 1 >= i)
                {
                    sum += reward;
                }
                else break;
            }
            return sum;
        }

        #region [OVERRIDE] ID명 반환
        public override string ToString() => id.ToString();
        #endregion
    }
}
