using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image that switches among its sprites by index.
/// </summary>
[RequireComponent(typeof(Image))]
public class MulSp : MonoBehaviour
{
    public List<Sprite> sprites;
    public int current;

    public void setSprite(int ind)
    {
        current = ind;
        // A blank scene holds no sprite list; the index is still kept.
        if (ind >= 0 && ind < sprites.Count)
        {
            GetComponent<Image>().sprite = sprites[ind];
        }
    }
}
