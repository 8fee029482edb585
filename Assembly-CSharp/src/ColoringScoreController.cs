/*
 * Shows the collected colours from the static total counts. Start lays out a grid of empty slot
 * sprites, then adds one hidden coloured sprite per collected item, following the same grid order.
 * Update reveals one coloured sprite every dt seconds with a particle. One second after the last
 * one appears, the end splash is shown, or right away when nothing was collected.
 */
using UnityEngine;
using System.Collections;

public class ColoringScoreController : MonoBehaviour 
{
	public GameObject templateScore;
	public GameObject scoreParticle;
	public GameObject endLevelSplash;
	public string spriteName;

	private int n;
	private int m;
	private int nx;
	private float timer;
	public int minCount = 4;
	public int strCount = 5;

	/// <summary>
	/// Indexed like GameColors.coloringColors. The train increments it on each painted item and
	/// clears it when the level starts.
	/// </summary>
	public static int[] total = new int[GameColors.coloringColors.Count];

	private float dt = 0.1f;

	void Start()
	{
		n = TotalCount ();
		Vector3 lt = transform.TransformPoint (-0.5f, 0.5f, 0f);
		Vector3 rb = transform.TransformPoint (0.5f, -0.5f, 0f);
		Rect rect = new Rect (lt.x, lt.y, rb.x - lt.x, rb.y - lt.y);
		// There are at least minCount columns, and enough of them to fit n in strCount rows. For
		// example, n = 23 with strCount 5 gives ceil(4.6) = 5 columns, and n = 3 gives 4.
		nx = Mathf.Max (minCount, Mathf.CeilToInt ((float)n / strCount));
		float nxf = rect.width / nx;
		float nyf = rect.height / strCount;
		// The slots fill left to right, then row by row. Because rb.y is below lt.y, the rect
		// height and nyf are negative, so each row sits below the previous one.
		for (int i = 0; i < nx * strCount; i++) {
			Vector3 pos = transform.position;
			int xx = m % nx;
			pos.x = rect.x + nxf/2f + xx * nxf;
			pos.y = rect.y + nyf/2f + m/nx * nyf;
			GameObject go = (GameObject)Instantiate (templateScore);
			tk2dSprite sprite = go.GetComponent<tk2dSprite> ();
			sprite.SetSprite (string.Format (spriteName, "empty"));
			go.transform.position = pos;
			go.transform.parent = transform;
			m++;
		}
		m = 0;
		// The coloured sprites are added after the nx*strCount empty slots, grouped by colour
		// index. The grid always fits them, since nx*strCount is at least n.
		for (int i = 0; i < total.Length; i++) {
			for (int j = 0; j < total[i]; j++) {
				Vector3 pos = transform.position;
				int xx = m % nx;
				pos.x = rect.x + nxf/2f + xx * nxf;
				pos.y = rect.y + nyf/2f + m/nx * nyf;
				GameObject go = (GameObject)Instantiate (templateScore);
				tk2dSprite sprite = go.GetComponent<tk2dSprite> ();
				sprite.color = GameColors.coloringColors [i].ColorRGB;
				go.SetActive(false);
				go.transform.position = pos;
				go.transform.parent = transform;
				m++;
			}
		}
		m = 0;
		timer = Time.time;
		if (n == 0) {
			StartCoroutine (ShowEndSplash());
		}
	}

	void Update()
	{
		if ((Time.time - timer) > dt && m < n) {
			// The first nx*strCount children are empty slots, so this is the m-th coloured sprite.
			// A z of -5 puts it in front of its slot, and the particle spawns at -10.
			GameObject go = transform.GetChild(m+nx*strCount).gameObject;
			Vector3 pos = go.transform.position;
			pos.z = -5f;
			go.transform.position = pos;
			go.SetActive(true);
			pos.z = -10f;
			Instantiate (scoreParticle, pos, Quaternion.identity);
			timer = Time.time;
			m++;
			if (m == n) {
				StartCoroutine (ShowEndSplash());
			}
		}
	}

	public void UpdatePositionX(float x)
	{
		Vector3 pos = transform.parent.position;
		pos.x = x;
		transform.parent.position = pos;
	}

	public static void ScoreClear()
	{
		for (int i = 0; i < total.Length; i++) {
			total[i] = 0;
		}
	}

	public static int TotalCount()
	{
		int tot = 0;
		for (int i = 0; i < total.Length; i++) {
			tot += total[i];
		}
		return tot;
	}

	private IEnumerator ShowEndSplash()
	{
		yield return new WaitForSeconds (1f);
		Instantiate (endLevelSplash);
	}
}
