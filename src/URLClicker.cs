using UnityEngine;

public class URLClicker : MonoBehaviour {

	//The URL with "http://" or whatever before.
	public string URL;

	void OnMouseDown()
	{
		if( URL.Length > 0 )//If there is a URL given
		{
			//Then we open with browser
			Application.OpenURL(URL);
		}
	}
}
