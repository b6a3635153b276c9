/*
 * Plays a sound effect by numeric id through the SFXManager singleton.
 */
using UnityEngine;
using wuxingogo.Runtime;

public class PlaySFX : XMonoBehaviour
{
    [XAttribute]
    public void PlayMusic(int id)
    {
        Singleton<SFXManager>.self.PlaySFX(id);
    }
}
