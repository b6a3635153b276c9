using UnityEngine;

public class PublishGuides : MonoBehaviour {
	/// <summary>
	/// Release checklist kept as an inspector note; the field holds no runtime value.
	/// </summary>
	[Help ("Android 发布说明：\n  \n\t[Unity IAP] Check Unity Service \n\tCheck Sounds assets\n\tCheck Debug functions on/off" + "\n\n\tChange Version Code" + 	"\n\tChange Version Number" +
		"\n\n\t[Adjust] Change Adjust ID \n \n    ")]
	public string Guide;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
