/*
 * Runs one daily word-puzzle level on a square grid of letter tiles. Init must run once before
 * PrepareForDailyLevel, which removes duplicate answers, builds the answer lookup and the
 * correctness list, and spawns the tiles and answer rows. Pointer down, drag and up build a chain
 * of tile indices in drag_session_inds, redrawing the line and the preview as the chain grows. On
 * release CheckCorrect compares the spelled string with the answers, hides the tiles of a new find
 * and calls CheckLevelComplete, which pays coins, saves progress and shows the completion popup.
 * Hints spend coins to reveal letters in the least-hinted unfinished row.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridGame : PanelBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// Duration in seconds of the tile grow and shrink tweens when a tile is picked or released.
    /// </summary>
    public const float LETTER_SCALE_TM = 0.1f;
    /// <summary>
    /// Hit radius in a tile's local units before scaling by letterScale; at letterScale 1.5 the
    /// squared test value is 40*40*1.5*1.5 = 3600, a 60-unit radius.
    /// </summary>
    public const float LETTER_TOUCH_DIS = 40;

    public TempLetters tempLetters;
    public Text txt_level;
    public LineDrawer lineDrawer;
    public Text txt_hint;
    private SD_DailyLevel sd_dailylevel;
    /// <summary>
    /// Zero-based position of this level within the day; it is shown plus one in the title and
    /// passed to the completion popup.
    /// </summary>
    private int indayInd;
    
    /// <summary>
    /// Maps each answer string to its index, which is also its slot in ans_correctness and
    /// answer_rows, so a spelled word finds its row in one lookup.
    /// </summary>
    private Dictionary<string, int> dic_ans_ind;
    private int letter_count;
    private int answer_count;

    public AnswerGroup answerGroup;
    private List<AnswerRow> answer_rows;
    public Letter tp_letter;
    private List<Letter> letters;
    private List<MulSp> letter_msps;
    private float letterScale = 1;
    public RectTransform letter_container;
    private float cell;
    
    /// <summary>
    /// While false, every pointer handler returns at once; CheckLevelComplete clears it when the
    /// last answer is found.
    /// </summary>
    bool user_control;
    bool level_completed;
    bool shuffling;

    bool swiping;

    List<bool> ans_correctness;
    int corrected_count;
    bool isLatestLevel;
    
    List<int> availableLength;
    bool in_drag_session;
    /// <summary>
    /// Tile indices in the order the current drag picked them; the spelled word, the line and the
    /// release animations all read this list, so it is cleared only after CheckCorrect has used it.
    /// </summary>
    List<int> drag_session_inds;

    public GameObject freeHintBtn;
    public Text hint_cost;

    /// <summary>
    /// Creates the containers once and hides the panel; PrepareForDailyLevel clears and refills
    /// them for each level instead of reallocating.
    /// </summary>
    public void Init()
    {
        dic_ans_ind = new Dictionary<string, int>();
        letters = new List<Letter>();
        letter_msps = new List<MulSp>();
        answer_rows = new List<AnswerRow>();
        
        drag_session_inds = new List<int>();
        ans_correctness = new List<bool>();

        gameObject.SetActive(false);

        availableLength = new List<int>();
    }

    public void PrepareForDailyLevel(SD_DailyLevel dc_level , int indayInd_)
    {

        System.DateTime date = OverallScript.self.today;
        // Month abbreviation, day number, then indayInd_ + 1, so the second level of the day ends
        // in "- 2".
        txt_level.text = date.ToString("MMM") + " " + date.Day + " - " + (indayInd_ + 1);

        AnalyticManager.self.SetDailyLevelStart(dc_level.Index.ToString());

        sd_dailylevel = dc_level;
        indayInd = indayInd_;
        letter_count = sd_dailylevel.letters.Length;
        txt_hint.text = dc_level.hint;

        hint_cost.text = Data.DataTable.Inst.HintCost.ToString();

        gameObject.SetActive(true);

        shuffling = false;
        swiping = false;
        dic_ans_ind.Clear();
        ans_correctness.Clear();
        availableLength.Clear();
        // A duplicate is removed from the level's own answer list and i steps back, so the answer
        // that shifts into slot i is still checked; answer indices, dic_ans_ind values and
        // ans_correctness slots stay aligned. Example: answers [A, B, A, C] become [A, B, C] with
        // C at index 2.
        for (int i = 0; i < sd_dailylevel.answers.Count; i++)
        {
            if (dic_ans_ind.ContainsKey(sd_dailylevel.answers[i]))
            {
                print("WARNING: Removed dulplcated answer: " + sd_dailylevel.answers[i]);
                sd_dailylevel.answers.RemoveAt(i);
                i--;
                continue;
            }
            int answer_length = sd_dailylevel.answers[i].Length;
            if (!availableLength.Contains(answer_length))
            {
                availableLength.Add(answer_length);
            }
            dic_ans_ind.Add(sd_dailylevel.answers[i], i);
            ans_correctness.Add(false);
        }

        // Taken after the duplicates are gone, so it counts distinct answers only.
        answer_count = sd_dailylevel.answers.Count;

        GenerateLetters();

        // Rows are built from the deduplicated list, and answer_rows refers to the same list as
        // answerGroup, so index i here is row i there.
        answerGroup.GenerateAnswers(sd_dailylevel);
        answer_rows = answerGroup.answer_rows;

        level_completed = false;
        user_control = true;
        drag_session_inds.Clear();
        corrected_count = 0;


    }


    public void Update()
    {
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Space))
        {
            corrected_count = 1000;
            CheckLevelComplete();
        }
    }

    void GenerateLetters()
    {
        // matrix is the grid's side length; smaller grids get larger tiles and wider spacing, and
        // any size other than 2, 3 or 4 keeps 1.1 and 130.
        int matrix = sd_dailylevel.matrix;
        // Tiles of a previous level are destroyed first so that indices in letters match positions
        // in the level's letter string.
        foreach (Letter letter in letters)
        {
            Destroy(letter.gameObject);
        }
        letters.Clear();
        letter_msps.Clear();


        letterScale = 1.1f;
        cell = 130;

        if (matrix == 4)
        {
            letterScale = 1.2f;
            cell = 150;
        }
        else if (matrix == 3)
        {
            letterScale = 1.5f;
            cell = 190;
        }
        else if (matrix == 2)
        {
            letterScale = 1.8f;
            cell = 260;
        }

        for (int i = 0; i < letter_count; i++)
        {
            GameObject obj = Instantiate(tp_letter.gameObject, letter_container, false);
            obj.SetActive(true);
            Letter letter = obj.GetComponent<Letter>();
            letter.letter = sd_dailylevel.letters[i];
            
            letters.Add(letter);

            Text txt = letter.text;
            txt.text = sd_dailylevel.letters[i].ToString();
            // A '0' marks an empty cell: the tile still holds its index so the grid arithmetic
            // stays correct, but it is inactive, and every pointer handler skips inactive tiles.
            if (sd_dailylevel.letters[i] == '0')
            {
                obj.SetActive(false);
            }

            // block location
            int x = i % matrix;
            // Column is i % matrix and row is i / matrix, shifted by half the grid so it centres
            // on the container. Example: matrix 3, i = 5 gives column 2, row 1, offset 1, local
            // position (1, 0) * 190 = (190, 0); row 0 sits lowest because positive local y points
            // up.
            int y = i / matrix;
            float centerOffset = (matrix - 1) * 0.5f;
            Vector2 lp = new Vector2(x - centerOffset, y - centerOffset);

            obj.transform.localPosition = lp * cell;

            // block scale

            Vector3 finalScale = new Vector3(letterScale, letterScale, letterScale);
         
            // Starting from zero, the additive scale tween ends at exactly letterScale, after a
            // 0.5 s delay and a 2 s elastic ease.
            obj.transform.localScale = Vector3.zero;
            obj.transform.DOBlendableScaleBy(finalScale, 2).SetEase(Ease.OutElastic).SetDelay(.5f);
            
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!user_control)
        {
            return;
        }
        if (shuffling)
        {
            return;
        }
        // Comparing squared distances avoids a square root for each tile.
        float detectDistanceSqr = LETTER_TOUCH_DIS * LETTER_TOUCH_DIS * letterScale * letterScale;

        for (int i = 0; i < letters.Count; i++)
        {
            if (!letters[i].gameObject.activeSelf)
            {
                continue;
            }
            Vector2 outPos;
            // The press point is converted into each tile's local space, so its length is the
            // distance from that tile's pivot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(letters[i].GetComponent<RectTransform>(), eventData.position, Camera.main, out outPos);

            if (outPos.sqrMagnitude < detectDistanceSqr)
            {
                // Only the first tile in reach is taken; a press between tiles adds nothing, and
                // the first tile is then taken by OnDrag.
                drag_session_inds.Add(i);

                letters[i].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM);
                letters[i].mulsp.setSprite(1);
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID4_click_word);
                break;
            }
        }

        // The line is drawn even when no tile was hit, so its free end still follows the pointer.
        DrawLine(Camera.main.ScreenToWorldPoint(eventData.position));
        tempLetters.UpdateLetters(getCurrentString(), '&');

        swiping = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!user_control)
        {
            return;
        }
        if (shuffling)
        {
            return;
        }

        float detectDistanceSqr = LETTER_TOUCH_DIS * LETTER_TOUCH_DIS * letterScale * letterScale;
        // Stays -1 when the press landed outside every tile.
        int lastInd = -1;
        if (drag_session_inds.Count > 0)
        {
            lastInd = drag_session_inds[drag_session_inds.Count - 1];
        }

        for (int i = 0; i < letters.Count; i++)
        {
            if (!letters[i].gameObject.activeSelf)
            {
                continue;
            }
            Vector2 outPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(letters[i].GetComponent<RectTransform>(), eventData.position, Camera.main, out outPos);

            if (outPos.sqrMagnitude < detectDistanceSqr)
            {
                // Touching a chosen tile only matters when it is the one before the last: that
                // undoes the last pick, so dragging back retraces the word; other repeats are
                // ignored, so no tile appears twice.
                if (drag_session_inds.Contains(i))
                {
                    if (drag_session_inds.Count > 1 && i == drag_session_inds[drag_session_inds.Count - 2])
                    {
                        int ind = drag_session_inds[drag_session_inds.Count - 1];

                        letters[ind].transform.DOScale(letterScale, LETTER_SCALE_TM);
                        letters[ind].mulsp.setSprite(0);

                        drag_session_inds.RemoveAt(drag_session_inds.Count - 1);

                        

                        tempLetters.UpdateLetters(this.getCurrentString(), '&');


                        break;
                    }
                }
                else
                {
                    // Adjacency covers all eight directions: row and column may each differ by at
                    // most one. Example with matrix 4: last index 5 is row 1, column 1; index 10
                    // (row 2, column 2) is accepted, index 7 (row 1, column 3) is not.
                    int matrix = sd_dailylevel.matrix;
                    int ind_y = i / matrix;
                    int ind_x = i % matrix;
                    int last_y = lastInd / matrix;
                    int last_x = lastInd % matrix;

                    bool y_diff = Mathf.Abs(last_y - ind_y) <= 1;
                    bool x_diff = Mathf.Abs(last_x - ind_x) <= 1;
                    // With no letter yet (pressed outside the letters), any letter starts the word.
                    if (lastInd < 0 || (y_diff && x_diff))
                    {
                        XLogger.Log(" Drag i : " + i + " , lastInd " + lastInd);
                        drag_session_inds.Add(i);
                        letters[i].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM);
                        letters[i].mulsp.setSprite(1);
                        tempLetters.UpdateLetters(this.getCurrentString(), '&');

                        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID4_click_word);
                    }
                    // The loop stops at the first tile under the pointer, whether or not it was
                    // added.
                    break;
                }
            }
        }

        // Redrawn on every drag event so the line's trailing end tracks the pointer.
        DrawLine(Camera.main.ScreenToWorldPoint(eventData.position));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!user_control)
        {
            return;
        }
        if (shuffling)
        {
            return;
        }

        if (drag_session_inds.Count > 0)
        {
            // CheckCorrect runs before the clear because it and the release animations read the
            // chosen indices.
            CheckCorrect();
            drag_session_inds.Clear();
        }

        swiping = false;
    }

    void DrawLine(Vector3 PointerPosition)
    {
        // Line points are the world positions of the chosen tiles in pick order, with the pointer
        // position passed as the trailing end.
        Vector3[] lps = new Vector3[drag_session_inds.Count];
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            lps[i] = letters[drag_session_inds[i]].transform.position;
        }
        lineDrawer.DrawLine(ref lps, PointerPosition);
    }


    /// <summary>
    /// Two quick pulses that end at rest size after 1.3 s; the sprite reset means these tiles show
    /// the unpicked look when Reset reactivates them.
    /// </summary>
    public void AfterLineUP_Correct()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, 0.2f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.2f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale * 1, 0.2f).SetDelay(0.3f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.5f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale * 1, 0.4f).SetDelay(0.9f);
            letters[drag_session_inds[i]].mulsp.setSprite(0);
        }
    }

    public void AfterLineUP_Same()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, LETTER_SCALE_TM);
            letters[drag_session_inds[i]].mulsp.setSprite(0);
        }
    }

    public void AfterLineUP_Wrong()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, LETTER_SCALE_TM);

            // Four 35-unit nudges alternate left and right, 0.07 s each, so a tile ends where it
            // started after 0.28 s; blendable moves combine with the scale tween.
            float tm = 0.07f;
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(-35, 0), tm);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(35, 0), tm).SetDelay(tm);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(-35, 0), tm).SetDelay(tm * 2);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(35, 0), tm).SetDelay(tm * 3);
            letters[drag_session_inds[i]].mulsp.setSprite(0);
        }
    }

    public void CheckCorrect()
    {
        string currentString = getCurrentString();

        // An empty or one-tile chain counts as neither right nor wrong: the line fades white and
        // the tiles return to rest.
        if (currentString.Length <= 1)
        {
            tempLetters.DoJustFade();
            lineDrawer.FadeLine(Color.white);
            AfterLineUP_Same();
            return;
        }
        if (dic_ans_ind.ContainsKey(currentString))
        {
            int answeredInd = dic_ans_ind[currentString];
            if (ans_correctness.Count <= answeredInd)
            {
                return;
            }

            // A word found earlier shakes its row and changes no state.
            if (ans_correctness[answeredInd])
            {
                // REPEAT as completed ANSWER
                answer_rows[answeredInd].ShakeAsAlreadyComplete();


                tempLetters.DoCorrectSame();
                lineDrawer.FadeLine(Color.yellow);
                AfterLineUP_Same();

                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID7_repeated_word);
            }
            else
            {
                // SET TO COMPLETE
                answer_rows[answeredInd].SetComplete(true);
                ans_correctness[answeredInd] = true;

                // Counting and the completion check happen before the tiles are hidden; on the
                // last answer CheckLevelComplete also switches off input.
                corrected_count++;
                CheckLevelComplete();
                // Tiles of a found word are hidden, so each tile serves only one answer until
                // Reset.
                foreach (int letter_ind in drag_session_inds)
                {
                    letters[letter_ind].gameObject.SetActive(false);
                }


                tempLetters.DoCorrectNew();
                lineDrawer.FadeLine(Color.green);
                AfterLineUP_Correct();

                // Sound picked by length: 6 or more letters, 4 or 5, otherwise 2 or 3.
                if (currentString.Length >= 6)
                {
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID5_right_word_c);
                }
                else if (currentString.Length >= 4)
                {
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID5_right_word_b);
                }
                else
                {
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID5_right_word_a);
                }
            }
        }
        else
        {
            // WRONG
            tempLetters.DoWrong();
            lineDrawer.FadeLine(OverallScript.self.line_colors[2]);
            AfterLineUP_Wrong();

            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID6_wrong_word);
        }

    }


    /// <summary>
    /// Returns true only on the call that first reaches the answer count; later calls return false
    /// because level_completed is already set.
    /// </summary>
    public bool CheckLevelComplete()
    {
        if (level_completed)
        {
            return false;
        }
        if (corrected_count >= ans_correctness.Count)
        {
            level_completed = true;
            user_control = false;

            // inday_progess counts finished levels of the day; when it reaches 3 the day is added
            // to dc_days, and the coins and save follow before the popup coroutine starts.
            OverallScript.self.profile.inday_progess ++;
            if (OverallScript.self.profile.inday_progess >= 3)
            {
                OverallScript.self.profile.dc_days.Add(OverallScript.self.today);
            }



            OverallScript.self.AddCoin(ConstData.DC_LEVEL_COINS, false);

            OverallScript.self.profile.SaveGame();




            StartCoroutine(Proc_LevelComplete());

            return true;
        }
        return false;
    }

    IEnumerator Proc_LevelComplete()
    {
        // Win sound at 0.6 s, popup and analytics 1.8 s after completion.
        yield return new WaitForSeconds(0.6f);

        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID11_levelWin);
        yield return new WaitForSeconds(1.2f);
        OverallScript.self.uis.ShowPopup(UIPopup.LEVEL_COMPLETE);
        PopupLevelComplete plc = OverallScript.self.uis.popups[(int)UIPopup.LEVEL_COMPLETE] as PopupLevelComplete;
        plc.LoadForDaily(indayInd);

        AnalyticManager.self.SetDailyLevelComplete();
    }

    /// <summary>
    /// Shows every non-empty tile again, returns each row to its hint count and clears correctness,
    /// so all answers can be found again.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < letter_count; i++)
        {
            if (sd_dailylevel.letters[i] == '0')
            {
                continue;
            }
            letters[i].gameObject.SetActive(true);
        }
        foreach (AnswerRow row in answer_rows)
        {
            row.Reset();
            row.SetHint(row.hint_num);
        }
        for (int i = 0; i < ans_correctness.Count; i++)
        {
            ans_correctness[i] = false;
        }
        corrected_count = 0;
    }



    public void Hint()
    {
        // Short of coins, no hint is given and nothing is charged: the starter kit popup opens if
        // it triggers, otherwise the shop.
        if (OverallScript.self.profile.coins < Data.DataTable.Inst.HintCost)
        {
            var showStarterKit = ShopItemStarterKit.TryToTriggerStarterKit();

            if(showStarterKit)
            {
                OverallScript.self.uis.ShowPopup(UIPopup.STARTER_KIT);
            }
            else
            {
                OverallScript.self.uis.ShowPopup(UIPopup.SHOP);
            }
            
            
            
            return;
        }

        // Paid only when a row still has a letter to reveal.
        if (answer_rows.Exists(row => !row.completed && !row.isAllHintted()))
        {
            // The condition above matches the rows NormalHInt can pick, so coins are taken only
            // when a row is eligible.
            OverallScript.self.CostCoin(Data.DataTable.Inst.HintCost);
            DoHint();
        }
    }

    public void DoHint()
    {
        // The hint counter is saved before the letter is revealed.
        OverallScript.self.profile.HintUsed++;
        OverallScript.self.profile.SaveGame();

        NormalHInt();


        AnalyticManager.self.level_hint_count++;
    }

    /// <summary>
    /// Picks the unfinished, not fully hinted row with the fewest hints; ties go to the earliest
    /// row because the comparison is strict, and a row with zero hints ends the search. Example:
    /// hint counts [2, 1, 1] pick row 1. With no eligible row nothing happens.
    /// </summary>
    public void NormalHInt()
    {
        AnswerRow row = null;
        int num = 1000;
        for (int i = 0; i < answer_rows.Count; i++)
        {
            if (answer_rows[i].completed)
            {
                continue;
            }
            if (answer_rows[i].isAllHintted())
            {
                continue;
            }
            if (answer_rows[i].hint_num < num)
            {
                row = answer_rows[i];
                num = answer_rows[i].hint_num;
                if (num == 0)
                {
                    break;
                }
            }
        }
        if (row != null)
        {
            row.DoHint();
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID9_hint);
        }
    }

    

    string getCurrentString()
    {
        // Concatenates the tile letters in pick order; an empty chain gives an empty string.
        System.Text.StringBuilder sb = new System.Text.StringBuilder(this.drag_session_inds.Count);
        for (int i = 0; i < this.drag_session_inds.Count; i++)
        {
            sb.Append(this.letters[this.drag_session_inds[i]].GetComponent<Letter>().letter);
        }
        return sb.ToString();
    }

}
