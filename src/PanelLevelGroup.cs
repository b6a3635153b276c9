/*
 * Level-selection panel with two horizontally sliding scroll views: one holds a LevelGroupUnit per
 * StaticData picker, the other the levels of one chosen pack. Init must run first; it hides the
 * templates, creates the level list and parks the views. Init_LevelGroups then builds the picker
 * units, which ScrollToPos and the unlock sequence index by picker number. ReGen_LevelUnits
 * rebuilds the level view, and the Switch methods slide between views using the width stored by
 * SetUpScrolls.
 */
using UnityEngine;
using System.Collections;
using System;

using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using Action = System.Action;
using wuxingogo.Runtime;

public class PanelLevelGroup : PanelBase
{
    public GameObject tp_pickerUnit;
    public GameObject tp_levelGroupCell;

    List<LevelGroupUnit> list_pickerUnits;

    public RectTransform container_pickers;
    public GameObject selector;
    public GameObject cover;

    public Text txt_top;

    public Text txt_pack_name;
    public Image img_packBorder;
    public Image img_packArrow;

    public GameObject tp_levelUnit;
    public RectTransform container_levels;

    List<LevelSelectUnit> levelUnits;
    public bool showingLevelSelect;

    public ScrollRect sc_pickers;
    public ScrollRect sc_levels;

    public void Init()
    {
        // Templates stay inactive and serve only as clone sources; each copy is activated after
        // instantiation.
        tp_pickerUnit.gameObject.SetActive(false);
        tp_levelUnit.gameObject.SetActive(false);
        tp_levelGroupCell.gameObject.SetActive(false);
        levelUnits = new List<LevelSelectUnit>();

        selector.SetActive(false);
        SetUpScrolls();
    }
    public void Init_LevelGroups()
    {
        list_pickerUnits = new List<LevelGroupUnit>();
        for(int k = 0; k < StaticData.self.pickers.Count; k++)
        {
            GameObject go = GameObject.Instantiate(tp_pickerUnit, container_pickers);
            go.SetActive(true);

            LevelGroupUnit lgu = go.GetComponent<LevelGroupUnit>();
            lgu.InitPicker(k, StaticData.self.pickers[k]);
            
            list_pickerUnits.Add(lgu);
        }

        // Moving the selector to the last sibling of its parent makes it draw above its siblings.
        selector.transform.SetSiblingIndex(selector.transform.parent.childCount - 1);
    }
    public void Render_LevelGroups()
    {
        for(int k = 0; k < StaticData.self.pickers.Count; k++)
        {
            if (k <= list_pickerUnits.Count)
            {
                list_pickerUnits[k].RenderPicker();
            }
        }
    }
    public override void Show()
    {
        gameObject.SetActive(true);
        SwitchBackInstant();
        StartCoroutine(ScrollToPos());//滚动到正确位置
    }

    public IEnumerator ScrollToPos(int targetPicker = -1, float time = 0.5f)
    {
        yield return new WaitForSeconds(0.1f);
        if (targetPicker == -1)
        {
            // With no target given, the picker holding the level after the last completed one is
            // used. If GetNextLevel finds none, the last picker is used.
            int picker, pack, level;
            Profile p = OverallScript.self.profile;
            bool got = MainGame.GetNextLevel(p.comp_picker, p.comp_pack, p.comp_level, out picker, out pack, out level);
            if (got)
            {
                targetPicker = picker;
            }
            else
            {
                targetPicker = list_pickerUnits.Count - 1;
            }
        }
        
        if (targetPicker < list_pickerUnits.Count)
        {
            LevelGroupUnit lgu = list_pickerUnits[targetPicker];


            RectTransform rt = lgu.GetComponent<RectTransform>();

            // h is the scrollable travel. yy is the cell's negated local y minus half its height
            // and a 100 px margin, and 1 - yy/h maps that to a normalized position where 1 is the
            // top. Example: h = 2000 and a 200 px cell at y = -600 give yy = 400 and normV = 0.8.
            float h = sc_pickers.content.GetComponent<RectTransform>().rect.height - sc_pickers.viewport.rect.height;

            float yy = -lgu.transform.localPosition.y - (rt.rect.height * 0.5f) - 100f;

            float normV = 1 - yy / h;

            normV = Mathf.Clamp01(normV);

            sc_pickers.DOVerticalNormalizedPos(normV, time);
        }
    }

    void CleanUp()
    {
        if (levelUnits == null)
            return;
        foreach(LevelSelectUnit lsu in levelUnits)
        {
            GameObject.Destroy(lsu.gameObject);
        }
        levelUnits.Clear();
    }
    public void ReGen_LevelUnits(int pickeInd, int packInd)
    {
        // Returns until Init has created the list. Old cells are destroyed before new ones are
        // added, so the list holds only the current pack.
        if (levelUnits == null)
            return;
        CleanUp();

        var packData = StaticData.self.TryGetPack(pickeInd, packInd);
        if(packData ==null)
            return;
        
        SD_Picker picker = StaticData.self.TryGetPicker(pickeInd);

        txt_pack_name.text = packData.name + " " + packData.pack_suffix;
        Color col = ColorTools.HexToColor(picker.color);
        img_packBorder.color = col;
        img_packArrow.color = col;
        txt_pack_name.color = col;

        for (int k = 0; k < packData.levels.Count; k++)
        {
            GameObject go = GameObject.Instantiate(tp_levelUnit, container_levels);
            go.SetActive(true);

            LevelSelectUnit lsu = go.GetComponent<LevelSelectUnit>();
            lsu.RenderLevel(pickeInd, packInd, k);
            levelUnits.Add(lsu);
        }
    }
    float w;
    public void SetUpScrolls()
    {
        // w is 1920 scaled by the screen's width/height ratio; for example, 1080×1920 gives 1080.
        // It is the offset that parks the level view to the right, and it stays 0 until this runs.
        w = 1920f * Screen.width / Screen.height;

        sc_pickers.transform.DOLocalMoveX(0, 0);
        sc_levels.transform.DOLocalMoveX((w), 0);
        txt_top.text = LanguageSetting.Inst.PacksTitle;
    }
    public void SwitchToLevels()
    {
        // Both views move by w together over 0.5 s, so the pickers leave left as the levels
        // arrive. SwitchBack reverses this, and SwitchBackInstant does the same with zero
        // duration.
        sc_pickers.transform.DOLocalMoveX((-w), 0.5f);
        sc_levels.transform.DOLocalMoveX((0), 0.5f);
        showingLevelSelect = true;
        txt_top.text =  LanguageSetting.Inst.LevelTitle;
    }

    public void SwitchBack()
    {
        sc_pickers.transform.DOLocalMoveX((0f), 0.5f);
        sc_levels.transform.DOLocalMoveX((w), 0.5f);
        showingLevelSelect = false;

        txt_top.text = LanguageSetting.Inst.PacksTitle;
    }

    public void SwitchBackInstant()
    {
        sc_pickers.transform.DOLocalMoveX((0f), 0);
        sc_levels.transform.DOLocalMoveX((w), 0);
        showingLevelSelect = false;

        txt_top.text = LanguageSetting.Inst.PacksTitle;
    }

    #region Picker Animation
    public void PlayCompleteUnlockAni(int comp_picker, int comp_pack, int comp_level)
    {
        StartCoroutine(PickerAnimation( comp_picker,  comp_pack,  comp_level));
    }
    IEnumerator PickerAnimation(int comp_picker, int comp_pack, int comp_level)
    {
        SD_Picker sd_picker = StaticData.self.TryGetPicker(comp_picker);
        // These flags choose the branches. A pack that isn't the picker's last unlocks the next
        // pack. The last pack completes the picker and, unless it is the last picker, unlocks the
        // next picker's first pack.
        bool isTheLastPackOfPicker = comp_pack == sd_picker.packs.Count - 1;
        bool isLastPicker = comp_picker == StaticData.self.pickers.Count - 1;

        // The cover stays active for the whole sequence. That is 0.5 + 1 + 2.5 + 0.3 = 4.3 s for a
        // middle pack, or 0.5 + 1 + 3 + 1 + 2.5 + 0.3 = 8.3 s when a picker other than the last is
        // finished.
        cover.SetActive(true);
        //更新解锁光盘信息
        list_pickerUnits[comp_picker].packs[comp_pack].RenderAsUnlocked();
        //如果是最后一张，更新光盘状态
        if (isTheLastPackOfPicker)
        {
            list_pickerUnits[comp_picker].RenderAsNormal();
        }
        //锁住当前光盘
        if (!isTheLastPackOfPicker)
        {
            //RENDER
            list_pickerUnits[comp_picker].packs[comp_pack + 1].RenderAsLocked();
        }

        if (isTheLastPackOfPicker && !isLastPicker)
        {
            //RENDER
            list_pickerUnits[comp_picker + 1].packs[0].RenderAsLocked();
        }

        // The scroll runs as its own coroutine; this sequence waits only 0.5 s before the
        // completion animation.
        StartCoroutine(ScrollToPos(comp_picker));
        yield return new WaitForSeconds(0.5f);//等待滚动

        //动画
        list_pickerUnits[comp_picker].packs[comp_pack].Ani_Complete();
        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID16_stick);
        yield return new WaitForSeconds(1f);//动画执行
        
        //如果解锁了一个新的光盘
        if (isTheLastPackOfPicker)
        {
            list_pickerUnits[comp_picker].Ani_Complete();
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID17_badge);
            yield return new WaitForSeconds(3);//动画执行
        }
        //解锁下一个
        if (!isTheLastPackOfPicker)
        {
            list_pickerUnits[comp_picker].packs[comp_pack + 1].Ani_Unlock();
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID18_unloadPack);
            yield return new WaitForSeconds(2.5f);//动画执行
        }

        //滚动到新的
        if (isTheLastPackOfPicker && !isLastPicker)
        {
            print("MOVEING DOEN!");
            StartCoroutine(ScrollToPos(comp_picker + 1));
            yield return new WaitForSeconds(1);//等待滚动
            list_pickerUnits[comp_picker + 1].packs[0].Ani_Unlock();
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID18_unloadPack);
            yield return new WaitForSeconds(2.5f);
        }

        yield return new WaitForSeconds(0.3f);

        cover.SetActive(false);
    }
    #endregion
}
