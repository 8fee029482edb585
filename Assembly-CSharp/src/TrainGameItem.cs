/*
 * An item that floats along a sine wave above the slot chosen by Position. AddToTrain parents it
 * to the train and stops its updates, and DestroyItem removes only items not yet loaded.
 */
using UnityEngine;

public class TrainGameItem : MonoBehaviour
{
	public float speed = 3f;

	public float iPadScale = 0.8f;

    float y0 = 0.3f;
	float a = 0.1f;

	Transform myTransform;
    
    /// <summary>
    /// Slot x positions; Position must index one of these eight entries, 0 to 7.
    /// </summary>
    public static float[] xPos = new float[]
    {
        -1.26f, -0.9f, -0.54f, -0.18f, 0.18f, 0.54f, 0.9f, 1.26f
    };
	
	public static float[] xPosIPad = new float[]
	{
		-1.12f, -0.8f, -0.48f, -0.16f, 0.16f, 0.48f, 0.8f, 1.12f
	};

    void Start()
    {
        myTransform = transform;

		// xPos is static, so this swaps the slot table for every item at once.
		if (MenuController.isIPad)
		{
			xPos = xPosIPad;
			myTransform.localScale = new Vector3(iPadScale, iPadScale, iPadScale);
		}
    }

    void Update()
    {
        // Moves the item forward to z -1 once it sits exactly on its slot's x.
        if (myTransform.position.x == xPos[Position])
        {
            Vector3 pos = myTransform.position;
            pos.z = -1f;
            myTransform.position = pos;
        }

        if (!InTrain)
        {
            Vector3 pos = myTransform.position;

            float b = 1.2f*Mathf.PI;
            float time = Time.time/2f;

            // y = 0.3 + 0.1·sin(1.2π·x + t/2); at x 0 and t 0 this gives 0.3.
            float newY = y0+a*Mathf.Sin((pos.x*b)+time);
            pos.y = newY;
            pos.x = xPos[Position];

            myTransform.position = Vector3.MoveTowards(myTransform.position, pos, speed*Time.deltaTime);
        }
    }

    /// <summary>
    /// Disabling the component stops Update, so the item keeps the given local position inside the
    /// train.
    /// </summary>
    public void AddToTrain(Transform trainTransform, Vector3 positionInTrain, Vector3 scale)
    {
        InTrain = true;

        Destroy(GetComponent<Dragging>());

        enabled = false;
        collider.enabled = false;

        myTransform.parent = trainTransform;
        myTransform.localScale = scale;
        myTransform.localPosition = positionInTrain;

        TrainGeneratorController.Instance.RemoveSprite(this);
    }

    public void DestroyItem(GameObject particle)
    {
        if (!InTrain)
        {
            Instantiate(particle, myTransform.position, Quaternion.identity);
            Destroy(gameObject);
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

    public bool InTrain
    {
        get; set;
    }

    public int Position
    {
        get; set;
    }
}
