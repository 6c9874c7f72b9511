/*
 * Switches to a slow-motion view that follows a target. SetTarget hides the main camera and the
 * player controls and sets the time scale to 0.2; Update keeps this camera facing the target.
 */
using UnityEngine;
using System.Collections;

public class ActionCamera : MonoBehaviour {

    public Transform Target;
    public GameObject MainCameraObj;
    public GameObject PlayerControls;
    // Update is called once per frame
    void Update()
    {
        if (Target)
        {
            this.transform.LookAt(Target);
        }        
    }

    public void SetTarget(Transform target)
    {
        Target = target;
        MainCameraObj.SetActive(false);
        PlayerControls.SetActive(false);
        Time.timeScale = 0.2f;
        StartCoroutine(ResetTimer());
    }

    IEnumerator ResetTimer()
    {
        // WaitForSeconds counts scaled time, so at a time scale of 0.2 this wait lasts about 4
        // real seconds.
        yield return new WaitForSeconds(0.8f);
        Time.timeScale = 1f;
    }
}
