/*
 * Fills one line of the extra-word book with at most four word labels, within a letter budget of
 * 24. Missing words are drawn in missingColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtraBook_LineItem : MonoBehaviour 
{
    public List<Text> items;

    int ind;
    int letterCount;
    const int MAX = 24;
    public Color missingColor;

    public void Init()
    {
        foreach (Text t in items)
        {
            t.gameObject.SetActive(false);
        }
    }

    public bool AddWord(string str, bool got)
    {
        // The first word of a line is accepted whatever its length.
        if (ind == 0)
        {
            items[ind].text = str;
            items[ind].gameObject.SetActive(true);

            letterCount += str.Length + 2;

            if (!got)
            {
                items[ind].color = missingColor;
            }

            ind++;

            return true;
        }

        if (ind >= 4)
            return false;
        if (letterCount + str.Length > MAX)
            return false;
        items[ind].gameObject.SetActive(true);

        items[ind].text = str;

        // Each word charges its length plus two. "CAT" then "HOUSE" gives 5 and then 12, so a
        // further word fits only if 12 + its length ≤ 24.
        letterCount += str.Length + 2;

        if (!got)
        {
            items[ind].color = missingColor;
        }

        ind++;

        return true;
    }
}
