using UnityEngine;

//---------------------------------------------------------------------------

//The scene handles placing objects using the current values

public class Minigame_DAPR_Scene : MonoBehaviour
{
    Minigame_DAPR_SceneObject[] sceneObjects;

    //---------------------------------------------------------------------------
    public void Awake()
    {
        // The child list is read once in Awake, so objects added later are never placed.
        sceneObjects = this.gameObject.GetComponentsInChildren<Minigame_DAPR_SceneObject>();
    }

    //---------------------------------------------------------------------------
    //Put everything in it's initial place
    public void Begin()
    {
        foreach (Minigame_DAPR_SceneObject so in sceneObjects)
        {
            so.Place();
        }
    }
}
