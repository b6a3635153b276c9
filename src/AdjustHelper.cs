/*
 * Holds three inspector-editable app token strings, one per target store.
 */
using UnityEngine;

public class AdjustHelper : MonoBehaviour
{
    public string Adnroid = "YOUR_ANDROID_APP_TOKEN";
    public string IOS = "YOUR_IOS_APP_TOKEN";
    public string AMAZON = "YOUR_AMAZON_APP_TOKEN";
}
