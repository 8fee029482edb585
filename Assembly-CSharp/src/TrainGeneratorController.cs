/*
 * Keeps a train round stocked with trains and loose items, as a singleton that TrainController
 * finds lazily. allTrn orders trains by slot, with new trains inserted at the front, and
 * gameColors lists the colors of live trains, so new items take only colors a train can accept.
 * Update replaces a removed train at once and adds an item at most every 0.15 s until SpriteCount
 * exist. Each item's Position is its index in all. del keeps the items removed since the last
 * spawn so their color and id pairs are not reused straight away.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TrainGeneratorController : MonoBehaviour
{
  private static TrainGeneratorController instance;
  public GameObject template;
  public GameObject[] trainTemplate;
  public GameObject train;
  
  public int SpriteCount = 8;
  public int TrainCount = 4;
  
  private float xPos = 2f;
  private float xPosTrGenerate = -2.5f;
  private float yPos = 0.5f;
  public float yPosTr = -0.54f;
  
  private List<TrainGameItem> all = new List<TrainGameItem>();
  private List<TrainController> allTrn = new List<TrainController>();
  private List<TrainGameItem> del = new List<TrainGameItem>();
  private List<GameColors.Colors> gameColors = new List<GameColors.Colors>();
  
  private int[] allColors;
  
  private float delayNewSprite;
  
  public static TrainGeneratorController Instance
  {
    get
    {
      if (instance == null)
      {
        // Found in the scene on first access if nothing has assigned it.
        instance = FindObjectOfType(typeof(TrainGeneratorController)) as TrainGeneratorController;
      }
      return instance;
    }
    set 
    {
      instance = value;
    }
  }
  
  private void Start()
  {
    ScoreController.ScoreClear();
    
    // first random train
    allColors = new int[MenuController.diffLevel];
    // Trains draw colors only from the first diffLevel color indices.
    for (int i = 0; i < allColors.Length; i++) allColors[i] = i;
    
    // Each NewTrain inserts at index 0, so after all four the train spawned at -1.08 is at index
    // 0, matching xPosTr.
    float[] pos = new float[] {0.42f, -0.08f, -0.58f, -1.08f};
    for (int i = 0; i < TrainCount; i++)
    {
      NewTrain(pos[i]);
    }
  }
  
  private void Update()
  {
    if (allTrn.Count < TrainCount)
    {
      // The replacement spawns at -2.5 and is inserted at index 0, so every other train's index
      // shifts up by one slot.
      NewTrain(xPosTrGenerate);
      UpdateTrainPosition();
    }
    
    // delayNewSprite starts at 0, so the first item spawns on the first frame.
    delayNewSprite -= Time.deltaTime;
    if (delayNewSprite < 0)
    {
      delayNewSprite = 0.15f;
      if (all.Count < SpriteCount)
      {
        NewSprite();
        // del is cleared after each spawn, so it blocks only pairs removed since the previous
        // item.
        del.Clear();
        UpdateSpritePosition();
      }
    }
  }
  
  private void NewSprite()
  {
    Vector3 position = new Vector3(xPos, yPos, transform.position.z);
    var go = (GameObject) Instantiate(template, position, Quaternion.identity);
    
    var s = go.GetComponent<tk2dSprite>();
    var g = go.GetComponent<TrainGameItem>();
    
    GameColors.Colors color;
    int id;
    bool fail = false;
    // Redraws the color and an id from 1 to 5 until the pair matches no item on screen or just
    // removed.
    do 
    {
      fail = false;
      color = gameColors[UnityEngine.Random.Range(0, gameColors.Count)];
      id = UnityEngine.Random.Range(1, 6);
      foreach (var item in all)
      {
        if (item.ItemColor == color && item.Id == id)
          fail = true;
      }
      foreach (var item in del)
      {
        if (item.ItemColor == color && item.Id == id)
          fail = true;
      }
    }
    while (fail);
    
    g.ItemColor = color;
    g.Id = id;
    all.Add(g);
    g.Position = GetSpritePosition(g);
    s.SetSprite(string.Format("{0}_{1}", color, id));
  }
  
  private void NewTrain(float xPosTr)
  {
    Vector3 position = new Vector3(xPosTr, yPosTr, transform.position.z);
    GameColors.Colors color;
    bool fail = false;
    // Redraws until the color differs from every live train's, so live trains never share a color.
    do 
    {
      fail = false;
      color = (GameColors.Colors)allColors[UnityEngine.Random.Range(0, allColors.Length)];
      for (int i=0; i<allTrn.Count; i++)
      {
        if (allTrn[i].TrainColor == color)
          fail = true;
      }
    }
    while (fail);
    
    var text = string.Format("train_{0}", color);
    
    GameObject go = null;
    // The prefab is chosen by name, so each template must be named "train_<color>".
    foreach (var trn in trainTemplate)
    {
      if (trn.name == text)
      {
        go = (GameObject) Instantiate(trn, position, Quaternion.identity);
      }
    }
    var t = go.GetComponentInChildren<TrainController>();
    t.TrainColor = color;
    gameColors.Add(color);
    // Other trains' Position fields are refreshed by UpdateTrainPosition after this call.
    allTrn.Insert(0, t);
    t.Position = GetTrainPosition(t);
    go.transform.parent = train.transform;
  }
  
  public void RemoveSprite(TrainGameItem sprite)
  {
    // The removed item's pair goes into del so the next NewSprite skips it; the remaining items'
    // indices refresh after the next spawn.
    del.Add(sprite);
    all.Remove(sprite);
  }
  
  public void RemoveTrain(TrainController train)
  {
    allTrn.Remove(train);
    // Remove drops one entry, and since live train colors are unique, new items stop taking this
    // color.
    gameColors.Remove(train.TrainColor);
    train.DestroyTrain();
  }
  
  public int GetTrainPosition(TrainController train)
  {
    return allTrn.IndexOf(train);
  }
  
  public int GetSpritePosition(TrainGameItem sprite)
  {
    return all.IndexOf(sprite);
  }
  
  private void UpdateTrainPosition()
  {
    foreach (var trn in allTrn)
    {
      trn.Position = GetTrainPosition(trn);
    }
  }
  
  private void UpdateSpritePosition()
  {
    foreach (var item in all)
    {
      item.Position = GetSpritePosition(item);
    }
  }
}
