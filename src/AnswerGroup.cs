/*
 * Lays out the answer grid. Generate hides the row template, destroys the previous level's rows,
 * then sizes square cells from the group's rect and stacks one cloned row per answer downward from
 * the top edge. Both GenerateAnswers overloads share that path, and answer_rows keeps the rows in
 * answer order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The answer grid: one AnswerRow per answer, stacked from the top of this rectangle, with cells
/// sized so the longest word and all rows fit.
/// </summary>
public class AnswerGroup : MonoBehaviour
{
    public AnswerRow tp_row;
    public float maxCellSize = 190f;

    [HideInInspector]
    public List<AnswerRow> answer_rows = new List<AnswerRow>();
    [HideInInspector]
    public float cellSize;

    public void GenerateAnswers(SD_Level level)
    {
        Generate(level.answers);
    }

    public void GenerateAnswers(SD_DailyLevel level)
    {
        Generate(level.answers);
    }

    void Generate(List<string> answers)
    {
        tp_row.gameObject.SetActive(false);
        foreach (AnswerRow row in answer_rows)
        {
            Destroy(row.gameObject);
        }
        answer_rows.Clear();

        // Starting at 1 avoids a division by zero when every answer is empty.
        int longest = 1;
        foreach (string word in answers)
        {
            if (word.Length > longest)
            {
                longest = word.Length;
            }
        }
        Rect area = GetComponent<RectTransform>().rect;
        cellSize = Mathf.Min(maxCellSize, Mathf.Min(area.width / longest, area.height / Mathf.Max(1, answers.Count)));

        for (int i = 0; i < answers.Count; i++)
        {
            AnswerRow row = Instantiate(tp_row, transform);
            row.gameObject.SetActive(true);
            // Row i's centre sits (i + 0.5) cells below the top: with a height of 700 and cells of
            // 140, row 0 is at y 280.
            row.transform.localPosition = new Vector3(0, area.height / 2 - (i + 0.5f) * cellSize);
            row.Build(answers[i], cellSize);
            answer_rows.Add(row);
        }
    }
}
