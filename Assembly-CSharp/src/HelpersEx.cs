/*
 * Static helpers and extension methods used by game scripts. They cover a sorted piecewise-linear
 * lookup table, random picks and positions, a frame-time delay, tk2d sprite sizing and text
 * updates, camera and screen-rect queries, and setters for single Transform position axes. The
 * only stored state is each LinearInterp's point list; DelayEachSeconds keeps its timer in the
 * caller's ref variable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class HelpersEx
{
    /// <summary>
    /// Piecewise-linear table: Set adds a point and Get interpolates between the two points around
    /// x, using ClampLerp.
    /// </summary>
    public class LinearInterp
    {
        List<KeyValuePair<float, float>> data = new List<KeyValuePair<float, float>>();
        public void Set(float x, float y)
        {
            data.Add(new KeyValuePair<float, float>(x, y));
            // The list is re-sorted after every add, so points may be set in any order; Get's
            // forward walk depends on this ascending order.
            data=data.OrderBy(it => it.Key).ToList();
        }

        public float Get(float x)
        {
            // An empty table returns 0 and a single point returns its value for every x.
            if(data.Count==0)return 0;
            if(data.Count==1)return data[0].Value;

            // With points (0,0) and (10,100), x=5 stops on the first segment and gives 50; x=20
            // reaches the last segment, where the lerp gives 200, clamped to 100.
            int x0 = 0;
            int x1 = 1;
            int x2 = data.Count-1;
        
            while(true){
                // Stops at the first segment whose end key reaches x, or at the last segment; results
                // outside the table are clamped to the end values by ClampLerp.
                if(data[x1].Key>=x || x1==x2){
                    float r =ClampLerp(data[x0].Key,data[x0].Value,data[x1].Key,data[x1].Value,x);
                    return r;
                }
                x0++;x1++;
            } 
        }
    }

    public static T RandomItem<T>(this IList<T> self)
    {
        // The single-item case skips the random call. Otherwise the int overload of Random.Range
        // excludes its upper bound, so the index runs from 0 to Count-1.
        if (self.Count == 1)
        {
            return self[0];
        }
        return self[UnityEngine.Random.Range(0, self.Count)];
    }

    public static void OnOff(this GameObject self, bool onOff)
    {
        // Hides an object by zero scale, leaving it active, so its scripts keep running.
        self.transform.localScale = onOff ? Vector3.one : Vector3.zero;
    }

    /** Сетит время в минимум когда (time <0 ) */
    public static bool DelayEachSeconds(ref float time, float seconds)
    {
        if (time < 0) {
            time = 0;
        }
        // Adds this frame's time and fires once the total passes seconds. With seconds=1 and
        // frames of 0.4 it fires on the third frame (1.2), and the reset to 0 drops the 0.2
        // overshoot.
        time += Time.deltaTime; 
        if (time > seconds)
        {
            time = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Straight-line value through (x1,y1) and (x2,y2), held within y1..y2. With (0,10) to (2,20),
    /// x=3 gives 25, which is clamped to 20.
    /// </summary>
    public static float ClampLerp(float x1, float y1, float x2, float y2, float x)
    {
        float r = ((x - x1) / (x2 - x1));
        float y = y1 + (y2 - y1) * r;
        return Mathf.Clamp(y, Mathf.Min(y1, y2), Mathf.Max(y1, y2));
    }

    /// <summary>
    /// Returns the world-space XY size covering every tk2d sprite under gobj, or Vector2.one when
    /// there are none.
    /// </summary>
    public static Vector2 GetSize(GameObject gobj)
    {
        bool first = true;
        var sprites = gobj.GetComponentsInChildren<tk2dBaseSprite>();

        if (sprites.Length > 0)
        {
            var bounds = new Bounds();
            foreach (var sprite in sprites)
            {
                var bs = sprite.GetBounds();
                // Takes the four XY corners of each sprite's local bounds so that rotation and
                // scale are applied when TransformPoint moves them into world space.
                var verts = new Vector2[] { bs.min, bs.max, new Vector2(bs.min.x, bs.max.y), new Vector2(bs.max.x, bs.min.y) };

                for (var i = 0; i < verts.Length; i++)
                {
                    var v = sprite.transform.TransformPoint(verts[i]);
                    if (first)
                    {
                        // The box is seeded from the first corner, because a default Bounds sits
                        // at the origin and would otherwise stretch the box to include it.
                        bounds = new Bounds(v, Vector3.zero);
                        first = false;
                    }
                    else
                    {
                        bounds.Encapsulate(v);
                    }
                }
            }
            return bounds.size;
        }
        return Vector2.one;
    }

    public static Rect GetScreenSize(float scale)
    {
        return GetScreenSize(scale, UnityEngine.Camera.main);
    }

    /// <summary>
    /// Builds a world rect centered on the screen center, with half-size equal to the
    /// center-to-bottom-left distance times scale. Scale 1 covers the whole view and 0.5 covers the
    /// middle half in each axis.
    /// </summary>
    public static Rect GetScreenSize(float scale, Camera mainCamera)
    {
        Vector2 centerPoint = mainCamera.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Vector2 corner = mainCamera.ScreenToWorldPoint(Vector2.zero);

        float width = Mathf.Abs((centerPoint.x - corner.x) * scale);
        float height = Mathf.Abs((centerPoint.y - corner.y) * scale);
        float rectX = centerPoint.x - width;
        float rectY = centerPoint.y - height;

        Rect viewBounds = new Rect(rectX, rectY, width * 2, height * 2);
        return viewBounds;
    }

    /// <summary>
    /// Tries 20 random points in screenSize and keeps the one whose nearest collider is farthest
    /// away; distances use only X and Y.
    /// </summary>
    public static Vector3 GetRandomPosition(Collider[] objects, Rect screenSize)
    {
        Transform[] trans = new Transform[objects.Length];
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i] = objects[i].transform;
        }

        Vector2 betterPos = Vector3.zero;
        float distance = -1;

        for (int i = 0; i < 20; ++i)
        {
            var pos = new Vector2(UnityEngine.Random.Range(screenSize.xMin, screenSize.xMax), UnityEngine.Random.Range(screenSize.yMin, screenSize.yMax));

            var currentSafeDistance = float.MaxValue;
            for (int j = 0; j < trans.Length; ++j)
            {
                var safeDistance = Vector2.Distance(trans[j].position, pos);
                currentSafeDistance = Mathf.Min(currentSafeDistance, safeDistance);
            }

            // Starting distance at -1 means the first sample always wins. With no colliders every
            // sample scores float.MaxValue and no later one beats it, so the first sample is
            // returned.
            if (distance < currentSafeDistance)
            {
                distance = currentSafeDistance;
                betterPos = pos;
            }
        }
        return betterPos;
    }


    public static void SetTk2dScale(this GameObject self, Vector3 scale)
    {
        var sprites = self.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprites.Length; ++i)
        {
            sprites[i].scale = scale;
        }
    }

    public static void SetText(this tk2dTextMesh self, string text)
    {
        // The text is assigned and committed only when it changes, so repeated calls with the same
        // string do no work.
        if (self != null && self.text != text)
        {
            self.text = text;
            self.Commit();
        }
    }

    public static Vector3 GetRandomPosition(Rect bounds, float posZ)
    {
        return new Vector3(UnityEngine.Random.Range(bounds.xMin, bounds.xMax), UnityEngine.Random.Range(bounds.yMin, bounds.yMax), posZ);
    }

    public static float GetAngleRotationZ(Vector3 v1, Vector3 v2)
    {
        var deltaY = v1.y - v2.y;
        var deltaX = v1.x - v2.x;
        // Angle of v1 − v2 in degrees, plus 90. When v1 is directly above v2 the angle is 90 + 90
        // = 180.
        var angle = (Mathf.Atan2(deltaY, deltaX) * 180 / Mathf.PI) + 90;
        return angle;
    }    

	public static bool HasComponent(this GameObject self, System.Type ClassType)
	{
		var all_components = self.GetComponents(typeof(Component));
		foreach (var component in all_components)
		{
			// Exact type match: a subclass of ClassType does not count.
			if (component.GetType() == ClassType)
				return true;
		}
		return false;
	}

    public static Camera GetCurrentCamera()
    {
        Camera cam = null;
        foreach (Camera c in Camera.allCameras)
        {
            // The last active camera in the list wins, and the result is null if none is active.
            if (c.gameObject.activeSelf)
            {
                cam = c;
            }
        }
        return cam;
    }

    public static void SetLocalX(this Transform self, float x)
    {
        if (self != null)
        {
            // localPosition returns a copy, so the changed vector has to be assigned back for it
            // to take effect.
            var pos = self.localPosition;
            pos.x = x;
            self.localPosition = pos;
        }
    }

    public static void SetLocalY(this Transform self, float y)
    {
        if (self != null)
        {
            var pos = self.localPosition;
            pos.y = y;
            self.localPosition = pos;
        }
    }

    public static void SetLocalZ(this Transform self, float z)
    {
        if (self != null)
        {
            var pos = self.localPosition;
            pos.z = z;
            self.localPosition = pos;
        }
    }

    public static void SetLocalXY(this Transform self, float x, float y)
    {
        if (self != null)
        {
            var pos = self.localPosition;
            pos.x = x;
            pos.y = y;
            self.localPosition = pos;
        }
    }
}
