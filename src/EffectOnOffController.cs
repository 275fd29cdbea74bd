/*
 * Updates lists of animation, object and audio items each frame and ends the effect once every
 * item reports finish. When LoopAllAudios is set, a self-restarting coroutine plays the audios in
 * turn and the effect never finishes on its own. On finish it sends an end event, may show an ad,
 * then destroys itself or resets everything. Setting hardReset forces that reset on the next
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.SyranexSDK.AdditionalPlugins.Immersv;
using Assets.SyranexAPI.Scripts;

public class EffectOnOffController : MonoBehaviour {

    public List<AnimationControllerItem> AnimationItems;
    public List<ObjectOnOff> ObjectsOnOff;
    public bool destroyOnFinish = true;
    public bool LoopAllAudios;
    /// <summary>
    /// Index of the next audio in the looping cycle; it wraps to 0 after the last item.
    /// </summary>
    private int numer;
    public List<AudioOnOff> AudioItem;
    public ImmersvAds immerscvAds;
    public bool hardReset;
    // Use this for initialization
    void Start () {
        if (LoopAllAudios)
        {
            if (AudioItem.Count > 0)
            {
                StartCoroutine(soundWait(AudioItem[numer].delay));

            }

        }
        immerscvAds = FindObjectOfType<ImmersvAds>().GetComponent<ImmersvAds>();

    }

    /// <summary>
    /// Waits the current item's delay, starts it, advances numer with wraparound, then schedules
    /// itself again; with 3 items the order is 0, 1, 2, 0, and so on.
    /// </summary>
    IEnumerator soundWait(float time)
    {
        yield return new WaitForSeconds(time);
        AudioItem[numer].Start();
        numer++;
        if(numer >= AudioItem.Count)
        {
            numer = 0;
        }
        StartCoroutine(soundWait(AudioItem[numer].delay));
    }
    // Update is called once per frame
    void Update()
    {
        if (hardReset)
        {
            Reset();
            return;
        }

        bool finish = true;

        foreach (AnimationControllerItem item in AnimationItems)
        {
            item.Update();
            if (!item.finish)
            {
                finish = false;
            }
        }

        foreach (ObjectOnOff item in ObjectsOnOff)
        {
            item.Update();
            if (!item.finish)
            {
                finish = false;
            }
        }

        if (!LoopAllAudios)
        {
            foreach (AudioOnOff item in AudioItem)
            {
                item.Update();
                if (!item.finish)
                {
                    finish = false;
                }
            }
        }
        else
        {
            // Looping audio never completes, so in this mode the effect cannot finish by itself.
            finish = false;
        }
        if (finish)
        {
            OnFinish();
        }
	}

    
    public void OnFinish()
    {
		print("Finish");

		//api event
		SyranexAPIEvents.Instance.SendCustomEvent(SyranexAPIEvents.EventType.AttractionEnd, new string [] { "Complete" }, string.Empty);

        // An ad is shown only when there is neither a purchase nor an active premium code.
        if (!SyranexAPI.Instance.IsPurchased && !SyranexAPI.Instance.PremiumCodeActive)
        {
            immerscvAds.ShowAd();
        }
        if (destroyOnFinish)
            Destroy(gameObject);
        else
        {
            Reset();
        }
    }
    public void Reset()
    {
        hardReset = false;
        foreach (AnimationControllerItem item in AnimationItems)
        {
            item.Reset();
        }

        foreach (ObjectOnOff item in ObjectsOnOff)
        {
            item.Reset();
        }

        foreach (AudioOnOff item in AudioItem)
        {
            item.Reset();
        }


        // Deactivating the object stops Update and any running coroutines until it is enabled
        // again.
        gameObject.SetActive(false);
    }
}
