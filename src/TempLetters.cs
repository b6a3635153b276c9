/*
 * Shows the letters currently being swiped in a small panel, using DOTween. UpdateLetters draws
 * the string with one chosen character coloured, widens the container to fit the text, shakes it
 * briefly and makes it visible at once. Each Do* result method stops the running scale tweens,
 * tints the panel with one entry of OverallScript.self.letter_colors, and fades the panel out over
 * 0.5 s after a 0.3 s delay. DoHint shows a fixed prompt for 2.5 s and then fades it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TempLetters : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public RectTransform tempLetterContainer;
    public Text tempLettertxt;
    public Image img_panel;

    /// <summary>
    /// Space added on each side of the text when the container is sized.
    /// </summary>
    float margin_x = 60;

    // Use this for initialization
    public void Start()
    {
        canvasGroup.alpha = 0;

    }

    private void SetText(string str, char letter)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] != letter)
            {
                sb.Append(str[i]);
            }
            else
            {
                // Each occurrence of the chosen character is wrapped in a rich-text colour tag, so
                // the Text component must have rich text enabled.
                sb.Append(string.Format("<color=#00D5FFFF>{0}</color>", letter));
            }
        }
        tempLettertxt.text = sb.ToString();
        // Example: a preferred text width of 200 gives a container width of 200 + 2 × 60 = 320,
        // and the height is kept.
        Vector2 sd = new Vector2(LayoutUtility.GetPreferredWidth(tempLettertxt.GetComponent<RectTransform>()), tempLetterContainer.sizeDelta.y);
        sd.x += 2 * margin_x;
        tempLetterContainer.sizeDelta = sd;

    }

    public void UpdateLetters(string str, char letter = '&')
    {
        // An empty string leaves the panel unchanged.
        if (str == string.Empty)
            return;

        img_panel.color = Color.black;
        SetText(str, letter);
        // Stops any earlier shake so the new one starts from a scale of one.
        transform.DOKill();
        transform.localScale = Vector3.one;
        transform.DOShakeScale(0.1f, 0.3f, 10, 90, true);
        canvasGroup.DOKill();
        // A fade with zero duration makes the panel fully visible at once, after any earlier
        // fade-out has been stopped.
        canvasGroup.DOFade(1, 0);
    }

    public void DoWrong()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        img_panel.color = OverallScript.self.letter_colors[2];
        canvasGroup.DOFade(0, 0.5f).SetDelay(0.3f);
    }

    public void DoJustFade()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        img_panel.color = OverallScript.self.letter_colors[4];
        canvasGroup.DOFade(0, 0.5f).SetDelay(0.3f);
    }

    public void DoCorrectSame()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        img_panel.color = OverallScript.self.letter_colors[1];
        canvasGroup.DOFade(0, 0.5f).SetDelay(0.3f);
    }

    public void DoCorrectNew()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        img_panel.color = OverallScript.self.letter_colors[0];
        canvasGroup.DOFade(0, 0.5f).SetDelay(0.3f);
    }

    public void DoCorrectNew_Hidden()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        img_panel.color = OverallScript.self.letter_colors[3];
        canvasGroup.DOFade(0, 0.5f).SetDelay(0.3f);
    }

    public void DoHint()
    {
        // The prompt contains no '&', so no letter in it is highlighted.
        SetText("SWIPE LETTERS", '&');
        img_panel.color = Color.black;
        canvasGroup.DOKill();
        canvasGroup.DOFade(1, 0);
        // The panel is shown at once, then after 2.5 s it fades out over 2.5 s. Tweens on the
        // transform are not stopped here.
        canvasGroup.DOFade(0, 2.5f).SetDelay(2.5f);
    }
}
