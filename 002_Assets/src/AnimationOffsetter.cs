/*
 * Starts the named animation at a random normalized time so copies of it don't animate in step.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationOffsetter : MonoBehaviour
{
	[SerializeField]
	private string initialAnimation;

	private void Start()
	{
		GetComponent<Animator>().Play(initialAnimation, 0, Random.value);
	}
}
