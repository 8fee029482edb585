/*
 * Drives one train: moves its root object toward the x slot given by its index in the generator's
 * train list and loads matching-color items that stay inside its collider. Once it holds maxCount
 * items, it asks the generator to remove it. The generator's RemoveTrain then calls DestroyTrain,
 * which plays sounds, adds one to its color's total and destroys the root.
 */
using UnityEngine;
using System;

public class TrainController : MonoBehaviour
{
  public GameObject particle;
  
  public int Position { get; set; }
  public float yPosTr;
  public int maxCount = 3;
  public float speed = 3f;
  
  private float yPos = 0.07f;
  /// <summary>
  /// Target x for each list index; the generator inserts new trains at index 0, so the newest heads
  /// for -1.08.
  /// </summary>
  private float[] xPosTr = new float[] {-1.08f, -0.58f, -0.08f, 0.42f};
  
  /// <summary>
  /// Local offsets for loaded items, indexed by count, so maxCount must not exceed their three
  /// entries.
  /// </summary>
  private float[] xPos = new float[] {-0.1f, 0, 0.1f};
  private float[] zPos = new float[] {0.4f, 0.2f, 0.1f};
  
  private Vector3 spScale = new Vector3(0.5f, 0.5f, 0.5f);
  
  private Transform _parentTransform;
  private Transform ParentTransform
  {
    get
    {
      if (_parentTransform == null)
      {
        // The root object is five levels up; the lookup is cached on first use.
        _parentTransform = myTransform.parent.parent.parent.parent.parent;
      }
      return _parentTransform;
    }
  }
  
  private Transform _childTransform;
  private Transform ChildTransform
  {
    get
    {
      if (_childTransform == null)
      {
        _childTransform = myTransform.GetChild(0).transform;
      }
      return _childTransform;
    }
  }
  
  public GameColors.Colors TrainColor { get; set; }
  
  private Transform myTransform;
  private int count;
  
  private void Start()
  {
    myTransform = transform;
    Position = TrainGeneratorController.Instance.GetTrainPosition(this);
    // A random start time and speed keep the trains' animations out of step.
    animation[animation.clip.name].time = UnityEngine.Random.Range(0.0f, 1.0f);
    animation[animation.clip.name].speed = UnityEngine.Random.Range(0.9f, 1.1f);
  }
  
  private void Update()
  {
    // Skips all movement once the object has no grandparent.
    if (myTransform.parent.parent == null) return;
    
    Vector3 pos = ParentTransform.position;
    pos.x = xPosTr[Position];
    pos.y = yPosTr;
    ParentTransform.position = Vector3.MoveTowards(ParentTransform.position, pos, speed * Time.deltaTime);
    
    // count reaches maxCount after the last load; the burst particle is placed at z -2, in front
    // of the train.
    if (count > maxCount-1)
    {
      TrainGeneratorController.Instance.RemoveTrain(this);
      Vector3 particlePos = myTransform.position;
      particlePos.z = -2f;
      Instantiate(particle, particlePos, Quaternion.identity);
    }
  }
  
  private void OnTriggerStay(Collider collision)
  {
    TrainGameItem item = collision.GetComponent<TrainGameItem>();
    if (item != null)
    {
      Transform t = item.transform;
      
      // An item loads only when its centre lies in this collider's bounds, its color matches and
      // there is room; OnTriggerStay keeps checking while the overlap lasts.
      if (collider.bounds.Contains(t.position) 
        && TrainColor == item.ItemColor
        && count < maxCount)
      {        
        item.AddToTrain(ChildTransform, new Vector3(xPos[count], yPos, zPos[count]), spScale);
        count++;
        AudioManager.Instance.PlayClip("in_train");
        ChildTransform.animation.Play("TrainLoading");
      }
    }
  }
  
  public void DestroyTrain()
  {
    AudioManager.Instance.PlayClip(string.Format("{0}_s", TrainColor));
    AudioManager.Instance.PlayClip("new_train");
    // Totals are indexed by color, so each finished train adds one to its own color.
    ScoreController.total[(int)TrainColor]++;
    Destroy(ParentTransform.gameObject);
  }
  
  public void DefaultPosition()
  {
    // A Transform tests false once destroyed, so a train whose root is gone is left alone.
    if (ParentTransform)
    {
      Position = TrainGeneratorController.Instance.GetTrainPosition(this);
      Vector3 pos = ParentTransform.position;
      ParentTransform.position = new Vector3(xPosTr[Position], yPosTr, pos.z);
    }
  }
}
