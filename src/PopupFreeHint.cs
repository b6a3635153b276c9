/*
 * Adds nothing to PopupBase; showing, hiding and the back button all use the base behavior.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Action = System.Action;

public class PopupFreeHint : PopupBase
{
	
	
}
