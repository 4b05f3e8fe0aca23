using UnityEngine;

/// <summary>
/// Reads the players' input every frame: 1 up, -1 down, 0 neither (or both). The back bogie uses
/// W/S, the front one the arrow keys; on mobile the left half of the screen is the back bogie,
/// the right half the front one, and the upper half is up.
/// </summary>
public class Control : MonoBehaviour {

	public static int frontState, backState;

	void Update () {
		if(Application.isMobilePlatform){
			frontState = 0;
			backState = 0;
			for(int i = 0; i < Input.touchCount; i++){
				Vector2 pos = Input.GetTouch(i).position;
				int state = pos.y > Screen.height / 2f ? 1 : -1;
				if(pos.x > Screen.width / 2f){
					frontState = state;
				}else{
					backState = state;
				}
			}
		}else{
			frontState = (Input.GetKey(KeyCode.UpArrow) ? 1 : 0) - (Input.GetKey(KeyCode.DownArrow) ? 1 : 0);
			backState = (Input.GetKey(KeyCode.W) ? 1 : 0) - (Input.GetKey(KeyCode.S) ? 1 : 0);
		}
	}
}
