/*
 * Parses a CSV story script into groups of rows keyed by story state. The first line is skipped as
 * a header. A row whose first column holds a state name starts a new group. Each row's later
 * columns become speaker, text, side, two sprites, background and voice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 스토리 한줄치를 저장하는 클래스
/// </summary>
[Serializable]
public class StoryRow
{
    public string name, talk;
    public bool isLeft;

    public string sprite1, sprite2;
    public string bg, voice;

    public StoryRow(string row)
    {
        string[] rowValue = row.Trim().Split(',');

        name = rowValue[1];
        // '@' in the script text stands for a line break.
        talk = rowValue[2].Replace("@", "\n");

        // An empty side column defaults to the left; otherwise only "L" means left.
        if (string.IsNullOrEmpty(rowValue[3]))
            isLeft = true;
        else
            isLeft = rowValue[3] == "L";

        sprite1 = rowValue[4];
        sprite2 = rowValue[5];
        bg = rowValue[6];
        voice = rowValue[7];
    }
}

/// <summary>
/// csv로 된 스토리를 분석해 스토리 데이터에 저장하는 클래스
/// </summary>
[Serializable]
public class Story
{
    public Dictionary<STORY_STATE, StoryRow[]> storyRows;

    public Story(string text)
    {
        string[] source = text.Split('\n');

        storyRows = new Dictionary<STORY_STATE, StoryRow[]>();

        List<StoryRow> rows = new List<StoryRow>();
        STORY_STATE rowsState = STORY_STATE.None;

        for(int index = 1; index < source.Length; index++)
        {
            if (string.IsNullOrWhiteSpace(source[index]))
                continue;

            string[] storyValue = source[index].Split(',');
            
            //열거형이 있으면 딕셔너리 추가
            if (!string.IsNullOrEmpty(storyValue[0]))
            {
                // Flushes the rows collected so far under the previous state. Rows before the
                // first tagged row land under None, which is an empty array when the first data
                // row is tagged. A repeated state name throws ArgumentException from
                // Dictionary.Add.
                storyRows.Add(rowsState, rows.ToArray());

                rowsState = (STORY_STATE)Enum.Parse(typeof(STORY_STATE), storyValue[0]);
                rows.Clear();
            }

            rows.Add(new StoryRow(source[index]));
        }

        storyRows.Add(rowsState, rows.ToArray());
    }
}
