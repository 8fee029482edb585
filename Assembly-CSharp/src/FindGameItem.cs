/*
 * A floating item in the find game that bobs up and down and pulses in scale around its start
 * pose. On a tap, it compares its colour with the controller's current colour. A match unregisters
 * it from the controller, emits particles, destroys it and plays "good"; a miss plays "bad".
 */
using UnityEngine;

public class FindGameItem : MonoBehaviour
{
    float moveSpeed = 0.01f;
    float scaleSpeed = 0.05f;

    Vector3 oldScale = new Vector3(1f, 1f, 1f);
    Vector3 oldPos;
    Vector3 newPos;
    Vector3 newScale;

    float scale;

    float dy = 0.05f;
    float dScale = 0.1f;

    Transform myTransform;

    Collider myCollider;

    void Start()
    {
        myTransform = transform;
        myCollider = collider;
        InputDetector.OnTouch += OnTouch;
        oldPos = myTransform.position;
        newPos = myTransform.position;
    }

    void Update()
    {
        // MoveTowards lands exactly on its target, so equality marks arrival. A new target y
        // within ±0.05 of the start and a scale offset within ±0.1 of 1 are then chosen.
        if (myTransform.position == newPos)
        {
            newPos = myTransform.position;
            newScale = myTransform.localScale;
            scale = UnityEngine.Random.Range(-dScale, dScale);
            newScale.x = oldScale.x + scale;
            newScale.y = oldScale.y + scale;
            newPos.y = oldPos.y + UnityEngine.Random.Range(-dy, dy);
        }

        myTransform.position = Vector3.MoveTowards(myTransform.position, newPos, moveSpeed * Time.deltaTime);
        myTransform.localScale = Vector3.MoveTowards(myTransform.localScale, newScale, scaleSpeed * Time.deltaTime);
    }

    void OnTouch(Ray ray, TouchPhase phase)
    {
        RaycastHit hit;
        if (phase == TouchPhase.Began && Physics.Raycast(ray, out hit) && hit.collider == myCollider)
        {
            if (ItemColor == FindGeneratorController.Instance.CurrentGameColor)
            {
                FindGeneratorController.Instance.RemoveSprite(this);
                BubbleParticleGenerator.EmitTo(myTransform.position, -2);
                Destroy(gameObject);
                AudioManager.Instance.PlayClip("good");
            }
            else
            {
                AudioManager.Instance.PlayClip("bad");
            }
        }
    }

    public GameColors.Colors ItemColor
    {
        get; set;
    }

    public int Id
    {
        get; set;
    }

    public int Position
    {
        get; set;
    }

    /// <summary>
    /// The touch event is static, so unsubscribing stops it from calling into the destroyed item.
    /// </summary>
    void OnDestroy()
    {
        InputDetector.OnTouch -= OnTouch;
    }
}
