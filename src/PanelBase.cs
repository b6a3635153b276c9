/*
 * Base panel whose Show only activates the GameObject; subclasses override Show.
 */
using UnityEngine;
using wuxingogo.Runtime;

public class PanelBase : XMonoBehaviour {
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }
}
