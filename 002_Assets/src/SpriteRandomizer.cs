/*
 * Chooses a sprite and optional orientation deterministically from integer parameters. The same
 * values always give the same look, because the sprite comes from a combined hash.
 */
using UnityEngine;

public class SpriteRandomizer : MonoBehaviour {
	public Sprite[] sprites;
	public bool rotate;
	public bool flip;

    public void SetSprite(params int[] parameters)
	{
		int index = Mathf.Abs(this.HashArray(parameters));
		GetComponent<UnityEngine.UI.Image>().sprite = 
			this.sprites[index % this.sprites.Length];

		if (this.rotate || this.flip)
		{
			// Quotient bits pick orientation: with 4 sprites and index 22, the sprite is 2, the
			// quotient is 5, flip gives 180 on y, and rotate gives (5/2)%4 = 2, so 180 on z.
			transform.rotation = Quaternion.Euler(new Vector3(0,
				this.flip ? (((index / this.sprites.Length) % 2) * 180) : 0,
				this.rotate ? (((index / this.sprites.Length) / 2) % 4) * 90 : 0));
		}
	}

    public int HashArray(params int[] parameters)
    {
        if (parameters == null)
            return 0;
        unchecked
        {
            int hash = 17;
            foreach (var parameter in parameters)
                hash = hash * 23 + (parameter != null ? parameter.GetHashCode() : 0);
            return hash;
        }
    }
}
