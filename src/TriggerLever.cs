/*
 * Runs a lever as a state machine. StartAction raises it over time seconds and StopAction lowers
 * it again. Reaching the top calls Action and swings the lever to endAngle over endTime, then
 * after three seconds it returns over backTime and the timers reset. Action starts the attraction
 * once; Start also schedules it after four seconds.
 */
using UnityEngine;
using System.Collections;
using Assets.SyranexAPI.Scripts;

public class TriggerLever : TriggerEyes
{

    /// <summary>
    /// working, leverBack and leverWait lock out StartAction and StopAction until the cycle returns
    /// to notActve.
    /// </summary>
    private enum state { on, off, working, notActve, leverBack, leverWait };
    private state myState;
    public float time;
    private float timer;
    public float endTime;
    private float endTimer;
    public float backTime;
    private float backTimer;
    public Transform lever;
    private Vector3 eulerStartRotation;
    private Vector3 eulerbaseRotation;
    public float startAngle;
    public float upAngle;
    public float endAngle;
    public AudioSource soundOn;
    public AudioSource soundWork;
    public BoxCollider levertrigger;
    public GameObject startTrigger;


    void Start()
	{
        myState = state.notActve;
        timer = time;
        endTimer = endTime;
        backTimer = backTime;
        eulerStartRotation = lever.localRotation.eulerAngles;
        // Drops the starting x angle so the angle helpers set x from startAngle, upAngle and
        // endAngle alone.
        eulerbaseRotation = new Vector3(0, eulerStartRotation.y,eulerStartRotation.z);
        Invoke("Action", 4);
    }
	void Update()
	{
        if (myState == state.on) TimerDown();
        if (myState == state.off) TimerUp();
        if (myState == state.working) TimerWorking();
        if (myState == state.leverBack) TimerLeverBack();
    }

    public override void StartAction()
    {
        if (myState != state.working && myState != state.leverBack && myState != state.leverWait)
        {
            soundOn.time = 0;
            soundOn.Play();
            myState = state.on;
        }
    }
    void TimerDown()
    {
        // timer counts down from time to 0, and the clamp keeps the angle from passing upAngle.
        timer = Mathf.Max(0, timer - Time.deltaTime);
        setLeverOnOff();
        if (timer <= 0) {
            Action();
            soundOn.Pause();
            soundWork.time = 0;
            soundWork.Play();
            myState = state.working;
        }
    }

    public override void StopAction()
    {

        if (myState != state.working && myState != state.leverBack && myState != state.leverWait)
        {
            myState = state.off;
            soundOn.Pause();
        }
    }
    void TimerUp()
    {
        timer = Mathf.Min(time, timer + Time.deltaTime);
        setLeverOnOff();
        if (timer >= time)
        {
            myState = state.notActve;
        }
    }
    void TimerWorking()
    {

        endTimer = Mathf.Max(0, endTimer - Time.deltaTime);
        setLeverWorking();
        if (endTimer <= 0)
        {
            myState = state.leverWait;
            StartCoroutine(waitToBackState());
        }
    }

    IEnumerator waitToBackState()
    {
        yield return new WaitForSeconds(3);
        myState = state.leverBack;
    }

    void TimerLeverBack()
    {
        
        backTimer = Mathf.Max(0, backTimer - Time.deltaTime);
        setLeverBack();
        if (backTimer <= 0)
        {
            timer = time;
            endTimer = endTime;
            backTimer = backTime;
            myState = state.notActve;
        }
    }

    void setLeverOnOff()
    {
        // Goes from startAngle at timer == time to upAngle at 0; with start 0, up 40, time 2 and
        // timer 0.5 it gives 0 + 40 * 0.75 = 30.
        lever.localRotation = Quaternion.Euler(eulerbaseRotation + new Vector3(startAngle + (upAngle - startAngle) * (1 - timer / time), 0, 0));
    }
    void setLeverWorking()
    {
        lever.localRotation = Quaternion.Euler(eulerbaseRotation + new Vector3(upAngle + (endAngle - upAngle) * (1 - endTimer / endTime), 0, 0));
    }
    void setLeverBack()
    {
        // Moves from endAngle at backTimer == backTime to startAngle at 0.
        lever.localRotation = Quaternion.Euler(eulerbaseRotation + new Vector3(startAngle + (endAngle - startAngle) * (backTimer / backTime), 0, 0));
    }

	void Action() 
	{
		// The activeSelf check makes the start run once even if both the manual and the scheduled
		// calls reach here.
		if(startTrigger != null && !startTrigger.activeSelf)
		{
			startTrigger.SetActive(true);

            print("Start");
            // Decrements the stored default trial count and writes the new value back.
            SyranexAPI.Instance.SetTrialsData("default", SyranexAPI.Instance.Trials["default"] -= 1);
			if (FindObjectOfType<VR_UIpointer>() != null)
			{
				Destroy(FindObjectOfType<VR_UIpointer>().gameObject);
			}
			//send api event
			SyranexAPIEvents.Instance.SendCustomEvent(SyranexAPIEvents.EventType.AttractionStart, new string[] { IsInvoking("Action") ? "Manual": "Auto" }, string.Empty);
		}
	}

}
