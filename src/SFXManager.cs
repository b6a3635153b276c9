/*
 * Plays the game's sound effects through one AudioSource. Each static id is the position of its
 * clip in acs, and PlaySFX plays that clip as a one-shot unless mute is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXManager : Singleton<SFXManager>
{
	/// <summary>
	/// Ids are list positions, so the clips in acs must be in this order; adding a sound means
	/// appending a clip and giving it the next id.
	/// </summary>
	public static int SID3_normal_click = 0;
   
    public static int SID4_click_word = 1;
    public static int SID5_right_word_a = 2;
    public static int SID5_right_word_b = 3;
    public static int SID5_right_word_c = 4;
    public static int SID6_wrong_word = 5;
    public static int SID7_repeated_word = 6;
    public static int SID8_12_shuffle = 7;
    public static int SID9_hint = 8;
    public static int SID10_encourage = 9;
    public static int SID11_levelWin = 10;
    public static int SID13_purchase = 11;
    public static int SID14_upgrade = 12;
    public static int SID15_coin = 13;
    public static int SID16_stick = 14;
    public static int SID17_badge = 15;
    public static int SID18_unloadPack = 16;
    public static int SID23_appear = 17;
    public static int SID24_gingerEat = 18;
    public static int SID25_gingerHop = 19;
    public static int SID26_gingerCatch = 20;
    public static int SID30_hinddenWord = 21;

	public static int SID31_pvp_win = 22;
	public static int SID32_pvp_lose = 23;
	public static int SID33_pvp_nearlyend = 24;
	public static int SID34_pvp_countdown = 25;

	public static int SID35_normal_start = 26;
	public static int SID36_pvp_start_end = 27;
    public static int SID37_share = 28;
	public List<AudioClip> acs;
	public AudioSource ass;
    public bool mute;

	/// <summary>
	/// PlayOneShot lets clips overlap on the same source. An id outside acs throws, as List
	/// indexing does.
	/// </summary>
	public void PlaySFX(int sid)
	{
		if (mute) return;
		
		ass.PlayOneShot(acs[sid]);
	}

	/// <summary>
	/// Stops the AudioSource that PlaySFX plays through; mute is left unchanged.
	/// </summary>
	public void StopAllSFX()
	{
		ass.Stop();
	}

	public void PlayNormalClick()
	{
		PlaySFX(SID3_normal_click);
	}
}
