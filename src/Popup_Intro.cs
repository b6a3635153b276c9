/*
 * Paged introduction with a dot indicator and left/right buttons around a horizontal scroll snap.
 * Closing it clears the profile's show_intro flag, saves, and starts a level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Popup_Intro : PopupBase
{
    public DotGroup dotGroup;
    public HorizontalScrollSnap snap;
    public Button btn_left;
    public Button btn_right;

    /// <summary>
    /// Number of pages, used for the dots and for the last-page check.
    /// </summary>
    public int PageCount = 4;

    public override void Init()
    {
        dotGroup.SetUp(PageCount);
        dotGroup.SetInd(0);
        UpdateBtns(0);
    }

    public void UpdateBtns(int ind)
    {
        if (ind == 0)
        {
            btn_left.interactable = false;
        }
        else
        {
            btn_left.interactable = true;
        }

        // With the default of 4 pages, the right button is disabled on page 3.
        if (ind == PageCount - 1)
        {
            btn_right.interactable = false;
        }
        else
        {
            btn_right.interactable = true;
        }
    }

    public void OnScrollChange(int ind)
    {
        print("ind" + ind);
        // Reads the current page from the snap itself; the ind argument is only printed.
        dotGroup.SetInd(snap._currentPage);
        UpdateBtns(snap._currentPage);
    }

    public void OnCloseIntro()
    {
        OverallScript.self.profile.show_intro = false;
        OverallScript.self.profile.SaveGame();
        OverallScript.self.QuickStartLevel();
    }
}
