/*
 * RecordNote counts judgements and carries rate and score; ScoreBase wraps it with a rank and a
 * full-combo flag, can be built from old records and compares by score. Record extends ScoreBase
 * to accumulate judgements live through AddJudge and to produce a ranked snapshot with
 * GetScoreBase. LastSelectedMusic stores the last chosen category, music and mode.
 */
using System;
using System.Text;
using UnityEngine;

namespace Lordetra.UserRecord
{
    [System.Serializable]
    public class LastSelectedMusic
    {
        public NORMAL_CATEGORY category;
        public string musicName;
        public MODE mode;

        public LastSelectedMusic()
        {
            category = NORMAL_CATEGORY.All;
            musicName = string.Empty;
            mode = MODE.Messi;
        }

        public LastSelectedMusic(LastSelectedMusic copy)
        {
            category = copy.category;
            musicName = copy.musicName;
            mode = copy.mode;
        }
    }

    [System.Serializable]
    public struct RecordNote
    {
        public int highCombo;
        public int hitCount;
        public int perfect, great, good, bad, miss;
        public float rate;
        public int score;

        public int Sum => perfect + great + good + bad + miss;

        /// <summary>
        /// True only for a scored record with exactly one breaking judgement, counting misses plus
        /// bads when isPlusMode: plus mode with 0 misses and 1 bad gives true, normal mode with the
        /// same counts gives false.
        /// </summary>
        public bool IsArchiveNooo(bool isPlusMode)
        {
            if (score <= 0) return false;
            return miss + (isPlusMode ? bad : 0) == 1;
        }

        /// <summary>
        /// Leaves rate and score untouched, so the caller sets them separately, as the ScoreBase
        /// constructor does.
        /// </summary>
        public void Convert(OldUserRecord.OldHighScoreData.NoteScore old)
        {
            highCombo = old.highCombo;
            hitCount = old.hitCount;
            perfect = old.perfect;
            great = old.great;
            good = old.good;
            bad = old.bad;
            miss = old.miss;
        }

        public bool IsValid() => highCombo + hitCount + perfect + great + good + bad + miss > 0;

        /// <summary>
        /// Field-wise difference, before minus current, for every field including rate and score.
        /// </summary>
        public static RecordNote operator -(RecordNote before, RecordNote current)
        {
            return new RecordNote()
            {
                highCombo = before.highCombo - current.highCombo,
                hitCount = before.hitCount - current.hitCount,
                perfect = before.perfect - current.perfect,
                great = before.great - current.great,
                good = before.good - current.good,
                bad = before.bad - current.bad,
                miss = before.miss - current.miss,
                rate = before.rate - current.rate,
                score = before.score - current.score,
            };
        }
    }

    [System.Serializable]
    public class ScoreBase
    {
        public string rootFileName;
        public RANK rank;
        public bool isFullCombo;
        public RecordNote noteScore;

        public ScoreBase()
        {
            rootFileName = string.Empty;
            rank = RANK.None;
            isFullCombo = false;
            noteScore = default;
        }

        public ScoreBase(RANK rank) : this()
        {
            this.rank = rank;
        }

        public ScoreBase(string rootFileName, OldUserRecord.OldHighScoreData.OldHighScoreRecord old)
        {
            this.rootFileName = rootFileName;
            rank = old.rank;
            isFullCombo = old.isFullCombo;
            noteScore.Convert(old.noteScore);
            noteScore.rate = old.rate;
            noteScore.score = old.score;
        }

        /// <summary>
        /// RecordNote is a struct, so noteScore is copied by value and later changes to the copy do
        /// not reach this record.
        /// </summary>
        public ScoreBase GetCopy()
        {
            return new ScoreBase
            {
                rootFileName = this.rootFileName,
                rank = this.rank,
                isFullCombo = this.isFullCombo,
                noteScore = this.noteScore
            };
        }

        // SECTION 값 복사 함수
        public void Setup(ScoreBase value)
        {
            rootFileName = value.rootFileName;
            rank = value.rank;
            isFullCombo = value.isFullCombo;
            noteScore = value.noteScore;
        }

        // SECTION 아카이브 너~ 조건
        public bool IsArchiveNooo(bool isPlusMode) => noteScore.IsArchiveNooo(isPlusMode);

        /// <summary>
        /// Stored flag, counted only when the record has a positive score.
        /// </summary>
        public bool IsFullCombo()
        {
            if (noteScore.score <= 0) return false;
            return isFullCombo;
        }

        public bool IsPerfect() => rank == RANK.Kagae;

        /// <summary>
        /// Recomputes from counts instead of reading the flag: needs some nonzero counter and no
        /// misses, nor bads in plus mode.
        /// </summary>
        public bool IsFullCombo(bool isPlusMode)
        {
            if (!noteScore.IsValid()) return false;
            return noteScore.miss + (isPlusMode ? noteScore.bad : 0) <= 0;
        }

        protected void JudgeFullCombo(bool isPlusMode) => isFullCombo = IsFullCombo(isPlusMode);

        #region [OVERRIDE] 연산자 오버라이드
        /// <summary>
        /// Comparisons use only noteScore.score; &gt; and &gt;= are built as negations of &lt;= and
        /// &lt;.
        /// </summary>
        public static bool operator <(ScoreBase value, ScoreBase target) => value.noteScore.score < target.noteScore.score;
        public static bool operator >(ScoreBase value, ScoreBase target) => !(value <= target);
        public static bool operator <=(ScoreBase value, ScoreBase target) => value.noteScore.score <= target.noteScore.score;
        public static bool operator >=(ScoreBase value, ScoreBase target) => !(value < target);
        public static ScoreBase operator -(ScoreBase value, ScoreBase target)
        {
            var compare = new ScoreBase()
            {
                rank = RANK.Noob,
                noteScore = value.noteScore - target.noteScore
            };

            compare.noteScore.rate = value.noteScore.rate - target.noteScore.rate;
            compare.noteScore.score = value.noteScore.score - target.noteScore.score;
            return compare;
        }
        #endregion
    }

    public class Record : ScoreBase
    {
        public static readonly double MAX_SCORE = 350000;

        /// <summary>
        /// Weights indexed by (int)JUDGE; the rate divisor uses the Perfect weight as the best
        /// possible per hit. The constructor reads one entry per JUDGE value below JUDGE.Count, so
        /// Count must not exceed the five entries.
        /// </summary>
        private static readonly double[] JUDGE_PER_RATE = new double[]
        {
            10,7,4,1,0,
        };

        private readonly double[] JUDGE_PER_SCORE;
        private readonly int MAX_NOTE;
        private readonly int MAX_COMBO;
        private readonly float SCORE_RATIO;

        private static readonly float[] GRADE_VALUE = new float[]
        {
            75,86,91,97,100,200,
        };

        #region [PROPERTY] 콤보
        public int Combo
        {
            get;
            private set;
        }
        #endregion

        private double ratePoint;
        private double scorePoint;

        private JUDGE cutJudge;

        // 1. 기본 정보 설정
        public Record(JUDGE cutJudge,int maxNote, int maxCombo, int equipCount)
        {
            MAX_NOTE = maxNote;
            MAX_COMBO = maxCombo;

            // Score multiplier by equipCount: 1, 2 and 3 give 0.99, 0.98 and 0.97; 0, negative and
            // 4 or more give 1.00.
            SCORE_RATIO = equipCount switch
            {
                1 => 0.99f,
                2 => 0.98f,
                3 => 0.97f,
                _ => 1.00f,
            };

            Combo = 0;
            ratePoint = 0;
            scorePoint = 0;

            // Worked example: 1000 notes give 350 per note, so weights 10, 7, 4, 1, 0 become about
            // 350, 245, 140, 35 and 0; with no notes every entry is 0.
            double perJudgeScore = MAX_NOTE <= 0 ? 0 : MAX_SCORE / MAX_NOTE;
            JUDGE_PER_SCORE = new double[(int)JUDGE.Count];
            for (int i = 0; i < JUDGE_PER_SCORE.Length; ++i)
            {
                JUDGE_PER_SCORE[i] = perJudgeScore * (JUDGE_PER_RATE[i] * 0.1f);
            }

            this.cutJudge = cutJudge;
        }

        private int endHitCount;

        // SECTION 판정 추가
        public void AddJudge(JUDGE judge, JUDGE endJudge)
        {
            switch (judge)
            {
                case JUDGE.Perfect:
                    noteScore.perfect++;
                    break;

                case JUDGE.Great:
                    noteScore.great++;
                    break;

                case JUDGE.Good:
                    noteScore.good++;
                    break;

                case JUDGE.Bad:
                    noteScore.bad++;
                    break;

                case JUDGE.Miss:
                    noteScore.miss++;
                    break;

                default:
                    break;
            }

            // Any judge ordered at or after cutJudge breaks the combo; earlier ones extend it.
            if (judge >= cutJudge) Combo = 0;
            else Combo += 1;
            if (noteScore.highCombo < Combo) noteScore.highCombo = Combo;

            if (endJudge != JUDGE.None)
            {
                endHitCount++;
                ratePoint += JUDGE_PER_RATE[(int)endJudge] * SCORE_RATIO;
                double maxRatePoint = endHitCount * JUDGE_PER_RATE[(int)JUDGE.Perfect];

                // Rate is a percent with two decimals: weights 10 and 7 at ratio 1 give 17 of 20,
                // 8500 after rounding, and 85.00.
                noteScore.rate = Mathf.RoundToInt((float)(ratePoint / maxRatePoint * 10000.0f)) * 0.01f;

                scorePoint += JUDGE_PER_SCORE[(int)endJudge] * SCORE_RATIO;
                // Once the perfect count reaches MAX_COMBO, score snaps to the full amount times
                // the ratio, e.g. 343000 at ratio 0.98.
                if (noteScore.perfect >= MAX_COMBO) scorePoint = MAX_SCORE * SCORE_RATIO;

                noteScore.score = Mathf.RoundToInt((float)scorePoint);
            }

            int sum = noteScore.Sum;
            // From the point where counted judgements reach MAX_COMBO, each call recomputes the
            // full-combo flag; a cut at Bad makes bads break it like misses.
            if (sum > 0 && sum >= MAX_COMBO) JudgeFullCombo(cutJudge == JUDGE.Bad);
        }

        // SECTION 등급 계산
        public ScoreBase GetScoreBase()
        {
            var copy = this.GetCopy();
            // hitCount is rebuilt on the snapshot from perfect, great and good, plus bad when
            // cutJudge is later than Bad.
            copy.noteScore.hitCount = copy.noteScore.perfect;
            copy.noteScore.hitCount += copy.noteScore.great;
            copy.noteScore.hitCount += copy.noteScore.good;
            if (cutJudge > JUDGE.Bad) copy.noteScore.hitCount += copy.noteScore.bad;

            copy.rank = RANK.Noob;

            // Rank is the index of the first grade bound above rate: 90 gives (RANK)2, 100 gives
            // (RANK)5, below 75 gives (RANK)0; Noob stays only if no bound is above.
            for (int i = 0; i < GRADE_VALUE.Length; i++)
            {
                if (copy.noteScore.rate < GRADE_VALUE[i])
                {
                    copy.rank = (RANK)i;
                    break;
                }
            }
            return copy;
        }
    }
}
