using UnityEngine;

// Class that activates or deactives the game object based on its activate flag
public class TouchActivity : ActivityUpdater
{
    public bool activate = true;

    public override void UpdateActivity()
    {
        // Sets the object active or inactive according to activate each time the update is called.
        gameObject.SetActive(activate);
    }
}
