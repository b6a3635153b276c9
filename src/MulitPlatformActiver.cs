/*
 * Component that only holds seven inspector-set boolean flags, all false by default, for other
 * code to read.
 */
using UnityEngine;
using wuxingogo.Runtime;


public class MulitPlatformActiver : XMonoBehaviour {

    public bool EN_Enable = false;
    public bool PT_Enable = false;
    public bool DE_Enable = false;
    public bool TR_Enable = false;
    public bool FR_Enable = false;
    public bool ES_Enable = false;
    public bool iOS_Enable = false;
}
