using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One answer of the grid: a cell per letter that shows its letter once the word is found or the
/// cell is hinted. hint_num counts the cells revealed from the start of the word. A donut word
/// carries the donut mark; the gingerbread's word carries a bread on each cell it has not eaten.
/// </summary>
public class AnswerRow : MonoBehaviour
{
    public Text tp_cell;
    public Image tp_bread;
    public Image img_donut;

    [HideInInspector]
    public List<GameObject> gos = new List<GameObject>();
    [HideInInspector]
    public List<Text> txts = new List<Text>();
    [HideInInspector]
    public List<Image> breads = new List<Image>();

    [HideInInspector]
    public string Content;
    [HideInInspector]
    public bool completed;
    [HideInInspector]
    public int hint_num;
    [HideInInspector]
    public bool isDontWord;
    [HideInInspector]
    public bool isFlyDonutWord;

    public void Build(string word, float cellSize)
    {
        Content = word;
        tp_cell.gameObject.SetActive(false);
        tp_bread.gameObject.SetActive(false);
        img_donut.gameObject.SetActive(false);

        for (int i = 0; i < word.Length; i++)
        {
            Text cell = Instantiate(tp_cell, transform);
            cell.gameObject.SetActive(true);
            cell.transform.localPosition = new Vector3((i - (word.Length - 1) * 0.5f) * cellSize, 0);
            cell.text = string.Empty;

            Image bread = Instantiate(tp_bread, cell.transform);
            bread.gameObject.SetActive(false);

            gos.Add(cell.gameObject);
            txts.Add(cell);
            breads.Add(bread);
        }
    }

    void Reveal(int ind)
    {
        txts[ind].text = Content[ind].ToString();
    }

    public void SetComplete(bool ani)
    {
        completed = true;
        for (int i = 0; i < txts.Count; i++)
        {
            Reveal(i);
            if (ani)
            {
                gos[i].transform.DOScale(1.2f, 0.1f).SetDelay(i * 0.05f);
                gos[i].transform.DOScale(1f, 0.1f).SetDelay(i * 0.05f + 0.1f);
            }
        }
    }

    public void ShakeAsAlreadyComplete()
    {
        float tm = 0.07f;
        transform.DOBlendableLocalMoveBy(new Vector2(-20f, 0f), tm);
        transform.DOBlendableLocalMoveBy(new Vector2(40f, 0f), tm).SetDelay(tm);
        transform.DOBlendableLocalMoveBy(new Vector2(-20f, 0f), tm).SetDelay(tm * 2);
    }

    /// <summary>
    /// Hides every letter again; hint_num is kept so SetHint can reveal the hinted cells again.
    /// </summary>
    public void Reset()
    {
        completed = false;
        foreach (Text txt in txts)
        {
            txt.text = string.Empty;
        }
    }

    public void SetHint(int count)
    {
        hint_num = count;
        for (int i = 0; i < hint_num; i++)
        {
            Reveal(i);
        }
    }

    public bool isAllHintted()
    {
        return hint_num >= txts.Count;
    }

    public void DoHint()
    {
        Reveal(hint_num);
        gos[hint_num].transform.DOScale(1.3f, 0.15f);
        gos[hint_num].transform.DOScale(1f, 0.15f).SetDelay(0.15f);
        hint_num++;
    }

    /// <summary>
    /// Reveals one chosen cell after a delay (the butterfly's hint); hint_num is not changed.
    /// </summary>
    public void DoTargetedHint(int ind, float delay)
    {
        if (delay <= 0)
        {
            Reveal(ind);
            return;
        }
        StartCoroutine(proc_TargetedHint(ind, delay));
    }

    IEnumerator proc_TargetedHint(int ind, float delay)
    {
        yield return new WaitForSeconds(delay);
        Reveal(ind);
    }

    public void SetAsDonutWord()
    {
        isDontWord = true;
        img_donut.gameObject.SetActive(true);
    }

    /// <summary>
    /// The gingerbread stands on cell step; the cells after it still hold their bread.
    /// </summary>
    public void SetAsFlyDonut(int step)
    {
        isFlyDonutWord = true;
        for (int i = 0; i < breads.Count; i++)
        {
            breads[i].gameObject.SetActive(i > step);
        }
    }

    public void SetOffFlyingDonut()
    {
        isFlyDonutWord = false;
        foreach (Image bread in breads)
        {
            bread.gameObject.SetActive(false);
        }
    }
}
