using UnityEngine;

//---------------------------------------------------------------------------

//The scene handles placing objects using the current values

public class Minigame_DAPR_SceneObject : MonoBehaviour
{
    public GameObject thisGameObject;

    //---------------------------------------------------------------------------
    //Put everything in it's place
    public void Place()
    {
        thisGameObject.transform.position = this.transform.position;
        thisGameObject.transform.rotation = this.transform.rotation;
    }
}
