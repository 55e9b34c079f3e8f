using UnityEngine;

public class SelfDespawn : MonoBehaviour
{
	public float lifeTime = 1f;
	
	private void Start()
	{
		// Returns the object to the pool after lifeTime seconds instead of destroying it.
		Run.After( lifeTime, () => {
			TrashMan.despawn( this.gameObject );
		} );	
	}
}
