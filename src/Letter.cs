using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One letter tile of the circle or the grid.
/// </summary>
public class Letter : MonoBehaviour
{
    public char letter;
    public Text text;
    public MulSp mulsp;
    /// <summary>
    /// The blue of the common letter, the same as TempLetters' highlight (#00D5FF).
    /// </summary>
    public Color specialColor = new Color(0f, 0.835f, 1f);

    public void SetAsSpecial(bool special)
    {
        text.color = special ? specialColor : Color.white;
    }
}
