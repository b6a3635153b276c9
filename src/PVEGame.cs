/*
 * Runs a timed word-swipe round against computer players. Pointer events collect the indices of
 * letters laid out in a circle. On release, those letters form a string that CheckCorrect matches
 * against the level's answers and the hidden-word list. Correct new answers complete answer rows
 * and raise the owner's score. Every score change reaches OnChangePlayerScore through each
 * player's delegate, which redraws that player's bar and ends the round once a full score is
 * reached. Update advances the computer players every frame and marks the leaders. A
 * once-per-second countdown ends the round after three minutes. Init must run before
 * PrepareForPVELevel, because it creates the collections that PrepareForPVELevel fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;
using wuxingogo.tools;
using UnityEngine.EventSystems;

public class PVEGame : GamePlayBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// When false, Update returns before advancing the computer players or refreshing the crowns
    /// and the near-victory alert.
    /// </summary>
    public bool isUpdatePVPAI = true;
    /// <summary>
    /// Rebuilt in every Update with every player tied at the top score. Because the search starts
    /// from zero, all players with score 0 count as leaders at the start of a round.
    /// </summary>
    public List<ComputerPlayer> BestPlayer = new List<ComputerPlayer>();
    
    /// <summary>
    /// Used as the duration, in seconds, of the short scale and move tweens on letters and the help
    /// button.
    /// </summary>
    public const float LETTER_SCALE_TM = 0.1f;
    /// <summary>
    /// Hit radius around a letter's centre in its local units. It is multiplied by letterScale and
    /// compared squared against the touch offset.
    /// </summary>
    public const float LETTER_TOUCH_DIS = 40f;
    /// <summary>
    /// Chosen in GenerateLetters from the letter count. It is the resting scale that every letter
    /// tween returns to.
    /// </summary>
    private float letterScale = 1f;

    public TempLetters tempLetters;
    public Text txt_level;

    public LineDrawer lineDrawer;

    public ExtraWordButtonScript extraWordButton;
    public GameObject btn_help;

    public CanvasGroup ingamePopup;
    public Text ingamePopup_text;

    public CanvasGroup ingameBubble;
    public Text ingameBubble_text;

    int cur_picker;
    int cur_pack;
    int cur_level;
    SD_Level sd_level;

    /// <summary>
    /// Built in PrepareForPVELevel after duplicates are removed, so each value indexes
    /// sd_level.answers, ans_correctness and answer_rows alike.
    /// </summary>
    Dictionary<string, int> dic_ans_ind;//lookup the string to get correct index
    int letter_count;
    int answer_count;

    public AnswerGroup answerGroup;
    List<AnswerRow> answer_rows;

    public Text tp_letter;
    List<Text> letters;
    public RectTransform letter_container;

    bool user_control;

    [XAttribute]
    bool level_completed;
    bool shuffling;
    bool swiping;

    /// <summary>
    /// Parallel to the answers list: an entry turns true the first time that answer is found.
    /// corrected_count counts those first finds.
    /// </summary>
    List<bool> ans_correctness;
    int corrected_count;

    bool isLatestLevel;
    /// <summary>
    /// Counts consecutive releases with one letter or fewer. At 5 a swipe hint pops up and the
    /// count restarts.
    /// </summary>
    int cluelessCount;
    /// <summary>
    /// Counts wrong attempts since the last new correct answer. It drives the help button and the
    /// sympathetic encourage texts.
    /// </summary>
    int failedCount;

    /// <summary>
    /// Counts new correct answers found in a row with no wrong attempt between them.
    /// </summary>
    int perfectSuccessCount;
    bool completedAnyLongestLetter;

    /// <summary>
    /// Each encourage type starts the round with two uses. Its cooldown counts down by one per new
    /// correct answer.
    /// </summary>
    int geniusLeft;
    int geniusCoolDown;

    int sweetLeft;
    int sweetCoolDown;

    int delicousLeft;
    int delicousCoolDown;

    List<int> availableLength;

    int specialLetterFailCount;

    bool in_drag_session;
    /// <summary>
    /// Indices into letters in the order the finger reached them. It is the single source for the
    /// current word, the line and the letter animations.
    /// </summary>
    List<int> drag_session_inds;

    bool donutEnabled;
    int donutWordCount;

    List<int> donut_index;

    bool gingerEnabled;
    int gingerWordInd;
    [HideInInspector]
    public int gingerInWordStep;

    public MulSp msp_btn_hint;
    public Text hint_cost;

    public GameObject shuffleBtn;

    public PVPResultPanel resultPanel;

    List<ComputerPlayer> existPlayer = new List<ComputerPlayer>();

    /// <summary>
    /// The entry whose Name equals the localized "You". CheckCorrect raises this player's score
    /// directly.
    /// </summary>
    public ComputerPlayer OwnerPlayer;

    /// <summary>
    /// Indexed by each player's SeatIndex. Each image is the progress bar, and its siblings hold
    /// the score text, name and crown.
    /// </summary>
    public List<Image> PlayerProgress;

    public bool specialLetterEnabled;
    public char specialLetter;

    public Text CountdownLabel;

    /// <summary>
    /// Local-clock deadline set by RecordTime. UpdateCountLabel compares it with DateTime.Now.
    /// </summary>
    public DateTime EndTime;

    public Color OtherColor;
    public Color OwnerColor;

    public Text AlertLabel;

    /// <summary>
    /// Set once per round, by either the 30-second mark or the near-victory alert. This makes the
    /// music switch happen only once.
    /// </summary>
    public bool IsNearlyEnd;

    /// <summary>
    /// Creates the collections that PrepareForPVELevel later clears and fills, and hides the game
    /// until a round is prepared.
    /// </summary>
    public void Init()
    {
        dic_ans_ind = new Dictionary<string, int>();
        letters = new List<Text>();
        answer_rows = new List<AnswerRow>();
        drag_session_inds = new List<int>();
        ans_correctness = new List<bool>();
        gameObject.SetActive(false);
        donut_index = new List<int>();
    }

    /// <summary>
    /// Starts a three-minute round from the current local time and re-arms the once-per-round music
    /// switch.
    /// </summary>
    void RecordTime()
    {
        DateTime now = DateTime.Now;
        
        EndTime = now.AddMinutes(3);

        IsNearlyEnd = false;
    }

    /// <summary>
    /// Called once per second by InvokeRepeating. Between 30 and 10 seconds the label turns red.
    /// Below 10 seconds it also plays a tick sound and keeps the red from the previous band. Above
    /// that it is green. At zero or below it ends the round. Example: 25.4 s left shows "00:25" in
    /// red.
    /// </summary>
    void UpdateCountLabel()
    {
        DateTime now = DateTime.Now;
        TimeSpan LeaveTime = EndTime - now;

        // The IsNearlyEnd flag keeps the music switch from repeating on every later tick.
        if (LeaveTime.TotalSeconds < 30 && !IsNearlyEnd)
        {
            IsNearlyEnd = true;
            OverallScript.self.SwitchMusicC();
        }

        if (LeaveTime.TotalSeconds < 30 && LeaveTime.TotalSeconds > 10)
        {
            CountdownLabel.color = Color.red;
            CountdownLabel.text = LeaveTime.Minutes.ToString("D2") + ":" + LeaveTime.Seconds.ToString("D2");
        }
        else if (LeaveTime.TotalSeconds < 10 && LeaveTime.TotalSeconds > 0)
        {
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID34_pvp_countdown);
            CountdownLabel.text = LeaveTime.Minutes.ToString("D2") + ":" + LeaveTime.Seconds.ToString("D2");
        }
        else if (LeaveTime.TotalSeconds > 0)
        {
            CountdownLabel.color = Color.green;
            CountdownLabel.text = LeaveTime.Minutes.ToString("D2") + ":" + LeaveTime.Seconds.ToString("D2");
        }
        else
        {
            CountdownLabel.text = "00:00";
            
            // Proc_LevelComplete cancels this repeating invoke 0.6 s later, before the next
            // one-second tick.
            NoTime();
        }
    }

    [XAttribute]
    void NoTime()
    {
        // Setting this first stops input handling and the per-frame AI update during the delay
        // before the results panel.
        level_completed = true;

        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID36_pvp_start_end);

        StartCoroutine(Proc_LevelComplete(true));
    }

    void InvokeTimeCountDown()
    {
        // Started by method name, so renaming UpdateCountLabel would silently stop the countdown.
        InvokeRepeating("UpdateCountLabel", 1F, 1F);
    }

    /// <summary>
    /// Sets up a round for the given players. It loads the level, binds each player's score
    /// callback, starts the clock, decides the special letter, indexes the answers, builds the
    /// letters and answer rows, and resets all per-round counters. The special letter must be set
    /// before GenerateLetters, which marks matching letters.
    /// </summary>
    public void PrepareForPVELevel(List<ComputerPlayer> existPlayer)
    {
        this.existPlayer = existPlayer;
        AlertLabel.transform.parent.gameObject.SetActive(false);
        RecordTime();
        sd_level = StaticData.self.TryGetPVELevel();

        answerGroup.GenerateAnswers(sd_level);
        gameObject.SetActive(true);
        letter_count = sd_level.all_letters.Length;
        
        for (int i = 0; i < existPlayer.Count; i++)
        {
            ComputerPlayer p = existPlayer[i];
            
            // If no name matches, OwnerPlayer keeps whatever it held before this call.
            if (p.Name.Equals(LanguageSetting.Inst.You))
            {
                OwnerPlayer = p;
            }

            // p is declared inside the loop body, so each delegate captures its own player.
            p.OnChangeScore = delegate(float score)
            {
                OnChangePlayerScore(p, score);
            };
            
            p.EnterGame(sd_level.answers.Count);
            p.Score = 0;
            
            ChangePlayerName(p);
            
        }
        InvokeTimeCountDown();

        if (sd_level.common_letter != null && sd_level.common_letter != String.Empty)
        {
            specialLetterEnabled = true;
            // Only the first character of the common letter string is used as the required letter.
            specialLetter = sd_level.common_letter[0];
        }
        else
        {
            specialLetterEnabled = false;
            // Even when disabled, this character still goes to GenerateLetters and tempLetters, so
            // any level letter equal to it is marked special.
            specialLetter = '&';
        }

        dic_ans_ind.Clear();
        ans_correctness.Clear();
        // Duplicates are removed in place, and i-- re-checks the element that slides into slot i.
        // Example: [AB, CD, AB] leaves {AB:0, CD:1} and answer_count 2.
        for (int i = 0; i < sd_level.answers.Count; i++)
        {
            if (dic_ans_ind.ContainsKey(sd_level.answers[i]))
            {
                print("WARNING: Removed dulplcated answer: " + sd_level.answers[i]);
                sd_level.answers.RemoveAt(i);
                i--;
                continue;
            }
            dic_ans_ind.Add(sd_level.answers[i], i);
            ans_correctness.Add(false);
        }

        answer_count = sd_level.answers.Count;
        // Needs letter_count and specialLetter, both set above.
        GenerateLetters();
        
        // Rows are generated again after duplicate removal, so row indices match dic_ans_ind.
        answerGroup.GenerateAnswers(sd_level);
        answer_rows = answerGroup.answer_rows;

        level_completed = false;
        user_control = true;

        drag_session_inds.Clear();

        //Init AI info
        corrected_count = 0;

        cluelessCount = 0;
        failedCount = 0;

        perfectSuccessCount = 0;
        completedAnyLongestLetter = false;

        geniusLeft = 2;
        geniusCoolDown = 0;

        sweetLeft = 2;
        sweetCoolDown = 0;

        delicousLeft = 2;
        delicousCoolDown = 0;

        specialLetterFailCount = 0;
        ingameBubble.gameObject.SetActive(false);
        btn_help.SetActive(false);

        gingerEnabled = false;
        donutEnabled = false;

        gingerWordInd = 0;
        gingerInWordStep = 0;

        AnalyticManager.self.SetPVPStart();

        HideEncourage();
    }

    /// <summary>
    /// Bar width is 223 scaled by score over the number of answer rows, with a fixed height of 51.
    /// Example: 5 rows and score 2 give 89.2 and the text "2/5".
    /// </summary>
    public void OnChangePlayerScore(ComputerPlayer player, float score)
    {
        Image playerProgress = PlayerProgress[player.SeatIndex];

        playerProgress.rectTransform.sizeDelta = new Vector2(223 * score / answer_rows.Count, 51f);

        playerProgress.transform.FindSibling("t_center").GetComponent<Text>().text = score + "/" + sd_level.answers.Count;
        
        // Any player, computer or owner, who reaches the answer count ends the round for everyone.
        if (score >= sd_level.answers.Count)
        {
            XLogger.Log("player : " + player.Name + " has already Complete the Game");
            level_completed = true;
            StartCoroutine(Proc_LevelComplete(true));
        }
    }

    public void ChangePlayerName(ComputerPlayer player)
    {
        Image playerProgress = PlayerProgress[player.SeatIndex];
        Text txtName = playerProgress.transform.FindSibling("Name").GetComponent<Text>();
        txtName.text = player.Name;
        txtName.color = player.Name == LanguageSetting.Inst.You ? Data.DataTable.Inst.PVPNameYouFont : Data.DataTable.Inst.PVPNameNormalFont;
    }

    /// <summary>
    /// Shows or hides the crown next to this player's progress bar.
    /// </summary>
    public void UpdatePlayerRanking(ComputerPlayer player, bool isBest)
    {
        Image playerProgress = PlayerProgress[player.SeatIndex];
        Transform t = playerProgress.transform.FindSibling("crown");
        t.gameObject.SetActive(isBest);
    }

    /// <summary>
    /// Moves the hint, shuffle, extra-word and help buttons under the four named anchor children.
    /// Zeroing local positions centres each button on its anchor. It also refreshes the hint price
    /// label.
    /// </summary>
    void SortUIPosition()
    {
        Transform uiPosition1 = this.transform.Find("UI_Position1");
        Transform uiPosition2 = this.transform.Find("UI_Position2");
        Transform uiPosition3 = this.transform.Find("UI_Position3");
        Transform uiPosition4 = this.transform.Find("UI_Position4");


        msp_btn_hint.transform.SetParent(uiPosition1);
        shuffleBtn.transform.SetParent(uiPosition2);
        extraWordButton.transform.SetParent(uiPosition3);
        btn_help.transform.SetParent(uiPosition4);

        msp_btn_hint.transform.localPosition = Vector3.zero;
        shuffleBtn.transform.localPosition = Vector3.zero;
        extraWordButton.transform.localPosition = Vector3.zero;
        btn_help.transform.localPosition = Vector3.zero;

        hint_cost.text = Data.DataTable.Inst.HintCost.ToString();

    }
    /// <summary>
    /// Evaluates the finished swipe. Each outcome picks its own letter animation, line colour and
    /// sound: one letter or fewer, a new answer, a repeated answer, a hidden word (via ExtraCheck),
    /// or a wrong word.
    /// </summary>
    public void CheckCorrect()
    {
        string current_string = getCurrentString();

        // A tap or a single letter is not treated as an attempt. It does not touch failedCount.
        if (current_string.Length <= 1)
        {
            tempLetters.DoJustFade();
            lineDrawer.FadeLine(OverallScript.self.line_colors[4]);

            AfterLineUP_Same();

            cluelessCount++;
            if (cluelessCount >= 5)
            {
                ShowIngamePopup(LanguageSetting.Inst.SwipeLetters);
                cluelessCount = 0;
            }

            return;
        }

        cluelessCount = 0;


        if (dic_ans_ind.ContainsKey(current_string))
        {
            int ans_ind = dic_ans_ind[current_string];//Get correct index
            // Guards the index before it is used in ans_correctness.
            if (ans_correctness.Count <= ans_ind)
            {//校對
                return;
            }
            if (ans_correctness[ans_ind])
            {//repeat same word
                answer_rows[ans_ind].ShakeAsAlreadyComplete();

                tempLetters.DoCorrectSame();
                lineDrawer.FadeLine(OverallScript.self.line_colors[1]);

                AfterLineUP_Same();

                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID7_repeated_word);
            }
            else
            {
                answer_rows[ans_ind].SetComplete(true);
                ans_correctness[ans_ind] = true;//true for correct

                // Counted before CheckLevelComplete, so the final answer ends the round in this
                // same call.
                corrected_count++;
                CheckLevelComplete();

                tempLetters.DoCorrectNew();
                lineDrawer.FadeLine(OverallScript.self.line_colors[0]);

                AfterLineUP_Correct();

                // AI prepare for encourage text choosing(different from auto saying)
                if (failedCount == 0)
                {
                    perfectSuccessCount++;
                }

                //Check show encourage text
                CheckAndShowEncourageText();

                failedCount = 0;

                OwnerPlayer.Score++;

                // The sound follows word length. Six or more letters play variant c, four or five
                // play b, and shorter words play a. Example: "PLANE" (5) plays b.
                if (current_string.Length >= 6)
                {
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID5_right_word_c);
                }
                else if (current_string.Length >= 4)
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
            // When ExtraCheck returns true it has already played its own feedback, so only unknown
            // words take the wrong path.
            if (!ExtraCheck())
            {
                tempLetters.DoWrong();
                lineDrawer.FadeLine(OverallScript.self.line_colors[2]);

                AfterLineUP_Wrong();

                // AI mistake time counting
                failedCount++;
                perfectSuccessCount = 0;

                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID6_wrong_word);
                if (specialLetterEnabled && !current_string.Contains(specialLetter + String.Empty))
                {
                    //show popup text for special letter
                    specialLetterFailCount++;
                    if (specialLetterFailCount > 0)
                    {
                        ShowIngamePopup(LanguageSetting.Inst.RequireBlueLetters);
                        specialLetterFailCount = 0;
                    }

                    // Letters equal to the required letter pulse twice as a pointer. They rise to
                    // 1.2x at 0.2 s and at 0.5 s, and settle back by 1.3 s.
                    foreach (Text t in letters)
                    {
                        char c = t.GetComponent<Letter>().letter;
                        if (c == specialLetter)
                        {
                            t.transform.DOScale(letterScale, 0.2f);
                            t.transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.2f);
                            t.transform.DOScale(letterScale, 0.2f).SetDelay(0.3f);
                            t.transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.5f);
                            t.transform.DOScale(letterScale, 0.4f).SetDelay(0.9f);
                        }
                    }
                }
            }

            // Also checked after hidden words, where failedCount stays unchanged. The pop-in snaps
            // to zero scale, overshoots to 1.2 and settles at 1.
            if (failedCount >= ConstData.SHOW_HELP_BUTTON_NUM && !btn_help.activeSelf)
            {
                btn_help.SetActive(true);
                btn_help.transform.DOScale(0f, 0f);
                btn_help.transform.DOScale(1.2f, 0.3f).SetDelay(0.05f);
                btn_help.transform.DOScale(1f, LETTER_SCALE_TM).SetDelay(0.3f);
            }

        }
    }

    /// <summary>
    /// Returns true only when the current string counts as a hidden word, new or already found,
    /// after playing its feedback. Empty strings, strings missing a required special letter, and
    /// unknown strings return false. The debug flag treats any other string as hidden.
    /// </summary>
    public bool ExtraCheck()
    {
        bool allIsHinddenWord = OverallScript.self.debug.allIsHinddenWord;

        string current_string = getCurrentString();
        if (current_string == String.Empty)
        {
            return false;
        }



        if (specialLetterEnabled && !current_string.Contains(specialLetter + String.Empty))
        {
            return false;
        }

        if (StaticData.self.extra_words.ContainsKey(current_string) || allIsHinddenWord)
        {
            // A new hidden word is added to the profile and saved at once. A repeat gets the same
            // feedback as a repeated answer.
            if (!OverallScript.self.profile.extra_words.Contains(current_string))
            {
                ShowIngamePopup(LanguageSetting.Inst.FoundHiddenWords);

                tempLetters.DoCorrectNew_Hidden();
                lineDrawer.FadeLine(OverallScript.self.line_colors[3]);

                AfterLineUP_Correct();
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID30_hinddenWord);

                OverallScript.self.profile.extra_words.Add(current_string);
                OverallScript.self.profile.extra_sessionCount++;
                OverallScript.self.profile.SaveGame();

                extraWordButton.DoJump();
            }
            else
            {
                ShowIngamePopup(LanguageSetting.Inst.FoundHiddenWordBefore);

                tempLetters.DoCorrectSame();
                lineDrawer.FadeLine(OverallScript.self.line_colors[1]);

                AfterLineUP_Same();

                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID7_repeated_word);
            }
            return true;


        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Resets the scale and shakes each selected letter with four 0.07 s blendable moves of -35,
    /// +35, -35, +35. These stack on each other and end where they began. It reads
    /// drag_session_inds, so it must run before the selection is cleared.
    /// </summary>
    public void AfterLineUP_Wrong()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, LETTER_SCALE_TM);

            float tm = 0.07f;
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(-35f, 0f), tm);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(35f, 0f), tm).SetDelay(tm);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(-35f, 0f), tm).SetDelay(tm * 2f);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(35f, 0f), tm).SetDelay(tm * 3f);
        }
    }

    /// <summary>
    /// Stopping by name first lets a new message replace one still on screen. The string overload
    /// is needed so StopCoroutine can find it.
    /// </summary>
    public void ShowIngamePopup(string text)
    {
        StopCoroutine("proc_IngamePopup");
        StartCoroutine("proc_IngamePopup", text);
    }
    /// <summary>
    /// Ignored while a swipe is in progress. Swapping list entries reorders the letters, so the
    /// next loop sends each letter to a different circle slot.
    /// </summary>
    public void Shuffle()
    {
        if (swiping)
        {
            return;
        }

        //decide orders
        int swap_cnt = UnityEngine.Random.Range(1, letters.Count - 1);
        for (int c = 0; c < swap_cnt; c++)
        {
            int ind0 = c;
            int ind1 = UnityEngine.Random.Range(c + 1, letters.Count - 1);
            Text temp = letters[ind0];
            letters[ind0] = letters[ind1];
            letters[ind1] = temp;
        }

        //decide position
        float letter_rad = (Mathf.Min(letter_container.rect.width / 2f, letter_container.rect.height / 2f));

        // The random offset rotates the whole ring so repeated shuffles land in varied spots.
        Vector2[] circlePositions = CalculateCirclePositions(letter_count, letter_rad, UnityEngine.Random.Range(0f, 90f));

        //slide out
        for (int i = 0; i < circlePositions.Length; i++)
        {
            // Running tweens are killed first. Each letter then collapses to the centre, moves out
            // to its new slot after 0.4 s, and gets a small random tilt after 0.5 s.
            letters[i].transform.DOKill(false);
            letters[i].transform.DOLocalMove(Vector3.zero, LETTER_SCALE_TM, false);
            letters[i].transform.DOLocalMove(circlePositions[i], LETTER_SCALE_TM).SetDelay(0.4f);
            letters[i].transform.DOLocalRotate(new Vector3(0f, 0f, UnityEngine.Random.Range(-7f, 7f)), 0.5f).SetDelay(0.5f);

        }

        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID8_12_shuffle);
        // Blocks pointer input for 0.8 s while the letters travel.
        shuffling = true;
        AsynchronousFunc.Delaytime(0.8f, delegate { shuffling = false; });

    }
    /// <summary>
    /// Timeline: wait 1 s, then pop in over 0.2 s, stay until about 2.3 s, fade over 1 s, and hide
    /// at about 3.3 s.
    /// </summary>
    IEnumerator proc_IngamePopup(string text)
    {
        yield return new WaitForSeconds(1f);

        ingamePopup.DOKill(false);
        ingamePopup.gameObject.SetActive(true);
        ingamePopup.DOFade(1, 0f);
        ingamePopup.transform.DOScale(0, 0);
        ingamePopup.transform.DOScale(1, 0.2f);
        ingamePopup_text.text = text;

        yield return new WaitForSeconds(1.3f);

        ingamePopup.DOFade(0, 1f);

        yield return new WaitForSeconds(1f);

        ingamePopup.gameObject.SetActive(false);

    }
    /// <summary>
    /// Returns the selected letters to their resting scale with no further animation.
    /// </summary>
    public void AfterLineUP_Same()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, LETTER_SCALE_TM);
        }
    }

    [XAttribute]
    public void GotoResultPanel()
    {
        gameObject.SetActive(false);

        lineDrawer.ImmediateClear();

        tempLetters.DoJustFade();

        resultPanel.ExistPlayer = existPlayer;

        resultPanel.BestScore = sd_level.answers.Count;

        resultPanel.Show();

    }

    /// <summary>
    /// Returns true only on the call that ends the round, which happens once every distinct answer
    /// has been found. Later calls return false.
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
            user_control = false;//false control
            // A PVP round is not a campaign level: finishing it leaves the campaign progress alone.
            StartCoroutine(Proc_LevelComplete(true));

            AnalyticManager.self.SetPVPComplete();
            return true;
        }

        return false;

    }


    /// <summary>
    /// The 0.6 s delay lets the last word's feedback play before the results panel opens.
    /// </summary>
    IEnumerator Proc_LevelComplete(bool isNew)
    {
        yield return new WaitForSeconds(0.6f);
        GotoResultPanel();

        CancelInvoke();
    }

    /// <summary>
    /// Each frame, advances every computer player, recomputes the leaders and their crowns, and
    /// raises a one-time alert when a leader nears the full score.
    /// </summary>
    void Update()
    {
        if (level_completed)
        {
            return;
        }

        if (!isUpdatePVPAI)
        {
            return;
        }

        foreach (var item in existPlayer)
        {
            // The local player is skipped, because their score comes only from CheckCorrect.
            if (item.Name == LanguageSetting.Inst.You)
            {
                continue;
            }

            item.UpdateGame();
        }

        //找出遙遙領先選手....
        float bestScore = 0f;
        BestPlayer.Clear();

        

        // Ties all count as leaders. Example: scores 3, 5, 5, 2 leave the two players on 5 in
        // BestPlayer.
        for (int i = 0; i < existPlayer.Count; i++)
        {
            if (existPlayer[i].Score > bestScore)
            {
                bestScore = existPlayer[i].Score;
                BestPlayer.Clear();
                BestPlayer.Add(existPlayer[i]);
            }
            else if (existPlayer[i].Score == bestScore)
            {
                BestPlayer.Add(existPlayer[i]);
            }
            else
            {
                continue;
            }
        }

        for (int i = 0; i < existPlayer.Count; i++)
        {
            if (BestPlayer.Contains(existPlayer[i]))
            {
                UpdatePlayerRanking(existPlayer[i], true);
            }
            else
            {
                UpdatePlayerRanking(existPlayer[i], false);
            }
        }

        // Example with 10 answers: a leader at 9 exceeds 8 and triggers the alert. It fires once
        // and is skipped if the 30-second mark already set IsNearlyEnd.
        if (bestScore > sd_level.answers.Count - 2 && !IsNearlyEnd)
        {
            if (BestPlayer.Count > 0)
            {
                // If the owner shares the lead, the owner's message wins. Otherwise the first
                // leader found is named.
                if (BestPlayer.Contains(OwnerPlayer))
                {
                    AlertLabel.text = LanguageSetting.Inst.YouCloseToVictory;
                }
                else if (BestPlayer.Count > 0)
                {
                    ComputerPlayer p = BestPlayer[0];

                    AlertLabel.text = String.Format(LanguageSetting.Inst.OtherCloseToVictory, p.Name);
                }
                AlertLabel.transform.parent.gameObject.SetActive(true);
                IsNearlyEnd = true;
                OverallScript.self.SwitchMusicC();
            }
        }
    }
    /// <summary>
    /// Double pulse on the selected letters: up to 1.2x at 0.2 s and at 0.5 s, then back to resting
    /// scale by 1.3 s.
    /// </summary>
    public void AfterLineUP_Correct()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, 0.2f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.2f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale, 0.2f).SetDelay(0.3f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.5f);
            letters[drag_session_inds[i]].transform.DOScale(letterScale, 0.4f).SetDelay(0.9f);
        }
    }

    /// <summary>
    /// Picks at most one encourage text per new correct answer, in priority order: longest word,
    /// last word, genius, delicious, sweet. It is skipped for levels with three or fewer answers
    /// and after the final answer. A cooldown of 4 set now allows a repeat on the fourth correct
    /// answer after this one.
    /// </summary>
    void CheckAndShowEncourageText()
    {
        if (answer_count <= 3)
        {
            return;
        }

        if (corrected_count == answer_count)
        {
            return;
        }

        geniusCoolDown--;
        sweetCoolDown--;
        delicousCoolDown--;

        string current_string = getCurrentString();

        if (!completedAnyLongestLetter)
        {
            // A word using every letter earns this text only once per round.
            if (current_string.Length == letter_count)
            {
                ShowEncourage(ExType.LONG_WORD);
                completedAnyLongestLetter = true;
                return;
            }
        }

        // True when exactly one answer is still unfound.
        if (corrected_count == answer_count - 1)
        {
            ShowEncourage(ExType.LAST_WORD);
            return;
        }

        if (perfectSuccessCount >= 3)
        {
            if (geniusCoolDown <= 0 && geniusLeft > 0)
            {
                geniusLeft--;
                ShowEncourage(ExType.GENIUS);
                geniusCoolDown = 4;
                return;
            }
        }

        // failedCount still holds the failures before this answer. Delicious is tried first for
        // six or more; when it is used up or cooling down, sweet can still show.
        if (failedCount >= 6)
        {
            if (delicousCoolDown <= 0 && delicousLeft > 0)
            {
                delicousLeft--;
                ShowEncourage(ExType.DELICOUS);
                delicousCoolDown = 2;
                return;
            }
        }

        if (failedCount >= 3)
        {
            if (sweetCoolDown <= 0 && sweetLeft > 0)
            {
                sweetLeft--;
                ShowEncourage(ExType.SWEET);
                sweetCoolDown = 2;
                return;
            }
        }
    }


    /// <summary>
    /// Starts a swipe. The screen point is converted into each letter's local space, and the first
    /// letter within the radius is selected. Example: at scale 1.5 the radius is 60, so squared
    /// offsets under 3600 hit. The line and swiping flag are set even when no letter is hit.
    /// </summary>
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

        if (level_completed)
        {
            return;
        }


        float sqr_letter_touch_dis = (LETTER_TOUCH_DIS * letterScale) * (LETTER_TOUCH_DIS * letterScale);

        for (int i = 0; i < letters.Count; i++)
        {
            Vector2 vtTouchPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(letters[i].rectTransform, eventData.position, Camera.main, out vtTouchPos);

            if (vtTouchPos.sqrMagnitude < sqr_letter_touch_dis)
            {
                drag_session_inds.Add(i);
                letters[i].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM);
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID4_click_word);
                break;
            }
        }
        DrawLine(Camera.main.ScreenToWorldPoint(eventData.position));
        tempLetters.UpdateLetters(getCurrentString(), specialLetter);

        swiping = true;
    }

    /// <summary>
    /// Extends the swipe with any unselected letter under the finger. Moving back onto the
    /// second-to-last letter removes the last one. Example: [2,5,1] over letter 5 becomes [2,5].
    /// Other already-selected letters are ignored, so each letter appears at most once per word.
    /// </summary>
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

        if (level_completed)
        {
            return;
        }

        float sqr_letter_touch_dis = (LETTER_TOUCH_DIS * letterScale) * (LETTER_TOUCH_DIS * letterScale);

        for (int i = 0; i < letters.Count; i++)
        {
            Vector2 vtTouchPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(letters[i].rectTransform, eventData.position, Camera.main, out vtTouchPos);

            if (vtTouchPos.sqrMagnitude < sqr_letter_touch_dis)
            {
                if (drag_session_inds.Contains(i))
                {
                    if (drag_session_inds.Count > 1 && i == drag_session_inds[drag_session_inds.Count - 2])
                    {//back
                        int back_ind = drag_session_inds[drag_session_inds.Count - 1];
                        letters[back_ind].transform.DOScale(letterScale, LETTER_SCALE_TM);
                        drag_session_inds.RemoveAt(drag_session_inds.Count - 1);
                        tempLetters.UpdateLetters(getCurrentString(), specialLetter);
                        break;
                    }
                }
                else
                {
                    drag_session_inds.Add(i);
                    letters[i].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM);
                    tempLetters.UpdateLetters(getCurrentString(), specialLetter);
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID4_click_word);
                    break;
                }
            }
        }
        DrawLine(Camera.main.ScreenToWorldPoint(eventData.position));


    }

    /// <summary>
    /// Evaluates a non-empty selection and then clears it. CheckCorrect and its animations read the
    /// selection, so the order matters.
    /// </summary>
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

        if (level_completed)
        {
            return;
        }
        if (drag_session_inds.Count > 0)
        {
            CheckCorrect();
            drag_session_inds.Clear();
        }
        swiping = false;
    }

    /// <summary>
    /// Builds the word from each selected letter's Letter component in selection order. It returns
    /// an empty string when nothing is selected.
    /// </summary>
    private string getCurrentString()
    {
        StringBuilder sb = new StringBuilder(drag_session_inds.Count);
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            sb.Append(letters[drag_session_inds[i]].GetComponent<Letter>().letter);
        }
        return sb.ToString();
    }

    // 產生字母們
    private void GenerateLetters()
    {
        // destroy previous letters
        foreach (Text l in letters)
        {
            // Destroy is deferred until the end of the frame, but the list is cleared at once, so
            // the indices refer only to the new letters.
            Destroy(l.gameObject);
        }
        letters.Clear();

        // The ring radius is half the smaller side of the container, so letters stay inside it.
        float letter_rad = (Mathf.Min(letter_container.rect.width / 2f, letter_container.rect.height / 2f));

        Vector2[] circlePositions = CalculateCirclePositions(letter_count, letter_rad, UnityEngine.Random.Range(0f, 180f));

        //roughly scaled by length
        letterScale = 1.2f;
        // More than 6 letters use 1.2, 5 or 6 use 1.5, and 4 or fewer use 1.8.
        if (letter_count <= 6)
        {
            letterScale = 1.5f;
            if (letter_count <= 4)
                letterScale = 1.8f;
        }

        for (int i = 0; i < letter_count; i++)
        {
            // tp_letter is the template. Each copy is activated and parented without keeping world
            // position.
            GameObject g = Instantiate(tp_letter.gameObject, letter_container, false);
            g.SetActive(true);

            Text letter = g.GetComponent<Text>();
            letter.text = sd_level.all_letters[i].ToString();

            g.transform.localPosition = circlePositions[i];
            g.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-5f, 5f), Vector3.forward);
            letters.Add(letter);

            Letter lc = g.GetComponent<Letter>();
            lc.letter = sd_level.all_letters[i];
            // Marks letters equal to the required special letter so they display as special.
            if (sd_level.all_letters[i] == specialLetter)
            {
                lc.SetAsSpecial(true);
            }

            //stretch variation
            Vector3 stretchLevel = new Vector3(letterScale, letterScale, letterScale);

            // Starts at zero scale, and the blendable scale adds letterScale. After a 0.5 s delay
            // each letter grows elastically to its resting scale over 2 s.
            g.transform.localScale = Vector3.zero;
            g.transform.DOBlendableScaleBy(stretchLevel, 2f).SetEase(Ease.OutElastic).SetDelay(0.5f);
        }
    }

    /// <summary>
    /// Replays the pop-in from zero scale on the current letters with the given ease and duration,
    /// without the start delay.
    /// </summary>
    [XAttribute]
    void DOBlendableScaleBy(Ease ease, float duration)
    {
        //stretch variation
        for (int i = 0; i < letter_count; i++)
        {
            Text letter = letters[i];

            Vector3 stretchLevel = new Vector3(letterScale, letterScale, letterScale);

            letter.transform.localScale = Vector3.zero;
            letter.transform.DOBlendableScaleBy(stretchLevel, duration).SetEase(ease);

        }

    }

    /// <summary>
    /// Spreads LetterCount points evenly on a circle and rounds each coordinate to a whole unit.
    /// The offset is added to the angle in radians. Example: 4 points, radius 100, offset 0 give
    /// (100,0), (0,100), (-100,0), (0,-100). A count of 0 returns an empty array.
    /// </summary>
    public static Vector2[] CalculateCirclePositions(int LetterCount, float Radius, float initOffset)
    {
        var positions = new Vector2[LetterCount];
        float circle = (360f / LetterCount) * Mathf.Deg2Rad;
        for (int i = 0; i < LetterCount; i++)
        {

            var angle = circle * i + initOffset;
            Vector2 pos = new Vector2();
            pos.y = (float)Math.Round(Radius * Mathf.Sin(angle));
            pos.x = (float)Math.Round(Radius * Mathf.Cos(angle));
            positions[i] = pos;
        }
        return positions;
    }

    private void DrawLine(Vector3 PointerPosition)
    {
        // Passes the world positions of the selected letters in order, with the pointer as the
        // trailing end of the line.
        Vector3[] linePositions = new Vector3[drag_session_inds.Count];
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            linePositions[i] = letters[drag_session_inds[i]].transform.position;
        }
        lineDrawer.DrawLine(ref linePositions, PointerPosition);
    }

    private void OnDisable()
    {
        // Stops the countdown whenever the game is hidden, including by GotoResultPanel.
        CancelInvoke();

        OverallScript.self.SwitchMusicCOff();
    }

    /// <summary>
    /// With too few coins, nothing is charged: the starter kit popup opens if it can trigger,
    /// otherwise the shop. With enough coins, the hint price is charged before the hint is given.
    /// </summary>
    public void Hint()
    {
        if (OverallScript.self.profile.coins < Data.DataTable.Inst.HintCost)
        {
            bool canShowStarterKit = ShopItemStarterKit.TryToTriggerStarterKit();
            if (canShowStarterKit)
            {
                OverallScript.self.uis.ShowPopup(UIPopup.STARTER_KIT);
            }
            else
            {
                OverallScript.self.uis.ShowPopup(UIPopup.SHOP);
            }
            return;
        }
        OverallScript.self.CostCoin(Data.DataTable.Inst.HintCost);

        DoHint();
    }

    /// <summary>
    /// Records the hint for analytics and saves the profile's hint count before revealing a letter.
    /// </summary>
    public void DoHint()
    {


        AnalyticManager.self.RecordHintEvent();
        AnalyticManager.self.level_hint_count++;

        OverallScript.self.profile.HintUsed++;
        OverallScript.self.profile.SaveGame();


        NormalHInt();
    }

    [XAttribute]
    public void CompleteLevel()
    {
        for (int i = 0; i < answer_rows.Count; i++)
        {
            answer_rows[i].SetComplete(true);

            corrected_count++;
            OwnerPlayer.Score++;
        }
        CheckLevelComplete();
    }
    /// <summary>
    /// Chooses the unfinished, not fully hinted row with the fewest hints. Ties go to the earliest
    /// row, and a row with zero hints ends the search. Example: hint counts [2, done, 1, 1] pick
    /// index 2. If no row qualifies, nothing happens and no sound plays.
    /// </summary>
    public void NormalHInt()
    {
        AnswerRow row = null;
        int hint_len = 1000;
        for (int i = 0; i < answer_rows.Count; i++)
        {
            if (answer_rows[i].completed)
            {//ingore complete
                continue;
            }

            if (answer_rows[i].isAllHintted())
            {//ignore fully hinted rows
                continue;
            }

            if (answer_rows[i].hint_num < hint_len)
            {
                row = answer_rows[i];
                hint_len = answer_rows[i].hint_num;
                if (hint_len == 0)
                {//It must be first in thie reason
                    break;
                }
            }
        }

        if (row != null)
        {
            row.DoHint();
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID9_hint);
        }//else pass
    }
}
