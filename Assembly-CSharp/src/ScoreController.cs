/*
 * Shows the level's score as a grid of sprites. A static per-colour tally sets how many slots
 * appear. Start lays out empty placeholder slots, then adds one hidden coloured sprite for each
 * counted item. Update reveals the coloured sprites one every 0.1 seconds with a particle burst,
 * then shows the end-level splash.
 */
using UnityEngine;
using System.Collections;

public class ScoreController : MonoBehaviour
{
	/// <summary>
	/// Each entry is indexed by a GameColors.Colors value and holds that colour's count; ScoreClear
	/// zeroes them all.
	/// </summary>
	public static int[] total = new int[10];
	
	public GameObject templateScore;
    public GameObject scoreParticle;
    public GameObject endLevelSplash;

    public string restartLevelName;
    public string spriteName;

    /// <summary>
    /// minCount is the minimum number of columns and strCount is the number of rows.
    /// </summary>
    public int minCount = 4;
    public int strCount = 5;

	private int n;			// number
	private int m;			// current
    private int nx;
	private float timer;
    private float dt = 0.1f;

	void Start() 
    {
		n = TotalCount();
		
		// The corners of the unit square in world space bound the grid. The rect height comes out
		// negative, so rows step downward from the top.
		Vector3 p00 = transform.TransformPoint(-0.5f, 0.5f, 0);
		Vector3 p11 = transform.TransformPoint( 0.5f,-0.5f, 0);
		Rect rect = new Rect(p00.x, p00.y, p11.x-p00.x, p11.y-p00.y);
		
		// For example, 23 items over 5 rows give ceil(4.6) = 5 columns, while 7 items give 2,
		// which is raised to minCount 4.
		nx = Mathf.Max(minCount, Mathf.CeilToInt((float)n/strCount));	// columns
		float w = rect.width/nx;
		float h = rect.height/strCount;
		
		// The empty slots become children 0 to nx*strCount-1, so the coloured sprites start at
		// that index; Update relies on this.
		for (int i=0; i<nx*strCount; i++)
		{
			Vector3 o = transform.position;		
			int xcol = m % nx;
			o.x = rect.x+w/2+xcol*w;
			o.y = rect.y+h/2+(m/nx)*h;
			
			GameObject go = Instantiate(templateScore) as GameObject;
            tk2dSprite spr = go.GetComponent<tk2dSprite>();
            spr.SetSprite(string.Format(spriteName, "empty"));
			go.transform.position = o;
			go.transform.parent = transform;
						
			m++;
		}
		
		
		m = 0;
        for (int colsInd = 0; colsInd < total.Length; colsInd++)
        {
            for (int amountInd = 0; amountInd < total[colsInd]; amountInd++)
            {
                Vector3 o = transform.position;
                int xcol = m % nx;
                o.x = rect.x + w / 2 + xcol * w;
                o.y = rect.y + h / 2 + (m / nx) * h;

                GameObject go = Instantiate(templateScore) as GameObject;
                tk2dSprite spr = go.GetComponent<tk2dSprite>();                
                // spriteName is a format string whose {0} is filled with "empty" or with the
                // colour's enum name.
                spr.SetSprite(string.Format(spriteName, (GameColors.Colors)colsInd));
                go.SetActive(false);
                go.transform.position = o;
                go.transform.parent = transform;
                m++;
            }
        }
        m = 0;
		timer = Time.time;
		
	    // With no items, Update never reaches m == n, so the end splash is scheduled here instead.
	    if (n == 0)
            StartCoroutine(ShowEndSplash());
	}

	void Update () 
    {
        if (Time.time - timer > dt && m < n)
		{			
			// The index skips past all the empty placeholder slots.
			GameObject go = transform.GetChild(m+nx*strCount).gameObject;
			Vector3 pos = go.transform.position;			

			pos.z = -5;
			go.transform.position = pos;
			go.SetActive(true);

		 	// The particle is spawned in front of the sprite that was just revealed.
		 	pos.z = -10;
			Instantiate(scoreParticle, pos, Quaternion.identity);			
			
			timer = Time.time;
			m++;
            if (m == n)
            {
                StartCoroutine(ShowEndSplash());
            }
		}
	}
	
	public static void ScoreClear()
	{
		for (int i=0; i<total.Length; i++) total[i] = 0;
	}
	
	
	public static int TotalCount()
	{
		int n = 0;
		for (int i=0; i<total.Length; i++) n += total[i];
		
		return n;
	}

    private IEnumerator ShowEndSplash()
    {
        yield return new WaitForSeconds(1);
        GameObject gobj = Instantiate(endLevelSplash) as GameObject;
        if (!string.IsNullOrEmpty(restartLevelName))
        {
            gobj.GetComponent<EndLevelSplashController>().LoadingLevelName = restartLevelName;
        }
    }
}
