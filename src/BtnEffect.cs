/*
 * Gives a UI element press feedback. Pointer-down and pointer-up entries added to a new
 * EventTrigger switch a pressed flag. Each frame, Update moves a blend value in 0..1 toward 1
 * while pressed and toward 0 otherwise. That blend drives the element's scale from base_scale
 * toward the effect target. It also drives the tint of every child Image, and of every child Text
 * when makeTextDark is set, from white toward gray.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public enum BtnEffectType
{
	SCALE_UP,
	SCALE_DOWN
}

public class BtnEffect : MonoBehaviour
{
	public bool makeTextDark = true;
	public BtnEffectType effectType;
	private EventTrigger trigger;
	private float targetScale;
	private Color targetColor = Color.gray;
	private float lerpValue;
	private bool presed;
	private Image[] imgs;
	private Text[] texts;
	public float base_scale = 1;

	// Use this for initialization
	void Start()
	{
		trigger = gameObject.AddComponent<EventTrigger>();
		EventTrigger.Entry evtmousedown = new EventTrigger.Entry();
		evtmousedown.eventID = EventTriggerType.PointerDown;
		evtmousedown.callback.AddListener(OnMouseDown);
		trigger.triggers.Add(evtmousedown);

		EventTrigger.Entry evtmouseup = new EventTrigger.Entry();
		evtmouseup.eventID = EventTriggerType.PointerUp;
		evtmouseup.callback.AddListener(OnMouseUp);
		trigger.triggers.Add(evtmouseup);

		// The target is computed once here, so base_scale must be set before Start runs; with
		// base_scale 1 it is 0.9 for SCALE_DOWN and 1.1 for SCALE_UP.
		targetScale = (effectType == BtnEffectType.SCALE_DOWN) ? 0.9f * base_scale : 1.1f * base_scale;

		imgs = GetComponentsInChildren<Image>();
		texts = GetComponentsInChildren<Text>();
	}

	// Update is called once per frame
	void Update()
	{
		if (presed)
		{
			// While pressed, the rise speeds up as it grows: steps go 0.02, then 0.0236, and so
			// on, so full effect comes within a few frames.
			lerpValue += 0.02f + lerpValue * 0.18f;
		}
		else
		{
			// On release the effect falls linearly, taking 20 frames from full, so timing depends
			// on frame rate.
			lerpValue -= 0.05f;
		}

		lerpValue = Mathf.Clamp01(lerpValue);

		float lerpScale = Mathf.Lerp(base_scale, targetScale, lerpValue);

		transform.localScale = new Vector3(lerpScale, lerpScale, 1);

		Color lerpColor = Color.Lerp(Color.white, targetColor, lerpValue);

		foreach (Image img in imgs)
		{
			img.color = lerpColor;
		}

		if (makeTextDark)
		{
			foreach (Text txt in texts)
			{
				txt.color = lerpColor;
			}
		}
	}

	private void OnMouseDown(BaseEventData e)
	{
		presed = true;
	}

	private void OnMouseUp(BaseEventData e)
	{
		presed = false;
	}
}
