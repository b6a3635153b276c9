/*
 * Runs one level of a letter-swiping word game. PrepareForLevel loads the level data, lays out the
 * letter circle and the answer rows, restores saved progress and sets up the donut, ginger and
 * butterfly features. The pointer handlers collect touched letter indices in drag_session_inds and
 * draw a line through them. On release, CheckCorrect turns that chain into a string and matches it
 * against the answers or the extra-word dictionary, then updates progress, features and saves.
 * Init must run before PrepareForLevel, because it allocates the collections every other method
 * reuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using System;

public class MainGame : GamePlayBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// Duration in seconds of the short scale and move tweens used on letters, popped letters and
    /// the help button.
    /// </summary>
    public const float LETTER_SCALE_TM = 0.1f;
    /// <summary>
    /// Base touch radius around a letter's pivot, in the letter's local units. It is multiplied by
    /// letterScale, so at scale 1.5 a touch within 60 units selects the letter.
    /// </summary>
    public const float LETTER_TOUCH_DIS = 40f;

    public TempLetters tempLetters;

    public Text txt_level;
    public LineDrawer lineDrawer;

    public ExtraWordButtonScript extraWordButton;
    public GameObject btn_help;

    public CanvasGroup ingamePopup;
    public Text ingamePopup_text;

    public CanvasGroup ingameBubble;
    public Text ingameBubble_text;

    public Animator gingerAni;
    public Image gingerPad;
    public GameObject butterfly;

    private int cur_picker;
    private int cur_pack;
    private int cur_level;

    private SD_Level sd_level;
    /// <summary>
    /// Maps each answer word to its index in sd_level.answers, answer_rows and ans_correctness.
    /// Duplicate answers are dropped while it is filled, so each key is unique.
    /// </summary>
    private Dictionary<string, int> dic_ans_ind;

    private int letter_count;
    private int answer_count;

    public AnswerGroup answerGroup;
    private List<AnswerRow> answer_rows;

    public Text tp_letter;
    private List<Text> letters;
    public RectTransform letter_container;

    private bool user_control;
    private bool level_completed;
    private bool shuffling;

    private bool swiping;

    /// <summary>
    /// One flag per answer, in the same order as sd_level.answers. A flag becomes true once that
    /// word is found or is restored from saved progress.
    /// </summary>
    private List<bool> ans_correctness;
    /// <summary>
    /// Number of true entries in ans_correctness; the level completes when it reaches
    /// ans_correctness.Count.
    /// </summary>
    private int corrected_count;

    private bool isLatestLevel;

    /// <summary>
    /// Consecutive releases that selected one letter or none; five in a row show the swipe-letters
    /// popup.
    /// </summary>
    private int cluelessCount;
    /// <summary>
    /// Wrong words since the last new correct word. It drives the help button and the sweet and
    /// delicious encouragements.
    /// </summary>
    private int failedCount;
    /// <summary>
    /// Run of new correct words, each found with no wrong attempt just before it; three or more can
    /// trigger the genius encouragement.
    /// </summary>
    private int perfectSuccessCount;
    private bool completedAnyLongestLetter;

    /// <summary>
    /// Each encouragement type can show at most twice per level, counted by its Left field. After
    /// showing, it waits out its cooldown, which drops by one for each new correct word.
    /// </summary>
    private int geniusLeft;
    private int geniusCoolDown;

    private int sweetLeft;
    private int sweetCoolDown;

    private int delicousLeft;
    private int delicousCoolDown;

    /// <summary>
    /// Distinct lengths among the level's answers; ExtraCheck rejects any hidden word whose length
    /// is not listed here.
    /// </summary>
    private List<int> availableLength;

    private int specialLetterFailCount;


    #region drag
    private bool in_drag_session;
    /// <summary>
    /// Letter indices in the order they were touched during the current press. The swipe string,
    /// the drawn line and the letter pop tweens are all built from this list.
    /// </summary>
    private List<int> drag_session_inds;
    #endregion

    #region donut feature
    private bool donutEnabled;
    private int donutWordCount;
    /// <summary>
    /// Row indices of the answers that pay coins when found. The profile stores them as words, not
    /// indices.
    /// </summary>
    private List<int> donut_index;
    #endregion

    #region ginger feature
    private bool gingerEnabled;
    /// <summary>
    /// Index of the answer row the bread currently sits on, or -1 once no unfound row is left for
    /// it.
    /// </summary>
    private int gingerWordInd;
    [HideInInspector]
    public int gingerInWordStep;
    public float gingerAniSize = 1;
    #endregion

    #region butterfly feature
    /// <summary>
    /// Minimum number of answers (not letters) that a level needs for GetIsButterflyLevel to allow
    /// the butterfly.
    /// </summary>
    private static int butterFlyMinWordLen = 7;
    private bool butterflyEnabled;
    /// <summary>
    /// Index of the answer row whose letters the butterfly reveals, or -1 when no row is chosen.
    /// </summary>
    private int butterflyWord;
    /// <summary>
    /// Letter position of the latest butterfly reveal; proc_BTF_Update flies the butterfly to that
    /// cell.
    /// </summary>
    private int butterflyStep;
    /// <summary>
    /// Letter positions of butterflyWord that the butterfly has not revealed yet; each butterfly
    /// hint removes one of them at random.
    /// </summary>
    private List<int> butterfly_availableIndex;
    #endregion

    public MulSp msp_btn_hint;
    public Text hint_cost;
    public GameObject shuffleBtn;
    public GameObject freeHintBtn;
    public ParticleSystem ps_butterFly;

    public bool specialLetterEnabled;
    /// <summary>
    /// Letter that every accepted hidden word must contain while specialLetterEnabled is on. It is
    /// set to '&amp;' when the level has no common letter.
    /// </summary>
    public char specialLetter;

    /// <summary>
    /// Scale chosen by GenerateLetters from the letter count. The touch radius, the pop tweens and
    /// the settle tweens all multiply by it.
    /// </summary>
    private float letterScale = 1f;

    /// <summary>
    /// Allocates the lists and the dictionary that PrepareForLevel and the handlers later clear and
    /// reuse, and hides the game object until a level is prepared.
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

        availableLength = new List<int>();

        butterfly_availableIndex = new List<int>();
    }

    /// <summary>
    /// Resets all per-level state and builds the level in a fixed order: level data and the answer
    /// map first, then letters and rows, then saved progress, then the feature setup that reads the
    /// restored state, and last the butterfly placement. If the level cannot be found it returns
    /// right after activating the object, leaving the previous level's state in place.
    /// </summary>
    public void PrepareForLevel(int picker_, int pack_, int level_)
    {
        if (Mgr.NotificationMgr.HasFreeHint)
        {
            freeHintBtn.SetActive(true);
        }

        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID35_normal_start);
        gameObject.SetActive(true);

        OverallScript.self.ads.HideBanner();

        cur_picker = picker_;
        cur_pack = pack_;
        cur_level = level_;

        shuffling = false;
        swiping = false;

        //Check is latest:
        int globalInd = -1;
        // With no recorded comp_sdLevel, globalInd stays -1, so every level counts as the latest.
        // Otherwise only levels past the recorded one count, and only those save and restore
        // in-game progress.
        if (OverallScript.self.comp_sdLevel != null)
        {
            globalInd = OverallScript.self.comp_sdLevel.globalInd;
        }

        sd_level = StaticData.self.TryGetLevel(cur_picker, cur_pack, cur_level);
        if (sd_level == null)
        {
            return;
        }

        letter_count = sd_level.all_letters.Length;
        if (sd_level.globalInd > globalInd)
        {
            //make it can be save, and update global Id
            isLatestLevel = true;
        }
        else
        {
            isLatestLevel = false;
        }

        // The first character of common_letter becomes the required letter; GenerateLetters marks
        // matching circle letters as special.
        if(sd_level.common_letter != null && sd_level.common_letter != String.Empty)
        {
            specialLetterEnabled = true;
            specialLetter = sd_level.common_letter[0];
        } else
        {
            specialLetterEnabled = false;
            specialLetter = '&';
        }

        dic_ans_ind.Clear();
        ans_correctness.Clear();

        availableLength.Clear();

        //避免重複答案造成 Assert
        for (int i = 0; i < sd_level.answers.Count; i++)
        {
            // Removing an entry shifts the later answers down, so i steps back to examine the
            // entry now at that index. This keeps dic_ans_ind and ans_correctness aligned with the
            // trimmed list. Example: answers CAT, ACT, CAT leave CAT→0, ACT→1 and two flags.
            if (dic_ans_ind.ContainsKey(sd_level.answers[i]))
            {
                print("WARNING: Removed dulplcated answer: " + sd_level.answers[i]);
                sd_level.answers.RemoveAt(i);
                i--;
            }
            else
            {
                int onelen = sd_level.answers[i].Length;
                if (!availableLength.Contains(onelen))
                {
                    availableLength.Add(onelen);
                }

                dic_ans_ind.Add(sd_level.answers[i], i);
                ans_correctness.Add(false);
            }
        }


        answer_count = sd_level.answers.Count;

        // Letters and answer rows must exist before TryToLoadInGameProgress, which marks rows
        // complete and applies their hints.
        GenerateLetters();
        answerGroup.GenerateAnswers(sd_level);
        answer_rows = answerGroup.answer_rows;

        SD_Pack pack = StaticData.self.TryGetPack(picker_, pack_);
        // The title is the pack name, its suffix and the 1-based level number, so level index 0
        // shows as 1.
        txt_level.text = pack.name + " " + pack.pack_suffix + " " + (level_ + 1);
        level_completed = false;

        user_control = true;

        drag_session_inds.Clear();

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
        gingerAni.gameObject.SetActive(false);
        btn_help.SetActive(false);

        gingerEnabled = false;
        donutEnabled = false;

        gingerWordInd = 0;
        gingerInWordStep = 0;
        // The butterfly is decided for every level, while ginger and donut below turn on only for
        // the latest level. GetIsButterflyLevel already excludes ginger levels, but the debug flag
        // can force the butterfly on.
        butterflyEnabled = GetIsButterflyLevel(sd_level, cur_level);
        if (OverallScript.self.debug.AlwaysButterfly)
        {
            butterflyEnabled = true;
        }

        hint_cost.text = Data.DataTable.Inst.HintCost.ToString();

        butterfly.SetActive(butterflyEnabled);
        if (butterflyEnabled)
        {
            // The butterfly starts at the hint button, so its first flight goes from there to the
            // chosen letter.
            butterfly.transform.position = msp_btn_hint.transform.position;
            if (OverallScript.self.profile.butterfly_firstTime)
            {
                OverallScript.self.uis.ShowPopup(UIPopup.ButterflyHelp);
                OverallScript.self.profile.butterfly_firstTime = false;
            }
        }

        // Reset before loading, so a missing or unmatched saved butterfly word leaves -1 and
        // triggers a fresh pick further down.
        butterflyWord = -1;

        if (isLatestLevel)
        {
            // Analytics labels use 1-based picker, pack and level numbers.
            AnalyticManager.self.SetLevelStart((cur_picker + 1) + "-" + (cur_pack + 1), (cur_picker + 1) + "-" + (cur_pack + 1) + "- " + (cur_level + 1), sd_level.globalInd + 1);

            // Both flags are set before loading because TryToLoadInGameProgress restores donut and
            // ginger data only when their flags are on.
            gingerEnabled = ConstData.GetIsGingerLevel(cur_level);
            donutEnabled = ConstData.GetIsDonutLevel(cur_level, sd_level.globalInd);

            bool loaded = TryToLoadInGameProgress();

            if (gingerEnabled)
            {
                if (!loaded)
                {
                    // On the level with globalInd 4, the bread is placed on the last row and a
                    // bubble appears above that row's first cell.
                    gingerWordInd = UnityEngine.Random.Range(0, sd_level.answers.Count);
                    if (sd_level.globalInd == 4)
                    {
                        gingerWordInd = answer_rows.Count - 1;
                        ShowIngameBubble(LanguageSetting.Inst.SaveBread, answer_rows[gingerWordInd].gos[0].transform);
                    }
                    gingerInWordStep = 0;
                }
                else
                {
                    // The restored word may already be found. In that case the bread jumps to
                    // another word if more than one word is still unfound; otherwise the feature
                    // is switched off.
                    bool isNeedReGenerate = false;
                    //Validation:
                    if (gingerWordInd < 0 || gingerWordInd > answer_count - 1)
                        isNeedReGenerate = true;
                    if (ans_correctness[gingerWordInd])
                        isNeedReGenerate = true;

                    if (isNeedReGenerate)
                    {
                        //要確認剩餘單字只有一個時 就不重新設定了
                        if (answer_count - corrected_count > 1)
                        {
                            GingerJump(false);
                        }
                        else
                        {
                            gingerEnabled = false;
                        }
                    }

                }

                if (gingerEnabled)
                {
                    // The ginger sprite scales with the answer cell size so that it fits rows of
                    // any size.
                    gingerAniSize = answerGroup.cellSize / 190;
                    gingerAni.gameObject.SetActive(true);
                    gingerAni.transform.localScale = new Vector3(this.gingerAniSize, this.gingerAniSize, 1);

                    // Marks the bread cells from gingerInWordStep onward and queues the sprite
                    // move; UpdateGingerMan waits half a second before moving it.
                    answer_rows[gingerWordInd].SetAsFlyDonut(gingerInWordStep);
                    UpdateGingerMan();
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID23_appear);


                }
            }

            if (donutEnabled)
            {
                if (!loaded)
                {
                    // The level with globalInd 2 gets exactly one donut word (the last row) plus a
                    // bubble. Later levels draw a ConstData-given count of random rows. Levels
                    // below 2 get no new indices, even when GetIsDonutLevel passes.
                    if (sd_level.globalInd == 2)
                    {
                        donutWordCount = 1;
                        donut_index.Clear();
                        donut_index.Add(answer_rows.Count - 1);
                        ShowIngameBubble(LanguageSetting.Inst.CollectCoins, answer_rows[donut_index[0]].gos[0].transform);
                    }
                    else if (sd_level.globalInd > 2)
                    {
                        donut_index.Clear();

                        //choose random index:
                        donutWordCount = ConstData.GetDonutWordCount(answer_count, sd_level.globalInd);
                        int[] indexs;
                        // Passing answer_count - 1 keeps every drawn index inside 0 to the last
                        // row, and the drawn indices are distinct.
                        GetRandomElements(answer_count - 1, donutWordCount, out indexs);
                        for (int i = 0; i < indexs.Length; i++)
                        {
                            donut_index.Add(indexs[i]);
                        }
                    }
                }

                //apply changed:
                for (int i = 0; i < donut_index.Count; i++)
                {
                    // Any index beyond the rows stops the loop, so no row is addressed out of
                    // range.
                    if (donut_index[i] > answer_rows.Count - 1) break;

                    answer_rows[donut_index[i]].SetAsDonutWord();
                }

            }
        }

        if (butterflyEnabled)
        {
            // butterflyWord is still -1 either for a fresh level or when the saved word matched no
            // answer. Then a word is picked and one of its letters is revealed at no coin cost.
            if (butterflyWord == -1)
            {
                print("BTF: new or loaded failed");
                bool success = BTF_FindWord();
                if (success)
                {
                    print("BTF: find word success");
                    BTF_DoHint(false);
                }
                else
                {
                    print("BTF: find word failed shut");
                    butterfly.SetActive(false);
                }

            }
            else
            {
                print("BTF: loaded, update");
                print(butterflyWord);
                print(butterflyStep);
                BTF_Update();
                //Correct all the speel that is in the butterfly_index
                for (int i = 0; i < answer_rows[butterflyWord].txts.Count; i++)
                {
                    // A restored level has only its SetHint hints applied. Positions missing from
                    // butterfly_availableIndex were revealed by the butterfly before saving, so
                    // they are revealed again here with no delay.
                    if (butterfly_availableIndex.Contains(i)) continue;

                    //do correct
                    answer_rows[butterflyWord].DoTargetedHint(i, 0);
                }
            }
        }

        Mgr.AchievementManager.Instance.OnLevelContinueOrStart();
        HideEncourage();
    }

    /// <summary>
    /// Refuses the butterfly on levels where the ginger feature applies and on levels with fewer
    /// than seven answers; every other level qualifies.
    /// </summary>
    public static bool GetIsButterflyLevel(SD_Level sd_level, int levelId)
    {
        //collision with gingerman
        bool hitGingerman = ConstData.GetIsGingerLevel(levelId);
        if (hitGingerman) return false;
        //least word count requirement
        if (sd_level.answers.Count < butterFlyMinWordLen) return false;

        return true;
    }

    public void Update()
    {
        // Holding left Shift and pressing Space forces completion by pushing corrected_count above
        // any possible answer count.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Space))
        {
            corrected_count = 1000;
            CheckLevelComplete();
        }
    }

    /// <summary>
    /// Moves the hint, shuffle, extra-word and help buttons under the child anchors UI_Position1 to
    /// UI_Position4 and centres each button on its anchor.
    /// </summary>
    void SortUIPosition()
    {
        Transform uiPos1 = transform.Find("UI_Position1");
        Transform uiPos2 = transform.Find("UI_Position2");
        Transform uiPos3 = transform.Find("UI_Position3");
        Transform uiPos4 = transform.Find("UI_Position4");

        msp_btn_hint.transform.SetParent(uiPos1);
        shuffleBtn.transform.SetParent(uiPos2);
        extraWordButton.transform.SetParent(uiPos3);
        btn_help.transform.SetParent(uiPos4);

        msp_btn_hint.transform.localPosition = Vector3.zero;
        shuffleBtn.transform.localPosition = Vector3.zero;
        extraWordButton.transform.localPosition = Vector3.zero;
        btn_help.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Destroys the previous letters and places one Text per character of all_letters on a circle.
    /// The circle fits the smaller half-extent of letter_container and starts at a random angle.
    /// Fewer letters get bigger glyphs: up to 4 letters scale 1.8, up to 6 scale 1.5, more scale
    /// 1.2. Each letter grows from zero to its scale with an elastic tween after half a second.
    /// </summary>
    void GenerateLetters()
    {
        for (int i = 0; i < letters.Count; i++)
        {
            Destroy(letters[i].gameObject);
        }
        letters.Clear();

        float radius = Mathf.Min(letter_container.rect.width / 2, letter_container.rect.height / 2);

        Vector2[] lps = CalculateCirclePositions(letter_count, radius, UnityEngine.Random.Range(0f, 180f));

        float scale = 1.2f;
        if (letter_count <= 4)
        {
            scale = 1.8f;
        }
        else if (letter_count <= 6)
        {
            scale = 1.5f;
        }
        letterScale = scale;

        for (int i = 0; i < letter_count; i++)
        {
            GameObject go = Instantiate<GameObject>(tp_letter.gameObject, letter_container, false);
            go.SetActive(true);
            Text txt = go.GetComponent<Text>();

            txt.text = sd_level.all_letters[i].ToString();

            go.transform.localPosition = lps[i];
            go.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-5f, 5f), Vector3.forward);

            letters.Add(txt);

            Letter letterComp = go.GetComponent<Letter>();
            // Matching reads the Letter component's character, not the Text, because
            // getCurrentString reads letterComp.letter.
            letterComp.letter = sd_level.all_letters[i];


            if (specialLetterEnabled)
            {
                if (sd_level.all_letters[i] == specialLetter)
                {
                    letterComp.SetAsSpecial(true);
                }
            }

            Vector3 finalScale = new Vector3(this.letterScale, this.letterScale, this.letterScale);
            go.transform.localScale = Vector3.zero;
            go.transform.DOBlendableScaleBy(finalScale, 2f).SetEase(Ease.OutElastic).SetDelay(0.5f);
        }

    }

    /// <summary>
    /// Returns LetterCount evenly spaced points on a circle, rounded to whole units. The step is
    /// 360/LetterCount degrees converted to radians, and initOffset is added directly as radians.
    /// Example: 4 letters, radius 100 and offset 0 give (100,0), (0,100), (-100,0) and (0,-100).
    /// </summary>
    public static Vector2[] CalculateCirclePositions(int LetterCount, float Radius, float initOffset)
    {
        Vector2[] result = new Vector2[LetterCount];
        float deg = Mathf.PI / 180 * (360.0f / LetterCount);
        for (int i = 0; i < LetterCount; ++i)
        {
            float rad = deg * i + initOffset;
            result[i] = new Vector2()
            {
                y = (int)Math.Round(Radius * Mathf.Sin(rad)),
                x = (int)Math.Round(Radius * Mathf.Cos(rad))
            };
        }
        return result;
    }

    //Drag Action
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!user_control) return;
        if (shuffling) return;

        // The radius is squared so the sqrMagnitude comparison needs no square root. outPos is the
        // touch point in the letter's own local space, so the distance is measured from that
        // letter's pivot.
        float detectDistanceSqr = LETTER_TOUCH_DIS * LETTER_TOUCH_DIS * letterScale * letterScale;
        for (int i = 0; i < letters.Count; i++)
        {
            Vector2 outPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(letters[i].rectTransform, eventData.position, Camera.main, out outPos);

            if (outPos.sqrMagnitude < detectDistanceSqr)
            {
                // Only the first letter in range is taken. If the press misses every letter, the
                // chain stays empty and the line is drawn from no points.
                drag_session_inds.Add(i);
                letters[i].transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM);
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID4_click_word);
                break;
            }
        }
        DrawLine(Camera.main.ScreenToWorldPoint(eventData.position));
        tempLetters.UpdateLetters(getCurrentString(), specialLetter);

        // swiping blocks Shuffle until release, because a shuffle reorders letters and would
        // invalidate the indices held in drag_session_inds.
        swiping = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!user_control) return;
        if (shuffling) return;

        float detectDistanceSqr = LETTER_TOUCH_DIS * LETTER_TOUCH_DIS * letterScale * letterScale;

        for (int i = 0; i < letters.Count; i++)
        {
            Vector2 outPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(letters[i].rectTransform, eventData.position, Camera.main, out outPos);

            // A letter already in the chain is ignored unless it is the one before the last, which
            // undoes the last step. Example: with chain [2,5,1], dragging back over 5 pops 1,
            // shrinks it and leaves [2,5].
            if (outPos.sqrMagnitude < detectDistanceSqr)
            {
                //ignore repeated letter
                if (drag_session_inds.Contains(i))
                {
                    //allow to move back:
                    if (drag_session_inds.Count > 1 && i == drag_session_inds[drag_session_inds.Count - 2])
                    {
                        //Pop next letter:
                        int ind = drag_session_inds[drag_session_inds.Count - 1];
                        letters[ind].transform.DOScale(letterScale, LETTER_SCALE_TM);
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
        // The line is redrawn on every drag event so its free end follows the pointer.
        DrawLine(Camera.main.ScreenToWorldPoint(eventData.position));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!user_control) return;
        if (shuffling) return;

        // A press that touched no letter does nothing on release. Otherwise the word is judged
        // before the chain is cleared, because CheckCorrect and the after-line tweens read
        // drag_session_inds.
        if (drag_session_inds.Count > 0)
        {
            CheckCorrect();
            drag_session_inds.Clear();
        }

        swiping = false;
    }

    void DrawLine(Vector3 PointerPosition)
    {
        // Collects the world positions of the chained letters in touch order; lineDrawer draws
        // through them and then on to the pointer.
        Vector3[] vecs = new Vector3[drag_session_inds.Count];
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            vecs[i] = letters[drag_session_inds[i]].transform.position;
        }
        lineDrawer.DrawLine(ref vecs, PointerPosition);
    }

    /// <summary>
    /// Pulses each chained letter twice. It drops back to base scale, grows 20 percent at 0.2 s,
    /// drops at 0.3 s, grows again at 0.5 s and settles at 0.9 s.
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

    public void AfterLineUP_Same()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, LETTER_SCALE_TM);
        }
    }

    /// <summary>
    /// Resets each chained letter's scale and shakes it left and right twice, 35 units each way in
    /// 0.07 s steps. The offsets sum to zero, so each letter ends where it started.
    /// </summary>
    public void AfterLineUP_Wrong()
    {
        for (int i = 0; i < drag_session_inds.Count; i++)
        {
            letters[drag_session_inds[i]].transform.DOScale(letterScale, LETTER_SCALE_TM);

            float tm = 0.07f;
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(-35f, 0f), tm, false);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(35f, 0f), tm, false).SetDelay(tm);

            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(-35f, 0f), tm, false).SetDelay(tm * 2);
            letters[drag_session_inds[i]].transform.DOBlendableLocalMoveBy(new Vector2(35f, 0f), tm, false).SetDelay(tm * 3);

        }
    }

    /// <summary>
    /// Judges the released chain in this order: one letter or none is a stray tap; a string in
    /// dic_ans_ind is a target word, either new or repeated; anything else goes to ExtraCheck and
    /// is treated as wrong if that fails. Line colour indices used here are 4 for a tap, 1 for a
    /// repeat, 0 for a new word and 2 for a wrong word; ExtraCheck uses 3 and 1.
    /// </summary>
    public void CheckCorrect()
    {
        string drag_result = getCurrentString();
        if (drag_result.Length <= 1)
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
        if (dic_ans_ind.ContainsKey(drag_result))
        {
            //Correct!
            int ind = dic_ans_ind[drag_result];
            if (ans_correctness.Count <= ind) return;

            if (ans_correctness[ind])
            {
                answer_rows[ind].ShakeAsAlreadyComplete();
                tempLetters.DoCorrectSame();
                lineDrawer.FadeLine(OverallScript.self.line_colors[1]);
                AfterLineUP_Same();
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID7_repeated_word);
            }
            else
            {
                answer_rows[ind].SetComplete(true);
                ans_correctness[ind] = true;

                if (butterflyEnabled)
                {
                    // When the butterfly's own word is found, another word is picked and one of
                    // its letters is revealed at once for free.
                    if (butterflyWord == ind)
                    {
                        bool found = BTF_FindWord();
                        if (found)
                        {
                            //complete hint
                            BTF_DoHint(false);
                        }
                    }
                }

                int wordLen = sd_level.answers[ind].Length;


                // Donut words pay one coin per letter, with the effect shown from the word's last
                // cell; a 5-letter donut word pays 5.
                if (donutEnabled && answer_rows[ind].isDontWord)
                {
                    int coin = wordLen;
                    OverallScript.self.DoCoinFX(answer_rows[ind].txts[wordLen - 1].transform.position, coin);
                    OverallScript.self.AddCoin(coin, false);
                    AnalyticManager.self.level_coin_get += coin;
                }

                if (gingerEnabled)
                {
                    // Finding any other word moves the bread one letter on. Finding the bread's
                    // own word pays for the bread still left and sends the bread to a new word.
                    if (ind != gingerWordInd)
                    {
                        StepGingerMan();
                        UpdateGingerMan();
                    }
                    else
                    {
                        // Pays for the cells after the current step. Example: word length 6 and
                        // step 2 give 6 - 2 - 1 = 3 times GingerManCoinPerBread. The clamp keeps a
                        // step past the end from paying a negative amount.
                        int coin = ConstData.GingerManCoinPerBread * (wordLen - gingerInWordStep - 1);
                        if (coin < 0)
                            coin = 0;

                        OverallScript.self.AddCoin(coin, false);
                        AnalyticManager.self.level_coin_get += coin;


                        //show ginger encourage
                        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID26_gingerCatch);
                        GingerJump(true);

                        UpdateGingerMan();


                    }
                }



                Mgr.AchievementManager.Instance.FindWord(answer_rows[ind].Content);
                corrected_count++;
                // Completion is checked before saving, so a finished level is not written as in
                // progress.
                CheckLevelComplete();


                if (!level_completed)
                    SaveIngameProgress();



                tempLetters.DoCorrectNew();
                lineDrawer.FadeLine(OverallScript.self.line_colors[0]);
                AfterLineUP_Correct();

                // failedCount is read here and by CheckAndShowEncourageText before it is reset
                // below, so the encouragement sees the misses that came before this word.
                if (failedCount == 0)
                {
                    perfectSuccessCount++;
                }

                CheckAndShowEncourageText();

                failedCount = 0;

                // The sound tier follows word length: 6 or more letters plays c, 4 or 5 plays b,
                // and 2 or 3 plays a.
                if (drag_result.Length >= 6)
                {
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID5_right_word_c);
                }
                else if (drag_result.Length >= 4)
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
            // A valid hidden word is handled entirely inside ExtraCheck and counts neither as a
            // miss nor as a success.
            if (!ExtraCheck())
            { 
                //wrong! play fade:
                tempLetters.DoWrong();
                lineDrawer.FadeLine(OverallScript.self.line_colors[2]);
                AfterLineUP_Wrong();
                failedCount++;
                perfectSuccessCount = 0;
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID6_wrong_word);

            
                // When the required letter is enabled but missing from the attempt, the popup is
                // shown and the counter reset. Every special letter in the circle then pulses with
                // the same timing as AfterLineUP_Correct.
                if (specialLetterEnabled && !drag_result.Contains(specialLetter + string.Empty))
                {
                    //specail letter not declaimed
                    specialLetterFailCount++;
                    if (specialLetterFailCount > 0)
                    {
                        ShowIngamePopup(LanguageSetting.Inst.RequireBlueLetters);
                        specialLetterFailCount = 0;
                    }

                    //Shake flash If any:
                    foreach (var item in letters)
                    {
                        char c = item.GetComponent<Letter>().letter;
                        if (c == specialLetter)
                        {
                            item.transform.DOScale(letterScale, 0.2f);
                            item.transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.2f);

                            item.transform.DOScale(letterScale, 0.2f).SetDelay(0.3f);
                            item.transform.DOScale(letterScale * 1.2f, LETTER_SCALE_TM).SetDelay(0.5f);

                            item.transform.DOScale(letterScale, 0.4f).SetDelay(0.9f);
                        }
                    }
                }
            }

            // This also runs after hidden words, but failedCount grows only on real misses. The
            // help button appears once, growing from zero to 1.2 and settling at 1.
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
    /// Ends the level once every answer is found: it blocks input, reports to OverallScript and
    /// achievements, and starts the delayed popup. level_completed makes later calls return false,
    /// so completion runs once per PrepareForLevel.
    /// </summary>
    public bool CheckLevelComplete()
    {
        if (level_completed) return false;

        if (corrected_count >= ans_correctness.Count)
        {
            level_completed = true;
            user_control = false;

            bool isNew = OverallScript.self.CompleteLevel();

            Mgr.AchievementManager.Instance.FinishLevel(isNew);

            StartCoroutine(Proc_LevelComplete(isNew));

            if(isLatestLevel)
            {
                AnalyticManager.self.SetLevelComplete();
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits 0.6 s before the win sound, then 1.2 s more before opening the level-complete popup.
    /// The popup is loaded with the level index and whether this completion is new.
    /// </summary>
    IEnumerator Proc_LevelComplete(bool isNew)
    {
        yield return new WaitForSeconds(0.6f);
        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID11_levelWin);
        yield return new WaitForSeconds(1.2f);
        OverallScript.self.uis.ShowPopup(UIPopup.LEVEL_COMPLETE);
        PopupLevelComplete lc = OverallScript.self.uis.popups[(int)UIPopup.LEVEL_COMPLETE] as PopupLevelComplete;
        lc.Load(cur_level, isNew);
    }

    /// <summary>
    /// Reorders the letters list with random swaps and moves each Text to the matching point of a
    /// new circle with a random offset. Letters first gather at the centre, spread out after 0.4 s
    /// and take a new tilt. The shuffling flag blocks touches for 0.8 s. Because the list order
    /// changes, later drags map indices to the new positions.
    /// </summary>
    public void Shuffle()
    {
        if (swiping) return;

        // UnityEngine.Random.Range with ints excludes its upper bound. So each swap partner is
        // taken from above i but below letters.Count - 1.
        int iter_times = UnityEngine.Random.Range(1, letters.Count - 1);
                
        for (int i = 0; i < iter_times; i++)
        {
            int index = UnityEngine.Random.Range(i + 1, letters.Count - 1);

            Text tmp = letters[i];
            letters[i] = letters[index];
            letters[index] = tmp;
            print ("swapped " + i + "<=>" + index);
        }
        

        float radius = Mathf.Min(letter_container.rect.width / 2, letter_container.rect.height / 2);

        Vector2[] lps = CalculateCirclePositions(letter_count, radius, UnityEngine.Random.Range(0f, 90f));

        for (int i = 0; i < lps.Length; i++)
        {
            // DOKill stops the intro scale tween and any earlier shuffle tweens, so the new moves
            // do not compete with them.
            letters[i].transform.DOKill();
            letters[i].transform.DOLocalMove(Vector3.zero, LETTER_SCALE_TM);
            letters[i].transform.DOLocalMove(lps[i], LETTER_SCALE_TM).SetDelay(0.4f);
            letters[i].transform.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(-7f, 7f)), 0.5f).SetDelay(0.5f);


        }

        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID8_12_shuffle);
        shuffling = true;
        // Stopping the coroutine by name first means a quick second shuffle restarts the 0.8 s
        // lock instead of running two timers.
        StopCoroutine("shutShuffle");
        StartCoroutine("shutShuffle");
    }

    IEnumerator shutShuffle()
    {
        yield return new WaitForSeconds(0.8f);
        shuffling = false;
    }

    /// <summary>
    /// With too few coins, it opens the starter-kit offer if TryToTriggerStarterKit reports one,
    /// otherwise the shop, and charges nothing. Coins are taken only when CanHint returns true.
    /// </summary>
    public void Hint()
    {
        if (OverallScript.self.profile.coins < Data.DataTable.Inst.HintCost)
        {
            bool starterKit = ShopItemStarterKit.TryToTriggerStarterKit();
            if (starterKit)
            {
                OverallScript.self.uis.ShowPopup(UIPopup.STARTER_KIT);
            }
            else
            {
                OverallScript.self.uis.ShowPopup(UIPopup.SHOP);
            }
            return;
        }

        if (CanHint())
        {
            OverallScript.self.CostCoin(Data.DataTable.Inst.HintCost);
            DoHint();
        }
    }

    /// <summary>
    /// Records the hint in analytics and in the profile and saves. It then reveals a letter either
    /// through the butterfly or through the least-hinted row.
    /// </summary>
    public void DoHint()
    {
        AnalyticManager.self.RecordHintEvent();
        AnalyticManager.self.level_hint_count++;
        OverallScript.self.profile.HintUsed++;
        OverallScript.self.profile.SaveGame();
        if (butterflyEnabled)
        {
            BTF_DoHint(true);
        }
        else
        {
            NormalHInt();
        }
    }

    /// <summary>
    /// Among unfinished rows that are not fully hinted, picks the one with the fewest hints. Ties
    /// go to the earliest row, and the search stops at the first row with no hints. A hint on the
    /// bread's row can change whether the ginger's cell is revealed, so the ginger is repositioned.
    /// </summary>
    public void NormalHInt()
    {
        AnswerRow target = null;
        int minHintNum = 1000;

        for (int i = 0; i < answer_rows.Count; i++)
        {
            if (answer_rows[i].completed) continue;
            if (answer_rows[i].isAllHintted()) continue;

            if (answer_rows[i].hint_num < minHintNum)
            {
                target = answer_rows[i];
                minHintNum = answer_rows[i].hint_num;
                if (minHintNum == 0)
                {
                    break;	//Hint least once, break! Otherwise it will keep search!
                }
            }
        }

        if (target != null)
        {
            target.DoHint();
            if (target.isFlyDonutWord)
            {
                UpdateGingerMan();
            }

            //hint off!
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID9_hint);
            SaveIngameProgress();
        }
    }

    #region Encourage Text feature
    /// <summary>
    /// Shows at most one encouragement per new correct word, in this priority: first word using
    /// every letter, last remaining word, genius, delicious, sweet. It is called from CheckCorrect
    /// before the chain is cleared, so getCurrentString still returns the word just found. It is
    /// skipped for levels with three or fewer answers and once all words are found.
    /// </summary>
    void CheckAndShowEncourageText()
    {
        if (answer_count <= 3) return;

        if (corrected_count == answer_count) return;

        // Cooldowns fall on every call, even when nothing is shown. Example: after a genius the
        // cooldown is 4, so genius can show again on the fourth new word after it, provided the
        // clean run is still at three or more.
        geniusCoolDown--;
        sweetCoolDown--;
        delicousCoolDown--;

        string cur_String = getCurrentString();

        // cur_String length equals letter_count only when the chain used every letter in the
        // circle.
        if (!completedAnyLongestLetter && cur_String.Length == letter_count)
        {
            ShowEncourage(ExType.LONG_WORD);
            completedAnyLongestLetter = true;
            return;
        }

        if (corrected_count == answer_count - 1)
        {
            ShowEncourage(ExType.LAST_WORD);
            return;
        }

        if (perfectSuccessCount >= 3 && geniusCoolDown <= 0 && geniusLeft > 0)
        {
            geniusLeft--;
            ShowEncourage(ExType.GENIUS);
            geniusCoolDown = 4;
            return;
        }

        // Delicious is checked before sweet. So six or more misses show delicious while it still
        // has uses and no cooldown, and three or more fall back to sweet.
        if (failedCount >= 6 && delicousCoolDown <= 0 && delicousLeft > 0)
        {
            delicousLeft--;
            ShowEncourage(ExType.DELICOUS);
            delicousCoolDown = 2;
            return;
        }

        if (failedCount >= 3 && sweetCoolDown <= 0 && sweetLeft > 0)
        {
            sweetLeft--;
            ShowEncourage(ExType.SWEET);
            sweetCoolDown = 2;
            return;
        }
    }
    #endregion

    /// <summary>
    /// Restarting the coroutine by name cancels a pending or visible message before the new one
    /// starts.
    /// </summary>
    public void ShowIngamePopup(string text)
    {
        StopCoroutine("proc_IngamePopup");
        StartCoroutine("proc_IngamePopup", text);
    }

    /// <summary>
    /// After a 1 s delay, the popup scales in over 0.2 s, stays 1.3 s, fades over 1 s and is then
    /// hidden.
    /// </summary>
    IEnumerator proc_IngamePopup(string text)
    {
        yield return new WaitForSeconds(1f);
        ingamePopup.DOKill();

        ingamePopup.gameObject.SetActive(true);
        ingamePopup.DOFade(1f, 0f);
        ingamePopup.transform.DOScale(0f, 0f);
        ingamePopup.transform.DOScale(1f, 0.2f);

        ingamePopup_text.text = text;

        yield return new WaitForSeconds(1.3f);
        ingamePopup.DOFade(0f, 1f);

        yield return new WaitForSeconds(1f);
        ingamePopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the bubble above tf without cancelling earlier bubbles. The coroutine waits 1 s,
    /// places the bubble 100 units above tf in local space, keeps it for 5 s and fades it over 1 s.
    /// </summary>
    [wuxingogo.Runtime.XAttribute]
    public void ShowIngameBubble(string text, Transform tf)
    {
        StartCoroutine(hideIngameBubble(text, tf));
    }

    IEnumerator hideIngameBubble(string text, Transform tf)
    {
        yield return new WaitForSeconds(1f);
        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID8_12_shuffle);
        ingameBubble.DOKill();

        ingameBubble.gameObject.SetActive(true);
        ingameBubble.DOFade(1f, 0f);
        ingameBubble.transform.position = tf.position;
        ingameBubble.transform.localPosition += new Vector3(0, 100);
        ingameBubble.transform.DOScale(0f, 0f);
        ingameBubble.transform.DOScale(1f, 0.5f);

        ingameBubble_text.text = text;

        yield return new WaitForSeconds(5f);
        ingameBubble.DOFade(0f, 1f);

        yield return new WaitForSeconds(1f);
        ingameBubble.gameObject.SetActive(false);
    }

    /// <summary>
    /// For the latest level only, writes state to the profile and saves: found words, hinted words
    /// as word&amp;count, the level's globalInd, donut words, the ginger word and step, and the
    /// butterfly word with its reveal status. Words are stored instead of indices so that
    /// TryToLoadInGameProgress can map them back through dic_ans_ind.
    /// </summary>
    public void SaveIngameProgress()
    {
        if (!isLatestLevel) return;

        // Each save replaces the stored lists rather than appending, so the profile mirrors the
        // current level's state.
        OverallScript.self.profile.suspen_words.Clear();
        for (int i = 0; i < ans_correctness.Count; i++)
        {
            if (ans_correctness[i])
            {
                string word = sd_level.answers[i];
                OverallScript.self.profile.suspen_words.Add(word);
            }

        }
        OverallScript.self.profile.suspen_hints.Clear();
        // Only unfound words with at least one hint are stored. Example: TART with 2 hints becomes
        // "TART&2".
        for (int i = 0; i < answer_count; i++)
        {
            int hintCount = answer_rows[i].hint_num;
            bool completedIt = ans_correctness[i];

            if (completedIt) continue;
            if (hintCount == 0) continue;

            string word = sd_level.answers[i];
            OverallScript.self.profile.suspen_hints.Add(word + "&" + hintCount);
        }
        OverallScript.self.profile.suspen_globalId = sd_level.globalInd;

        OverallScript.self.profile.donut_words.Clear();

        if (donutEnabled)
        {
            for (int i = 0; i < donut_index.Count; i++)
            {
                string word = sd_level.answers[donut_index[i]];
                OverallScript.self.profile.donut_words.Add(word);
            }

        }

        if (gingerEnabled)
        {
            if (gingerWordInd < 0 || gingerWordInd > sd_level.answers.Count - 1)
            {
                OverallScript.self.profile.gingerWord = string.Empty;
            }
            else
            {
                OverallScript.self.profile.gingerWord = sd_level.answers[gingerWordInd];
            }


            OverallScript.self.profile.gingerStep = gingerInWordStep;
        }

        if (butterflyEnabled)
        {

            // An invalid index is saved as an empty word, which is not a dic_ans_ind key on load,
            // so the butterfly picks a new word.
            if (butterflyWord < 0 || butterflyWord >= sd_level.answers.Count)
            {
                OverallScript.self.profile.butterfly_word = string.Empty;
            }
            else
            {
                OverallScript.self.profile.butterfly_word = sd_level.answers[butterflyWord];
                StringBuilder butterflyText = new StringBuilder();
                //將butterfly word 做處理 把沒有提示進來的字母以?取代掉
                butterflyText.Append(OverallScript.self.profile.butterfly_word);
                // Example: CAKE with positions 1 and 3 still unrevealed is saved as C?K?. On load,
                // the positions of the '?' characters are read back into butterfly_availableIndex.
                for (int i = 0; i < OverallScript.self.profile.butterfly_word.Length; ++i)
                {
                    if (butterfly_availableIndex.Contains(i))
                    {
                        butterflyText[i] = '?';
                    }
                }

                OverallScript.self.profile.butterfly_status = butterflyText.ToString();

                OverallScript.self.profile.butterfly_step = butterflyStep;
            }


        }

        OverallScript.self.profile.SaveGame();
    }

    /// <summary>
    /// Restores progress only when the saved globalInd matches this level. Found words are marked
    /// complete without animation and counted, saved hints are reapplied, and feature data are
    /// mapped from words back to indices, skipping unknown words. CheckLevelComplete runs at the
    /// end, so a save holding every word ends the level at once.
    /// </summary>
    public bool TryToLoadInGameProgress()
    {
        if (OverallScript.self.profile.suspen_globalId != sd_level.globalInd)
        {
            return false;
        }

        var savedWords = OverallScript.self.profile.suspen_words;
        for (int i = 0; i < savedWords.Count; i++)
        {
            if (dic_ans_ind.ContainsKey(savedWords[i]))
            {
                int ind = dic_ans_ind[savedWords[i]];
                ans_correctness[ind] = true;
                corrected_count++;
                answer_rows[ind].SetComplete(false);
            }
        }

        var savedHints = OverallScript.self.profile.suspen_hints;
        for (int i = 0; i < savedHints.Count; i++)
        {
            string[] parts = savedHints[i].Split('&');
            if (parts.Length < 2) continue;

            string word = parts[0];
            int count = 0;
            // A count that fails to parse stays 0.
            int.TryParse(parts[1], out count);

            if (dic_ans_ind.ContainsKey(word))
            {
                int ind = dic_ans_ind[word];

                answer_rows[ind].SetHint(count);
            }
        }
        if (donutEnabled)
        {
            donut_index.Clear();
            var savedDonutWords = OverallScript.self.profile.donut_words;
            for (int i = 0; i < savedDonutWords.Count; i++)
            {
                string word = savedDonutWords[i];

                if (dic_ans_ind.ContainsKey(word))
                {
                    donut_index.Add(dic_ans_ind[word]);
                }
            }

            // donutWordCount follows the restored list, so saved words that are no longer answers
            // drop out.
            donutWordCount = donut_index.Count;
        }
        if (gingerEnabled)
        {
            // If the saved word is not an answer, gingerWordInd keeps its earlier value, and the
            // caller's validation decides whether the bread moves.
            string word = OverallScript.self.profile.gingerWord;
            if (dic_ans_ind.ContainsKey(word))
            {
                gingerWordInd = dic_ans_ind[word];
            }

            gingerInWordStep = OverallScript.self.profile.gingerStep;
        }

        if (butterflyEnabled)
        {

            string word = OverallScript.self.profile.butterfly_word;
            if (dic_ans_ind.ContainsKey(word))
            {
                butterflyWord = dic_ans_ind[word];
            }
            else
            {
                butterflyWord = -1;
            }

            //load hinted indexs
            butterfly_availableIndex.Clear();
            string status = OverallScript.self.profile.butterfly_status;
            for (int i = 0; i < status.Length; ++i)
            {
                if (status[i] == '?')
                {
                    butterfly_availableIndex.Add(i);
                }
            }

            butterflyStep = OverallScript.self.profile.butterfly_step;
        }
        CheckLevelComplete();

        return true;
    }

    /// <summary>
    /// Picks elementsCount distinct integers from 0 to maxValue inclusive. It starts with 0 to
    /// elementsCount-1, then maxValue times draws a value and, if that value is not already chosen,
    /// writes it over a random slot, so the values stay distinct. Example: maxValue 4 and count 2
    /// start as [0,1]; drawing 3 into slot 0 gives [3,1], while drawing 1 is skipped.
    /// </summary>
    void GetRandomElements(int maxValue, int elementsCount, out int[] result)
    {
        List<int> cur_result = new List<int>();
        for (int i = 0; i < elementsCount; i++)
        {
            cur_result.Add(i);
        }

        for (int i = 0; i < maxValue; i++)
        {
            int rand = UnityEngine.Random.Range(0, maxValue + 1);
            if (cur_result.Contains(rand)) continue;

            int randInd = UnityEngine.Random.Range(0, cur_result.Count);
            cur_result[randInd] = rand;
        }

        result = cur_result.ToArray();
    }

    /// <summary>
    /// Moves the bread to a random unfound row other than its current one and resets the step to 0.
    /// When the move is not caused by a catch, the old row's flying marks are cleared first. With
    /// no candidate row, the ginger is hidden and disabled and gingerWordInd becomes -1.
    /// </summary>
    void GingerJump(bool asOfCompleted)
    {
        if (!asOfCompleted && answer_rows.Count > gingerWordInd)//word indexing maybe modified if they modified its level data
        {
            answer_rows[gingerWordInd].SetOffFlyingDonut();
        }

        List<int> choosableInds = new List<int>();
        for (int i = 0; i < answer_rows.Count; i++)
        {
            if (i == gingerWordInd) continue;

            if (!ans_correctness[i])
            {
                choosableInds.Add(i);
            }
        }

        if (choosableInds.Count == 0)
        {
            gingerWordInd = -1;
            gingerAni.gameObject.SetActive(false);
            gingerEnabled = false;
            return;
        }

        gingerWordInd = choosableInds[UnityEngine.Random.Range(0, choosableInds.Count)];
        gingerInWordStep = 0;

        answer_rows[gingerWordInd].SetAsFlyDonut(0);
    }

    [wuxingogo.Runtime.XAttribute]
    void UpdateGingerMan()
    {
        // A gingerWordInd of -1 means there is no bread row, so there is nowhere to move.
        if (gingerWordInd == -1) return;
        StartCoroutine(Proc_UpdateGingerMan());
    }
    /// <summary>
    /// After half a second, checks the ginger's current cell. If hints have already revealed it
    /// (hint_num is past the step), the ginger jumps to that cell's top-left corner at half size
    /// with the pad shown. Otherwise it moves onto the cell at full size with the pad hidden.
    /// </summary>
    IEnumerator Proc_UpdateGingerMan()
    {
        yield return new WaitForSeconds(0.5f);

        const float GingerScaleOnAnswerRow = 0.5f;

        if (gingerWordInd >= 0 && gingerWordInd < answer_rows.Count)
        {
            AnswerRow cur_row = answer_rows[gingerWordInd];
            if (cur_row != null)
            {

                bool willFlyOff = gingerInWordStep < cur_row.hint_num;
                Vector3 aimPos = cur_row.gos[gingerInWordStep].transform.position;
                if (willFlyOff)
                {
                    Vector3 localPos = transform.InverseTransformPoint(aimPos);

                    gingerPad.gameObject.SetActive(true);
                    gingerAni.SetTrigger("jump");
                    gingerAni.transform.DOScale(gingerAniSize * GingerScaleOnAnswerRow, 0.4f);
                    float cornerOffset = answerGroup.cellSize * 0.4f;
                    gingerAni.transform.DOLocalJump(localPos + new Vector3(-cornerOffset, cornerOffset), 50f, 1, 0.2f);
                }
                else
                {
                    gingerPad.gameObject.SetActive(false);
                    gingerAni.SetTrigger("jump");
                    gingerAni.transform.DOScale(gingerAniSize, 0.4f);

                    gingerAni.transform.DOMove(aimPos, 0.2f);
                }
            }
        }
    }

    /// <summary>
    /// Advances the ginger one cell. Past the row's last cell, the bread jumps to another word.
    /// Otherwise the eat sound plays and the bread on that cell is removed 0.7 s later.
    /// </summary>
    [wuxingogo.Runtime.XAttribute]
    void StepGingerMan()
    {
        gingerInWordStep++;

        int maxStep = answer_rows[gingerWordInd].gos.Count - 1;
        //Maybe call for update ginger man 
        if (gingerInWordStep > maxStep)
        {
            GingerJump(false);
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID25_gingerHop);
        }
        else
        {
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID24_gingerEat);
            StartCoroutine(StepGingerMan_Later());
        }
    }

    /// <summary>
    /// Hides the bread cell the ginger now sits on and plays the bread particle there. On the last
    /// cell it steps again, which passes the end and sends the bread to a new word. Example: a
    /// 4-letter row has last index 3, so reaching step 3 removes that bread and StepGingerMan then
    /// jumps.
    /// </summary>
    IEnumerator StepGingerMan_Later()
    {
        int eatenWord = gingerWordInd;
        yield return new WaitForSeconds(0.7f);
        // Nothing to eat once the bread has left this word (caught, or jumped) during the wait.
        if (gingerWordInd != eatenWord) yield break;

        //Play Effect:
        answer_rows[gingerWordInd].breads[gingerInWordStep].gameObject.SetActive(false);
        OverallScript.self.ps_bread.transform.position = answer_rows[gingerWordInd].breads[gingerInWordStep].transform.position;
        OverallScript.self.ps_bread.Play();

        int maxStep = answer_rows[gingerWordInd].gos.Count - 1;
        //Maybe call for update ginger man 
        if (gingerInWordStep == maxStep)
        {
            StepGingerMan();
            UpdateGingerMan();
        }

    }

    /// <summary>
    /// Accepts the chain as a hidden word only if it is non-empty, its length matches some answer
    /// length, it contains the required letter when that is enabled, and it is in StaticData
    /// extra_words or the debug flag is on. It returns true when it handled the word, new or
    /// repeat, so CheckCorrect skips the wrong-word handling.
    /// </summary>
    public bool ExtraCheck()
    {
        bool isOpenHiddenWordDebug = OverallScript.self.debug.allIsHinddenWord;

        string input = getCurrentString();
        if (input == string.Empty) return false;

        if (!availableLength.Contains(input.Length)) return false;

        if (specialLetterEnabled && !input.Contains(specialLetter + string.Empty))
        {
            return false;
        }

        if (StaticData.self.extra_words.ContainsKey(input) || isOpenHiddenWordDebug)
        {
            // A new hidden word is stored in the profile, the session counter is raised and the
            // profile is saved at once. A word seen before gets only the repeat feedback.
            if (!OverallScript.self.profile.extra_words.Contains(input))
            {
                ShowIngamePopup(LanguageSetting.Inst.FoundHiddenWords);
                tempLetters.DoCorrectNew_Hidden();
                lineDrawer.FadeLine(OverallScript.self.line_colors[3]);
                AfterLineUP_Correct();
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID30_hinddenWord);
                OverallScript.self.profile.extra_words.Add(input);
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
        return false;

    }

    /// <summary>
    /// Joins the Letter characters of the chained indices in touch order; an empty chain gives an
    /// empty string.
    /// </summary>
    string getCurrentString()
    {
        StringBuilder sb = new StringBuilder(drag_session_inds.Count);

        for (int i = 0; i < drag_session_inds.Count; ++i)
        {
            sb.Append(letters[drag_session_inds[i]].GetComponent<Letter>().letter);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Finds the next playable level: the next level in the pack, else level 0 of the next pack,
    /// else level 0 of pack 0 of the next picker. Returns false with all outputs zero when none
    /// exists.
    /// </summary>
    public static bool GetNextLevel(int cur_picker, int cur_pack, int cur_level, out int picker, out int pack, out int level)
    {
        SD_Level sd = StaticData.self.TryGetLevel(cur_picker, cur_pack, cur_level + 1);
        if (sd != null)
        {
            picker = cur_picker;
            pack = cur_pack;
            level = cur_level + 1;
            return true;
        }
        sd = StaticData.self.TryGetLevel(cur_picker, cur_pack + 1, 0);
        if (sd != null)
        {
            picker = cur_picker;
            pack = cur_pack + 1;
            level = 0;
            return true;
        }
        sd = StaticData.self.TryGetLevel(cur_picker + 1, 0, 0);
        if (sd != null)
        {
            picker = cur_picker + 1;
            pack = 0;
            level = 0;
            return true;
        }
        picker = 0;
        pack = 0;
        level = 0;
        return false;
    }

    #region Butterfly feature
    /// <summary>
    /// Picks at random an unfound row that is not fully hinted. It fills butterfly_availableIndex
    /// with the positions from hint_num onward, since earlier positions are already revealed.
    /// Example: 5 letters with 2 hints give {2,3,4}. With no candidate, the butterfly flies off and
    /// butterflyWord becomes -1.
    /// </summary>
    bool BTF_FindWord()
    {
        //find incompleted word
        //find a word that is not completed all hint

        List<int> availableWords = new List<int>();

        for (int i = 0; i < sd_level.answers.Count; i++)
        {

            if (ans_correctness[i]) continue;
            if (answer_rows[i].isAllHintted()) continue;

            availableWords.Add(i);
        }

        //Possible availableWords is empty;

        if (availableWords.Count > 0)
        {
            butterflyWord = availableWords[UnityEngine.Random.Range(0, availableWords.Count)];
            butterfly_availableIndex.Clear();

            for (int i = 0; i < answer_rows[butterflyWord].txts.Count; i++)
            {
                if (i >= answer_rows[butterflyWord].hint_num)
                {
                    butterfly_availableIndex.Add(i);
                }
            }

            //random choose a word
            return true;
        }
        else
        {
            StartCoroutine(ButterflyOff());
            butterflyWord = -1;
            return false;
        }



    }

    /// <summary>
    /// Makes sure the butterfly has a word with unrevealed positions, choosing another word when
    /// the index is invalid or the list is empty. It returns false only when no candidate row
    /// remains. Hint calls it whether or not the butterfly is enabled.
    /// </summary>
    public bool CanHint()
    {
        //current word is -1 or out of range
        if (butterflyWord < 0 || butterflyWord >= sd_level.answers.Count)
        {
            bool found = BTF_FindWord();
            if (!found) return false;
        }

        //there is no avalible butterfly index for the current selected word
        if (butterfly_availableIndex.Count == 0)
        {
            //mark the word as fully hinted
            answer_rows[butterflyWord].hint_num = answer_rows[butterflyWord].txts.Count;

            bool found = BTF_FindWord();
            if (!found) return false;
        }
        return true;
    }

    /// <summary>
    /// Reveals one random unrevealed position of butterflyWord. It records that position as
    /// butterflyStep, removes it from the list and saves, so the status string already includes
    /// this reveal. It then flies the butterfly there and reveals the letter after 0.5 s.
    /// </summary>
    void BTF_DoHint(bool costCoin)
    {
        int randInd = UnityEngine.Random.Range(0, butterfly_availableIndex.Count);
        int targetedInd = butterfly_availableIndex[randInd];
        butterflyStep = targetedInd;
        butterfly_availableIndex.Remove(targetedInd);

        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID9_hint);
        SaveIngameProgress();

        BTF_Update();
        XLogger.Log("butter fly word is " + butterflyWord);
        if (butterflyWord >= 0 && butterflyWord < answer_rows.Count)
            answer_rows[butterflyWord].DoTargetedHint(targetedInd, 0.5f);
    }

    void BTF_Update()
    {
        StartCoroutine(proc_BTF_Update());
    }

    /// <summary>
    /// Plays the fly animation and particles and waits 0.08 s. It then jumps the butterfly in 0.4 s
    /// to the top-left corner of cell butterflyStep of butterflyWord, and after 0.5 s switches to
    /// the stay animation.
    /// </summary>
    IEnumerator proc_BTF_Update()
    {
        ps_butterFly.Play();
        butterfly.GetComponent<Animator>().Play("fly");
        yield return new WaitForSeconds(0.08f);
        if(butterflyWord == -1 || butterflyStep == -1)
        {
            XLogger.Log("ButterWord was error!");
            XLogger.Break();
        }
        Vector3 base_pos = answer_rows[butterflyWord].gos[butterflyStep].transform.position;
        Vector3 targetLocal = transform.InverseTransformPoint(base_pos);
        float cornerOffset = answerGroup.cellSize * 0.4f;
        butterfly.transform.DOLocalJump(targetLocal + new Vector3(-cornerOffset, cornerOffset), 50, 1, 0.4f);
        yield return new WaitForSeconds(0.5f);
        butterfly.GetComponent<Animator>().Play("stay");
        ps_butterFly.Stop();
    }

    /// <summary>
    /// Sends the butterfly back to the hint button over 0.5 s and deactivates it when it lands.
    /// </summary>
    IEnumerator ButterflyOff()
    {
        butterfly.transform.DOJump(msp_btn_hint.transform.position, 1f, 1, 0.5f);
        yield return new WaitForSeconds(0.5f);
        butterfly.gameObject.SetActive(false);
    }
    #endregion
}
