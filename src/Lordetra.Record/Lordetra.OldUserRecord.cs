/*
 * Serializable shapes of stored user records: per-chart high score data with its past records,
 * plus play totals and music list state. The ScoreBase constructor and RecordNote.Convert in
 * Lordetra.UserRecord read OldHighScoreRecord and NoteScore to build current records.
 */
using UnityEngine;
using System.Collections.Generic;
using Lordetra.UserRecord;

namespace Lordetra.OldUserRecord
{
    [System.Serializable]
    public class OldHighScoreData
    {
        [System.Serializable]
        public class OldHighScoreRecord
        {
            public RANK rank;

            public NoteScore noteScore;

            public float rate;

            public int score;

            public bool isFullCombo;
        }

        [System.Serializable]
        public struct NoteScore
        {
            /// <summary>
            /// highCombo and hitCount sit beside the judgement counts; Convert copies all seven
            /// fields one to one.
            /// </summary>
            public int highCombo;
            public int hitCount;
            public int perfect, great, good, bad, miss;
        }

        public string folderName;
        public MODE mode;
        public bool isPlusMode;

        // 1. High Score
        public RANK rank;
        /// <summary>
        /// Top-level copy of the best result; the same fields appear per entry in beforeList.
        /// </summary>
        public NoteScore noteScore;
        public float rate;
        public int score;
        public bool isFullCombo;
        public int clearCount;

        // 2. Fail Count
        public int failCount;

        // 3. 과거 기록
        public List<OldHighScoreRecord> beforeList;

        public OldHighScoreData() { }
    }

    [System.Serializable]
    public class OldUserRecord
    {
        public List<OldHighScoreData> highscoreList;

        [Header("User Info")]
        public int storyClearCount = 0;
        public long playTime = 0;

        [Header("Music List")]
        public LastSelectedMusic lastSelected;
        public List<string> playedRandomList;

        [Header("Hidden")]
        public List<string> playedHiddenList;
    }
}
