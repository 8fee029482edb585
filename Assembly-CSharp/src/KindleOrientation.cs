using UnityEngine;
using System.Linq;

/// <summary>
/// On certain Kindle Fire devices, negative reference to landscape modes are reversed...
/// </summary>
public class KindleOrientation : MonoBehaviour {

   bool _isCrazyKindle;
	
   // Use this for initialization
	void Start () {	
      _isCrazyKindle = new string[] { "Amazon KFAPWA","Amazon KFAPWI","Amazon KFTHWA","Amazon KFTHWI", "Amazon KFSOWI" }.Contains(SystemInfo.deviceModel);
	}
	
	// Update is called once per frame
	void Update () {
      if(_isCrazyKindle)
      {
         if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
         {
            Screen.orientation = ScreenOrientation.LandscapeRight;
         }
         else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
         {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
         }
      }
      else
      {
         if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
         {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
         }
         else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
         {
            Screen.orientation = ScreenOrientation.LandscapeRight;
         }
      }
	
	}
}
