/*
 * Runs the game loop. The train slides right from the left screen edge. Whenever the next wagon
 * reaches x = 0, the train stops, speaks the item's colour and enables the buttons with the
 * colour's parts marked. The item's completion callback scores the item, disables the buttons and,
 * after the colour clip, moves the train on. Once past maxRightX, the train either refills every
 * wagon and runs again or, if the timer has fired, ends the level on the score board.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

public class ColoringTrainController : MonoBehaviour
{
	public ColoringLocoController locomotive;
	public ColoringWagonController[] wagons;
	public GameObject itemTemplate;
	public ColoringTimer timer;
	public ColoringScoreController scoreBoard;
	public ColoringButtonsController buttons;
	public GameObject repeatButton;

	private int currentWagonIndex = 0;
	private bool isMoving = false;
	private bool isWaiting = false;
	private float maxRightX;
	private Transform myTransform;
	private float speed = 0.5f;
	private Vector2 trainSize = Vector2.zero;

	
	#region properties

	/// <summary>
	/// Non-null only while the train is stopped at a wagon and not waiting after a success. The
	/// buttons rely on this to ignore input at other times.
	/// </summary>
	public ColoringGameItem CurrentItem
	{
		get {
			if (!isMoving && !isWaiting && currentWagonIndex < wagons.Length) {
				return wagons[currentWagonIndex].item;
			} 
			return null;
		}
	}

	#endregion

	#region init

	void Start()
	{
		myTransform = transform;
		trainSize = HelpersEx.GetSize (gameObject);
		// The right bound is half the screen width plus the train's width, so the train travels
		// that far beyond the screen centre before stopping.
		maxRightX = HelpersEx.GetScreenSize (1f).width / 2 + trainSize.x;
		ColoringScoreController.ScoreClear ();

		timer.onTimerEvent += () =>
		{
			isTimerEnd = true;
		};

		Restart ();
	}

	void Update()
	{
		if (isMoving) {
			Vector3 target = myTransform.position;
			target.x = maxRightX;
			myTransform.position = Vector3.MoveTowards (myTransform.position, target, speed * Time.deltaTime);
			// After the last wagon, currentWagonIndex equals wagons.Length, so only the
			// right-bound check can apply.
			if (currentWagonIndex < wagons.Length && wagons[currentWagonIndex].transform.position.x >= 0)
			{
				OnNextWagon();
			}
			else if (myTransform.position.x >= maxRightX) {
				StopTrain();
				// The timer is only checked here, so a round that has started always finishes
				// before the level ends.
				if (isTimerEnd) {
					OnLevelEnd();
				} else {
					Restart();
				}
			}

		}
	}

	public void SayCurrentItemColor()
	{
		if (CurrentItem != null) {
			CurrentItem.SayPaintColor();
		}
	}

	private void MoveTrain()
	{
		isMoving = true;
		foreach (var item in wagons) {
			item.StartMovingAnimation();
		}
		locomotive.StartMovingAnimation();
	}

	private void StopTrain()
	{
		isMoving = false;
		foreach (var item in wagons) {
			item.StopMovingAnimation();
		}
		locomotive.StopMovingAnimation();
	}

	private void Restart()
	{
		currentWagonIndex = 0;
		myTransform.position = new Vector3 (-HelpersEx.GetScreenSize (1f).width / 2, myTransform.position.y, myTransform.position.z);
		// Once either item history holds more than four entries, both are emptied before this
		// round's picks. Pictures are therefore avoided only across recent rounds.
		if (LastAnyColorItems.Count > 4 || LastSingleColorItems.Count > 4) {
			LastAnyColorItems.Clear();
			LastSingleColorItems.Clear();
		}
		for (int i = 0; i < wagons.Length; i++) {
			wagons[i].UpdateGameItem(GenerateNextItem(i));
		}
		MoveTrain ();
	}

	private List<ItemModel> LastAnyColorItems = new List<ItemModel>();
	private List<ItemModel> LastSingleColorItems = new List<ItemModel>();
	private List<int> LastAnyColorsIndexes = new List<int>();
	private List<int> LastSingleColorsIndexes = new List<int>();
	/// <summary>
	/// The previous any-colour target. It stays excluded even right after LastAnyColorsIndexes is
	/// cleared.
	/// </summary>
	private int LastAnyColorIndex = -1;

	private ColoringGameItem GenerateNextItem(int wagonIndex)
	{
		// Any-colour targets come from indexes 6 upward, which is Count-6 candidates. Suppose
		// Count is 10: the candidates are 6..9, and the history is cleared once it holds four.
		// LastAnyColorIndex still blocks the latest pick, so a new cycle never repeats the colour
		// just used, and at least one candidate always remains.
		if (LastAnyColorsIndexes.Count >= GameColors.coloringColors.Count-6) {
			LastAnyColorsIndexes.Clear();
		}
		if (LastSingleColorsIndexes.Count >= GameColors.coloringColors.Count-7) {
			LastSingleColorsIndexes.Clear();
		}
		Vector3 pos = new Vector3 (0, 0, transform.position.z);
		GameObject go = (GameObject)Instantiate (itemTemplate, pos, Quaternion.identity);
		tk2dSprite sprite = go.GetComponent<tk2dSprite> ();
		ColoringGameItem item = go.GetComponent<ColoringGameItem> ();
		ItemModel itemModel = null;
		int rightColorIndex = -1;
		// Wagon 0 always gets a single-colour picture whose target is its own simple ItemColor.
		// The other wagons get any-colour pictures with a random target.
		if (wagonIndex == 0) {
			List<ItemModel> list = ItemModel.AllItems.Where (it => !it.AnyColor && !LastSingleColorItems.Contains(it) && !LastSingleColorsIndexes.Contains(GameColors.coloringColors.IndexOf(it.ItemColor)) && it.ItemColor.SimpleColor).ToList();
			itemModel = list[UnityEngine.Random.Range(0, list.Count)];
			LastSingleColorItems.Add(itemModel);
			rightColorIndex = GameColors.coloringColors.IndexOf (itemModel.ItemColor);
			LastSingleColorsIndexes.Add (rightColorIndex);
			
		} else {
			
			
			List<ItemModel> list = ItemModel.AllItems.Where (it => it.AnyColor && !LastAnyColorItems.Contains(it)).ToList();
			itemModel = list[UnityEngine.Random.Range(0, list.Count)];
			LastAnyColorItems.Add(itemModel);
			List<int> indexes = new List<int> ();
			for (int i = 6; i < GameColors.coloringColors.Count; i++) {
				indexes.Add(i);		
			}
			indexes = indexes.Where(it => !LastAnyColorsIndexes.Contains(it) && it != LastAnyColorIndex).ToList();
			rightColorIndex = indexes [UnityEngine.Random.Range (0, indexes.Count)];
			
			LastAnyColorsIndexes.Add (rightColorIndex);
			LastAnyColorIndex = rightColorIndex;
			
		}

		
		// The background is any colour except the target, blended halfway to grey.
		List<int> badColors = new List<int> ();
		for (int i = 0; i < GameColors.coloringColors.Count; i++) {
						badColors.Add (i);
				}
		badColors.Remove (rightColorIndex);
		int bgColorIndex = badColors [UnityEngine.Random.Range (0, badColors.Count)];
		Color32 bgColor = Color.Lerp(GameColors.coloringColors [bgColorIndex].ColorRGB, Color.gray, 0.5f); 

		// Runs when the item reaches its colour. CurrentItem is still this item here, because
		// isWaiting is only set once MoveToNextWagon starts. ColorSoundLength is read before that
		// happens.
		item.Init (bgColor, rightColorIndex, () => {
			CurrentItem.SayRightColor();
			ColoringScoreController.total[rightColorIndex]++;
			buttons.ButtonsOnOff(false);
			wagons[wagonIndex].EmitParticle();
			StartCoroutine(MoveToNextWagon(CurrentItem.ColorSoundLength));
		});
		sprite.SetSprite (itemModel.Name);
		return item;
	}

	private bool isTimerEnd = false;
	/// <summary>
	/// isWaiting hides CurrentItem during the clip so no more painting counts. Afterwards the wagon
	/// index advances, and the empty array clears every colour-part marker.
	/// </summary>
	private IEnumerator MoveToNextWagon(float delay)
	{
		isWaiting = true;
		yield return new WaitForSeconds (delay);
		isWaiting = false;
		currentWagonIndex++;
		MoveTrain ();
		buttons.SetCurrentColorParts(new GameColors.ColoringColors[0]);
	}

	private void OnNextWagon()
	{
		// Stopping first clears isMoving, so CurrentItem returns this wagon's item for the calls
		// that follow.
		StopTrain ();
		SayCurrentItemColor ();
		buttons.ButtonsOnOff (true);
		buttons.SetCurrentColorParts(CurrentItem.RightItemColor.ColorParts);
	}

	private void OnLevelEnd()
	{
		repeatButton.SetActive (false);
		AudioManager.Instance.PlayClip ("finish");
		// Sends the train back to the left edge and the camera one screen width plus 0.9 to the
		// right, where the score board is placed. The board is enabled only when the camera
		// arrives, so its Update reveal plays in view.
		myTransform.position = new Vector3 (-HelpersEx.GetScreenSize (1f).width / 2, myTransform.position.y, myTransform.position.z);
		CameraController camera = Camera.main.GetComponent<CameraController> ();
		Vector3 pos = camera.transform.position;
		pos.x = HelpersEx.GetScreenSize (1f).width + 0.9f;
		scoreBoard.UpdatePositionX (pos.x);
		camera.MoveCameraTo (pos, 1f, () => {
			scoreBoard.enabled = true;
		});
	}
	
	#endregion
}
