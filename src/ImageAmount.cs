/*
 * Exposes the Image's fill amount as a property and switches the Image to Filled mode on every
 * set; the property works only after Start has fetched the Image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;


[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class ImageAmount : XMonoBehaviour
{
	private Image image;

	void Start()
	{
		image = GetComponent<Image>();
	}

	[XAttribute]
	public float Amount
	{
		get
		{
			return image.fillAmount;
		}
		set
		{
			image.type = Image.Type.Filled;
			image.fillAmount = value;
		}
	}
}
