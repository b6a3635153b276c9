/*
 * Each frame, sets the isFull animator flag while the profile's extra_sessionCount is at least 10.
 * DoJump moves the shared bottle particles to the button, plays them and fires the jump trigger.
 */
using UnityEngine;

public class ExtraWordButtonScript : MonoBehaviour
{
    Animator ani;
    // Use this for initialization
    void Start()
    {
        ani = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(OverallScript.self.profile != null)
        {
            int currentValue = OverallScript.self.profile.extra_sessionCount;
            if (currentValue >= 10)
                ani.SetBool("isFull", true);
            else
                ani.SetBool("isFull", false);
        }
	}

    public void DoJump()
    {
        OverallScript.self.ps_bottle.transform.position = transform.position;
        OverallScript.self.ps_bottle.Play();
        ani.SetTrigger("jump");
    }
}
