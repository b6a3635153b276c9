/*
 * Runs a simulated matchmaking lobby for a four-seat PVP match. The local player takes a random
 * seat, computer players fill the lower seats at once, and the higher seats are filled one at a
 * time on a randomized timer. OnEnable seats everyone and schedules NextPlayerEnter through
 * AsynchronousFunc.Delaytime, which reschedules itself until seat 3 is taken and then calls
 * StartGame. StartGame drives Countdown through InvokeRepeating. Each computer seat runs a
 * DelayTalk coroutine that posts random emoticon bubbles, and cached DOTween sequences fade them
 * out. existPlayer collects the seated players and is handed to the game when the countdown
 * reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;
using wuxingogo.tools;

public class PVPPanel : XMonoBehaviour
{
    public Sprite waitImg;
    public Sprite[] userPhoto;
    public Sprite[] emoticons;
    public int PlayerIndex;
    public int LastPlayerIndex;

    public Text CountDownLabel;

    /// <summary>
    /// Seconds left before the match starts. StartGame resets it to 6 and each Countdown tick
    /// decrements it first, so the label reads 6, then 5 down to 0.
    /// </summary>
    int countDown = 6;

    public Button exitBtn;
    public ProbabilityRandom AIAppearRandom;

    /// <summary>
    /// One template per difficulty level, where index i holds Level i+1; RandomPlayer clones from
    /// these.
    /// </summary>
    public List<ComputerPlayer> playerAILevel = new List<ComputerPlayer>();

    /// <summary>
    /// Players seated this session, including the local one; OnEnable clears it.
    /// </summary>
    public List<ComputerPlayer> existPlayer = new List<ComputerPlayer>();

    public List<string> RandomName = new List<string>();
    public GameObject[] playerInfo = new GameObject[4];
    public GameObject phizPrefab;

    /// <summary>
    /// Weights for how many emoticons a computer bubble holds; SendPhiz adds 1 to the drawn value,
    /// so a bubble always has at least one.
    /// </summary>
    public ProbabilityRandom phizCountRandom = new ProbabilityRandom(new[]
    {
        30, 20, 15, 15, 5, 5, 5, 5
    });

    /// <summary>
    /// The drawn value is used directly as an index into emoticons.
    /// </summary>
    public ProbabilityRandom phizRandom = new ProbabilityRandom(new[]
    {
        40, 25, 10, 5, 5, 5, 5, 5
    });

    public Transform InputParent;
    public Animator fadeAnimation;
    public string InputContent = string.Empty;

    /// <summary>
    /// Holds one cached sequence per bubble, so repeated sends restart the same sequence instead of
    /// building new ones; sequenceDirectory maps each sequence to its inner fade tween.
    /// </summary>
    public Dictionary<Object, Sequence> fadeDirectory = new Dictionary<Object, Sequence>();
    public Dictionary<Sequence, Tween> sequenceDirectory = new Dictionary<Sequence, Tween>();

    /// <summary>
    /// Builds the 36-symbol alphabet, a to z then 0 to 9, that GenerateRandomName draws from.
    /// </summary>
    void InitRandomNameRange()
    {
        RandomName.Clear();
        for (int i = 'a'; i <= 'z'; i++)
        {
            var c = (char) i;
            RandomName.Add(c.ToString());
        }
        for (int i = '0'; i <= '9'; i++)
        {
            var c = (char) i;
            RandomName.Add(c.ToString());
        }
    }
    void InitComputerPlayer()
    {
        var dt = Data.DataTable.Inst;
        for (int i = 0; i < dt.ComputerFinishTimeBase.Count; i++)
        {
            var com = new ComputerPlayer();
            com.Level = i +1;
            // Returns the level's base time plus a random extra in [0, random), so a base of 10
            // and a random of 5 give 10 to 15.
            com.FinishWordTime = () =>
            {
                return dt.ComputerFinishTimeBase[com.Level -1] + UnityEngine.Random.Range(0f,
                           dt.ComputerFinishTimeRandom[com.Level -1]);
            };
            playerAILevel.Add(com);
        }
    }

    void Awake()
    {
        // Level templates must exist before any RandomPlayer call in OnEnable.
        InitComputerPlayer();
        InitRandomNameRange();
    }

    void OnDisable()
    {
        // Clears AsynchronousFunc's pending work and the countdown invoke, so a closed lobby does
        // not keep seating players or start a match.
        AsynchronousFunc.StopAllCoroutine();
        CancelInvoke("Countdown");
        fadeAnimation.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Stops DelayTalk coroutines left from a previous session before new ones start.
        StopAllCoroutines();
        // Seats below PlayerIndex are filled at once and seats above wait. For example,
        // PlayerIndex 2 gives computers in seats 0 and 1, and seat 3 stays empty.
        PlayerIndex = Random.Range(0, 4);
        var photo = OverallScript.self.profile.UserPhoto;
        existPlayer.Clear();
        // The local player is drawn like a computer, so it gets a level and is added to
        // existPlayer; its photo, seat and name are then overwritten.
        var p = RandomPlayer();
        p.UserPhoto = photo;
        p.SeatIndex = PlayerIndex;
        p.Name = LanguageSetting.Inst.You;
        UpdateSeat(PlayerIndex, LanguageSetting.Inst.You, Data.DataTable.Inst.PVPNameYouFont, photo);
        for (int i = 0; i < PlayerIndex; i++)
        {
            var com = RandomPlayer();
            com.SeatIndex = i;
            StartCoroutine(DelayTalk(i));
            com.UserPhoto = UnityEngine.Random.Range(0, userPhoto.Length);
            UpdateSeat(i, com.Name, Data.DataTable.Inst.PVPNameNormalFont, com.UserPhoto);
        }
        // LastPlayerIndex is the highest filled seat; NextPlayerEnter continues from here.
        LastPlayerIndex = PlayerIndex;
        for (int i = PlayerIndex + 1; i < 4; i++)
        {
            // Leaving header at -1 makes the seat show waitImg.
            UpdateSeat(i, string.Empty, Data.DataTable.Inst.PVPNameNormalFont);
        }
        // The delay is the base time plus a random extra in [0, random).
        var time = Data.DataTable.Inst.PVPPlayerEnterTimeBase + UnityEngine.Random.Range(0f, Data.DataTable.Inst.PVPPlayerEnterTimeRandom);
        XLogger.Log("Start Next Time : " + time);
        AsynchronousFunc.Delaytime(time, NextPlayerEnter);
        exitBtn.interactable = true;
    }

    /// <summary>
    /// Picks a level by weight; the weighted picker is built from the data table on the first call.
    /// </summary>
    ComputerPlayer RandomPlayer()
    {
        if (AIAppearRandom == null)
        {
            AIAppearRandom = new ProbabilityRandom(Data.DataTable.Inst.ComputerAIAppearProbability);
        }
        var i = AIAppearRandom.NextRandom();

        var player = playerAILevel[i].Clone();
        player.Name = GenerateRandomName();
        // Only the name is compared. A player whose name collides is still returned and seated but
        // is not added to existPlayer.
        if (!ContainPlayer(player))
        {
            existPlayer.Add(player);
        }
        return player;
    }

    IEnumerator DelayTalk(int index)
    {
        while (true)
        {
            // Random.Range with int arguments excludes the maximum, so the delay is 3, 4 or 5
            // whole seconds.
            float delay = UnityEngine.Random.Range(3, 6);
            yield return new WaitForSeconds(delay);
            SendPhiz(index);
        }
    }

    public void NextPlayerEnter()
    {
        // Fills the seat after LastPlayerIndex and schedules the next call. Once index reaches 4,
        // the game starts. If the player sat in seat 3, the first delayed call starts it directly.
        var index = LastPlayerIndex + 1;
        if (index < 4)
        {
            var com = RandomPlayer();
            com.SeatIndex = index;
            StartCoroutine(DelayTalk(index));
            com.UserPhoto = Random.Range(0, userPhoto.Length);
            UpdateSeat(index, com.Name, Data.DataTable.Inst.PVPNameNormalFont, com.UserPhoto);
            LastPlayerIndex++;
            var time = Data.DataTable.Inst.PVPPlayerEnterTimeBase + UnityEngine.Random.Range(0f, Data.DataTable.Inst.PVPPlayerEnterTimeRandom);
            XLogger.Log("Next Time : " + time);
            AsynchronousFunc.Delaytime(time, this.NextPlayerEnter);
        }
        else
        {
            StartGame();
        }
    }

    public string GenerateRandomName()
    {
        // "Player_" plus three symbols, giving 36^3 = 46656 possible names.
        string name = "Player_";
        for (int i = 0; i < 3; i++)
        {
            var index = UnityEngine.Random.Range(0, RandomName.Count);
            name += RandomName[index];
        }
        return name;
    }

    public bool ContainPlayer(ComputerPlayer p)
    {
        var exist = existPlayer.Where(n => n.Name == p.Name);
        var contain = exist.Count() > 0;
        return contain;
    }

    /// <summary>
    /// Child objects are found by the names "PlayerName" and "photo"; a header of -1 selects
    /// waitImg.
    /// </summary>
    public void UpdateSeat(int seatIndex, string name, Color TitleColor, int header = -1)
    {
        var go = playerInfo[seatIndex];
        var playerName = go.transform.Find("PlayerName").GetComponent<Text>();
        playerName.text = name;
        playerName.color = TitleColor;
        var photo = go.transform.Find("photo").GetComponent<Image>();
        if (header != -1)
        {
            photo.sprite = userPhoto[header];
        }
        else
        {
            photo.sprite = waitImg;
        }
    }

    [XAttribute]
    public void SendPhiz(int seatIndex)
    {
        var count = phizCountRandom.NextRandom() + 1;
        Transform info = playerInfo[seatIndex].transform;
        var bubble = info.Find("Bubble");
        // Clears the previous bubble's emoticons before adding new ones.
        bubble.transform.DestoryAllChildren();
        for (int i = 0; i < count; i++)
        {
            var rIndex = phizRandom.NextRandom();
            var Phiz = Instantiate(phizPrefab);
            Phiz.GetComponent<Image>().sprite = emoticons[rIndex];
            Phiz.transform.SetParent(bubble);
            // Seats 2 and 3 get a Y scale of -1, the same scale OnClickSendBtn applies to the
            // player's own bubble on those seats.
            Phiz.transform.localScale = seatIndex > 1 ? new Vector3(1, -1, 1) : new Vector3(1, 1, 1);
        }
        Fade(bubble.gameObject);
    }

    /// <summary>
    /// Sets the bubble to full alpha, holds it for 2 seconds, then fades it to 0 over 1 second. The
    /// first call for a bubble builds the sequence and a paused fade tween. Neither auto-kills, so
    /// both can be reused on later calls.
    /// </summary>
    void Fade(GameObject bubble)
    {
        var canvas = bubble.GetComponent<CanvasGroup>();
        canvas.alpha = 1;
        Sequence sequence = null;
        if (!fadeDirectory.TryGetValue(bubble, out sequence))
        {
            sequence = DOTween.Sequence();
            sequence.AppendInterval(2f);
            var fade = DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 0, 1).Pause().SetRecyclable(true).SetAutoKill(false);
            sequenceDirectory.Add(sequence, fade);
            sequence.AppendCallback(()=>
            {
                // Restarts the cached fade from full alpha once the 2-second interval ends.
                fade.TogglePause();
                fade.ForceInit();
                fade.Restart(true);
                fade.Play();
            });
            sequence.SetRecyclable(true).SetAutoKill(false);
            fadeDirectory.Add(bubble, sequence);
        }
        
        var tween = sequenceDirectory[sequence];
        // Pauses any fade already running, so the alpha stays at 1 while the sequence's hold
        // restarts.
        tween.Pause();
        sequence.ForceInit();
        sequence.Restart(true);
        sequence.Play();
    }

    [XAttribute]
    public void PlayerAddPhiz(int phizIndex)
    {
        // Appends the index as text; adding 3 and then 12 gives "312".
        InputContent += phizIndex;
        var Phiz = Instantiate(phizPrefab);
        Phiz.GetComponent<Image>().sprite = emoticons[phizIndex];
        Phiz.transform.SetParent(InputParent);
        Phiz.transform.localScale = Vector3.one;
    }

    [XAttribute]
    public void OnClickSendBtn()
    {
        Transform info = playerInfo[PlayerIndex].transform;
        var bubble = info.Find("Bubble");
        bubble.DestoryAllChildren();
        List<Transform> p = new List<Transform>();
        // Children are copied first because reparenting them while enumerating InputParent would
        // change the collection being iterated.
        foreach (Transform phiz in InputParent)
        {
            p.Add(phiz);
        }
        for (int i = 0; i < p.Count; i++)
        {
            var Phiz = p[i];
            Phiz.SetParent(bubble);
            Phiz.transform.localScale = this.PlayerIndex > 1 ? new Vector3(1, -1, 1) : new Vector3(1, 1, 1);
        }
        Fade(bubble.gameObject);
    }

    /// <summary>
    /// Starts the match once seat 3 is filled.
    /// </summary>
    void CheckCount()
    {
        if (LastPlayerIndex == 3)
        {
            StartGame();
        }
    }

    [XAttribute]
    public void StartGame()
    {
        countDown = 6;
        // First tick after 1 second, then one every second.
        InvokeRepeating("Countdown", 1f, 1f);
        CountDownLabel.text = countDown.ToString();
        fadeAnimation.gameObject.SetActive(true);
        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID34_pvp_countdown);
    }

    [XAttribute]
    void FadeLabel()
    {
        fadeAnimation.Play("countdown");
        fadeAnimation.DORestart();
        CountDownLabel.text = countDown.ToString();
    }

    void Countdown()
    {
        countDown--;
        FadeLabel();
        // The tick sound plays for 5 down to 1 but not at 0.
        if (countDown >= 1)
        {
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID34_pvp_countdown);
        }
        if (countDown <= 0)
        {
            // At zero: the exit is locked, the talk coroutines stop and the lobby hides. The
            // cover's action hands existPlayer to pvpGame once the cover is shown.
            exitBtn.interactable = false;
            StopAllCoroutines();
            OverallScript.self.StartPVP();
            gameObject.SetActive(false);
            fadeAnimation.gameObject.SetActive(false);
            OverallScript.self.cover.action = () =>
            {
                OverallScript.self.pvpGame.PrepareForPVELevel(existPlayer);
                Singleton<SFXManager>.self.PlaySFX(SFXManager.SID36_pvp_start_end);
            };
            OverallScript.self.cover.Show();
            CancelInvoke("Countdown");
        }
    }

    [XAttribute]
    void CancelAllInvoke()
    {
        // With no argument, this cancels every pending Invoke on this behaviour.
        CancelInvoke();
    }
}
