/*
 * Points this object's tk2dButton, if any, at the scene's "Menu" object.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{
		void Start ()
		{
			if (gameObject.GetComponent<tk2dButton>() != null)
			{
				gameObject.GetComponent<tk2dButton>().targetObject = GameObject.Find ("Menu");
			}
		}
}
