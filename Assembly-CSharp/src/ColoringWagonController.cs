/*
 * Holds one wagon's item and visuals. UpdateGameItem destroys the old item, parents the new one at
 * a fixed local offset, and tints the particle colours and the colour line with the target colour.
 * EmitParticle bursts those particles when the item is finished.
 */
using UnityEngine;

public class ColoringWagonController : MonoBehaviour 
{
	public ColoringGameItem item;
	public GameObject[] wheels;
	public ParticleEmitter particle;
	public tk2dSprite colorLine;

	private Vector3 itemLocalPosition = new Vector3(0f, 0.1f, 0.5f);

	public void StartMovingAnimation()
	{
		foreach (var item in wheels) {
			item.animation.Play ();
		}
	}
	
	public void StopMovingAnimation()
	{
		foreach (var item in wheels) {
			item.animation.Stop ();
		}
	}

	public void UpdateGameItem(ColoringGameItem _item)
	{
		if (item != null) {
			Destroy(item.gameObject);
		}
		item = _item;
		item.transform.parent = transform;
		item.transform.localPosition = itemLocalPosition;
		ParticleAnimator pAnimator = particle.GetComponent<ParticleAnimator>();
		// Every colour step is set to the target colour, and the array is then assigned back to
		// apply it.
		Color[] colors = pAnimator.colorAnimation;
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = this.item.RightItemColor.ColorRGB;
		}
		pAnimator.colorAnimation = colors;
		colorLine.color = item.RightItemColor.ColorRGB;
	}

	public void EmitParticle()
	{
		particle.Emit (20);
	}
}
