using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The swipe line: through the chosen letters to the pointer, faded in a colour when the swipe
/// ends.
/// </summary>
public class LineDrawer : MonoBehaviour
{
    public List<Vector3> points = new List<Vector3>();
    public Color color = Color.white;
    public float fadeTime = 0.3f;

    public void DrawLine(ref Vector3[] letterPoints, Vector3 pointer)
    {
        StopAllCoroutines();
        color = Color.white;
        points.Clear();
        points.AddRange(letterPoints);
        if (letterPoints.Length > 0)
        {
            points.Add(pointer);
        }
    }

    public void FadeLine(Color fadeColor)
    {
        color = fadeColor;
        StartCoroutine(proc_Fade());
    }

    IEnumerator proc_Fade()
    {
        yield return new WaitForSeconds(fadeTime);
        points.Clear();
    }

    public void ImmediateClear()
    {
        StopAllCoroutines();
        points.Clear();
    }
}
