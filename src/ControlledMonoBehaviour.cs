using UnityEngine;

/// <summary>
/// Start and Update go through UpdateControl, so subclasses run in the order of its array.
/// </summary>
public class ControlledMonoBehaviour : MonoBehaviour
{
    //this base class isnt used for actual MonoBehaviours, but to have a clean way to access Start() and Update() methods from different classes
    public virtual void ControlledStart()
    {

    }

    // Update is called once per frame
    public virtual void ControlledUpdate()
    {
        
    }
}
