/*
 * One letter row of the extra-word book menu: the letter, a completed/total count and a
 * proportional bar. A click opens that letter's list in the owning book.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtraBook_MenuItem : MonoBehaviour 
{
    [HideInInspector]
    public Popup_ExtraWordBook book;

    public Text txt_left;
    public Text txt_num;

    public RectTransform tf_bar;

    [HideInInspector]
    public char letter;
    [HideInInspector]
    public int total;
    [HideInInspector]
    public int completed;

    public void UpdateData()
    {
        txt_left.text = "" + letter;
        txt_num.text = "" + completed + "/" + total;

        float vn;
        if (total > 0)
        {
            vn = (float)completed / total;
           
        }
        else
        {
            vn = 0;
        }

        // Non-zero progress below 10% is raised to 10%. For example, 1/20 is 0.05 and is drawn as
        // 0.1 × 410 = 41 px; a total of 0 gives an empty bar.
        if (vn < 0.1f && vn > 0)
            vn = 0.1f;
        
        tf_bar.sizeDelta = new Vector2(vn * 410, 52f);
    }

    public void OnBtnClick()
    {
        print("OnBtnClick"+letter);
        book.OpenLetters(letter);
    }
}
