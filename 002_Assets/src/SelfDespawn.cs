using UnityEngine;

public class SelfDespawn : MonoBehaviour
{
	public float lifeTime = 1f;
	
	private void OnEnable()
	{
		// Returns the object to the pool lifeTime seconds after each spawn (a pooled copy is enabled again, but started only once) instead of destroying it.
		Run.After( lifeTime, () => {
			TrashMan.despawn( this.gameObject );
		} );	
	}
}
