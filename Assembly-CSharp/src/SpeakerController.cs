/*
 * Enables the speaker button three seconds after start; SayColor forwards to
 * FindGeneratorController.Instance.SayColor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpeakerController : MonoBehaviour 
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(3);
        GetComponent<tk2dButton>().enabled = true;
    }

	void SayColor()
	{
		FindGeneratorController.Instance.SayColor();
	}
}
