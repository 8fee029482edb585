/*
 * Lets any code emit a burst of 20 particles at a point through static methods, using the emitter
 * of the most recently awakened instance. An instance must have awoken before EmitTo is called.
 */
using UnityEngine;

public class BubbleParticleGenerator : MonoBehaviour {

	private static ParticleEmitter emitter;
	
	void Awake ()
	{
		emitter = particleEmitter;
	}
	
	public static void EmitTo (Vector3 position)
	{
		emitter.transform.position = position;
		emitter.Emit (20);
	}
	
	public static void EmitTo (Vector3 position, float zPos)
	{
		position.z = zPos;
		emitter.transform.position = position;
		emitter.Emit (20);
	}
}
