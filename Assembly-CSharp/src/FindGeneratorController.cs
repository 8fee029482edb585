/*
 * Runs a colour-finding round on a grid of item prefabs. Each cell gets a random, unused colour
 * and id pair, and a target colour held by at least two items is chosen. Those items pulse with
 * the "FindSpriteLight" animation, and the colour's voice clip plays after a delay. RemoveSprite
 * records the freed cell of each item taken off the board. Once no item of the target colour is
 * left, NextColor refills the freed cells, counts the finished colour in ScoreController.total and
 * picks a new target that differs from the last one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FindGeneratorController : MonoBehaviour
{
    private static FindGeneratorController instance;

    /// <summary>
    /// Looks up the scene instance the first time it is read; the setter lets other code replace or
    /// clear it.
    /// </summary>
    public static FindGeneratorController Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType(typeof(FindGeneratorController)) as FindGeneratorController;
            }
            return instance;
        }

        set { instance = value; }
    }

    public GameObject template;
    public int rowsCount = 3;
    public int columnsCount = 5;

    /// <summary>
    /// Colour indices 0..diffLevel-1 that cells may use, filled in Start from
    /// MenuController.diffLevel.
    /// </summary>
    private int[] allColors;

    public int SpriteCount
    {
        get { return rowsCount * columnsCount; }
    }

    /// <summary>
    /// Grid cells, numbered 0..SpriteCount-1, freed by RemoveSprite and waiting to be refilled in
    /// NextColor.
    /// </summary>
    private List<int> freePositions = new List<int>();
    private List<FindGameItem> all = new List<FindGameItem>();
    private List<FindGameItem> del = new List<FindGameItem>();
    /// <summary>
    /// Distinct colours added by NewSprite; target colours are drawn from this list.
    /// </summary>
    private List<GameColors.Colors> gameColors = new List<GameColors.Colors>();
    private GameColors.Colors lastGameColor;

    public GameColors.Colors CurrentGameColor { get; set; }

    /// <summary>
    /// Cell x positions by column. This array must cover columnsCount, as yPos must cover
    /// rowsCount, or NewSprite indexes out of range.
    /// </summary>
    float[] xPos = new float[] { -1.25f, -0.625f, 0, 0.625f, 1.25f };
    float[] xPosIPad = new float[] { -1.09f, -0.54f, 0, 0.54f, 1.09f };    
    float[] yPos = new float[] { -0.7f, -0.2f, 0.3f };
    
    void Start()
    {
        if (MenuController.isIPad)
        {
            xPos = xPosIPad;
        }

        ScoreController.ScoreClear();

        allColors = new int[MenuController.diffLevel];
        for (int i = 0; i < allColors.Length; i++)
        {
            allColors[i] = i;
        }

        for (int i = 0; i < SpriteCount; i++)
        {
            NewSprite(i);
        }

        // Draws again until the target colour occurs on at least two items, so a round never asks
        // for a single item.
        bool loopFlag = false;
        do
        {
            loopFlag = false;
            CurrentGameColor = gameColors[Random.Range(0, gameColors.Count)];
            int count = 0;
            foreach (FindGameItem item in all)
            {
                if(item.ItemColor == CurrentGameColor)
                {
                    count++;
                }
            }
            if(count < 2)
                loopFlag = true;
        }
        while (loopFlag);

        lastGameColor = CurrentGameColor;

        StartLightAnimation();
        StartCoroutine(SayColor(1f));
    }

    void NextColor()
    {
        for (int i = 0; i < freePositions.Count; i++)
        {
            NewSprite(freePositions[i]);
        }

        freePositions.Clear();
        del.Clear();
        // Counted before CurrentGameColor changes, so the round that just ended is credited.
        ScoreController.total[(int)CurrentGameColor]++;
        
        bool loopFlag = false;
        do
        {
            loopFlag = false;
            CurrentGameColor = gameColors[Random.Range(0, gameColors.Count)];
            int count = 0;
            foreach (FindGameItem item in all)
            {
                if (item.ItemColor == CurrentGameColor)
                {
                    count++;
                }
            }
            // Besides needing two items, the new target must differ from the previous one. The
            // loop ends only if gameColors holds such a colour.
            if (count < 2 || lastGameColor == CurrentGameColor)
                loopFlag = true;
        }
        while (loopFlag);
        lastGameColor = CurrentGameColor;

        StartLightAnimation();
        AudioManager.Instance.PlayClip(string.Format("nice_{0}", Random.Range(1, 6)));
        StartCoroutine(SayColor(1.3f));
    }

    void NewSprite(int i)
    {
        // Cells fill row by row. With 5 columns, cell 7 gets column 7 % 5 = 2 (x 0) and row 7 / 5
        // = 1 (y -0.2).
        Vector3 pos = new Vector3(xPos[i % columnsCount], yPos[i / columnsCount], transform.position.z);
        GameObject go = (GameObject)Instantiate(template, pos, Quaternion.identity);
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        FindGameItem item = go.GetComponent<FindGameItem>();

        GameColors.Colors color = (GameColors.Colors)allColors[Random.Range(0, allColors.Length)];
        int id = Random.Range(1, 6);
        bool loopFlag = false;
        // Retries until no item on the board has the same colour and id. Ids are 1..5, so the loop
        // ends only while fewer than 5 × diffLevel pairs are in use.
        do
        {
            loopFlag = false;
            color = (GameColors.Colors)allColors[Random.Range(0, allColors.Length)];
            id = Random.Range(1, 6);
            foreach (FindGameItem i2 in all)
            {
                if (i2.ItemColor == color && i2.Id == id)
                    loopFlag = true;
            }
        }
        while (loopFlag);

        item.ItemColor = color;
        item.Id = id;
        item.Position = i;
        all.Add(item);
        if (!gameColors.Contains(color))
            gameColors.Add(color);
        
        // The sprite name is the colour's enum name, an underscore and the id.
        sprite.SetSprite(string.Format("{0}_{1}", color, id));
    }

    public void RemoveSprite(FindGameItem item)
    {
        del.Add(item);
        freePositions.Add(item.Position);
        gameColors.Remove(item.ItemColor);
        all.Remove(item);        

        // The board is checked after the removal, so the round ends only when the last item of the
        // target colour is gone.
        if(!SpritesWithGameColor())
        {
            NextColor();
        }        
    }

    /// <summary>
    /// Plays the clip named after the target colour with an "_f" suffix. It is public, so other
    /// code can call it again.
    /// </summary>
    public void SayColor()
    {
        AudioManager.Instance.PlayClip(string.Format("{0}_f", CurrentGameColor.ToString()));
    }

    private IEnumerator SayColor(float time)
    {
        yield return new WaitForSeconds(time);
        SayColor();
    }

    private bool SpritesWithGameColor()
    {
        foreach (FindGameItem item in all)
        {
            if (item.ItemColor == CurrentGameColor)
                return true;
        }
        return false;
    }

    private void StartLightAnimation()
    {
        foreach (FindGameItem item in all)
        {
            if (item.ItemColor == CurrentGameColor)
            {
                // Items already playing the pulse are skipped so the clip is not queued twice.
                if (!item.animation.IsPlaying("FindSpriteLight"))
                    item.animation.PlayQueued("FindSpriteLight");
            }
        }
    }
}
