/*
 * Two-page word book. The left page lists letters A-Z with found/total counts, and the right page
 * lists the words of one letter, masking words the player has not found. Init creates the 26 menu
 * items once, each holding a reference back to this book. Show recounts the menu and snaps the
 * book back to the left page. OpenLetters slides to the right page, locks the left page, and
 * rebuilds the word list. StaticData.self.extra_wordByIndex supplies the words per letter, and
 * profile.extra_words marks which ones are found.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ExtraWordBook : PopupBase
{
    public GameObject book;

    public Text txt_overallProgress;
    public GameObject btnClose;
    public CanvasGroup cg_left;
    public ScrollRect scroll_left;
    public GameObject tp_menuItem;
    public GameObject menuContainer;
    List<ExtraBook_MenuItem> menuItems;

    public Text txt_right_title;
    public Text right_overallProgress;
    public RectTransform right_bar;
    public GameObject tp_wordItem;
    public GameObject wordContainer;

    /// <summary>
    /// masks[n] holds n+1 question marks and is used in place of an unfound word.
    /// </summary>
    string[] masks = new string[] { "?","??","???","????", "?????", "??????", "???????", "????????" };
    /// <summary>
    /// Line objects created by GenWords. They are destroyed at the start of the next GenWords call.
    /// </summary>
    List<GameObject> lines;

    public override void Init()
    {
        GenMenu();
    }

    public void GenMenu()
    {
        menuItems = new List<ExtraBook_MenuItem>();
        lines = new List<GameObject>();
        tp_menuItem.SetActive(false);

        // Items are created in A-Z order, so UpdateMenu can address them by the same running
        // index.
        for (char a = 'A'; a <= 'Z'; a++)
        {
            GameObject createObj = Instantiate(tp_menuItem, menuContainer.transform);
            createObj.SetActive(true);
            ExtraBook_MenuItem item = createObj.GetComponent<ExtraBook_MenuItem>();
            item.book = this;
            item.letter = a;
            menuItems.Add(item);
        }
    }

    public void UpdateMenu()
    {

        int total = 0;


        int cur_total = 0;

        int it = 0;
        for (char a = 'A'; a <= 'Z'; a++)
        {
            int cur_count = 0;

            int cur = 0;

            // For a letter with entries, the found words among them are counted. Letters without
            // an entry keep a zero count and their menu item is hidden.
            if (StaticData.self.extra_wordByIndex.ContainsKey(a))
            {
                cur_count = StaticData.self.extra_wordByIndex[a].Count;
                foreach (var item in StaticData.self.extra_wordByIndex[a])
                {
                    if (OverallScript.self.profile.extra_words.Contains(item))
                    {
                        cur++;
                    }
                }
            }
            else
            {
                cur_count = 0;
                menuItems[it].gameObject.SetActive(false);
            }


            total += cur_count;
            cur_total += cur;

            // Each item is refreshed with its letter, total and found count before UpdateData
            // redraws it.
            menuItems[it].letter = a;

            menuItems[it].total = cur_count;
            menuItems[it].completed = cur;
            menuItems[it].UpdateData();

            it++;

        }

        // The overall label sums found words and totals across all letters.
        txt_overallProgress.text = cur_total + "/" + total;

    }


    public void GenWords(char c)
    {
        tp_wordItem.SetActive(false);

        // The previous letter's lines are cleared first, so switching letters never stacks lists.
        foreach (var item in lines)
        {
            Destroy(item);
        }
        lines.Clear();

        // For a letter with no entry, the old lines are already gone and the right-page title and
        // bar keep their previous values.
        if (!StaticData.self.extra_wordByIndex.ContainsKey(c)) return;
        var words = StaticData.self.extra_wordByIndex[c];

        int found = 0;


        ExtraBook_LineItem cur_line = null;

        int index = 0;

        while (index < words.Count)
        {
            if (cur_line == null)
            {
                var lineObj = Instantiate(tp_wordItem, wordContainer.transform);
                lines.Add(lineObj);
                lineObj.SetActive(true);

                cur_line = lineObj.GetComponent<ExtraBook_LineItem>();
                cur_line.Init();
            }

            bool hasFound = false;
            var word = words[index];
            if (OverallScript.self.profile.extra_words.Contains(word))
            {
                hasFound = true;
            }
            else
            {
                // Mask length follows word length, capped at 8. For example, a 5-letter word shows
                // "?????", while a 12-letter word shows 8 marks.
                int wid = Mathf.Clamp(word.Length - 1, 0, 7);
                word = masks[wid];
            }

            // False means the line is full. A new line is then created and the same word is
            // retried, so index and the found count advance only after a word is placed.
            bool added = cur_line.AddWord(word, hasFound);
            if (!added)
            {
                cur_line = null;
                continue;
            }
            else
            {
                if (hasFound) found++;
                index++;
            }

        }

        // Forces layout now, so the new lines get their sizes in this frame rather than on the
        // next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(wordContainer.GetComponent<RectTransform>());

        right_overallProgress.text = found + "/" + words.Count;
        // The fraction is found over total, raised to 0.1 when it is non-zero. For example, 1 of
        // 40 gives 0.025, which becomes 0.1 and a 41 px bar; 0 found stays empty.
        float f = (float)found / words.Count;
        if(f<0.1f && f > 0)
        {
            f = 0.1f;
        }
        right_bar.sizeDelta = new Vector2(f*410f, 52f);
        txt_right_title.text = c + "";
    }

    public override void Show(bool useAni = true)
    {
        base.Show(useAni);
        UpdateMenu();
        // Instant, so the book opens on the left page without animating.
        MoveBack(true);
    }


    public void OpenLetters(char c)
    {
        print("OpenLetters"+c);
        MoveToRight();

        GenWords(c);
    }

    public void MoveToRight()
    {
        // The left page is locked while the right page is shown. MoveBack re-enables it and the
        // close button.
        cg_left.interactable = false;
        // Slides over 0.5 s; MoveBack reverses this with x 500.
        book.transform.DOLocalMoveX(-500, 0.5f);
        scroll_left.enabled = false;
        btnClose.gameObject.SetActive(false);
    }

    public void MoveBack(bool instant = false)
    {
        cg_left.interactable = true;
        scroll_left.enabled = true;
        book.transform.DOLocalMoveX(500, instant ? 0 : 0.5f);
        btnClose.gameObject.SetActive(true);
    }
}
